/*
 * Models NFC frames that are sent as transport-layer tunnelling messages. For outgoing use, the
 * parameterless constructor is followed by one Set method, which chooses read or write transport
 * and attaches the matching NFC payload; the last call made decides the payload. Received frames
 * are parsed by Message, rejected when byte 3 is 0x08, and decoded from byte 4 onward.
 */
using System;
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.Frames.NFC;
using ValviVio.Mobile.Services.Models.Frames.NFC;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class NfcMessage : Message
    {
        public NfcMessage()
        {
            Header.Layer = Layer.Transport;
            ApplicationKey = ApplicationKey.Nfc;
            ApplicationLayerService = ApplicationLayerService.Tunnelling;
        }

        public NfcMessage(byte[] receivedBytes)
            : base(receivedBytes)
        {
            // Byte 3 equal to 0x08 makes the constructor throw NotImplementedException naming that
            // byte, instead of building a message; frames of three bytes or fewer skip this check.
            if (receivedBytes.Length > 3 && receivedBytes[3] == 0x08)
            {
                throw new NotImplementedException($"{receivedBytes[3]} contains excpetion");
            }

            ApplicationKey = ApplicationKey.Nfc;
            DeserializePayload(receivedBytes);
        }

        internal void SetReadingCommand(ushort adress, ushort blocks)
        {
            TransportLayerService = TransportLayerService.Read;

            // Only a count of exactly 1 uses the single-block read, which sends no count. Any
            // other count, 0 included, uses the multi-block read; for example, address 0x10 with 4
            // blocks reads 4 blocks from 0x10.
            if (blocks == 1)
            {
                Payload = new NfcPayload
                {
                    Type = PayloadType.ReadSingleBlock,
                    Address = adress
                };
            }
            else
            {
                Payload = new NfcPayload
                {
                    Type = PayloadType.ReadMultiBlock,
                    Address = adress,
                    Blocks = blocks
                };
            }
        }

        internal void SetPresentPassword(string password)
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new NfcPasswordPayload(password);
        }

        internal void SetWrittingCommand(ushort address, byte[] value)
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new NfcPayload
            {
                Type = PayloadType.WriteSingleBlock,
                Address = address,
                ValueToSend = value
            };
        }

        /// <summary>
        /// The UID request is sent with write transport and carries no address.
        /// </summary>
        internal void SetReadingUIIDCommand()
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new NfcPayload
            {
                Type = PayloadType.GetUUID,
            };
        }

        protected override void DeserializePayload(byte[] receivedBytes)
        {
            // A four-byte frame leaves Payload null, because payload bytes start at index 4.
            if (receivedBytes.Length > 4)
            {
                var payload = receivedBytes.Skip(4).ToArray();
                Payload = new NfcPayload(payload);
            }
        }
    }
}
