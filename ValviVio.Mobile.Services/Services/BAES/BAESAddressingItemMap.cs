using System;
using CsvHelper.Configuration;

namespace ValviVio.Mobile.Services.Services.BAES
{
    /// <summary>
    /// Maps the semicolon-separated addressing columns by header name, so column order in the file
    /// does not matter.
    /// </summary>
    public class BAESAddressingItemMap : ClassMap<BAESAdressingItemModel>
    {
        public BAESAddressingItemMap()
        {
            Map(m => m.Adresse).Name("ADRESSE");
            Map(m => m.Zone).Name("ZONE");
            Map(m => m.Numero).Name("NUMERO");
            Map(m => m.Reference).Name("REFERENCE");
            Map(m => m.Information).Name("INFORMATION");
            // Optional columns may be absent; the property then keeps its default (false, or null
            // for the date).
            Map(m => m.IsAddressed).Optional().Name("ISADDRESSED");
            Map(m => m.LastUpdate).TypeConverter<UniversalDateTimeConverter<DateTime?>>().Optional().Name("LASTUPDATE");
        }
    }
}
