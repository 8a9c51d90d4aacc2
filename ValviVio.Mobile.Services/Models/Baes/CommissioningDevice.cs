/*
 * Plain data holder of string identifiers, primary and secondary keys, a host name, a plant id and
 * a device name, all settable.
 */
namespace ValviVio.Mobile.Services.Models.Baes
{
    public class CommissioningDevice
    {
        public string DeviceId { get; set; }

        public string PrimaryKey { get; set; }

        public string SecondaryKey { get; set; }

        public string HostName { get; set; }

        public string PlantId { get; set; }

        public string DeviceName { get; set; }
    }
}
