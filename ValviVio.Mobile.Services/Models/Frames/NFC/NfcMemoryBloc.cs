/*
 * One 4-byte NFC memory block with its absolute address, as built by ClusterBase.
 */
using System;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class NfcMemoryBloc
    {
        public ushort BlocAddress { get; set; }

        public byte[] BlocContent
        {
            get => _blocContent;
            set
            {
                // Longer arrays throw, and shorter ones are padded with zero bytes, so [0x01,
                // 0x02] is stored as 01 02 00 00.
                if (value.Length > 4)
                {
                    throw new ArgumentException("A bloc cannot have more than 4 blocs."  );
                }

                if (value.Length < 4)
                {
                    Array.Resize(ref value, 4);
                }
                _blocContent = value;
            }
        }

        private byte[] _blocContent = new byte[4];
    }
}
