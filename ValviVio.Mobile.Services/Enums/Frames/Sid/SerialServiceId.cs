namespace ValviVio.Mobile.Services.Enums.Frames.Sid
{
    /// <summary>
    /// Bit offsets of the values read in a CP table answer.
    /// </summary>
    public static class SerialServiceId
    {
        public const int JobId = 0;
    }
}
