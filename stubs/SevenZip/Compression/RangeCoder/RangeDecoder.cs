// Stand-in for the LZMA SDK's range decoder and BitDecoder (the SDK is not available here), written from the LZMA format's description.
using System.IO;

namespace SevenZip.Compression.RangeCoder
{
    public class Decoder
    {
        public const uint TopValue = 1 << 24;

        internal uint range;
        internal uint code;
        private Stream stream;

        // The stream starts with a zero byte, then the first four code bytes (big-endian).
        public void Init(Stream stream)
        {
            this.stream = stream;
            code = 0;
            range = 0xFFFFFFFF;
            if (ReadByte() != 0)
            {
                throw new DataErrorException();
            }
            for (int i = 0; i < 4; i++)
            {
                code = (code << 8) | ReadByte();
            }
        }

        public void Normalize()
        {
            if (range < TopValue)
            {
                range <<= 8;
                code = (code << 8) | ReadByte();
            }
        }

        private uint ReadByte()
        {
            int b = stream.ReadByte();
            if (b < 0)
            {
                throw new DataErrorException();
            }
            return (uint)b;
        }
    }

    // One adaptive bit: prob is the chance of a 0 in 11-bit fixed point, moved by 1/32 of the gap after each bit.
    public struct BitDecoder
    {
        public const int NumBitModelTotalBits = 11;
        public const uint BitModelTotal = 1 << NumBitModelTotalBits;
        public const int NumMoveBits = 5;

        private uint prob;

        public void Init()
        {
            prob = BitModelTotal >> 1;
        }

        public uint Decode(Decoder rangeDecoder)
        {
            uint bound = (rangeDecoder.range >> NumBitModelTotalBits) * prob;
            uint bit;
            if (rangeDecoder.code < bound)
            {
                rangeDecoder.range = bound;
                prob += (BitModelTotal - prob) >> NumMoveBits;
                bit = 0;
            }
            else
            {
                rangeDecoder.range -= bound;
                rangeDecoder.code -= bound;
                prob -= prob >> NumMoveBits;
                bit = 1;
            }
            rangeDecoder.Normalize();
            return bit;
        }
    }
}
