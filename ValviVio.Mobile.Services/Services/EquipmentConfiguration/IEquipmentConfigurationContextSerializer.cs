/*
 * Declares conversion between a ContextSerialization and a string: Serialize also takes a
 * ProductSettingsContext, Deserialize returns only the ContextSerialization, and GetAsString turns
 * a FileInfo into a string.
 */
using System.IO;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Serialization;

namespace ValviVio.Mobile.Services.Services.EquipmentConfiguration
{
    public interface IEquipmentConfigurationContextSerializer
    {
        
        string Serialize(ContextSerialization context, ProductSettingsContext productDisplay);

        ContextSerialization Deserialize(string serializedContext);

        string GetAsString(FileInfo fi);
    }
}
