namespace ValviVio.Mobile.Services.Enums.Frames
{
    /// <summary>
    /// Identifies the application a frame belongs to.
    /// </summary>
    public enum ApplicationKey : byte
    {
        Systeme = 1,
        IrNitoo = 2,
        IrNitooStd = 3,
        IrCP = 4,
        Nfc = 5,
        Battery = 6,
        Luminosity = 7,
        // The keys below never travel in a frame: product families the screens single out, and
        // the menu when a screen is opened from it.
        E_Mobility,
        DCM1164V1,
        Menu,
        Panel,
        Volets
    }
}
