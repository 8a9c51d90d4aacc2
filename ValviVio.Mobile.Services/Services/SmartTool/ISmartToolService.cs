/*
 * Declares access to the SmartToolConfigurations and an XML version check that reports a bool;
 * isForced defaults to false.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums;

namespace ValviVio.Mobile.Services.Services.SmartTool
{
    public interface ISmartToolService
    {
        SmartToolConfigurations Configuration { get; set; }

        Task<bool> CheckXMLversion(bool isForced = false);
    }
}
