/*
 * Models IR Nitoo frames as transport-layer tunnelling messages. Each Set method replaces Payload
 * with a new NitooPayload built from a NitooMessageParameter or from raw bytes. The writing
 * variants and SetCommandWithPayload also switch transport to Write, while the reading variants
 * leave TransportLayerService as it was. Received frames are parsed by Message, and their payload
 * is decoded from byte 7 onward.
 */
using System;
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class NitooMessage : Message
    {
        public NitooMessage()
        {
            Header.Layer = Layer.Transport;
            ApplicationKey = ApplicationKey.IrNitoo;
            ApplicationLayerService = ApplicationLayerService.Tunnelling;
        }

        public NitooMessage(byte[] receivedBytes)
            : base(receivedBytes)
        {
            // The key is forced to IrNitoo whatever byte 1 held, so an IrNitooStd frame is
            // reported as IrNitoo.
            ApplicationKey = ApplicationKey.IrNitoo;
            DeserializePayload(receivedBytes);
        }

        /// <summary>
        /// Leaves TransportLayerService unchanged: a new message keeps the enum default, and a
        /// reused one keeps whatever an earlier Set call left.
        /// </summary>
        public void SetReadingCommand(NitooMessageParameter parameter)
        {
            var payload = new NitooPayload
            {
                Function = parameter.FunctionCode,
                ExtendedCommand = parameter.ExtendedCommand
            };

            // The parameter number is set only when the parameter has an index; otherwise
            // NitooPayload keeps its default.
            if(parameter.HasIndex)
            {
                payload.ParameterNumber = parameter.Index;
            }

            Payload = payload;
        }

        /// <summary>
        /// Like SetReadingCommand, this does not change TransportLayerService; the raw bytes travel
        /// as CustomCommand next to the function and extended command.
        /// </summary>
        public void SetReadingCommandWithPayload(NitooMessageParameter parameter, byte[] payload)
        {
            var message = new NitooPayload
            {
                Function = parameter.FunctionCode,
                ExtendedCommand = parameter.ExtendedCommand,
                CustomCommand = payload,
            };

            Payload = message;
        }

        /// <summary>
        /// Only the function code is set, cast to byte; no extended command or parameters are
        /// attached.
        /// </summary>
        public void SetWrittingCommand(NitooPayload.FunctionCode functionCode)
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new NitooPayload { Function = (byte)functionCode };
        }

        public void SetWrittingCommandWithPayload(NitooMessageParameter parameter, byte[] payload)
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new NitooPayload
            {
                Function = parameter.FunctionCode,
                ExtendedCommand = parameter.ExtendedCommand,
                CustomCommand = payload
            };
        }

        /// <summary>
        /// The raw bytes are the only content set here; the function and extended command stay at
        /// their defaults.
        /// </summary>
        public void SetCommandWithPayload(byte[] payload)
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new NitooPayload
            {
                CustomCommand = payload
            };
        }

        /// <summary>
        /// The index is added only when present, but the value is always set, so a value of zero is
        /// still written as 0.
        /// </summary>
        public void SetWritingCommandWithValue(NitooMessageParameter parameter, short value)
        {
            TransportLayerService = TransportLayerService.Write;
            var payload = new NitooPayload
            {
                Function = parameter.FunctionCode,
                ExtendedCommand = parameter.ExtendedCommand,
                ParameterValue = value
            };

            if(parameter.HasIndex)
            {
                payload.ParameterNumber = parameter.Index;
            }

            Payload = payload;
        }

        protected override void DeserializePayload(byte[] receivedBytes)
        {
            // Payload decoding starts at byte 7, so frames of seven bytes or fewer leave Payload
            // null.
            if (receivedBytes.Length > 7)
            {
                var payload = receivedBytes.Skip(7).ToArray();
                Payload = new NitooPayload(payload);
            }
        }
    }
}
