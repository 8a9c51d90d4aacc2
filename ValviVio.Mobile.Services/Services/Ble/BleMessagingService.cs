/*
 * Sends request frames to a gateway over BLE and pairs each asynchronous reply with its request,
 * exposing typed reads and writes for Nitoo, CP, NFC, laser, luminosity, battery and version
 * messages. Every outgoing frame is stamped with a correlation id that cycles from 0 to 15, and an
 * unstarted task is registered under that id before the bytes are sent. When the BLE service
 * raises a received frame, the handler parses it, stores it under its id and starts the matching
 * task, which then returns the stored message. SendMessageWithTimeOut runs this exchange through
 * _messagingQueue and races the reply against a delay. Most public methods wrap it and turn
 * timeouts or wrong reply types into exceptions, nulls or ignored errors. NFC block reads can
 * expect several replies to one request, tracked through the shared _neededResponse and
 * _multipleResponse fields.
 */
using NS.Common.Xamarin.Forms.Services.Dialog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Helpers;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.CP;
using ValviVio.Mobile.Services.Models.Frames.Gateway;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using ValviVio.Mobile.Services.Services.Ble.Tools;
using Newtonsoft.Json;
using ValviVio.Mobile.Services.CustomExceptions;
using System.Text;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services.Storage;

namespace ValviVio.Mobile.Services.Services.Ble
{
    public class BleMessagingService : IBleMessagingService
    {
        private readonly IBleService _bleService;
        private readonly IDialogService _dialogService;
        private readonly IResourceService _resourceService;
        private readonly IStorageService _storageService;

        /// <summary>
        /// Exchanges started by SendMessageWithTimeOut go through this queue;
        /// WriteNitooParameterEeprom is the only sender that calls SendMessage without it.
        /// </summary>
        private readonly MonoProcessingTaskQueue _messagingQueue;

        /// <summary>
        /// Both BLE events are subscribed here, so replies reach GatewayResponseReceived for as
        /// long as this instance is alive.
        /// </summary>
        public BleMessagingService(IBleService bleService, IDialogService dialogService, IResourceService resourceService, IStorageService storageService)
        {
            _bleService = bleService;
            _dialogService = dialogService;
            _resourceService = resourceService;
            _storageService = storageService;
            _messagingQueue = new MonoProcessingTaskQueue();
            _bleService.OnMessageReceived += GatewayResponseReceived;
            _bleService.OnMessageSend += GatewayResponseSend;
        }

        /// <summary>
        /// Last correlation id handed out; null until the first send, so the first id is 0. Some
        /// NFC methods set it back to 0, after which the next id issued is 1.
        /// </summary>
        private byte? _correlationId;
        private readonly object _objectLock = new object();
        private readonly string _warningMessage = "WarningNoResponse";
        private readonly CpCorrelation _cpCorrelation = new CpCorrelation();

        /// <summary>
        /// Maps a correlation id to the unstarted task created for the request that used it; a
        /// newer request with the same id replaces the entry, and entries are not removed after a
        /// reply.
        /// </summary>
        private readonly ConcurrentDictionary<byte, Task<Message>> _asyncMessagingPool = new ConcurrentDictionary<byte, Task<Message>>();
        /// <summary>
        /// Latest parsed reply per correlation id; a pending task reads its result from here at the
        /// moment it is started.
        /// </summary>
        private readonly ConcurrentDictionary<byte, Message> _messagingPool = new ConcurrentDictionary<byte, Message>();
        /// <summary>
        /// Number of NFC replies expected for the current request; only a value above 1 makes the
        /// receive handler accumulate frames instead of completing on the first one.
        /// </summary>
        private int _neededResponse = 0;
        /// <summary>
        /// Collects NFC replies for a multi-block read; cleared at the start of every NFC request
        /// and by Scan.
        /// </summary>
        private List<NfcMessage> _multipleResponse = new List<NfcMessage>();


        #region Public methods

        /// <inheritdoc/>
        public async Task<ScanMediaMessage> Scan()
        {
            // Drops NFC replies left over from an earlier multi-block read before scanning.
            _multipleResponse.Clear();
            var response = await SendMessageWithTimeOut(new ScanMediaMessage(), 1500);
            if (response is ScanMediaMessage)
            {
                return response as ScanMediaMessage;
            }
            throw new ArgumentException("The Gateway response was not castable as a ScanMediaMessage.");
        }

