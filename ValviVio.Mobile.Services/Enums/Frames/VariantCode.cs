namespace ValviVio.Mobile.Services.Enums.Frames
{
    /// <summary>
    /// Variant code that a scan media answer gives beside the Nitoo application key. A Bleek
    /// product is identified by its type parameter rather than by its reference.
    /// </summary>
    public enum VariantCode : byte
    {
        Bleek = 0x02
    }
}
