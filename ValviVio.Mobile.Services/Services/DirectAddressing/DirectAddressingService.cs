/*
 * Sends block addressing commands to old- and new-generation products over BLE, and at
 * construction loads the old-generation block references from a semicolon-separated CSV file.
 * Old-generation commands are single OldGenerationAddressingMessage sends with a 500 ms timeout.
 * New-generation commands read and write one parameter built from the fixed read and write codes,
 * retrying writes and reads a set number of times. The list of references is built once, in the
 * constructor, and never reloaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.FileExplorer;
using CsvHelper;
using CsvHelper.Configuration;

namespace ValviVio.Mobile.Services.Services.DirectAddressing
{
    public class DirectAddressingService : IDirectAddressingService
    {
        #region Attributes

        #region NewGeneration

        /// <summary>
        /// Fixed codes from which _ngParameter builds the read and write commands for the block
        /// parameter.
        /// </summary>
        private const string NGWriteCode = "0xb903";
        private const string NGReadCode = "0x7901";
        /// <summary>
        /// Value written by SendEraseNewGeneration.
        /// </summary>
        private const short NGEraseValue = 1023;

        #endregion

        #region Common

        private readonly IBleMessagingService _bleMessagingService;
        private readonly IFileExplorerService _fileExplorerService;

        private Parameter _ngParameter = new Parameter
        {
            WriteCode = NGWriteCode,
            ReadCode = NGReadCode
        };

        private const string CSVFileName = "OldGenBlock.csv";

        #endregion

        #endregion

        /// <summary>
        /// Reads the CSV during construction, so a file that exists but cannot be parsed makes
        /// construction throw.
        /// </summary>
        public DirectAddressingService(IBleMessagingService bleMessagingService, IFileExplorerService fileExplorerService)
        {
            _bleMessagingService = bleMessagingService;
            _fileExplorerService = fileExplorerService;
            OldGenerationsBlocks = GetOldGenItems();
        }

        public List<string> OldGenerationsBlocks { get; }

        #region Interface

        #region OldGeneration

        /// <summary>
        /// Returns true whether or not the send throws or times out, so callers cannot tell the
        /// cases apart.
        /// </summary>
        public async Task<bool> SendInterrogationOldGeneration(short blocAdress)
        {
            OldGenerationAddressingMessage message =
                new OldGenerationAddressingMessage(blocAdress, DirectAddressingType.Interrogation);

            try
            {
                await this._bleMessagingService.SendMessageWithTimeOut(message, 500);
                return true;
            }
            catch (Exception e)
            {
                return true;
            }
        }

        /// <summary>
        /// Same single send as interrogation, with the attribution type; it also always returns
        /// true.
        /// </summary>
        public async Task<bool> SendAttributionOldGeneration(short blocAdress)
        {
            OldGenerationAddressingMessage message =
                new OldGenerationAddressingMessage(blocAdress, DirectAddressingType.Attribution);

            try
            {
                await this._bleMessagingService.SendMessageWithTimeOut(message, 500);
                return true;
            }
            catch (Exception e)
            {
                return true;
            }
        }

        /// <summary>
        /// The block address defaults to 0; like the other old-generation sends it always returns
        /// true.
        /// </summary>
        public async Task<bool> SendEraseOldGeneration(short blocAdress = 0)
        {
            OldGenerationAddressingMessage message =
                new OldGenerationAddressingMessage(blocAdress, DirectAddressingType.Erase);

            try
            {
                await this._bleMessagingService.SendMessageWithTimeOut(message, 500);
                return true;
            }
            catch (Exception e)
            {
                return true;
            }
        }

        #endregion

        #region NewGeneration

        /// <summary>
        /// Reads the block parameter and returns the short at offset 0 of its payload, or -1 if the
        /// request throws.
        /// </summary>
        public async Task<short> SendInterrogationNewGeneration()
        {
            NitooMessage nitooMessage;

            try
            {
                // A non-Nitoo payload makes the cast null and throws into the catch, giving -1.
                nitooMessage = await _bleMessagingService.RequestNitooParameter(_ngParameter.MakeReadCommand());

                (nitooMessage.Payload as NitooPayload).TryReadshort(out short bloc, 0);

                return bloc;
            }
            catch (Exception e)
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes the block address three times, ignoring write failures, then reads it back up to
        /// three times; the first successful read decides the result by comparing with the
        /// requested address.
        /// </summary>
        public async Task<bool> SendAttributionNewGeneration(short blocAdress)
        {
            var trying = 0;

            // The loop has no break, so all three writes are sent even when the first succeeds.
            while (trying < 3)
            {
                try
                {
                    await this._bleMessagingService.WriteNitooParameter(_ngParameter.MakeWriteCommand(), blocAdress);
                }
                catch (Exception e)
                {
                    Console.WriteLine("bloc trop lent");
                }
                finally
                {
                    trying++;
                }
            }

            trying = 0;

            while (trying < 3)
            {
                try
                {
                    var nitooMessage = await _bleMessagingService.RequestNitooParameter(_ngParameter.MakeReadCommand());

                    (nitooMessage.Payload as NitooPayload).TryReadshort(out var bloc, 0);

                    // A successful read that returns a different value ends the method with false
                    // without further retries.
                    return bloc == blocAdress;
                }
                catch (Exception e)
                {
                    Console.WriteLine("bloc trop lent");
                }
                finally
                {
                    trying++;
                }
            }

            // Reached only when all three read attempts threw.
            throw new TimeoutException("No Block");
        }

        /// <summary>
        /// Writes the erase value once, ignoring failure, then reads the parameter to confirm the
        /// product answers; the value read is not compared.
        /// </summary>
        public async Task<bool> SendEraseNewGeneration()
        {
            try
            {
                await this._bleMessagingService.WriteNitooParameter(_ngParameter.MakeWriteCommand(), NGEraseValue);
            }
            catch (Exception e)
            {
                Console.WriteLine("bloc trop lent");
            }

            try
            {
                await _bleMessagingService.RequestNitooParameter(_ngParameter.MakeReadCommand());
                return true;
            }
            catch (Exception e)
            {
                // A failed read is reported as a TimeoutException whatever the original error was.
                throw new TimeoutException("No Block");
            }
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Returns the Reference column of each CSV row in file order; if the file is not found the
        /// list is empty.
        /// </summary>
        private List<string> GetOldGenItems()
        {
            var oldBlocItemModels = new List<OldBlocItemModel>();

            var oldGenCsvFile = _fileExplorerService.SearchFileByName(CSVFileName);
            if (oldGenCsvFile != null)
            {
                using (var openFile = oldGenCsvFile.OpenRead())
                {
                    // Returns an empty list instead of reading when the opened stream is null.
                    if (openFile == null)
                    {
                        return new List<string>();
                    }

                    using (var reader = new StreamReader(openFile))
                    using (var csv = new CsvReader(reader))
                    {
                        // The file uses semicolons between fields, and columns are bound by header
                        // name through OldBlocItemMap.
                        csv.Configuration.Delimiter = ";";
                        csv.Configuration.RegisterClassMap<OldBlocItemMap>();
                        oldBlocItemModels = csv.GetRecords<OldBlocItemModel>().ToList();
                    }
                }
            }

            return oldBlocItemModels.Select(d => d.Reference).ToList();
        }

        #endregion
    }

    /// <summary>
    /// Binds each model property to the CSV column with the same header name.
    /// </summary>
    public class OldBlocItemMap : ClassMap<OldBlocItemModel>
    {
        public OldBlocItemMap()
        {
            Map(m => m.Reference, true).Name("Reference");
            Map(m => m.Fonction, true).Name("Fonction");
            Map(m => m.Test, true).Name("Test");
            Map(m => m.Gamme, true).Name("Gamme");
        }
    }

    public class OldBlocItemModel
    {
        public string Fonction { get; set; }
        public string Reference { get; set; }
        public string Test { get; set; }
        public string Gamme { get; set; }
    }
}
