// Stand-in for the LZMA SDK's range decoder and BitDecoder (the SDK is not available here), written from the LZMA format's description.
using System.IO;

namespace SevenZip.Compression.RangeCoder
{
    public class Decoder
    {
        // Below this the range has lost a byte of precision, and the next input byte is shifted in.
        private const uint RefillBelow = 1 << 24;

        internal uint range;
        internal uint code;
        private Stream stream;

        public void Normalize()
        {
            if (range < RefillBelow)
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
        private const int ProbBits = 11;
        private const uint ProbOne = 1 << ProbBits;
        private const int AdaptShift = 5;

        private uint prob;

        public void Init()
        {
            prob = ProbOne >> 1;
        }

        public uint Decode(Decoder rangeDecoder)
        {
            uint bound = (rangeDecoder.range >> ProbBits) * prob;
            uint bit;
            if (rangeDecoder.code < bound)
            {
                rangeDecoder.range = bound;
                prob += (ProbOne - prob) >> AdaptShift;
                bit = 0;
            }
            else
            {
                rangeDecoder.range -= bound;
                rangeDecoder.code -= bound;
                prob -= prob >> AdaptShift;
                bit = 1;
            }
            rangeDecoder.Normalize();
            return bit;
        }
    }
}
