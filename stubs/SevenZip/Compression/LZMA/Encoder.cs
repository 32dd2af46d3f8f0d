// Stand-in for the LZMA SDK's Encoder (the SDK is not available here): keeps the settings and hands the coding on to SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpLzmaStream = SharpCompress.Compressors.LZMA.LzmaStream;
using SharpLzmaProperties = SharpCompress.Compressors.LZMA.LzmaEncoderProperties;

namespace SevenZip.Compression.LZMA
{
    public class Encoder : ISetCoderProperties, IWriteCoderProperties
    {
        // SharpCompress's encoder only codes with these literal/position settings.
        private const int FixedLitContextBits = 3;
        private const int FixedLitPosBits = 0;
        private const int FixedPosStateBits = 2;

        private int dictionarySize = 1 << 22;
        private int numFastBytes = 32;
        private bool endMarker;

        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length; i++)
            {
                object value = properties[i];
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize:
                        dictionarySize = CheckRange(value, 1 << 12, 1 << 30);
                        break;
                    case CoderPropID.NumFastBytes:
                        numFastBytes = CheckRange(value, 5, 273);
                        break;
                    case CoderPropID.EndMarker:
                        if (!(value is bool))
                        {
                            throw new InvalidParamException();
                        }
                        endMarker = (bool)value;
                        break;
                    // An lc other than 3 throws InvalidParamException in this stub, and so do an
                    // lp other than 0 and a pb other than 2 below; the LZMA SDK's encoder accepts
                    // other values within its limits.
                    case CoderPropID.LitContextBits:
                        CheckFixed(value, FixedLitContextBits);
                        break;
                    case CoderPropID.LitPosBits:
                        CheckFixed(value, FixedLitPosBits);
                        break;
                    case CoderPropID.PosStateBits:
                        CheckFixed(value, FixedPosStateBits);
                        break;
                    case CoderPropID.Algorithm:
                        // 0 fast, 1 or 2 normal: SharpCompress always searches in normal mode.
                        CheckRange(value, 0, 2);
                        break;
                    case CoderPropID.MatchFinder:
                        string name = value as string;
                        if (name == null || (name.ToUpperInvariant() != "BT2" && name.ToUpperInvariant() != "BT4"))
                        {
                            throw new InvalidParamException();
                        }
                        break;
                    default:
                        throw new InvalidParamException();
                }
            }
        }

        // One byte (pb * 5 + lp) * 9 + lc, then the dictionary size as a little-endian UInt32.
        public void WriteCoderProperties(Stream outStream)
        {
            byte[] props = new byte[5];
            props[0] = (byte)((FixedPosStateBits * 5 + FixedLitPosBits) * 9 + FixedLitContextBits);
            for (int i = 0; i < 4; i++)
            {
                props[1 + i] = (byte)(dictionarySize >> (8 * i));
            }
            outStream.Write(props, 0, props.Length);
        }

        // Codes inSize bytes of inStream (all that is left when -1) as a raw LZMA stream; outSize is not used.
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            long left = inSize >= 0 ? inSize : (inStream.CanSeek ? inStream.Length - inStream.Position : -1);
            // A dictionary larger than the input finds no further matches: cap it, and the stream still decodes with the written size.
            int dictionary = dictionarySize;
            if (left >= 0 && left < dictionary)
            {
                dictionary = (int)Math.Max(left, 1 << 12);
            }
            long outStart = outStream.CanSeek ? outStream.Position : 0;
            byte[] buffer = new byte[1 << 16];
            long done = 0;
            using (SharpLzmaStream lzma = new SharpLzmaStream(new SharpLzmaProperties(endMarker, dictionary, numFastBytes), false, outStream))
            {
                while (inSize < 0 || done < inSize)
                {
                    int wanted = inSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, inSize - done);
                    int read = inStream.Read(buffer, 0, wanted);
                    if (read <= 0)
                    {
                        break;
                    }
                    lzma.Write(buffer, 0, read);
                    done += read;
                    if (progress != null)
                    {
                        progress.SetProgress(done, outStream.CanSeek ? outStream.Position - outStart : -1);
                    }
                }
            }
        }

        private static int CheckRange(object value, int min, int max)
        {
            if (!(value is int) || (int)value < min || (int)value > max)
            {
                throw new InvalidParamException();
            }
            return (int)value;
        }

        private static void CheckFixed(object value, int expected)
        {
            if (!(value is int) || (int)value != expected)
            {
                throw new InvalidParamException();
            }
        }
    }
}