        /// <inheritdoc/>
        public async Task<GatewayBatteryMessage> RequestGatewayBatteryLevel()
        {
            if (_bleService.IsConnected)
            {
                var batteryReponse = await SendMessageWithTimeOut(new GatewayBatteryMessage(), 1500);

                if (batteryReponse is GatewayBatteryMessage)
                {
                    return batteryReponse as GatewayBatteryMessage;
                }
                throw new ArgumentException("The Gateway response was not castable as a GatewayBatteryMessage.");
            }
            // Returns null instead of throwing when there is no BLE connection, so callers must
            // check for null.
            return null;
        }

        /// <inheritdoc/>
        public async Task<NitooMessage> RequestNitooParameter(NitooMessageParameter nitooMessageParameter)
        {
            var nitooMessage = new NitooMessage();
            nitooMessage.SetReadingCommand(nitooMessageParameter);
            // A missing or zero "TimerNitoo" value falls back to a 4000 ms reply timeout.
            _storageService.TryRead("TimerNitoo", out int temout);
            return await SendMessageWithTimeOut(nitooMessage, temout == 0 ? 4000 : temout).ContinueWith(t =>
            {
                // A timeout from SendMessageWithTimeOut arrives here as a faulted task, so callers
                // see ArgumentException both for a missing reply and for a reply of the wrong
                // type.
                if (t.IsFaulted)
                {
                    LogWarning();
                    throw new ArgumentException("There was no gateway response.");
                }
                else if(t.Result is NitooMessage)
                {
                    return t.Result as NitooMessage;
                }
                throw new ArgumentException("The Gateway response was not castable as a NitooMessage.");
            });
        }

        public async Task WriteNitooParameter(NitooMessageParameter nitooMessageParameter, ushort value)
        {
            // Only the sign interpretation changes, so 40000 is sent as -25536 and the device
            // receives the same 16-bit pattern.
            await WriteNitooParameter(nitooMessageParameter, ReinterpretAsShort(value));
        }

        public async Task<NitooMessage> ReadNitooParameterEepromForVerify(Parameter parameter)
        {
            await Task.Delay(200);

            // Expected EEPROM content; it is compared 4 bytes at a time against the device's
            // replies.
            var lengthToWrite = ParameterHelper.GetEepromValue(parameter);
            var eeprom = new List<NitooMessage>();
            try
            {
                // One read per 4-byte chunk: 10 expected bytes give i = 0, 1, 2, with the last
                // chunk only 2 bytes long.
                for (short i = 0; i * 4 < lengthToWrite.Length; i++)
                {
                    // The chunk index goes out as 2 bytes in the platform's byte order.
                    var indexToSend = BitConverter.GetBytes(i);
                    var sequenceFromXml = lengthToWrite.Skip(i * 4).Take(4).ToArray();
                    var message = new NitooMessage();
                    message.SetReadingCommandWithPayload(ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper.ParameterHelper.MakeReadCommand(parameter), indexToSend);
                    Console.WriteLine("Message " + i.ToString() + " sended");
                    await Task.Delay(200);
                    var mes= await SendMessageWithTimeOut(message, 10000);
                    if (mes is NitooMessage)
                    {
                        eeprom.Add(mes as NitooMessage);
                        var sequenceReceveid= (eeprom.Last().Payload as NitooPayload).GetBytes();
                        Console.WriteLine("Message " + i.ToString() + " receveid");
                        // The first chunk that differs from the expected bytes stops the check;
                        // this and every other failure, including timeouts, leaves the method as
                        // an ArgumentException wrapping the cause.
                        if (!sequenceReceveid.SequenceEqual(sequenceFromXml)) throw new NotReadableEepromException("Eeprom not be Verify");
                    }
                    else{
                        throw new NotReadableEepromException("Eeprom not be Verify");
                    }
                }   
            }
            catch (Exception e)
            {
                throw new ArgumentException("Can't write nitooParameter", e);
            }
            // Returns only the first chunk's reply; with empty expected content no reply is
            // collected and First throws InvalidOperationException.
            return eeprom.First();
        }

