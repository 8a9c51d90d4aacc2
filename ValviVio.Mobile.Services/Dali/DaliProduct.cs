using ValviVio.Mobile.Services.Enums.Dali;

namespace ValviVio.Mobile.Services.Dali
{
    /// <summary>
    /// Flags and location describing one DALI product.
    /// </summary>
    public class DaliProduct
    {
        public bool IsMaster { get; set; }

        public DaliLocation Location { get; set; }

        public bool IsDali { get; set; }

        public bool IsOnlyOneZone { get; set; }
    }
}
