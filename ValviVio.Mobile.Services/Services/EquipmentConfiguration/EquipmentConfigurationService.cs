/*
 * Holds the product currently being configured and a second product loaded for comparison, and
 * builds their settings trees from XML definitions plus stored or freshly read values.
 * SetUpProduct and SetupProduct record the product's identity (application key, reference,
 * software version). SetUpProductFromXmlFile then uses that identity to ask the XML parser service
 * for a definition and wraps it in a new ProductSettings. TryReadValue decodes one raw value
 * according to the parameter's data type string, and TryReadAndAffectValue spreads it over every
 * matching parameter of the display tree. Change counting compares ApplicativeConfigurationProduct
 * against ConfigurationProduct, so both trees must exist first, for example after
 * CloneConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.Frames.NFC;
using ValviVio.Mobile.Services.Helpers;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Serialization;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using ValviVio.Mobile.Services.Services.TimeScheduler;
using ValviVio.Mobile.Services.Services.User;
using ValviVio.Mobile.Services.Services.XMLParserService;
using CsvHelper;
using Plugin.BluetoothLE;

namespace ValviVio.Mobile.Services.Services.EquipmentConfiguration
{
    public class EquipmentConfigurationService : IEquipmentConfigurationService
    {
        private readonly IXmlParserService _xmlParserService;
        private readonly IResourceService _resourceService;
        private readonly IEquipmentConfigurationContextSerializer _serializer;
        private readonly ITimeSchedulerService _timeSchedulerService;
        private readonly IUserService _userService;
        /// <summary>
        /// Set only through SetUpNFCIdentification and read by GetIdentificationValue, so an
        /// identification must be stored before any ID, DC or ET lookup.
        /// </summary>
        private NfcProductIdentification _identificationNFC;
        
        public EquipmentConfigurationService(IResourceService resourceService,
            IXmlParserService xmlParserService,
            IEquipmentConfigurationContextSerializer serializer,
            ITimeSchedulerService timeSchedulerService, IUserService userService)
        {
            _xmlParserService = xmlParserService;
            _resourceService = resourceService;
            _serializer = serializer;
            _timeSchedulerService = timeSchedulerService;
            _userService = userService;
        }

        /// <summary>
        /// Unlike the other identity properties this one has a public setter. It selects the DocRef
        /// branch, the enumeration decoding in TryReadValue, the NFC shortcut in
        /// GetProductDesignation and the definition that the XML parser returns.
        /// </summary>
        public ApplicationKey CurrentApplicationKey { get; set; }
        
        public ApplicationKey ComparedApplicationKey { get; private set; }

        public string CurrentProductReference { get; private set; }

        public string CurrentProductMacAdress { get; private set; }

        public string CurrentProductSoftwareVersion { get; private set; }

        public string CurrentProductId { get; private set; }

        public string CurrentNFCProductUiid { get; set; }

        public string ComparedProductReference { get; private set; }

        public string ComparedProductSoftwareVersion { get; private set; }

        public ProductSettingsContext ProductSettings { get; set; }

        public ProductSettingsContext ComparedProductSettings { get; set; }

        public List<LanguageItem> LanguageSettings { get; set; }

        public ProductSettingsContext SaveAsContext { get; set; }

        public bool IsFromFactoryMode { get; set; }

        public bool IsMacro { get; set; }

        public byte? CurrentNitooVariantCode { get; private set; }

        /// <summary>
        /// The two IR Nitoo keys map the stored reference through NitooReferenceHelper, NFC returns
        /// it unchanged, and every other key yields an empty string.
        /// </summary>
        public string DocRef
        {
            get
            {
                var rsp = string.Empty;
                switch (CurrentApplicationKey)
                {
                    case ApplicationKey.IrNitoo:
                    case ApplicationKey.IrNitooStd:
                        rsp = NitooReferenceHelper.GetReference(CurrentProductReference);
                        break;
                    case ApplicationKey.Nfc:
                        rsp = CurrentProductReference;
                        break;                    
                }

                return rsp;
            }
        } 
        
        public void SetUpProduct(ApplicationKey applicationKey,
            string macAdress, 
            string reference, 
            ProductSettingsContext product = null, 
            string softwareVersion = null,
            string productId = null,
            byte? nitooVariantCode = null
            )
        {
            // Every identity field is overwritten, so an omitted optional argument resets its
            // property to null; for example, a call without nitooVariantCode clears any earlier
            // CurrentNitooVariantCode.
            CurrentProductSoftwareVersion = softwareVersion;
            CurrentApplicationKey = applicationKey;
            CurrentProductReference = reference;
            CurrentProductMacAdress = macAdress;
            CurrentProductId = productId;
            CurrentNitooVariantCode = nitooVariantCode;
            ProductSettings = product;
            // When a product is given, its ConfigurationProduct is rebuilt from
            // ApplicativeConfigurationProduct, giving the change count in FindAllModifiedValues a
            // baseline to compare edits against.
            if (product != null)
                product.ConfigurationProduct = ProductHelper.CloneAccordingToTheType(product.ApplicativeConfigurationProduct);
        }

        public void SetupProduct(FileInfo file)
        {
            var fileStr = _serializer.GetAsString(file);
            var values = _serializer.Deserialize(fileStr);
            // Cleared at each load so that only a ".mclu" file, handled further down, leaves the
            // service in macro mode.
            IsMacro = false;
            // The identity must be stored before SetUpProductFromXmlFile runs, because that method
            // looks up the definition by key, reference and version. Calling SetUpProduct without
            // a product leaves ProductSettings null until that rebuild.
            SetUpProduct(values.ApplicationKey, values.MacAdress, values.Reference, softwareVersion: values.SoftwareVersion);
            if (values.ApplicationKey == ApplicationKey.Nfc)
            {
                // For NFC files the identification cluster is rebuilt from its raw content and
                // starting block, and its fields become the identification used by
                // GetIdentificationValue.
                values.NfcContext.Clusters.TryGetValue(ClusterType.Identification, out var cluster);
                var cl = ClusterFactory.Make(ClusterType.Identification, cluster.RawContent, cluster.StartingBlock) as IdentificationCluster;
                var nfcIdentification = new NfcProductIdentification
                {
                    ProductId = cl.ProductId,
                    Reference = cl.Reference,
                    MacAdress = cl.MacAdress,
                    SoftwareVersion = cl.SoftwareVersion,
                    EtatTechnique = cl.EtatTechnique,
                    DateConception = cl.DateConception
                };
                SetUpNFCIdentification(nfcIdentification);
            }
            
            /// <summary>
            /// Nous ignorons le cas où le fichier ne possède pas de CV,
            /// c'est à dire on considérera que ce cas n'existe pas.
            /// </summary>
            if (values.NitooVariantCode != null)
                CurrentNitooVariantCode = values.NitooVariantCode;
        
            SetUpProductFromXmlFile();

            // string.Equals is ordinal and case-sensitive here, so only the exact lowercase
            // ".mclu" extension switches to macro mode. Its display entries are filtered by the
            // file's values before those values are applied.
            if (file != null && file.Extension.Equals(".mclu"))
            {
                IsMacro = true;
                ProductHelper.RemoveInDisplay(ProductSettings.ConfigurationProduct, values.Values);
            }

            // Values land only in ConfigurationProduct; ApplicativeConfigurationProduct stays
            // unset until CloneConfiguration or SetUpProduct with a product provides it.
            ProductHelper.SetDataFromValues(ProductSettings.ConfigurationProduct, values.Values);
        }

        /// <summary>
        /// Fills only the Compared* properties and ComparedProductSettings, so the current
        /// product's identity and settings are left as they were.
        /// </summary>
        public void SetupComparedProduct(FileInfo file)
        {
            var fileStr = _serializer.GetAsString(file);
            var values = _serializer.Deserialize(fileStr);
            ComparedProductSoftwareVersion = values.SoftwareVersion;
            ComparedApplicationKey = values.ApplicationKey;
            ComparedProductReference = values.Reference;
            SetUpComparedProductFromXmlFile();
            // Both properties of ComparedProductSettings hold the same object, so values written
            // through ApplicativeConfigurationProduct also appear through ConfigurationProduct.
            ProductHelper.SetDataFromValues(ComparedProductSettings.ApplicativeConfigurationProduct, values.Values);
        }

        /// <summary>
        /// Runs synchronously and replaces ProductSettings on every call, discarding values applied
        /// earlier; the result is returned as an already completed task.
        /// </summary>
        public Task<ProductSettingsContext> GetEquipmentConfigurationAsync()
        {
            SetUpProductFromXmlFile();
            return Task.FromResult(ProductSettings);
        }

        /// <summary>
        /// Bulk mode counts every settable parameter of main and secondary titles whether changed
        /// or not, with commands excluded. Otherwise only parameters and commands whose value
        /// differs from ConfigurationProduct are counted. The out list is the same instance whose
        /// Count is returned.
        /// </summary>
        public int GetCountChange(out List<Parameter> parameters, bool isBulkMode = false)
        {
            if (isBulkMode)
                return AggregateAllParameters(out parameters).Count;
            return FindAllModifiedValues(out parameters).Count;
        }

        public string GetTradForKey(string key, string language)
        {
            try
            {
                // Returns the text of the first item whose Name equals key. If no item matches,
                // Find returns null and the dereference throws, as it does when LanguageSettings
                // is null; both cases end in the fallback text below.
                return LanguageSettings.Find(d => d.Name.Equals(key)).InternationalizedText;
            }
            catch (Exception e)
            {
                Console.WriteLine("Item not translate in xml file");
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("key",key);
                dict.Add("language",language);
                return "NotTranslate";
            }
        }

        public void CloneConfiguration()
        {
            // Makes the edited tree a copy of the current configuration; FindAllModifiedValues and
            // AggregateAllParameters read ApplicativeConfigurationProduct and need it to exist.
            ProductSettings.ApplicativeConfigurationProduct = ProductHelper.CloneAccordingToTheType(ProductSettings.ConfigurationProduct);
        }

        public bool TryReadValue(ProductParameter param, IReadableByteContent readable, out string strValue)
        {
            short shortvalue; // 16 bits

            // CP params (NFC) can be different bits positions in clusters
            var index = 0;
            var length = 0;
            if(param is CPParameter)
            {
                int.TryParse((param as CPParameter).BitOffset, out index);
                int.TryParse((param as CPParameter).BitWidth, out length);
            }
            
            int intValue; // 24 bits or 32 bits
            float floatValue; // 16 bits or 32 bits or 64 bits
            byte byteValue; // 8 bits
            ushort ushortValue; // unsigned int (16 bits)
            uint uintValue; // unsigned int (24 bits or 32 bits)

            // The data type string picks the reader and width. The float branch returns the read's
            // own result, the other known types return true once a string is produced, and an
            // unknown type falls through to the empty result at the end.
            switch (param.DataType)
            {
                case "DT_1_bit_switch":
                case "DT_1_bit_boolean":
                case "DT_1_bit_enable":
                case "DT_1_bit_ramp":
                case "DT_1_bit_alarm":
                case "DT_1_bit_binaryValue":
                case "DT_1_bit_step":
                case "DT_1_bit_upDown":
                case "DT_1_bit_openClose":
                case "DT_1_bit_start":
                case "DT_1_bit_state":
                case "DT_1_bit_reset":
                case "DT_1_bit_occupancy":
                case "DT_dictionary":
                case "DT_signed_integer":
                case "DT_8_bit_signed_integer":
                case "DT_16_bit_signed_integer":
                case "DT_24_bit_signed_integer":
                case "DT_16_bit_float_integer":
                case "DT_Nitoo_Firmware":
                case "DT_battery_infos": 
                    readable.TryReadshort(out shortvalue, index);
                    strValue = shortvalue.ToString();
                    return true;

                case "DT_32_bit_signed_integer":
                    // IR payloads carry no 32-bit value and refuse it, so they keep the short read.
                    if (!readable.TryReadUInt(out uintValue, index))
                        goto case "DT_16_bit_signed_integer";
                    // The unsigned value is reinterpreted as signed, so 4294967295 (0xFFFFFFFF) is
                    // shown as -1.
                    intValue = (int)uintValue;
                    strValue = intValue.ToString();
                    return true;
                
                case "DT_16_bit_float":
                case "DT_32_bit_float":
                case "DT_64_bit_float":
                    var result = readable.TryReadFloat32(out floatValue, index);
                    // Invariant culture keeps the decimal point, so 1.5 is written "1.5" on every
                    // device locale rather than "1,5".
                    strValue = floatValue.ToString(CultureInfo.InvariantCulture);
                    return result;
                
                case "DT_dictionary_plus":
                    readable.TryReadEEpromValue(out byteValue, index);
                    strValue = byteValue.ToString();
                    return true;
                
                case "DT_switch":
                case "DT_2_bit_dictionary":
                case "DT_4_bit_dictionary":
                case "DT_8_bit_unsigned_integer":
                case "DT_8_bit_dictionary":
                case "DT_8_bit_bitmap":
                case "DT_24_bit_bitmap":
                case "DT_32_bit_bitmap":
                    readable.TryReadByte(out byteValue, index, length);
                    strValue = byteValue.ToString();
                    return true;
                
                case "DT_8_bit_percentage":
                    if (param is CPParameter)
                    {
                        (readable as CPPayload).TryReadScaledPercentage(out byteValue, index, length);
                        // For CP parameters the scaled percentage is clamped to Max when Max
                        // parses as an integer: with Max "100", a read of 120 gives "100" and a
                        // read of 80 gives "80".
                        if (int.TryParse(param.Max, out int s))
                        {
                            if (byteValue > s)
                                strValue = s.ToString();
                            else 
                                strValue = byteValue.ToString();
                        }
                        else
                            strValue = byteValue.ToString();
                    }
                    else
                    {
                        readable.TryReadByte(out byteValue, index, length);
                        strValue = byteValue.ToString();
                    }
                    return true;
                case "DT_2_bit_enumeration":
                case "DT_4_bit_enumeration":
                case "DT_8_bit_enumeration":
                    // NFC enumerations take their width from ClusterParameter.Length through
                    // int.Parse, which throws on a non-numeric string, while a non-numeric
                    // BitIndex falls back to 0. Other keys read a byte at the index with length 0.
                    if (CurrentApplicationKey.Equals(ApplicationKey.Nfc))
                    {
                        var cpParam = (ClusterParameter) param;
                        var l = int.Parse(cpParam.Length);
                        int.TryParse(cpParam.BitIndex, out int i);
                        readable.TryReadEnumValue(out byteValue, l, i);
                        strValue = byteValue.ToString();
                    }
                    else
                    {
                        readable.TryReadByte(out byteValue, index, 0);
                        strValue = byteValue.ToString();
                    }
                    return true;

                // When the content refuses a 32-bit read, the value is read as a 16-bit unsigned
                // value instead.
                case "DT_32_bit_process_time":
                    if (!readable.TryReadUInt(out uintValue, index))
                        goto case "DT_16_bit_process_time_mst";
                    strValue = uintValue.ToString();
                    return true;

                case "DT_16_bit_process_time_mst":
                case "DT_16_bit_bitmap":
                case "DT_32_bit_process_time_dhm":
                case "DT_32_bit_process_time_hms":
                case "DT_16_bit_unsigned_integer":
                case "DT_unsigned_integer":
                case "DT_sensor_status":
                    readable.TryReadUshort(out ushortValue, index);
                    strValue = ushortValue.ToString();
                    return true;
                
                case "DT_24_bit_unsigned_integer":
                case "DT_32_bit_unsigned_integer":
                case "DT_32_ip_V4_address":
                case "DT_64_bit_unsigned_integer":
                    readable.TryReadUInt(out uintValue, index);
                    strValue = uintValue.ToString();
                    return true;
                
                case "DT_ID":
                    readable.TryReadID(out strValue, index);
                    return true;

                case "DT_IDIEEE":
                    readable.TryReadString(out strValue, index);
                    return true;
                
                case "DT_x_bit_string":
                case "DT_code_sim":
                    readable.TryReadLongString(out strValue, index);
                    return true;

                case "DT_Nitoo_Firmware_Version":
                case "DT_CP_Firmware_Version":
                    readable.TryReadFirmwareVersion(out strValue);
                    return true;
                
                case "DT_time_scheduling":
                    // The raw time span is turned into a target time by the time scheduler
                    // service, and that time's string form becomes the value.
                    readable.TryReadTimeSpan(out var s2);
                    strValue = _timeSchedulerService.GetTargetTime(s2).ToString();
                    return true;

                case "DT_128_ip_V6_address":
                    readable.TryReadIPAddress(out strValue);
                    return true;
            }

            // No reader matched the data type, so the caller gets an empty string and false.
            strValue = string.Empty;
            return false;
        }

        public void TryReadAndAffectValue(ProductParameter param, IReadableByteContent readable)
        {
            // A failed read leaves every parameter untouched; a successful one is written into all
            // main and secondary titles.
            if (TryReadValue(param, readable, out string strValue))
                ComputeMainTitle(param, strValue);
        }
        
        public void AffectValues(Dictionary<string, string> values)
        {
            // The dictionary is applied to ConfigurationProduct only, so ProductSettings must
            // already be built.
            ProductHelper.SetDataFromValues(ProductSettings.ConfigurationProduct, values);
        }
        
        public void RemoveParameter(string parameterName)
        {
            ProductHelper.RemoveParameterFromName(ProductSettings.ConfigurationProduct, parameterName);
        }

        public async Task<string> GetProductDesignation()
        {
            // Builds the definition on first use; for NFC the reference itself is the designation,
            // and otherwise the ID_REFERENCE language text is used, or an empty string when that
            // item is missing.
            if (ProductSettings == null)
                await GetEquipmentConfigurationAsync();

            if (CurrentApplicationKey.Equals(ApplicationKey.Nfc))
                return CurrentProductReference;
            string designation = string.Empty;
            var item = ProductSettings.ConfigurationProduct.LanguageItems.Find(x => x.Name == "ID_REFERENCE");
            if (item != null)
                designation = item.InternationalizedText;
            
            return designation;
        }

        public bool IsNfcProductCompliant(NfcProductIdentification productIdentification)
        {
            // The references must match exactly. An identical software version is accepted at
            // once; any other version must appear among the versions the XML parser lists as
            // compatible with the current one. For example, current "1.2" accepts a device on
            // "1.1" only if "1.1" is in that list.
            if (productIdentification.Reference != CurrentProductReference)
                return false;

            if (productIdentification.SoftwareVersion == CurrentProductSoftwareVersion)
                return true;

            return _xmlParserService.GetCompatibleSoftwareVersions(ApplicationKey.Nfc, CurrentProductReference, CurrentProductSoftwareVersion)
                .Contains(productIdentification.SoftwareVersion);
        }

        public string GetSerializedConfiguration()
        {
            ContextSerialization context;
            
            // The variant code goes into the serialization context only when one is known; the
            // settings written are SaveAsContext, not ProductSettings.
            if (CurrentNitooVariantCode != null)
                context = new ContextSerialization(CurrentApplicationKey, CurrentProductReference,
                    CurrentProductSoftwareVersion, CurrentNitooVariantCode.Value);
            else
                context = new ContextSerialization(CurrentApplicationKey, CurrentProductReference,
                    CurrentProductSoftwareVersion);
            
            return _serializer.Serialize(context, SaveAsContext);
        }

        public void SetUpNFCIdentification(NfcProductIdentification identification)
        {
            _identificationNFC = identification;
        }

        /// <summary>
        /// Nous gérons les cas: ID, DC et ET pour obtenir la valeur de l'indentification.
        /// </summary>
        /// <returns></returns>
        public string GetIdentificationValue(Parameter parameter)
        {
            // Only the names ID, DC and ET map to identification fields; any other name returns an
            // empty string.
            switch (parameter.Name)
            {
                case "ID":
                    return _identificationNFC.ProductId;
                case "DC":
                    return _identificationNFC.DateConception;
                case "ET":
                    return _identificationNFC.EtatTechnique;
                
            }
            return string.Empty;
        }

        private void ComputeMainTitle(ProductParameter parameter, string value)
        {
            // Each main title is visited in order: its parameters, then all its secondary titles,
            // then its commands.
            foreach (var mt in ProductSettings.ConfigurationProduct.Display.MainTitles)
            {
                ComputeParameters(parameter, value, mt.Parameters);
                ComputeSecondaryTitle(parameter, value, mt);
                ComputeParameters(parameter, value, mt.Commands);
            }
        }

        private void ComputeSecondaryTitle(ProductParameter parameter, string value, MainTitle mainTitle)
        {
            foreach (var st in mainTitle.SecondaryTitles)
            {
                ComputeParameters(parameter, value, st.Parameters);
                ComputeParameters(parameter, value, st.Commands);
            }
        }

        private void ComputeParameters(ProductParameter productParameter,
            string value,
            List<Parameter> parameters)
        {
            foreach (var p in parameters)
            {
                // Identifier parameters are assembled from several reads, so a matching identifier
                // data type joins the new value with the parameter's existing value instead of
                // replacing it.
                if (productParameter.DataType.Equals(DataType.DT_ID.ToString()) && p.DataType.Equals(DataType.DT_ID) ||
                    productParameter.DataType.Equals(DataType.DT_IDIEEE.ToString()) && p.DataType.Equals(DataType.DT_IDIEEE))
                {
                    p.Value = ComputeDTID(p, value, productParameter);
                }

                // A name match runs after the identifier join and overwrites whatever that join
                // produced for the same parameter.
                if (p.Name == productParameter.Name)
                {
                    p.Value = value;                 
                }
            }
        }

        private string ComputeDTID(Parameter parameter, string value, ProductParameter nitooParameter)
        {
            // Names containing "1" or "3" append the new part after the existing value; others put
            // it in front. With existing "AB" and read "CD", a name such as "ID1" gives "ABCD" and
            // "ID2" gives "CDAB".
            if (nitooParameter.Name.Contains("1") || nitooParameter.Name.Contains("3"))
                return parameter.Value + value;
            return value + parameter.Value;
        }
        
        private List<Parameter> FindAllModifiedValues(out List<Parameter> parameters)
        {
            var list = new List<Parameter>();
            // Walks the edited tree and finds each counterpart in ConfigurationProduct by name at
            // every level: main title, secondary title, then parameter or command. Find takes the
            // first match, so duplicate names always compare against the first entry.
            ProductSettings.ApplicativeConfigurationProduct.Display.MainTitles.ForEach(mt =>
            {
                mt.Parameters.ForEach(mtp =>
                {
                    CheckAddToList(list, mtp,
                        ProductSettings.ConfigurationProduct.Display.MainTitles.Find(d => d.Name.Equals(mt.Name))
                            .Parameters.Find(d => d.Name.Equals(mtp.Name)));
                });
                
                mt.Commands.ForEach(mtp =>
                {
                    CheckAddToList(list, mtp,
                        ProductSettings.ConfigurationProduct.Display.MainTitles.Find(d => d.Name.Equals(mt.Name))
                            .Commands.Find(d => d.Name.Equals(mtp.Name)));
                });
                
                mt.SecondaryTitles.ForEach(st =>
                {
                    st.Parameters.ForEach(stp =>
                    {
                        CheckAddToList(list,
                            stp, ProductSettings.ConfigurationProduct.Display.MainTitles.Find(d => d.Name.Equals(mt.Name))
                                .SecondaryTitles.Find(d => d.Name.Equals(st.Name))
                                .Parameters.Find(d => d.Name.Equals(stp.Name)));
                    });
                    st.Commands.ForEach(stp =>
                    {
                        CheckAddToList(list,
                            stp, ProductSettings.ConfigurationProduct.Display.MainTitles.Find(d => d.Name.Equals(mt.Name))
                                .SecondaryTitles.Find(d => d.Name.Equals(st.Name))
                                .Commands.Find(d => d.Name.Equals(stp.Name)));
                    });
                });
            });
            parameters = list;
            return list;
        }

        private void CheckAddToList(List<Parameter> list, Parameter mtp, Parameter parameter)
        {
            // Time scheduling values that both parse as dates are compared by hour and minute with
            // one minute of tolerance, ignoring the date part.
            if (mtp.DataType.Equals(DataType.DT_time_scheduling) &&
                DateTime.TryParse(mtp.Value, out var firstDate) &&
                DateTime.TryParse(parameter.Value, out var secondDate))
            {
                // Examples: 10:05 against 10:06 is not a change, 10:05 against 10:07 is, and 10:59
                // against 11:00 is, because the hours differ.
                if (firstDate.Hour != secondDate.Hour || Math.Abs(firstDate.Minute - secondDate.Minute) > 1)
                {
                    list.Add(mtp);
                }
                return;
            }

            Console.WriteLine(mtp.Value);
            Console.WriteLine(mtp.Name);
            Console.WriteLine(parameter.Value);
            // Other values, and times that fail to parse, are compared as exact ordinal strings,
            // so "5" and "05" count as a change.
            if (!mtp.Value.Equals(parameter.Value))
            {
                list.Add(mtp);
            }
        }

        private List<Parameter> AggregateAllParameters(out List<Parameter> parameters)
        {
            var list = new List<Parameter>();
            // Only settable parameters of the edited tree are gathered; commands are left out at
            // both title levels.
            ProductSettings.ApplicativeConfigurationProduct.Display.MainTitles.ForEach(mt =>
            {
                list.AddRange(mt.Parameters.Where(p => p.Settable));
                mt.SecondaryTitles.ForEach(st =>
                {
                    list.AddRange(st.Parameters.Where(p => p.Settable));
                });
            });
            parameters = list;
            return list;
        }

        private void SetUpProductFromXmlFile()
        {
            // An empty version string is passed as null, which the parser receives the same way as
            // a missing version.
            var xmlFileProduct = _xmlParserService.CreatePoduct(CurrentApplicationKey, CurrentProductReference,
                                                                string.IsNullOrEmpty(CurrentProductSoftwareVersion) ? null : CurrentProductSoftwareVersion);

            if (xmlFileProduct != null)
            {
                // Expert visibility is applied before the definition's data is set, and only when
                // the parser returned a product.
                ProductHelper.DisplayExpert(xmlFileProduct, _userService.IsExpert);
            }
            if(xmlFileProduct != null)
            {
                ProductHelper.SetData(xmlFileProduct);
            }
            // ProductSettings is always replaced, even when the parser returned null, which drops
            // any ApplicativeConfigurationProduct held earlier. LanguageSettings becomes null in
            // that case.
            ProductSettings = new ProductSettingsContext
            {
                ConfigurationProduct = xmlFileProduct
            };
            LanguageSettings = xmlFileProduct?.LanguageItems;
        }

        private void SetUpComparedProductFromXmlFile()
        {
            var xmlFileProduct = _xmlParserService.CreatePoduct(ComparedApplicationKey,
                                                                ComparedProductReference,
                                                                string.IsNullOrEmpty(ComparedProductSoftwareVersion) ? null : ComparedProductSoftwareVersion);
            // Unlike the current product, no expert visibility step runs here, and both properties
            // end up pointing at the same product object.
            ProductHelper.SetData(xmlFileProduct);
            ComparedProductSettings = new ProductSettingsContext
            {
                ApplicativeConfigurationProduct = xmlFileProduct,
                ConfigurationProduct = xmlFileProduct
            };
        }
    }
}
