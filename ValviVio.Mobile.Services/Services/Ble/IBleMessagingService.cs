/*
 * Declares the request and write operations that the messaging service offers over BLE, grouped by
 * target. The targets are gateway battery, luminosity and version, Nitoo parameters and
 * references, CP parameters, and NFC blocs, with a password and a session close. Every member is
 * asynchronous. Requests return a typed message, a string, a tuple or a byte array, and writes
 * return a plain Task.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.Gateway;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.CustomExceptions;
using ValviVio.Mobile.Services.Models.Frames.CP;
using ValviVio.Mobile.Services.Enums;

namespace ValviVio.Mobile.Services.Services.Ble {
    public interface IBleMessagingService {
        Task<GatewayBatteryMessage> RequestGatewayBatteryLevel();

        Task<ScanMediaMessage> Scan();

        Task<NitooMessage> RequestNitooParameter(NitooMessageParameter nitooMessageParameter);

        Task<CPMessage> RequestCpParameter(byte table, byte offset);

        /// <summary>
        /// addressFrom and blocs are both ushort, so neither can be negative and each tops out at
        /// 65535; RequestBlocNfc below takes only one address.
        /// </summary>
        Task<byte[]> RequestBlocsNfc(ushort addressFrom, ushort blocs);

        Task<byte[]> RequestBlocNfc(ushort address);

        Task WriteBlocNfc(ushort address, byte[] value);

        /// <summary>
        /// Takes the Nitoo variant code as a single byte and returns the reference as a pair of
        /// strings.
        /// </summary>
        Task<Tuple<string, string>> RequestNitooReference(byte variantCode);

        Task<string> RequestCpReference();

        Task WriteNitooLongParameter(NitooMessageParameter nitooMessageParameter, byte[] value);

        /// <summary>
        /// This overload and the next differ only in the value type, short here and ushort below. A
        /// call with a plain integer constant may bind to either one depending on its value, so
        /// cast to pick one explicitly.
        /// </summary>
        Task WriteNitooParameter(NitooMessageParameter nitooMessageParameter, short value);

        Task WriteNitooParameter(NitooMessageParameter nitooMessageParameter, ushort value);

        Task WriteNitooParameterEeprom(NitooMessageParameter nitooMessageParameter, byte[] value);

        /// <summary>
        /// Both EEPROM reads return a NitooMessage; this one takes a generic Parameter, the next a
        /// NitooParameter.
        /// </summary>
        Task<NitooMessage> ReadNitooParameterEepromForVerify(Parameter parameter);

        Task<NitooMessage> ReadNitooParameterEeprom(Models.EquipmentConfiguration.Nitoo.NitooParameter param);

        Task PresentPasswordNfc(string password);

        Task WriteCpParameter(byte irWriteCode, short value, byte channel);

        Task SetOnTest();

        Task SetOffTest();

        /// <summary>
        /// isForced defaults to false, so callers that omit it get the non-forced send.
        /// </summary>
        Task SendLaserMessage(Laser laser, bool isForced = false);

        Task<LuminosityMessage> RequestLuminosityLevel();

        Task<VersionMessage> RequestVersionMessage();

        /// <summary>
        /// Sends an NfcMessage and awaits an NfcMessage reply; resetCorrelationId is true when
        /// omitted.
        /// </summary>
        Task<NfcMessage> SendNfcMessageWithResponse(NfcMessage message, bool resetCorrelationId = true);

        Task SendCommandMessage(Product configurationProduct, Parameter parameter);

        Task CloseNfcSession();

        /// <summary>
        /// Sends any Message and awaits a Message reply bounded by timeOutDelay, an int whose unit
        /// the signature does not fix.
        /// </summary>
        Task<Message> SendMessageWithTimeOut(Message message, int timeOutDelay);

        Task<string> RequestNitooFirmware();

        Task<string> RequestCPFirmware();
    }
}
