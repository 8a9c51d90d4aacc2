/*
 * Asynchronously builds an upload configuration service for an application key, with bulk upload
 * mode on or off.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Core.Services.UploadConfigurationServices
{
    public interface IUploadConfigurationServiceFactory
    {
        Task<IUploadConfigurationService> Make(ApplicationKey applicationKey, bool isBulkUploadMode);
    }
}
