/*
 * Declares IR power control: set a power level, step it up, retrieve it, and keep the last level
 * in LastIrPower.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.CustomExceptions;
using Xamarin.Forms;
using Models = ValviVio.Mobile.Services.Models;

namespace ValviVio.Mobile.Services.Services.Ble
{
    public interface IIrPowerService
    {
        IRPower LastIrPower { get; set; }        

        /// <summary>
        /// saveIRPower defaults to true, so callers that omit it request the saving variant.
        /// </summary>
        Task SetIRPower(IRPower power, bool saveIRPower = true);
       
        Task UpIRPower();

        Task RetrieveIRPower();
    }
}
