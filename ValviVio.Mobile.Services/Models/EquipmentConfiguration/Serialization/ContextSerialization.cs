/*
 * Data for saving a product context: application key, reference, software version, an optional
 * variant code, a MAC address, a string-keyed value map and an NFC memory snapshot.
 */
using System.Net.Http.Headers;
using System.Xml.Serialization;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using System.Collections.Generic;


namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Serialization
{
    public class ContextSerialization
    {
        /// <summary>
        /// Gives an instance with every property at its default, null for all reference and
        /// nullable members.
        /// </summary>
        public ContextSerialization()
        {
        }

        /// <summary>
        /// Leaves MacAdress, Values, NfcContext and NitooVariantCode null. The constructor below
        /// runs this one first and then sets the variant code.
        /// </summary>
        public ContextSerialization(
                ApplicationKey app,
                string reference,
                string softwardeVersion)
        {
            ApplicationKey = app;
            Reference = reference;
            SoftwareVersion = softwardeVersion;
        }

        public ContextSerialization(
                ApplicationKey app,
                string reference,
                string softwardeVersion,
                byte nitooVariantCode) : this(app, reference, softwardeVersion)
        {
            NitooVariantCode = nitooVariantCode;
        }

        public string Reference { get; set; }

        public string MacAdress { get; set; }
        
        public string SoftwareVersion { get; set; }

        public ApplicationKey ApplicationKey { get; set; }

        /// <summary>
        /// Nullable, so contexts built without a variant code keep null instead of 0.
        /// </summary>
        public byte? NitooVariantCode { get; set; }

        public Dictionary<string,string> Values { get; set; }

        public SerializableNfcContext NfcContext { get; set; }
    }
}