        public async Task<NitooMessage> ReadNitooParameterEeprom(NitooParameter parameter)
        {
            var nitooMessage = new NitooMessage();
            // Sends a 2-byte zero payload and waits only 400 ms for the reply, far less than
            // RequestNitooParameter allows.
            nitooMessage.SetReadingCommandWithPayload(NitooParameterHelper.MakeReadCommand(parameter), new byte[2]);
            
            return await SendMessageWithTimeOut(nitooMessage, 400).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    LogWarning();
                    throw new ArgumentException("There was no gateway response.");
                }
                else if (t.Result is NitooMessage)
                {
                    return t.Result as NitooMessage;
                }
                throw new ArgumentException("The Gateway response was not castable as a NitooMessage.");
            });
        }

        public async Task WriteNitooParameterEeprom(NitooMessageParameter nitooMessageParameter, byte[] value)
        {
            var eeprom = new List<NitooMessage>();
            try
            {
                // Every frame is built before any is sent: each payload is the 2-byte chunk index
                // followed by up to 4 data bytes, so 6 bytes give index 0 with bytes 0–3 and index
                // 1 with bytes 4–5.
                for (short i = 0; i * 4 < value.Length; i++)
                {
                    var indexToSend = BitConverter.GetBytes(i).Concat(value.Skip(i * 4).Take(4).ToArray());
                    var message = new NitooMessage();
                    message.SetWrittingCommandWithPayload(nitooMessageParameter, indexToSend.ToArray());
                    eeprom.Add(message);
                }
                for(int i = 0;i< eeprom.Count;i++)
                {
                       
                    try
                    {
                        // No reply is awaited and no timeout applies here; the 200 ms delay alone
                        // spaces the frames. Each send still registers a pending task under a
                        // fresh correlation id.
                        SendMessage(eeprom[i]);
                        await Task.Delay(200);
                    }
                    catch(Exception e)
                    {
                        throw new ArgumentException("Can't write nitooParameter", e);
                    }


                }
                
                
            }
            catch (Exception e)
            {
                throw new ArgumentException("Can't write nitooParameter", e);
            }
        }

        public async Task WriteNitooParameter(NitooMessageParameter nitooMessageParameter, short value)
        {
            try
            {
                var message = new NitooMessage();
                message.SetWritingCommandWithValue(nitooMessageParameter, value);
                // With only 200 ms allowed, a missing acknowledgement surfaces as an
                // ArgumentException wrapping the TimeoutException.
                await SendMessageWithTimeOut(message, 200);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Can't write nitooParameter", e);
            }
        }



        public async Task WriteNitooLongParameter(NitooMessageParameter nitooMessageParameter, byte[] value)
        {
            try
            {
                var message = new NitooMessage();
                // Unlike WriteNitooParameterEeprom, the whole payload goes out in a single frame
                // and its reply is awaited.
                message.SetWrittingCommandWithPayload(nitooMessageParameter, value);
                await SendMessageWithTimeOut(message, 200);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Can't write nitooParameter", e);
            }
        }

        public async Task<CPMessage> RequestCpParameter(byte table, byte offset)
        {
            // The CP reference is read first whenever _cpCorrelation asks for a refresh; errors
            // from that read are outside the try and reach the caller.
            if (_cpCorrelation.NeedRefresh())
                await RequestCpReference();
            try
            {
                var cpMessage = await DoRequestCpParameter(table, offset);
                // Each successful read also updates _cpCorrelation.
                _cpCorrelation.ReadCorrelation(cpMessage);
                return cpMessage;
            }
            catch (Exception)
            {
                Console.WriteLine("Parameter not readable");
                // Any failure, including a timeout, yields null instead of an exception.
                return null;
            }
      }
        public async Task WriteCpParameter(byte irWriteCode, short value, byte channel)
        {
            if (_cpCorrelation.NeedRefresh())
                await RequestCpReference();

            try
            {
                var message = new CPMessage();
                message.SetWrittingCommandWithValue(irWriteCode, value, channel);
                // Write failures, including a missing acknowledgement, are only written to the
                // console and never reach the caller.
                await  SendMessageWithTimeOut(message, 200);
            }
            catch
            {
                Console.WriteLine("Some parameter can't send ack");
            }
        }

        public async Task SetOnTest()
        {
            try
            {
                Console.WriteLine("Envoi commande ignition des lumières.");
                var nitooMessage = new NitooMessage();
                nitooMessage.SetWrittingCommand(NitooPayload.FunctionCode.OnCommand);

                // The CP command is sent only after the Nitoo command got a reply within 1500 ms;
                // a Nitoo failure skips it and is rethrown.
                await SendMessageWithTimeOut(nitooMessage, 1500);

                var cpMessage = new CPMessage();
                cpMessage.SetWrittingCommand(CPPayload.IrCodeValue.ManualOverrideOn);

                await SendMessageWithTimeOut(cpMessage, 1500);
            }
            catch (Exception)
            {
                LogWarning();
                throw;
            }
        }

        public async Task SetOffTest()
        {
            try
            {
                Console.WriteLine("Envoi commande extinction des lumières.");
                var nitooMessage = new NitooMessage();
                nitooMessage.SetWrittingCommand(NitooPayload.FunctionCode.OffCommand);

                await SendMessageWithTimeOut(nitooMessage, 1500);

                var cpMessage = new CPMessage();
                cpMessage.SetWrittingCommand(CPPayload.IrCodeValue.ManualOverrideOff);

                await SendMessageWithTimeOut(cpMessage, 1500);
            }
            catch (Exception)
            {
                LogWarning();
                throw;
            }

        }

        public async Task CloseNfcSession()
        {
            try
            {
                // Errors, including no reply, are ignored, so closing the session never fails.
                await SendMessageWithTimeOut(new EndOfNfcSessionMessage(), 1500);
            }
            catch
            {
            }
        }

        public async Task SendLaserMessage(Laser laser, bool isForced = false)
        {
            try
            {
                bool isLaserEnable;
                // Sends only when the stored "LaserModeOn" flag reads true or isForced overrides
                // it; otherwise nothing is sent and no error is raised.
                if ((_storageService.TryRead("LaserModeOn", out isLaserEnable) && isLaserEnable) || isForced)
                {
                    await SendMessageWithTimeOut(new LaserMessage(laser), 1500);
                }
            }
            catch
            {
                LogWarning();
                throw;
            }

        }
        public async Task<Tuple<string, string>> RequestNitooReference(byte variantCode)
        {
            string firmwareReference = string.Empty;
            string reference = string.Empty;
          
            // The Bleek variant reports its reference as a device type word and has no firmware
            // string.
            if (variantCode == (byte)VariantCode.Bleek)
            {
                reference = await RequestNitooType();
            }
            else
            {
                var nitooReference = await RequestNitooReference();
                // For other variants the first three reply bytes become uppercase hex without
                // dashes and the fourth becomes the firmware, e.g. bytes 12 AB 03 07 give "12AB03"
                // and "07".
                reference = BitConverter.ToString(nitooReference.Take(3).ToArray()).Replace("-", string.Empty);
                try
                {
                    // A reply shorter than 4 bytes makes this index throw, leaving the firmware
                    // empty.
                    firmwareReference = nitooReference[3].ToString("X2");
                }
                catch
                {
                    firmwareReference = string.Empty;
                }
            }
            return new Tuple<string, string>(reference, firmwareReference);
        }

        public async Task<string> RequestCpReference()
        {
            // Table 0, offset 0 is read without a NeedRefresh check, since this is the read
            // RequestCpParameter and WriteCpParameter use to refresh _cpCorrelation.
            var response = await DoRequestCpParameter(0, 0);
            _cpCorrelation.ReadCorrelation(response);
            return CPReferenceHelper.GetReference(response.Payload as CPPayload);
        }

        public async Task<LuminosityMessage> RequestLuminosityLevel()
        {
            var response = await SendMessageWithTimeOut(new LuminosityMessage(), 1500);
            if (response is LuminosityMessage)
            {
                return response as LuminosityMessage;
            }
            throw new ArgumentException("The Gateway response was not castable as a LuminosityMessage.");
        }

        public async Task SendCommandMessage(Product configurationProduct, Parameter parameter)
        {

            Message messageToSend = null;
            var value = ParameterHelper.GetByteValue(parameter);
            // Only Nitoo and CP products are handled; any other product type returns without
            // sending anything.
            if (configurationProduct is NitooProduct)
            {
                messageToSend = new NitooMessage();
                (messageToSend as NitooMessage).SetCommandWithPayload(value);
            }
            else if (configurationProduct is CPProduct)
            {
                messageToSend = new CPMessage();
                (messageToSend as CPMessage).SetWrittingCommandWithPayloadDefinition(value);
            }
            else return;

            //some command is without Ack
            try
            {
                // The 400 ms wait ends in a TimeoutException for such commands, which is logged to
                // the console and swallowed.
                await SendMessageWithTimeOut(messageToSend, 400);
            }
            catch (Exception)
            {
                Console.WriteLine("Command without ACK");
            }
        }

        public async Task<VersionMessage> RequestVersionMessage()
        {
            var response = await SendMessageWithTimeOut(new VersionMessage(), 1500);
            if (response is VersionMessage)
            {
                return response as VersionMessage;
            }
            throw new ArgumentException("The Gateway response was not castable as a VersionMessage.");
        }

        public async Task<string> RequestNitooFirmware()
        {
            try
            {
                // Any exception returns null; otherwise the result is whatever
                // TryReadFirmwareVersion leaves in its out parameter, as its return value is
                // ignored.
                var response = await RequestNitooParameter(new NitooMessageParameter { Index = 259, FunctionAndCommandCode = 45316 });
                (response.Payload as NitooPayload).TryReadFirmwareVersion(out string firmware);

                return firmware;
            }
            catch
            {
                return null;
            }
        }

        public async Task<string> RequestCPFirmware()
        {
            try
            {
                // RequestCpParameter returns null on failure, so the payload access below then
                // throws and the catch turns it into null.
                var response = await RequestCpParameter(0, 2);
                (response.Payload as CPPayload).TryReadFirmwareVersion(out string firmware);

                return firmware;
            }
            catch
            {
                return null;
            }
        }

        public async Task<byte[]> RequestBlocsNfc(ushort addressFrom, ushort blocs)
        {
            var response = new List<byte>();
            var nextIndex = addressFrom;
            var message = new NfcMessage();
            message.SetReadingCommand(nextIndex, (byte)blocs);
            (await RequestWithMultiResponseForNfc(message, blocs)).ForEach(t =>
            {
                // Replies are concatenated in arrival order, dropping the first 2 bytes of each
                // one's raw content.
                response.AddRange((t.Payload as NfcPayload).RawContentResult.Skip(2));
            });
            return response.ToArray();

        }

        public async Task<byte[]> RequestBlocNfc(ushort address)
        {
            var message = new NfcMessage();
            message.SetReadingCommand(address, 1);
            var r = await RequestWithResponseForNfc(message);
            Console.WriteLine(string.Join("-", (r.Payload as NfcPayload).RawContentResult));
            return (r.Payload as NfcPayload).RawContentResult;
        }

        public async Task<string> RequestUIIDNFC()
        {
            // Resets the counter so this request goes out with correlation id 1.
            _correlationId = 0;
            var message = new NfcMessage();
            message.SetReadingUIIDCommand();
            var r = await RequestWithResponseForNfc(message);
            return string.Join("-", (r.Payload as NfcPayload).RawContentResult);
        }

        /// <summary>
        /// To send a message with response
        /// </summary>
        public async Task<NfcMessage> SendNfcMessageWithResponse(NfcMessage message, bool resetCorrelationId = true)
        {
            // Unless resetCorrelationId is false, the counter is reset as in RequestUIIDNFC, so
            // the message goes out with correlation id 1.
            if (resetCorrelationId) _correlationId = 0;
            return await RequestWithResponseForNfc(message);
        }

        public async Task WriteBlocNfc(ushort address, byte[] value)
        {
            if (value.Length != 4)
                throw new ArgumentException("A NFC bloc should be 4 bytes long.");

            var message = new NfcMessage();
            message.SetWrittingCommand(address, value);
            // The reply content is discarded; only a missing or wrongly typed reply matters,
            // surfacing as ArgumentException.
            await RequestWithResponseForNfc(message);
        }

        public async Task PresentPasswordNfc(string password)
        {
            var message = new NfcMessage();
            message.SetPresentPassword(password);
            try
            {
                // Failures are rethrown unchanged, so a timeout reaches the caller as
                // TimeoutException.
                await SendMessageWithTimeOut(message, 1500);
            }
            catch
            {
                LogWarning();
                throw;
            }

        }
        #endregion



        #region Private methods
        /// <summary>
        /// The whole exchange runs as one work item on _messagingQueue: SendMessage registers and
        /// sends, then the reply task races a delay of timeOutDelay ms. If the reply wins, the
        /// delay is cancelled and the reply returned; otherwise a TimeoutException naming the delay
        /// and correlation id is thrown, while the reply task stays registered and may still be
        /// started later.
        /// </summary>
        public async Task<Message> SendMessageWithTimeOut(Message message,int timeOutDelay)
        {
            
            return await _messagingQueue.Enqueue(async () =>
            {
                var waitForReponseTask = SendMessage(message);

                using (var cts = new CancellationTokenSource())
                {
                    var timeoutToken = cts.Token;

                    var taskToWait =
                        await Task.WhenAny(waitForReponseTask, Task.Delay(timeOutDelay, timeoutToken));

                    if (taskToWait == waitForReponseTask)
                    {
                        cts.Cancel();
                        return await waitForReponseTask;
                    }

                    throw new TimeoutException($"Operation did not finish in {timeOutDelay} ms. For MEssage with id {message.Header.CorrelationId}");
                }

            });

        }

        /// <summary>
        /// Keeps the 16-bit pattern and changes only how the sign is read: 65535 becomes -1, while
        /// values up to 32767 are unchanged.
        /// </summary>
        public short ReinterpretAsShort(ushort value)
        {
            return BitConverter.ToInt16(BitConverter.GetBytes(value),0);
        }

        private async Task<List<NfcMessage>> RequestWithMultiResponseForNfc(Message toSend, ushort blocs)
        {
            // The receive handler reads _neededResponse to decide whether to accumulate; it is set
            // before sending and put back to 1 on every exit path below.
            _neededResponse = blocs;
            _multipleResponse.Clear();
            // Allows 200 ms per block, e.g. 8 blocks get 1600 ms.
            return await SendMessageWithTimeOut(toSend, 200* blocs).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    LogWarning();
                    _neededResponse = 1;
                    throw new ArgumentException("The Gateway response was not castable as a NfcMessage.");
                }
                else if (_multipleResponse.Count==_neededResponse)
                {
                    _neededResponse = 1;
                    // This is the shared list itself, which the next NFC request clears, so
                    // callers copy its contents right away as RequestBlocsNfc does.
                    return _multipleResponse;
                }
                // Reached when the send succeeded but the accumulated count differs from the
                // expected one; the exception lets the caller retry.
                _neededResponse = 1;
                throw new ArgumentException("NFC Memory can't be read, retry");
            });
        }

        private async Task<NfcMessage> RequestWithResponseForNfc(Message toSend)
        {
            _multipleResponse.Clear();
            return await SendMessageWithTimeOut(toSend, 1500).ContinueWith(t =>
            {
                // A faulted send, including a timeout, ends at the same ArgumentException as a
                // reply of the wrong type.
                if (t.IsFaulted)
                {
                    LogWarning();
                }
                else if (t.Result is NfcMessage)
                {
                    return t.Result as NfcMessage;
                }
                throw new ArgumentException("The Gateway response was not castable as a NfcMessage.");
            });
        }

        /// <summary>
        /// Hands out ids 0 to 15 in turn under _objectLock: after 15 the increment gives 16, which
        /// wraps to 0. Ids are reused every 16 messages, so a late reply can match a newer request
        /// that got the same id.
        /// </summary>
        internal byte GetNextCorrelationId()
        {
            lock (_objectLock)
            {
                if (_correlationId == null)
                    _correlationId = 0;
                else
                {

                    _correlationId = (byte)(_correlationId + 1);
                    if (_correlationId >= 16)
                    {
                        _correlationId = 0;
                    }
                }
                return _correlationId.Value;
            }
        }

        private static List<byte> GetBytesFromMessage(Message message, byte correlationId)
        {
            return MessageHelper.GetBytes(message, correlationId);
        }

        /// <summary>
        /// The pending task is registered before the bytes go out, so a reply arriving at once
        /// already finds it in _asyncMessagingPool. The returned task completes only when the
        /// receive handler starts it.
        /// </summary>
        private Task<Message> SendMessage(Message message)
        {
            var correlationId = GetNextCorrelationId();
            var waitingResponse = AddMessageWaitingForResponse(correlationId);
            var data = GetBytesFromMessage(message,correlationId);
            _bleService.Send(data.ToArray());
            return waitingResponse;
        }

        private Task<Message> AddMessageWaitingForResponse(byte correlationId)
        {
            // Created unstarted; once started it returns whatever _messagingPool holds for the id
            // at that moment, or throws if nothing is stored.
            var getMessageTask =  new Task<Message>(() =>
            {
                if(_messagingPool.TryGetValue(correlationId, out var message)) 
                    return message;
                
                throw new ArgumentException($"The correlationId {correlationId} was not in the messagingPool.");
            });
            // Replaces any older task under the same id, so a late reply to an earlier, timed-out
            // request starts the newer one instead.
            _asyncMessagingPool.AddOrUpdate(correlationId, getMessageTask, (co, mes) => getMessageTask);

            return getMessageTask;
        }

        void GatewayResponseSend(object sender, byte[] e)
        {
            Console.WriteLine(e.ToString());
        }

        void GatewayResponseReceived(object sender, byte[] e)
        {
           // Any parse or matching error is swallowed, and replies with an unknown id are ignored,
           // leaving the waiting request to end by its timeout.
           try
            {
                // The first byte of the frame is dropped before parsing; the rest becomes a typed
                // message whose header carries the correlation id.
                var receivedMessage = MessageFactory.Create(e.Skip(1).ToArray());
                if (_asyncMessagingPool.TryGetValue(receivedMessage.Header.CorrelationId, out var task))
                {
                    // During a multi-block NFC read, frames are collected and only the one that
                    // completes the expected count stores a message and starts the task, so the
                    // caller wakes once with all blocks.
                    if (receivedMessage is NfcMessage && _neededResponse > 1)
                    {
                        _multipleResponse.Add(receivedMessage as NfcMessage);
                        if (_multipleResponse.Count == _neededResponse)
                        {
                            _messagingPool.AddOrUpdate(receivedMessage.Header.CorrelationId, receivedMessage, (co, mes) => receivedMessage);

                            // Starting is skipped when the task has already finished or is
                            // running, e.g. for a duplicate reply.
                            if (!task.IsCompleted && task.Status != TaskStatus.Running) task.Start();
                        }
                    }
                    else
                    {
                        _messagingPool.AddOrUpdate(receivedMessage.Header.CorrelationId, receivedMessage, (co, mes) => receivedMessage);

                        if (!task.IsCompleted && task.Status != TaskStatus.Running) task.Start();
                    }
                }
            }
            catch(Exception)
            {
               
            }
        }

        private async Task<CPMessage> DoRequestCpParameter(byte table, byte offset)
        {
            var message = new CPMessage();
            message.SetReadingCommand(table, offset);

           return await SendMessageWithTimeOut(message,1500).ContinueWith(t =>
            {
                // As in RequestWithResponseForNfc, a timeout falls through to the same
                // ArgumentException as a reply of the wrong type.
                if (t.IsFaulted)
                {
                    LogWarning();
                }
                else if (t.Result is CPMessage)
                {
                    return t.Result as CPMessage;
                }
                throw new ArgumentException("The Gateway response was not castable as a CPMessage.");

            });
        }

        private void LogWarning()
        {
        }

        private async Task<string> RequestNitooType()
        {
            try
            {
               var response = await RequestNitooParameter(new NitooMessageParameter { Index = 256, FunctionAndCommandCode = 45316 });
                (response.Payload as NitooPayload).TryReadUshort(out ushort type);

                // The value is formatted as 4 lowercase hex digits and then uppercased, e.g.
                // 0x1a2b gives "1A2B"; any failure returns an empty string.
                return type.ToString("x4").ToUpper();
            }
            catch
            {
                return string.Empty;
            }
        }

        private async Task<byte[]> RequestNitooReference()
        {
            var response = await RequestNitooParameter(new NitooMessageParameter { FunctionAndCommandCode = 28673 });
            // An unreadable reference throws ArgumentException; unlike RequestNitooType, nothing
            // here catches it, so it reaches the caller of RequestNitooReference(byte).
            if ((response.Payload as NitooPayload).TryReadReference(out byte[] reference))
                return reference;
            throw new ArgumentException("Could not read reference from Nitoo Response");
        }

        #endregion
    }
}
