/*
 * Contract that returns a translated string for a given resource key.
 */
namespace ValviVio.Mobile.Services.Services
{
    public interface IResourceService
    {
        string GetTranslationFromKey(string key);
    }
}
