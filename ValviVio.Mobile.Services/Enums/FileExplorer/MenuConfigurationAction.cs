/*
 * Actions a configuration menu can request; NoAction is value 0 and so the default.
 */
namespace ValviVio.Mobile.Services.Enums.FileExplorer
{
    public enum MenuConfigurationAction
    {
        NoAction,
        SaveAs,
        None,
        Information,
        Compare,
        Reset,
        Macro,
        Share,
        LoadParameters,
        Bclu,
        ImportFile
    }
}
