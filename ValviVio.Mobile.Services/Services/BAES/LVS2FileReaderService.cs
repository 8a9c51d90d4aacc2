using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ValviVio.Mobile.Services.Services.FileExplorer;
using CsvHelper;

namespace ValviVio.Mobile.Services.Services.BAES
{
    public class LVS2FileReaderService : ILVS2FileReaderService
    {
        /// <summary>
        /// Returns an empty list when the file has no stream, so callers never receive null for
        /// that case.
        /// </summary>
        public List<BAESAdressingItemModel> GetBAESAdressingItemsFromFile(IFileDataAbstraction fileData)
        {
            using (var stream = fileData.GetStream())
            {
                if (stream == null)
                {
                    return new List<BAESAdressingItemModel>();
                }

                using (var reader = new StreamReader(stream, Encoding.GetEncoding("UTF-8")))
                using (var csv = new CsvReader(reader))
                {
                    // Files use ';' as separator, not the CsvHelper default ','.
                    csv.Configuration.Delimiter = ";";
                   
                    // Since a LVS2 file may not be synchronized with the last version of the package XML file, 
                    // we should not stop importing if a field is missing
                    // It just mean that our XML files are not up to date with the last version of the LVS2 specifications
                    csv.Configuration.MissingFieldFound = null;

                    // The map must be registered before GetRecords, or headers would be matched by
                    // property name instead.
                    csv.Configuration.RegisterClassMap<BAESAddressingItemMap>();

                    // ToList forces the lazy enumeration here, while the reader and stream are
                    // still open.
                    return csv.GetRecords<BAESAdressingItemModel>().ToList();
                }
            }
        }
    }
}
