/*
 * Declares platform-specific BLE operations: scanning, writing memory from a list of byte arrays,
 * and unpairing a given list of devices.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Models.Ble;

namespace ValviVio.Mobile.Services.Services.Ble.CustomBle
{
    public interface IBleSpecificService
    {
        Task Scan();

        Task<bool> WriteMemoryAsync(List<byte[]> byteList);

        void UnpairDevices(List<BleDevice> devices);
    }
}
