using System;
using System.Globalization;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;

namespace ValviVio.Mobile.Services.Services.BAES
{
    /// <summary>
    /// This solves the Globalization issue when importing DateTime
    /// See https://joshclose.github.io/CsvHelper/examples/conversion/default-type-converter
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class UniversalDateTimeConverter<T> : DefaultTypeConverter
    {
        /// <summary>
        /// Empty or unparseable text yields null instead of throwing, so a bad date never stops the
        /// import.
        /// </summary>
        public override object ConvertFromString(string text, CsvHelper.IReaderRow row, MemberMapData memberMapData)
        {
            if (String.IsNullOrEmpty(text))
                return null;

            // RoundtripKind keeps the offset or 'Z' kind from the text; a null provider uses the
            // current culture for other formats.
            if (!DateTime.TryParse(text, null, DateTimeStyles.RoundtripKind, out DateTime temp))
            {
                return null;
            }

            return temp;
        }

        /// <summary>
        /// Writes ISO 8601 round-trip form, e.g. 2020-01-31T08:00:00.0000000Z, which
        /// ConvertFromString reads back.
        /// </summary>
        public override string ConvertToString(object value, CsvHelper.IWriterRow row, MemberMapData memberMapData)
        {
            if (value == null || !(value is DateTime?))
                return null;

            DateTime? vTemp = (DateTime?)value;
            if (!vTemp.HasValue)
                return null;
            return vTemp.GetValueOrDefault().ToString("o"); // ISO 8601 Date Format + Time
        }
    }
}
