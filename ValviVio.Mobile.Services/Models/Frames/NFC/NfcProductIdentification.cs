/*
 * A plain holder of text fields for a product's identification; it does no parsing or validation.
 */
namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class NfcProductIdentification
    {
        public string ProductId { get; set; }
        public string Reference { get; set; }
        public string MacAdress { get; set; }
        public string SoftwareVersion { get; set; }
        public string EtatTechnique { get; set; }
        public string DateConception { get; set; }
    }
}
