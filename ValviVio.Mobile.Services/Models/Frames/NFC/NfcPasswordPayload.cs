/*
 * Builds the NFC password payload: the type byte 0x04 followed by the bytes from
 * AsciiConverterHelper.StringToASCII8.
 */
using System.Collections.Generic;
using System.Linq;
using ValviVio.Mobile.Services.Helpers;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class NfcPasswordPayload : NfcPayload
    {
        private readonly string _password;

        public NfcPasswordPayload(string password)
        {
            _password = password;
        }

        public override byte[] GeneratePayload()
        {
            var payload = new List<byte>() { 0x04 }; //Type
            var passwordToBytes = AsciiConverterHelper.StringToASCII8(_password);
            // An encoding under four bytes gets a single zero byte in front, so a three-byte
            // password yields 04 00 followed by those three bytes.
            if (passwordToBytes.Length < 4)
            {
                payload.AddRange(new byte[1].Concat(passwordToBytes));
            }
            else
            {
                payload.AddRange(passwordToBytes);
            }

            return payload.ToArray();
            

        }
    }
}
