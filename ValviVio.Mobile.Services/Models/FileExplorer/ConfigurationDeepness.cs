/*
 * Configuration scope levels, from None through Site to All, in that order.
 */
namespace ValviVio.Mobile.Services.Models.FileExplorer
{
    public enum ConfigurationDeepness
    {
        None,
        Site,
        Building,
        Floor,
        Space,
        All
    }
}
