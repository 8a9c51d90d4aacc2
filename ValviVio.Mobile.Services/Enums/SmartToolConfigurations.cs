namespace ValviVio.Mobile.Services.Enums
{
    /// <summary>
    /// Configuration names; the @ lets the keyword int serve as the first member's name.
    /// </summary>
    public enum SmartToolConfigurations
    {
        @int,
        preprod,
        prod
    }
}
