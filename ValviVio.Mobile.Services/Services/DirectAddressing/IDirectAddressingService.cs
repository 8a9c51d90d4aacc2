/*
 * Declares direct addressing commands in an old-generation and a new-generation form, each with
 * interrogation, attribution and erase, plus a read-only list of old-generation blocks held as
 * strings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.CustomExceptions;
using Xamarin.Forms;

namespace ValviVio.Mobile.Services.Services.DirectAddressing
{
    public interface IDirectAddressingService
    {
        List<string> OldGenerationsBlocks { get; }

        Task<bool> SendInterrogationOldGeneration(short blocAdress);  
        Task<bool> SendAttributionOldGeneration(short blocAdress);
        /// <summary>
        /// blocAdress defaults to 0x00 when omitted.
        /// </summary>
        Task<bool> SendEraseOldGeneration(short blocAdress = 0x00);

        /// <summary>
        /// Takes no address and returns a short rather than a bool.
        /// </summary>
        Task<short> SendInterrogationNewGeneration();
        Task<bool> SendAttributionNewGeneration(short blocAdress);
        Task<bool> SendEraseNewGeneration();
    }
}
