/*
 * Builds product models from pairs of XML files, a "view" file and an "eeprom" file, that the file
 * explorer finds for an application key and reference. When several candidates exist and a version
 * is given, it picks the file whose "reference" element carries a matching firmwareVersion
 * attribute; otherwise it uses the first file found. Each chosen file is deserialized with
 * XmlSerializer, decoded with the encoding declared in its XML header, or ISO-8859-1 when there is
 * none. The resulting product is held in _product and passed through ProductHelper.
 * GetCompatibleSoftwareVersions scans the same eeprom files to list the firmware versions they
 * declare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP;
using ValviVio.Mobile.Services.Services.FileExplorer;
using System.Xml;
using System.Text;
namespace ValviVio.Mobile.Services.Services.XMLParserService
{
    public class XmlParserService : IXmlParserService
    {
        private readonly IFileExplorerService _fileExplorerService;
        private FileInfo _xmlViewFile;
        private FileInfo _xmlEepromFile;
        private const string _viewKey = "view";
        private const string _eepromKey = "eeprom";
        private const string ReferenceTagName = "reference";
        private const string FirmwareAttributeName = "firmwareVersion";
        private Product _product;

        private Product Product => _product;

        public XmlParserService(IFileExplorerService fileExplorerService)
        {
            _fileExplorerService = fileExplorerService;
        }

        /// <summary>
        /// The view file supplies the product and the eeprom file supplies its configuration or
        /// Eeprom part. For a key other than IrNitoo, IrCP or Nfc, no file is deserialized, and
        /// _product keeps whatever an earlier call set, possibly null, before being handed to
        /// ProductHelper.
        /// </summary>
        public Product CreatePoduct(ApplicationKey applicationKey, string reference, string version = null)
        {
            GetRightXmls(applicationKey, reference, version);
            switch (applicationKey)
            {
                case ApplicationKey.IrNitoo:
                    _product = new NitooProduct();
                    var tmpNitooProduct = DeserializeFromStream<NitooProduct>(_xmlViewFile);
                    _product = tmpNitooProduct;
                    var tmpNitooConfigHolder = DeserializeFromStream<ConfigurationContainer>(_xmlEepromFile);
                    (_product as NitooProduct).Configuration = tmpNitooConfigHolder;
                    break;
                case ApplicationKey.IrCP:
                    _product = new CPProduct();
                    var tmpCpProduct = DeserializeFromStream<CPProduct>(_xmlViewFile);
                    _product = tmpCpProduct;
                    var tmpCPConfiguration = DeserializeFromStream<CPConfigurationContainer>(_xmlEepromFile);
                    (_product as CPProduct).Configuration = tmpCPConfiguration;
                    break;
                case ApplicationKey.Nfc:
                    _product = new NfcProduct();
                    _product = DeserializeFromStream<NfcProduct>(_xmlViewFile);
                    (_product as NfcProduct).Eeprom = DeserializeFromStream<Eeprom>(_xmlEepromFile);

                    break;
            }

            ProductHelper.SetAllParameters(Product);
            ProductHelper.CheckDoubleParameters(Product);
            return Product;
        }

        /// <summary>
        /// The list is rebuilt for each eeprom file and returned for the first file that declares
        /// the requested version. For example, file A lists 1.0 and 1.1, and file B lists 2.0.
        /// Asking for "2.0" returns [2.0], while asking for "3.0" returns the last file's [2.0].
        /// With no files found, the result is empty.
        /// </summary>
        public List<string> GetCompatibleSoftwareVersions(ApplicationKey applicationKey, string reference, string version)
        {
            var files = _fileExplorerService.SearchAllXMLFile(applicationKey.ToString().ToUpperInvariant(), reference, _eepromKey);
            var res = new List<string>();
            foreach (var file in files)
            {
                var matchVersion = false;
                res = new List<string>();
                var doc = new XmlDocument { XmlResolver = null };
                doc.Load(file.FullName);

                var xmlList = doc.GetElementsByTagName(ReferenceTagName);
                foreach (XmlElement xml in xmlList)
                {
                    var fwVersion = xml.Attributes.GetNamedItem(FirmwareAttributeName);
                    if (fwVersion != null)
                    {
                        res.Add(fwVersion.Value);
                        if (fwVersion.Value.Equals(version))
                        {
                            matchVersion = true;
                        }
                    }
                }

                if (matchVersion)
                {
                    return res;
                }
            }

            return res;
        }

        /// <summary>
        /// The eeprom file and the view file are selected independently, each by its own firmware
        /// version match.
        /// </summary>
        private void GetRightXmls(ApplicationKey applicationKey, string reference, string version)
        {
            var eepromFiles = _fileExplorerService.SearchAllXMLFile(applicationKey.ToString().ToUpperInvariant(), reference, _eepromKey);
            var viewFiles = _fileExplorerService.SearchAllXMLFile(applicationKey.ToString().ToUpperInvariant(), reference, _viewKey);
            _xmlEepromFile = GetFromList(eepromFiles, version);
            _xmlViewFile = GetFromList(viewFiles, version);
        }

        /// <summary>
        /// An empty list makes First throw InvalidOperationException. With a single file or a null
        /// version, the first file is used without being opened. Otherwise the first file with a
        /// matching firmwareVersion wins, and the first file remains the fallback when none match.
        /// </summary>
        private FileInfo GetFromList(List<FileInfo> list, string version)
        {
            var res = list.First();
            if (list.Count > 1 && version != null)
            {
                var found = false;
                foreach (var file in list)
                {
                    var doc = new XmlDocument { XmlResolver = null };
                    doc.Load(file.FullName);

                    var xmlList = doc.GetElementsByTagName(ReferenceTagName);
                    foreach (XmlElement xml in xmlList)
                    {
                        var fwVersion = xml.Attributes.GetNamedItem(FirmwareAttributeName);
                        if (fwVersion != null && fwVersion.Value.Equals(version))
                        {
                            res = file;
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// The file is read once to detect the encoding and opened again to deserialize it.
        /// Deserialization errors propagate to CreatePoduct's caller.
        /// </summary>
        private T DeserializeFromStream<T>(FileInfo fileInfo)
        {
            using (var reader = new StreamReader(fileInfo.OpenRead(), Encoding.GetEncoding(TryReadEncoding(fileInfo, "iso-8859-1"))))
            {
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// With fragment conformance, the first node read from a file that has an XML declaration
        /// is that declaration, so its "encoding" attribute can be read directly. A file without
        /// one, an empty file or any read error falls back to defaultEncoding.
        /// </summary>
        private string TryReadEncoding(FileInfo fileInfo, string defaultEncoding)
        {
            try
            {
                var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment };
                using (var reader = XmlReader.Create(fileInfo.FullName, settings))
                {
                    if (!reader.Read())
                    {
                        return defaultEncoding;
                    }
                    return reader.GetAttribute("encoding") ?? defaultEncoding;
                }
            }
            catch (Exception)
            {
                return defaultEncoding;
            }
        }
    }
}
