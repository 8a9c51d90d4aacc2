// Stand-in for the gateway device itself (no such device here): its state comes from the JSON file
// named by the environment variable VALVIVIO_GATEWAY, read again whenever its text changes. Each
// request frame is answered from that state with the request's correlation id and application key;
// writes change the state (in memory), so a read-back sees them. What the state has nothing for
// gets no answer, as from a gateway out of reach. Every field is optional.
// {
//   "name": "Calberix-SIM",   advertised name (the app connects to names containing "Calberix")
//   "inRange": true,          false: not advertised, connection refused, an open link drops
//   "pin": "123456",          the PIN a bond must give; with another the gateway stays unbonded
//   "paired": false,          listed among the phone's paired devices (bonding sets it)
//   "rssi": -60,              signal strength the app reads
//   "firmware": "1.4.0",      version answer, one byte per number
//   "battery": 2,             0 empty, 1 almost empty, 2 correct, 3 charged
//   "lux": 300,               luminosity answer
//   "irLevel": 1, "laser": 0, IR power (0 low, 1 normal, 2 high) and laser, as last set by the app
//   "lights": {"240": true},  light state per IR channel (240 all), set by on/off commands
//   "product": {              the product in front of the gateway; none: product frames go unanswered
//     "key": 2, "variant": 1, scan-media answer: 2 Nitoo, 3 Nitoo old generation, 4 CP, 5 NFC
//     "reference": "0A1B2C120000",  Nitoo description (code 0x7001): reference (3 bytes), firmware, 2 spare
//     "nitoo": {"31/27": 300, "39": 5, "35/0": "41424344"},
//         Nitoo values keyed "<function>[/<index>]": function = the code's first byte without its two
//         size bits, in upper-case hex (read code 0xB104 and write code 0xF103 are both "31"); index in
//         decimal: the parameter index, or the chunk number of an EEPROM value (4 bytes a chunk).
//         A value is a 16-bit number (little-endian on the wire) or hex bytes. "31/259": firmware
//         (BCD, minor then major byte); "31/256": type; "31/290": DALI role, 0 master, 1 slave.
//     "block": 12,            old-generation block address (attribution sets it, erase removes it)
//     "cp": {"tables": {"0": "0C22 0105"}, "writes": {"4": [1, 43]}},
//         CP memory per table in hex (a read at an offset answers the 2 bytes there, little-endian);
//         writes maps a write IR code to the [table, offset] it sets
//     "nfc": {"uid": "04A1B2C3D4E5F6", "password": "004E4643", "memory": "hex bytes, 4 per block, from block 0"},
//         the tag's 4-byte password in hex: another one presented is not answered
//     "dali": {"gears": [1, 2, 4], "current": 0, "groups": [0, 3], "master": [5, 3]}
//         zone of each gear (0 excluded, 1 windows, 2 corridor, 4 blackboard), the gear shown,
//         the groups joined, and the short and group address of the master a slave sees
//   },
//   "ota": {"name": "OTA-SIM", "base": 134217728, "maxSize": 262144}
//         the bootloader advertised under that name; base address and largest image
// }
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Plugin.BluetoothLE
{
    public class SimulatedGateway
    {
        private string _path;
        private string _text;
        private int _otaPackets;

        public JObject State { get; private set; } = new JObject();

        /// <summary>
        /// Every request frame received, in order.
        /// </summary>
        public List<byte[]> Received { get; } = new List<byte[]>();

        /// <summary>
        /// The image the bootloader is receiving (null before its start message).
        /// </summary>
        public byte[] OtaImage { get; private set; }

        public bool InRange => State["name"] != null && (bool?)State["inRange"] != false;

        public void Load()
        {
            lock (this)
            {
                var path = Environment.GetEnvironmentVariable("VALVIVIO_GATEWAY");
                var text = File.Exists(path) ? File.ReadAllText(path) : null;
                if (path == _path && text == _text) return;
                (_path, _text) = (path, text);
                State = text == null ? new JObject() : JObject.Parse(text);
            }
        }

        /// <summary>
        /// Frame: lead byte, header (layer and correlation id), application key, services, exception,
        /// payload. An answer keeps the header's layer and id, the key and the application service.
        /// </summary>
        public List<byte[]> Answer(byte[] frame)
        {
            lock (this)
            {
                Received.Add(frame);
                var payload = frame.Skip(5).ToArray();
                var product = State["product"];
                var key = (int?)product?["key"];
                var answers = frame[2] switch
                {
                    1 => Service(frame[3] & 0x3F, payload, key),
                    2 => Nitoo(frame[3], payload, product, key),
                    3 => key == 3 ? OldGeneration(payload, product) : null,
                    4 => Cp(payload, product, key),
                    5 => key == 5 ? Nfc(payload, Child(product, "nfc")) : null,
                    6 => State["battery"] == null ? null : One((byte)State["battery"]),
                    7 => State["lux"] == null ? null : One((byte)((int)State["lux"] >> 8), (byte)(int)State["lux"]),
                    _ => null
                };
                return (answers ?? new byte[0][]).Select(a => new byte[] { 0, (byte)(0x80 | frame[1]), frame[2], (byte)(0x80 | frame[3] & 0x3F), 0 }.Concat(a).ToArray()).ToList();
            }
        }

        /// <summary>
        /// Bootloader memory characteristic: base address and largest image, big-endian.
        /// </summary>
        public byte[] OtaMemory()
        {
            var ota = State["ota"];
            return BitConverter.GetBytes((int)ota["base"]).Reverse().Concat(BitConverter.GetBytes((int)ota["maxSize"]).Reverse()).ToArray();
        }

        /// <summary>
        /// Start message: acknowledge interval, image length and base address, little-endian.
        /// </summary>
        public void OtaStart(byte[] start)
        {
            lock (this)
            {
                var length = BitConverter.ToInt32(start, 1);
                if (BitConverter.ToInt32(start, 5) != (int)State["ota"]["base"] || length > (int)State["ota"]["maxSize"]) return;
                OtaImage = new byte[length];
                _otaPackets = 0;
            }
        }

        /// <summary>
        /// Image packet: XOR of the rest, 16 data bytes, ack flag, sequence number (little-endian).
        /// A packet that checks out lands in the image; every 8th is acknowledged with its number.
        /// </summary>
        public byte[] OtaPacket(byte[] packet)
        {
            lock (this)
            {
                var sequence = packet[18] | packet[19] << 8;
                if (OtaImage == null || packet.Skip(1).Aggregate(0, (x, b) => x ^ b) != packet[0] || sequence * 16 >= OtaImage.Length) return null;
                Array.Copy(packet, 1, OtaImage, sequence * 16, Math.Min(16, OtaImage.Length - sequence * 16));
                return ++_otaPackets % 8 == 0 ? new byte[] { packet[18], packet[19], 0 } : null;
            }
        }

        private byte[][] Service(int service, byte[] payload, int? key)
        {
            switch (service)
            {
                case 0x09:
                    return key == null ? null : One(new[] { (byte)key }.Concat(State["product"]["variant"] == null ? new byte[0] : new[] { (byte)State["product"]["variant"] }).ToArray());
                case 0x0C:
                    State["irLevel"] = payload[0];
                    return One(payload[0]);
                case 0x0D:
                    State["laser"] = payload[0];
                    return One(payload[0]);
                case 0x0E:
                    return State["firmware"] == null ? null : One(((string)State["firmware"]).Split('.').Select(byte.Parse).ToArray());
                case 0x0F:
                    return One();
            }
            return null;
        }

        /// <summary>
        /// Payload: FF FF, channel, then the function and extended command and their bytes. Codes
        /// 01-03 switch the channel's lights; function 0x30 holds the description and DALI commands;
        /// any other code reads or writes (extended command 03, or write transport) a Nitoo value.
        /// </summary>
        private byte[][] Nitoo(byte services, byte[] payload, JToken product, int? key)
        {
            var head = payload.Take(3);
            var command = payload.Skip(3).ToArray();
            if (command.Length == 1 && command[0] <= 3 && product != null)
            {
                Child(State, "lights")[payload[2].ToString()] = command[0] == 1;
                return One(payload);
            }
            if (key != 2) return null;
            int function = command[0] & 0x3F, extended = command[1];
            var rest = command.Skip(2).ToArray();
            var values = Child(product, "nitoo");
            if (function == 0x30)
            {
                return extended == 1 ? (product["reference"] == null ? null : One(head.Concat(new byte[] { 0xF0, 0x02 }).Concat(Bytes(product["reference"])).ToArray()))
                    : Dali(head.Concat(command.Take(2)).ToArray(), extended, rest, Child(product, "dali"), values);
            }
            var write = extended == 3 || (services & 0xC0) == 0x40;
            var indexed = rest.Length >= (write ? 4 : 2);
            var name = function.ToString("X2") + (indexed ? "/" + BitConverter.ToInt16(rest, 0) : "");
            if (write)
            {
                var value = rest.Skip(indexed ? 2 : 0).ToArray();
                values[name] = value.Length == 2 ? BitConverter.ToInt16(value, 0) : (JToken)Hex(value);
                return One(head.Concat(command.Take(2)).ToArray());
            }
            if (values[name] == null) return null;
            var data = rest.Take(indexed ? 2 : 0).Concat(Bytes(values[name])).ToArray();
            // The function's size bits tell how many bytes follow it: 1, up to 3, or more.
            var size = data.Length == 0 ? 0x40 : data.Length <= 2 ? 0x80 : 0xC0;
            return One(head.Concat(new[] { (byte)(function | size), (byte)extended }).Concat(data).ToArray());
        }

        private byte[][] Dali(byte[] head, int code, byte[] rest, JObject dali, JObject values)
        {
            if (!dali.HasValues) return null;
            var gears = (JArray)(dali["gears"] ??= new JArray());
            var current = (int?)dali["current"] ?? -1;
            var groups = ((JArray)dali["groups"] ?? new JArray()).Aggregate(0u, (mask, group) => mask | 1u << (int)group);
            var mask = rest.Length >= 4 ? BitConverter.ToUInt32(rest, 0) : 0u;
            byte[] data = { };
            switch (code)
            {
                case 0x3D:
                case 0x3E:
                    if (gears.Count == 0) return One(head.Concat(new byte[] { 0xFF, 0, 0 }).ToArray());
                    current = code == 0x3D ? (current + 1) % gears.Count : (current <= 0 ? gears.Count : current) - 1;
                    dali["current"] = current;
                    data = new[] { (byte)(current + 1), (byte)gears.Count, (byte)gears[current] };
                    break;
                case 0x41:
                    data = new[] { (byte)gears.Count(g => (int)g == rest[0]) };
                    break;
                case 0x44:
                    data = BitConverter.GetBytes(groups);
                    break;
                case 0x4D:
                    groups &= ~mask;
                    data = BitConverter.GetBytes(groups);
                    break;
                case 0x46:
                    groups |= mask;
                    break;
                case 0x4A:
                    // Reset all groups (the same bytes delete all masters): carried out, unanswered,
                    // so the app reads the groups again after its time-out.
                    dali["groups"] = new JArray();
                    return null;
                case 0x49:
                    // Only a master holds gears to delete; a slave leaves the request unanswered.
                    if (values["31/290"] != null && Bytes(values["31/290"])[0] == 1) return null;
                    gears.Clear();
                    break;
                case 0x4B:
                    if (dali["master"] == null) return null;
                    data = dali["master"].Select(b => (byte)b).ToArray();
                    break;
                case 0x3B:
                case 0x3C:
                    if (current < 0 || current >= gears.Count) return null;
                    gears[current] = code == 0x3B ? rest[0] : 0;
                    break;
                case 0x0C:
                    // The zone's level in percent: full when the channel's lights were switched on.
                    data = new[] { (byte)((bool?)State["lights"]?[head[2].ToString()] == true ? 100 : 0) };
                    break;
                case 0x48:
                case 0x43:
                case 0x3A:
                case 0x47:
                case 0x08:
                    break;
                default:
                    return null;
            }
            dali["groups"] = new JArray(Enumerable.Range(0, 32).Where(g => (groups >> g & 1) != 0));
            return One(head.Concat(data).ToArray());
        }

        /// <summary>
        /// Type (interrogation 0x20, attribution 0x08, erase 0x10) plus the address's low 2 bits,
        /// the address's next 8 bits, then the 8-bit sum of the two.
        /// </summary>
        private static byte[][] OldGeneration(byte[] payload, JToken product)
        {
            if ((byte)(payload[0] + payload[1]) != payload[2]) return null;
            int address = payload[1] << 2 | payload[0] & 3, type = payload[0] & 0x38;
            if (type == 0x08) product["block"] = address;
            else if (type == 0x10) ((JObject)product).Remove("block");
            else if ((int?)product["block"] != address) return null;
            return One(payload);
        }

        /// <summary>
        /// Payload: preamble (0x65 for codes up to 0x7F, else 0x6D), IR code | 0x80, then the table
        /// and offset of a read (code 241) or the value's low byte and channel | value's high 3 bits.
        /// </summary>
        private byte[][] Cp(byte[] payload, JToken product, int? key)
        {
            var code = payload[0] == 0x65 ? payload[1] & 0x7F : payload[1];
            var answer = One(new byte[] { 0x59 }.Concat(payload.Skip(1)).ToArray());
            if ((code == 10 || code == 11) && product != null)
            {
                Child(State, "lights")[payload[3].ToString()] = code == 10;
                return answer;
            }
            if (key != 4) return null;
            var cp = Child(product, "cp");
            var tables = Child(cp, "tables");
            if (code == 241)
            {
                var table = Bytes(tables[payload[2].ToString()]);
                return table != null && payload[3] + 1 < table.Length ? One(0x59, payload[1], table[payload[3]], table[payload[3] + 1]) : null;
            }
            var at = cp["writes"]?[code.ToString()];
            if (at == null) return null;
            int offset = (int)at[1];
            var memory = Bytes(tables[at[0].ToString()]) ?? new byte[0];
            if (memory.Length < offset + 2) Array.Resize(ref memory, offset + 2);
            memory[offset] = payload[2];
            memory[offset + 1] = (byte)(payload[3] & 7);
            tables[at[0].ToString()] = Hex(memory);
            return answer;
        }

        /// <summary>
        /// Payload: type (1 read a block, 2 write one, 3 read several, 4 password, 8 UID), block
        /// address (big-endian), then the block count (big-endian) or the 4 bytes written.
        /// </summary>
        private static byte[][] Nfc(byte[] payload, JObject nfc)
        {
            var memory = Bytes(nfc["memory"]) ?? new byte[0];
            var block = payload.Length >= 3 ? payload[1] << 8 | payload[2] : 0;
            switch (payload[0])
            {
                case 1:
                    return memory.Length >= block * 4 + 4 ? One(memory.Skip(block * 4).Take(4).ToArray()) : null;
                case 3:
                    var count = payload[3] << 8 | payload[4];
                    return memory.Length >= (block + count) * 4
                        ? Enumerable.Range(block, count).Select(b => new[] { (byte)(b >> 8), (byte)b }.Concat(memory.Skip(b * 4).Take(4)).ToArray()).ToArray() : null;
                case 2:
                    if (memory.Length < block * 4 + 4) Array.Resize(ref memory, block * 4 + 4);
                    Array.Copy(payload, 3, memory, block * 4, 4);
                    nfc["memory"] = Hex(memory);
                    return One();
                case 4:
                    return Hex(payload.Skip(1).ToArray()) == (string)nfc["password"] ? One() : null;
                case 8:
                    return nfc["uid"] == null ? null : One(Bytes(nfc["uid"]));
            }
            return null;
        }

        private static byte[][] One(params byte[] payload) => new[] { payload };

        private static JObject Child(JToken parent, string name) => (JObject)(parent[name] ??= new JObject());

        private static string Hex(byte[] bytes) => BitConverter.ToString(bytes).Replace("-", "");

        private static byte[] Bytes(JToken value)
        {
            if (value == null) return null;
            if (value.Type != JTokenType.String) return BitConverter.GetBytes((short)(int)value);
            var hex = ((string)value).Replace(" ", "");
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
