using System;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using Newtonsoft.Json.Linq;

namespace ValviVio.Mobile.Services.Models.JsonConverter
{
    public class ProductJsonConverter : CustomJsonConverter<Product>
    {
        protected override Product Create(Type objectType, JObject jsonObject)
        {
            // Matches the full "$type" string, so renaming a class or assembly breaks existing
            // JSON; a missing "$type" throws here.
            switch (jsonObject["$type"].ToString())
            {
                case "ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo.NitooProduct, ValviVio.Mobile.Services":
                    return new EquipmentConfiguration.Nitoo.NitooProduct();
                case "ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP.CPProduct, ValviVio.Mobile.Services":
                    return new EquipmentConfiguration.CP.CPProduct();
                case "ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc.NfcProduct, ValviVio.Mobile.Services":
                    return new EquipmentConfiguration.Nfc.NfcProduct();
            }
            // Unknown types return null, which makes Populate in the base converter fail.
            return null;
        }
    }
}
