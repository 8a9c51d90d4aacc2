using System;
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.Frames;

namespace ValviVio.Mobile.Services.Models.Qualification
{
    /// <summary>
    /// One line of a test log, capturing the exchanged frame and its decoded parameter.
    /// </summary>
    public class QualificationMessage
    {
        private readonly Parameter _parameter;
        private readonly Message _message;
        private readonly DateTime _date;
        private readonly int _cycle;
        private readonly string _parameterName;
        private readonly string _rssi;
        private readonly byte[] _rawMessage;

        public QualificationMessage(Message message, Parameter parameter, int cycle, string parameterName, string rssi, byte[] rawMessage)
        {
            // Timestamp is taken at construction, in local time, not when ToString is called.
            _date = DateTime.Now;
            _message = message;
            _parameter = parameter;
            _cycle = cycle;
            _parameterName = parameterName;
            _rssi = rssi;
            _rawMessage = rawMessage;
        }

        public override string ToString()
        {
            string oDirection = _message.Header.Direction == Direction.Outward ? "Request" : "Response";
            string oTransportLayerService;
            string oProtocol = string.Empty;
            if (_message.TransportLayerService == TransportLayerService.Read)
            {
                oTransportLayerService = "Read";
            }
            else if (_message.TransportLayerService == TransportLayerService.Write)
            {
                oTransportLayerService = "Write";
            }
            else
            {
                // Any service other than Read or Write is reported as "Answer".
                oTransportLayerService = "Answer";
            }

            // Requests go from ValviVio to Gateway; all other directions are reported as Gateway to
            // ValviVio.
            string sender = _message.Header.Direction == Direction.Outward ? "ValviVio" : "Gateway";
            string receiver = _message.Header.Direction == Direction.Outward ? "Gateway" : "ValviVio";

            if (_message is NitooMessage)
            {
                oProtocol = "Nitoo";
            }
            else if (_message is CPMessage)
            {
                oProtocol = "CP";
            }
            else if (_message is NfcMessage)
            {
                oProtocol = "NFC";
            }

            // Raw bytes are joined as decimals with ';', e.g. [1;200;3], since ',' separates
            // fields; the line ends with '\n'.
            return $"{_date.ToString()}, {_cycle}, {oDirection} {oTransportLayerService} {oProtocol} value, {sender}, {receiver}, [{string.Join(";", _rawMessage)}], {_parameter.DataType}, {_parameterName}, {_parameter.Unit}, {_parameter.Value}, {_rssi}\n";
        }
    }
}
