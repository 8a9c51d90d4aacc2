/*
 * Declares building a Product from an ApplicationKey, a reference and an optional version, and
 * listing compatible software versions for the same inputs.
 */
using System.Collections.Generic;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;

namespace ValviVio.Mobile.Services.Services.XMLParserService
{
    public interface IXmlParserService
    {
        /// <summary>
        /// version defaults to null here, while GetCompatibleSoftwareVersions requires it.
        /// </summary>
        Product CreatePoduct(ApplicationKey applicationKey, string reference, string version = null);

        List<string> GetCompatibleSoftwareVersions(ApplicationKey applicationKey, string reference, string version);
    }
}
