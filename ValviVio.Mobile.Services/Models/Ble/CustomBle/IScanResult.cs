/*
 * Contract for a scan result that exposes a settable Name string.
 */
namespace ValviVio.Mobile.Services.Models.Ble.CustomBle
{
    public interface IScanResult
    {
        string Name { get; set; }
    }
}
