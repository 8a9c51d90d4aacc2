/*
 * Tracks and drives a DALI lighting installation over BLE: the public methods build DALI frames
 * through DaliFactory, send them with a timeout through the messaging service, and decode the
 * replies into the service's public properties. GetMasterCommunication starts a session by
 * scanning, identifying the product and setting the CurrentProduct flags; later calls read and
 * update that object, so it must run before SetAsSlave or SetAsMaster. Gear navigation and
 * include/exclude refresh CurrentNumGear, NbTotalGears, CurrentDaliLocation and the per-location
 * counts. Group membership moves through a 4-byte bit mask, one bit per group number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Dali;
using ValviVio.Mobile.Services.Enums.Dali;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;

namespace ValviVio.Mobile.Services.Services.Dali
{
    /// <summary>
    /// Classifies product reference strings by checking them against fixed lists, as used by
    /// GetMasterCommunication to fill the CurrentProduct flags.
    /// </summary>
    public static class DaliHelper
    {
        #region Static methods

        /// <summary>
        /// True for every reference except the two listed, so null, empty and non-DALI references
        /// also count as master.
        /// </summary>
        public static bool ReferenceIsMaster(string reference)
        {
            return reference != "010C" && reference != "010F";
        }

        #endregion

        private static List<string> _daliDevice = new List<string>()
        {
            "0109", "010A", "010B", "010C", "010D", "010E","010F", "0110"
        };
        
        /// <summary>
        /// Exact, case-sensitive match against the list above; null returns false.
        /// </summary>
        internal static bool ReferenceIsDali(string currentProductReference)
        {
            return _daliDevice.Contains(currentProductReference);
        }

        /// <summary>
        /// Subset of the DALI list; products whose reference is here are flagged as having only one
        /// zone.
        /// </summary>
        private static List<string> _daliDeviceCorridor = new List<string>()
        {
            "010D", "010E","010F", "0110"
        };
        
        internal static bool ReferenceIsOnlyOneZone(string currentProductReference)
        {
            return _daliDeviceCorridor.Contains(currentProductReference);
        }
    }
    
    /// <summary>
    /// Holds session state in its public properties, so one instance should serve one connected
    /// product at a time.
    /// </summary>
    public class DaliService : IDaliService
    {
        private readonly IEquipmentConfigurationService _equipmentConfigurationService;
        private readonly IBleMessagingService _bleMessagingService;

        /// <summary>
        /// Channel numbers for the three lighting zones; SendOn, SendOff and SendUnitDescription
        /// turn them into a payload channel byte of 240 plus the number.
        /// </summary>
        private readonly byte _windowsChannel = 1;
        private readonly byte _corridorChannel = 2;
        private readonly byte _boardChannel = 3;

        public DaliService(IBleMessagingService bleMessagingService, IEquipmentConfigurationService equipmentConfigurationService)
        {
            _equipmentConfigurationService = equipmentConfigurationService;
            _bleMessagingService = bleMessagingService;
        }

        #region Interface

        public DaliProduct CurrentProduct { get; set; }
        public List<int> CurrentGroups { get; set; }
        public int CountExclude { get; set; }
        public int CountWindow { get; set; }
        public int CountCorridor { get; set; }
        public int CountBlackboard { get; set; }
        public byte CurrentMasterShortAddress { get; set; }
        public byte CurrentMasterGroupAddress { get; set; }
        public int CurrentNumGear { get; set; }
        public int NbTotalGears { get; set; }
        public DaliLocation CurrentDaliLocation { get; set; }
        public ApplicationKey CurrentApplicationKey { get; set; }
        public string CurrentProductReference { get; set; }

        #region Install

        /// <summary>
        /// Creates the gear group, whose errors are swallowed, and then loads the first gear; the
        /// result is only that of GetNextGear.
        /// </summary>
        public async Task<bool> CreateInstallation()
        {
            await CreateGearGroup();
            return await GetNextGear();
        }


        /// <summary>
        /// Asks the device to move to the next control gear and reads its position and location
        /// from the reply; any failure, including the 5 s timeout, gives false.
        /// </summary>
        public async Task<bool> GetNextGear()
        {
            try
            {
                var responseMessage = await _bleMessagingService.SendMessageWithTimeOut(
                    DaliFactory.Create(DaliType.QueryNextControl), 5000);
                // A null reply or a non-Nitoo payload throws here and ends in the catch, so the
                // counts are left unchanged.
                SetInfosFromMessage(responseMessage);
                
                // Counts are refreshed after each move because the set of gears per location can
                // differ from what was cached.
                await GetCountForAllLocation();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same flow as GetNextGear, stepping backwards through the gears.
        /// </summary>
        public async Task<bool> GetPreviousGear()
        {
            try
            {
                var responseMessage =
                    await _bleMessagingService.SendMessageWithTimeOut(
                        DaliFactory.Create(DaliType.QueryPreviousControl), 5000);

                SetInfosFromMessage(responseMessage);

                await GetCountForAllLocation();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Setting

        /// <summary>
        /// Returns the product designation, or an empty string if any step fails; counts and
        /// CurrentProduct are reset first, so a failed call still leaves zero counts and a fresh
        /// product with default flags.
        /// </summary>
        public async Task<string> GetMasterCommunication()
        {
            CurrentProduct = new DaliProduct();
            CountBlackboard = 0;
            CountCorridor = 0;
            CountExclude = 0;
            CountWindow = 0;
            var designation = string.Empty;
            
            try
            {
                // A scan reply that is not a ScanMediaMessage makes the casts yield null, and the
                // next member access throws into the catch.
                var scanResponse = await _bleMessagingService.Scan();
                var scanResponseMessage = scanResponse as ScanMediaMessage;
                var scanResponsePayload = scanResponseMessage.Payload as ScanMediaPayload;
                
                CurrentApplicationKey = scanResponsePayload.Application;

                var result = await _bleMessagingService.RequestNitooReference(
                    (byte) scanResponsePayload.VariantCode);

                // The reference request may return null, in which case both reference and firmware
                // become null.
                CurrentProductReference = result?.Item1;
                string firmwareVersion = result?.Item2;

                // The firmware version is requested separately only when the reference reply did
                // not carry one.
                if (string.IsNullOrEmpty(firmwareVersion))
                {
                    firmwareVersion = await _bleMessagingService.RequestNitooFirmware();
                }

                   // The product is registered before asking for its designation, which that later
                   // call depends on.
                   _equipmentConfigurationService.SetUpProduct(CurrentApplicationKey,null, CurrentProductReference,null, firmwareVersion,null, scanResponsePayload.VariantCode);

                designation = await _equipmentConfigurationService.GetProductDesignation();
                CurrentProduct.IsDali = DaliHelper.ReferenceIsDali(CurrentProductReference);
                CurrentProduct.IsMaster = DaliHelper.ReferenceIsMaster(CurrentProductReference);
                CurrentProduct.IsOnlyOneZone = DaliHelper.ReferenceIsOnlyOneZone(CurrentProductReference);

                // Per-location counts are only read from a master.
                if (CurrentProduct.IsMaster)
                    await GetCountForAllLocation();
            }
            catch
            {
                // Any exception, including a failed scan, is reported as an empty designation
                // rather than rethrown.
                return string.Empty;
            }

            return designation;
        }

        /// <summary>
        /// Returns true whenever the send does not throw; the master flag is then true unless a
        /// Nitoo reply came back, so a null reply leaves the product marked as master.
        /// </summary>
        public async Task<bool> SetAsSlave()
        {
            try
            {
                var responseMessage =
                    await _bleMessagingService.SendMessageWithTimeOut(
                        DaliFactory.Create(DaliType.SetAsSlave), 5000);
                // A Nitoo reply is taken as acceptance of the slave role.
                CurrentProduct.IsMaster = responseMessage == null || !(responseMessage is NitooMessage);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tries to delete all gear; only if that times out does it try to delete all masters, and
        /// only if that also times out does it zero and re-read the counts and return true. A
        /// non-timeout exception from either delete gives false, and a successful delete returns
        /// true without refreshing counts.
        /// </summary>
        public async Task<bool> EraseDaliSystem()
        {
            try
            {
                try
                {
                    await _bleMessagingService.SendMessageWithTimeOut(
                        DaliFactory.Create(DaliType.DeleteAllGear), 1000);
                }
                catch (TimeoutException e)
                {
                    try
                    {
                        await _bleMessagingService.SendMessageWithTimeOut(
                            DaliFactory.Create(DaliType.DeleteAllMaster), 1000);
                    }
                    catch (TimeoutException e1)
                    {
                        try
                        {
                            // Counts are zeroed before re-reading so that a location whose query
                            // fails shows 0 instead of a stale value.
                            CountBlackboard = 0;
                            CountCorridor = 0;
                            CountExclude = 0;
                            CountWindow = 0;

                            await GetCountForAllLocation();
                        }
                        catch (Exception e2)
                        {
                        }

                        // Returns true even if the recount throws, since that error is swallowed
                        // just above.
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reports whether the product is now master: a Nitoo reply sets the flag, a null or other
        /// reply clears it, and an exception leaves the previous value.
        /// </summary>
        public async Task<bool> SetAsMaster()
        {
            try
            {
                var responseMessage =
                    await _bleMessagingService.SendMessageWithTimeOut(
                        DaliFactory.Create(DaliType.SetAsMaster),1000);
                CurrentProduct.IsMaster = responseMessage != null && responseMessage is NitooMessage;
            }
            catch (Exception e)
            {
            }

            return CurrentProduct.IsMaster;
        }

        /// <summary>
        /// Reads the group mask into CurrentGroups; on failure CurrentGroups stays an empty list
        /// and false is returned.
        /// </summary>
        public async Task<bool> AskGroups()
        {
            CurrentGroups = new List<int>();
            try
            {
                var responseMessage =
                    await _bleMessagingService.SendMessageWithTimeOut(
                        DaliFactory.Create(DaliType.QueryGroup), 1000);
                var responsePayload = responseMessage.Payload as NitooPayload;
                var data = responsePayload.GetDataBytes();

                // Each set bit becomes a group number, e.g. data {0x05, 0x01} gives groups 0, 2
                // and 8.
                CurrentGroups = DataToList(data);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the group number as the four bytes of BitConverter.GetBytes(int), in platform byte
        /// order, and succeeds when the send does not throw.
        /// </summary>
        public async Task<bool> ViewGroupMaster(int group)
        {
            try
            {
                // No reply content is checked here.
                var m = DaliFactory.Create(DaliType.ViewGroupMaster, BitConverter.GetBytes(group));
                await _bleMessagingService.SendMessageWithTimeOut(m, 1000);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the product from one group by sending that group's single-bit mask, then stores
        /// the groups the reply reports as remaining.
        /// </summary>
        public async Task<bool> ExcludeFromGroup(int v)
        {
            var groups = new List<int>();
            groups.Add(v);

            // For v = 10 this is {0x00, 0x04, 0x00, 0x00}.
            var data = ListToData(groups);

            try
            {
                var message = DaliFactory.Create(DaliType.ResetGroup, data);
                var responseMessage = await _bleMessagingService.SendMessageWithTimeOut(message, 1000);
                var responsePayload = responseMessage.Payload as NitooPayload;
                var responsedata = responsePayload.GetDataBytes();
                // CurrentGroups is only replaced on success, so a failure keeps the previous list.
                CurrentGroups = DataToList(responsedata);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// A reply means success; on timeout the groups are re-read instead, and the result of that
        /// query decides the return value.
        /// </summary>
        public async Task<bool> ExcludeFromAllGroups()
        {
            try
            {
                var responseMessage =
                    await _bleMessagingService.SendMessageWithTimeOut(
                        DaliFactory.Create(DaliType.ResetAllGroups),1000);
                return true;
            }
            catch (TimeoutException e)
            {
                // This also refreshes CurrentGroups, so after a timeout the caller sees the actual
                // remaining groups.
                return await AskGroups();
            }
            catch (Exception e)
            {
                return false;
            }
        }

        #endregion

        #region Slave

        /// <summary>
        /// Frees the sensor from its group, then reads the master's short address and group address
        /// from the first two reply bytes; true only when both are below 31.
        /// </summary>
        public async Task<bool> GetMasterAddress()
        {
            //Reset to free sensor from group
            await CreateSensorGroup();
            
            try
            {
                var responseMessage =
                    await _bleMessagingService.SendMessageWithTimeOut(
                        DaliFactory.Create(DaliType.QueryDeviceAddress), 1000);
                var responsePayload = responseMessage.Payload as NitooPayload;
                var data = responsePayload.GetDataBytes();
                    
                // A reply with fewer than two data bytes throws here and returns false.
                CurrentMasterShortAddress = data[0];
                CurrentMasterGroupAddress = data[1];
                return CurrentMasterShortAddress < 31 &&
                       CurrentMasterGroupAddress < 31;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the addresses stored by GetMasterAddress, which must run first; the payload is the
        /// 4-byte mask of the master group followed by the master short address and a zero byte.
        /// </summary>
        public async Task<bool> AssociateSlaveToMaster()
        {
            try
            {
                // Only the mask's bits for groups 0–31 are set, so a group address of 31 or more
                // goes into the last byte through a wider shift.
                var groups = ListToData(new List<int>() {CurrentMasterGroupAddress});
                var responseMessage =
                    await _bleMessagingService.SendMessageWithTimeOut(
                        DaliFactory.Create(DaliType.SetDeviceGroupNumber
                            , groups.Concat(new byte[] {CurrentMasterShortAddress, 0}).ToArray()), 1000);
                // Refreshes CurrentGroups; its own result is ignored and does not affect the
                // return value.
                await AskGroups();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        #endregion

        #region Optional

        /// <summary>
        /// Sends the include command with the location as the first byte; a failed or timed-out
        /// send is ignored and the next gear is loaded anyway.
        /// </summary>
        public async Task<bool> IncludeGear(DaliLocation location)
        {
            try
            {
                // A null reply makes ToString throw, which the empty catch swallows.
                Console.WriteLine((await _bleMessagingService.SendMessageWithTimeOut(
                    DaliFactory.Create(DaliType.IncludeGear, new byte[] {(byte) location, 0x00}),
                    5000)).ToString());
            }
            catch
            {
            }

            
            try
            {
                // GetNextGear catches its own exceptions, so this method returns true whenever it
                // gets here.
                await GetNextGear();

                
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Same flow as IncludeGear, with 0xff 0xff as payload in place of a location.
        /// </summary>
        public async Task<bool> ExcludeGear()
        {
            try
            {
                // Send errors are swallowed; only a failure of the gear refresh below could return
                // false.
                Console.WriteLine((await _bleMessagingService.SendMessageWithTimeOut(
                    DaliFactory.Create(DaliType.ExcludeGear, new byte[] {0xff, 0xff}),
                    5000)).ToString());
            }
            catch (Exception e)
            {
            }

            try
            {
                await GetNextGear();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each of these six wrappers switches one zone through SendOn or SendOff, which swallow
        /// all errors.
        /// </summary>
        public async Task SendOnToBlackboard()
        {
            await SendOn(_boardChannel);
        }

        public async Task SendOffToBlackboard()
        {
            await SendOff(_boardChannel);

        }
        
        public async Task SendOnToCorridor()
        {
            await SendOn(_corridorChannel);
        }

        public async Task SendOffToCorridor()
        {
            await SendOff(_corridorChannel);

        }
        
        public async Task SendOnToWindow()
        {
            await SendOn(_windowsChannel);
        }

        public async Task SendOffToWindow()
        {
            await SendOff(_windowsChannel);

        }

        /// <summary>
        /// Queries the three zones one after another, each waiting up to 8 s; the tuple order is
        /// windows, board, corridor, with 0xff for any zone that failed.
        /// </summary>
        public async Task<(byte, byte, byte)> RequestDescritption()
        {
            var infoWindows = await SendUnitDescription(_windowsChannel);
            var infoChannel = await SendUnitDescription(_boardChannel);
            var infoCorridor = await SendUnitDescription(_corridorChannel);

            return (infoWindows, infoChannel, infoCorridor);
        }


        /// <summary>
        /// Returns the last data byte of the unit description reply for a zone, or 0xff on any
        /// error or timeout.
        /// </summary>
        public async Task<byte> SendUnitDescription(byte location)
        {
            try
            {
                // The channel byte is 240 plus the zone number, e.g. 243 for the board channel.
                var message = DaliFactory.Create(DaliType.RequestUnitDescription);
                ((NitooPayload) message.Payload).Channel = BitConverter.GetBytes(240 + location)[0];

                var responseMessage = await _bleMessagingService.SendMessageWithTimeOut(message, 8000);

                var data = ((NitooPayload) responseMessage.Payload).GetDataBytes();
                // Last() throws on an empty payload, which also ends as 0xff.
                return data.Last();
            }
            catch (Exception e)
            {
                return 0xff;
            }
        }

        /// <summary>
        /// Starts and, in StopIdentify, stops group identification; the two differ only in the
        /// first payload byte (0x3c here, 0x00 there), and errors are swallowed.
        /// </summary>
        public async Task StartIdentify()
        {
            try
            {
                var message = DaliFactory.Create(DaliType.GroupIdentify, new byte[] {0x3c, 0x00});

                await _bleMessagingService.SendMessageWithTimeOut(message, 8000);
            }
            catch (Exception e)
            {
            }
        }

        public async Task StopIdentify()
        {
            try
            {
                var message = DaliFactory.Create(DaliType.GroupIdentify, new byte[] {0x00, 0x00});

                await _bleMessagingService.SendMessageWithTimeOut(message, 8000);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Sends a cancel-learning command; failures and timeouts are ignored.
        /// </summary>
        public async Task CancelLeraning()
        {
            try
            {
                var message = DaliFactory.Create(DaliType.CancelLearning);

                await _bleMessagingService.SendMessageWithTimeOut(message, 8000);
            }
            catch (Exception e)
            {
            }
        }
        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Three sequential queries of up to 5 s each; a failed query leaves that location's count
        /// unchanged.
        /// </summary>
        private async Task GetCountForAllLocation()
        {
            await GetNBOfGearInLocation(DaliLocation.Corridor);
            await GetNBOfGearInLocation(DaliLocation.Windows);
            await GetNBOfGearInLocation(DaliLocation.Blackboard);
        }

        /// <summary>
        /// Builds a raw Nitoo on-command for the zone channel, then asks for the unit description,
        /// whose result is discarded.
        /// </summary>
        private async Task SendOn(byte location)
        {
            try
            {
                var message = new NitooMessage();
                // The same 240-plus-zone channel encoding as SendUnitDescription.
                message.SetWrittingCommand(NitooPayload.FunctionCode.OnCommand);
                ((NitooPayload) message.Payload).Channel = BitConverter.GetBytes(240 + location)[0];

                await _bleMessagingService.SendMessageWithTimeOut(message, 5000);
                // If the on-command throws, this step is skipped by the catch.
                await SendUnitDescription(location);
            }
            catch (Exception e)
            {
            }
        }

        private async Task SendOff(byte location)
        {
            try
            {
                var message = new NitooMessage();
                message.SetWrittingCommand(NitooPayload.FunctionCode.OffCommand);
                ((NitooPayload) message.Payload).Channel = BitConverter.GetBytes(240 + location)[0];

                await _bleMessagingService.SendMessageWithTimeOut(message, 5000);
                await SendUnitDescription(location);
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Stores the gear count for one location in its count property; values 254 and 255 are
        /// read as 0, and WC or unknown locations are queried but not stored.
        /// </summary>
        private async Task GetNBOfGearInLocation(DaliLocation location)
        {
            try
            {
                var responseMessage =
                    await _bleMessagingService.SendMessageWithTimeOut(
                        DaliFactory.Create(DaliType.QueryNBOfGear, new byte[] {(byte) location, 0x00}), 5000);

                var responsePayload = responseMessage.Payload as NitooPayload;
                var data = responsePayload.GetDataBytes();
                // e.g. a first byte of 0x03 gives 3, 0xFE gives 0.
                int value = data[0] < 254 ? data[0]: 0;

                switch (location)
                {
                    case DaliLocation.WC:
                        break;
                    case DaliLocation.Blackboard:
                        CountBlackboard = value;
                        break;
                    case DaliLocation.Windows:
                        CountWindow = value;
                        break;
                    case DaliLocation.Corridor:
                        CountCorridor = value;
                        break;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Decodes a gear navigation reply: byte 0 is the current gear number, byte 1 the total,
        /// byte 2 the location; 254 and 255 in the first two map to 0.
        /// </summary>
        private void SetInfosFromMessage(Message responseMessage)
        {
            var responsePayload = responseMessage.Payload as NitooPayload;
            var data = responsePayload.GetDataBytes().ToArray();

            // A payload shorter than three bytes throws here, which callers turn into a false
            // result.
            CurrentNumGear = data[0] < 254 ? data[0] : 0;
            NbTotalGears = data[1] < 254 ? data[1] : 0;

            // The byte is parsed from its decimal string, which succeeds for any number even
            // without a matching named member, so the location is updated on every three-byte
            // reply.
            if (Enum.TryParse<DaliLocation>(data[2].ToString(), out DaliLocation location))
                CurrentDaliLocation = location;
        }

        /// <summary>
        /// Errors are swallowed so that GetMasterAddress continues to the address query.
        /// </summary>
        private async Task CreateSensorGroup()
        {
            try
            {
                var message = DaliFactory.Create(DaliType.CreateSensorGroup);
                await _bleMessagingService.SendMessageWithTimeOut(message, 8000);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Errors are swallowed so that CreateInstallation still loads the next gear.
        /// </summary>
        private async Task CreateGearGroup()
        {
            try
            {
                var message = DaliFactory.Create(DaliType.CreateGearGroup);
                await _bleMessagingService.SendMessageWithTimeOut(message, 8000);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Expands a bit mask into group numbers in ascending order: bit i of byte k becomes group
        /// i + 8k; an empty array gives an empty list.
        /// </summary>
        private List<int> DataToList(byte[] data)
        {
            var groups = new List<int>();

            int shift = 0;
            foreach (var b in data)
            {
                for (int i = 0; i <= 7; i++)
                {
                    // Checks all eight bits of each byte, least significant first.
                    if ((b & (1 << i)) != 0)
                        groups.Add(i + (shift * 8));
                }

                shift++;
            }

            return groups;
        }

        /// <summary>
        /// Packs group numbers into a 4-byte mask, the inverse of DataToList for groups 0–31.
        /// </summary>
        private byte[] ListToData(List<int> groups)
        {
            // Always four bytes, whatever the list length; an empty list gives all zero bytes.
            var data = new byte[4];

            foreach (var groupBit in groups)
            {
                // Takes the first byte of BitConverter.GetBytes, the low byte on little-endian
                // platforms; e.g. group 10 adds 1 << 2 = 4 to byte 1.
                if (groupBit < 8)
                    data[0] += BitConverter.GetBytes(1 << groupBit)[0];
                else if (groupBit < 16)
                    data[1] += BitConverter.GetBytes(1 << (groupBit - 8))[0];
                else if (groupBit < 24)
                    data[2] += BitConverter.GetBytes(1 << (groupBit - 16))[0];
                else
                    data[3] += BitConverter.GetBytes(1 << (groupBit - 24))[0];
            }

            return data;
        }

        #endregion
    }
}
