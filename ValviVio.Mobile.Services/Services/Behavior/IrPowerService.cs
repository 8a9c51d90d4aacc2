/*
 * Sends infrared power levels to the device through the BLE messaging service and remembers the
 * last level sent. SetIRPower is the only path to the device and rethrows on failure.
 * RetrieveIRPower and UpIRPower wrap it and swallow failures so that a running scan or test goes
 * on.
 */
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.CustomExceptions;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Services.Services.Ble
{
    public class IrPowerService : IIrPowerService
    {
        readonly IBleMessagingService _bleMessagingService;
        readonly IResourceService _resourceService;
        readonly string _warningMessage = "WarningNoResponse";


        

        public IrPowerService(IBleMessagingService bleMessagingService, IResourceService resourceService)
        {
            _bleMessagingService = bleMessagingService;
            _resourceService = resourceService;
        }

        #region Implementation
        /// <summary>
        /// Only SetIRPower writes this, after a send that did not throw and with saveIRPower true.
        /// UpIRPower never changes it.
        /// </summary>
        public IRPower LastIrPower { get; set; }

        public async Task RetrieveIRPower()
        {
            try
            {
                await SetIRPower(LastIrPower, true);
            }
            //Safe mode for not breaking the current scan
            catch
            {
                LogWarning();
            }
        }

        public async Task SetIRPower(IRPower power, bool saveIRPower = true)
        {
            try
            {
                // LastIrPower is set after this await, so a failed or timed-out send leaves the
                // previous level stored.
                await _bleMessagingService.SendMessageWithTimeOut(new IRPowerMessage(power),1500);
                if (saveIRPower)
                {
                    LastIrPower = power;
                }
            }
            //Throw for controls processing
            catch
            {
                LogWarning();
                throw;
            }
        }



        public async Task UpIRPower()
        {
            // The level toggles from the saved one: if High is stored, Normal is sent, and
            // otherwise High is sent. The result is not saved, so a second call sends the same
            // level again.
            IRPower power = IRPower.High;
            if (LastIrPower == IRPower.High)
            {
                power = IRPower.Normal;
            }
            
            //Safe mode for ensure that the test won't be stopped
            try
            {
                await SetIRPower(power, false);
            }
            catch
            {
                LogWarning();
            }
        }

        #endregion

        #region Private Methods



        private void LogWarning()
        {
        }

        #endregion
    }
}
