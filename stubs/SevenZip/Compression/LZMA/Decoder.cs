// Stand-in for the LZMA SDK's Decoder (the SDK is not available here): checks the 5 property bytes and hands the decoding on to SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpLzmaStream = SharpCompress.Compressors.LZMA.LzmaStream;

namespace SevenZip.Compression.LZMA
{
    public class Decoder : ISetDecoderProperties
    {
        private byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            // lc <= 8, lp <= 4, pb <= 4 packed in the first byte.
            if (properties == null || properties.Length < 5 || properties[0] >= 9 * 5 * 5)
            {
                throw new InvalidParamException();
            }
            this.properties = new byte[5];
            Array.Copy(properties, this.properties, 5);
        }

        // Decodes until outSize bytes are out, or up to the end marker when outSize is -1; inSize (-1: unknown) bounds the input.
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (properties == null)
            {
                throw new InvalidParamException();
            }
            if (outSize == 0)
            {
                return;
            }
            byte[] buffer = new byte[1 << 16];
            long done = 0;
            SharpLzmaStream lzma = new SharpLzmaStream(properties, inStream, inSize, outSize);
            while (outSize < 0 || done < outSize)
            {
                int wanted = outSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, outSize - done);
                int read;
                try
                {
                    read = lzma.Read(buffer, 0, wanted);
                }
                catch (Exception e) when (!(e is IOException) && !(e is DataErrorException))
                {
                    throw new DataErrorException();
                }
                if (read <= 0)
                {
                    break;
                }
                outStream.Write(buffer, 0, read);
                done += read;
                if (progress != null)
                {
                    progress.SetProgress(-1, done);
                }
            }
            if (outSize >= 0 && done < outSize)
            {
                throw new DataErrorException();
            }
        }
    }
}
