/*
 * Turns a received frame into the matching Message subclass. Byte 1 is read as the application key
 * and selects the class. For the system key, the application-service bits of byte 2 select among
 * the system message types. Each subclass constructor then parses the header, services and payload
 * itself. A key or service without a case raises NotImplementedException with the byte value in
 * its message, so callers must expect that exception for unrecognised frames.
 */
using System;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.Frames.Gateway;
using ValviVio.Mobile.Services.Helpers;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public static class MessageFactory
    {
        public static Message Create(byte[] rawMessage)
        {
            return MakeBaseMessage(rawMessage);
        }

        private static Message MakeBaseMessage(byte[] rawMessage)
        {
            switch ((ApplicationKey)rawMessage[1])
            {
                // IrNitoo and IrNitooStd both map to NitooMessage, whose constructor sets
                // ApplicationKey to IrNitoo, so the result does not record the standard variant.
                case ApplicationKey.IrNitoo:
                    return new NitooMessage(rawMessage);

                case ApplicationKey.IrCP:
                    return new CPMessage(rawMessage);

                // System frames need a second dispatch because several message types share the
                // system key.
                case ApplicationKey.Systeme:
                    return MakeSystemMessage(rawMessage);

                case ApplicationKey.Nfc:
                    return new NfcMessage(rawMessage);

                case ApplicationKey.Battery:
                    return new GatewayBatteryMessage(rawMessage);

                case ApplicationKey.Luminosity:
                    return new LuminosityMessage(rawMessage);

                case ApplicationKey.IrNitooStd:
                    return new NitooMessage(rawMessage);
            }

            throw new NotImplementedException($"{rawMessage[1]} is an unknown ApplicationKey");
        }

        private static Message MakeSystemMessage(byte[] rawMessage)
        {
            // MaskHelper reduces byte 2 to its application service value before the switch.
            var applicationLayerService = (ApplicationLayerService)MaskHelper.GetApplicationServiceValue(rawMessage[2]);

            switch (applicationLayerService)
            {
                case ApplicationLayerService.ScanMedia:
                    return new ScanMediaMessage(rawMessage);

                case ApplicationLayerService.IRPower:
                    return new IRPowerMessage(rawMessage);

                case ApplicationLayerService.Laser:
                    return new LaserMessage(rawMessage);

                case ApplicationLayerService.Tunnelling:
                    return new BridgeMessage(rawMessage);

                case ApplicationLayerService.Version:
                    return new VersionMessage(rawMessage);

                case ApplicationLayerService.EndOfNfcSession:
                    return new EndOfNfcSessionMessage(rawMessage);
            }

            throw new NotImplementedException($"{rawMessage[2]} is an unknown ApplicationLayerService");
        }
    }
}
