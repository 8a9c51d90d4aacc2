using System;
using System.Diagnostics.Contracts;

namespace ValviVio.Mobile.Services.Services.BAES
{
    /// <summary>
    /// One row of an addressing list; Interface has no column mapping, so CSV import leaves it
    /// null.
    /// </summary>
    public class BAESAdressingItemModel
    {
        public short Adresse { get; set; }
        public string Zone { get; set; }
        public string Numero { get; set; }
        public string Reference { get; set; }
        public string Interface { get; set; }
        public string Information { get; set; }
        public bool IsAddressed { get; set; }
        public DateTime? LastUpdate { get; set; }

    }
}
