/*
 * Contract for gateway battery tracking: a timer, the last gateway Battery state, a numeric level,
 * an active flag, and request and start methods.
 */
using System.Threading.Tasks;
using System.Timers;

namespace ValviVio.Mobile.Services.Services.Battery
{
    public interface IBatteryService
    {
        Timer Timer { get; set; }

        ValviVio.Mobile.Services.Enums.Frames.Battery LastGatewayBatteryLevel { get; set; }
        double BatteryLevel { get; set; }
        bool IsActive { get; set; }

        Task RequestGatewayBatteryLevel();
        void StartBatteryService();
    }
}
