/*
 * In-memory LZMA compression with fixed encoder settings. Compress writes the 5-byte coder
 * properties, then the input length as an 8-byte integer, then the compressed data. Decompress
 * reads that same layout back and uses the stored length to know when to stop, since no end marker
 * is written.
 */
using System;
using System.IO;
using System.Text;

using SevenZip.Compression.LZMA;

namespace SevenZip.Compression.LZMA {
    public static class SevenZipHelper {
        static readonly CoderPropID[] propertyIDs = 
			{
				CoderPropID.DictionarySize,
				CoderPropID.PosStateBits,					//2 = 4
				CoderPropID.LitContextBits,					//3 = 16
				CoderPropID.LitPosBits,						//0
				CoderPropID.Algorithm,						//2
				CoderPropID.NumFastBytes,
				CoderPropID.MatchFinder,					
				CoderPropID.EndMarker						//false
			};
        /// <summary>
        /// 23 &lt;&lt; 20 gives a 24,117,248-byte dictionary.
        /// </summary>
        static readonly object[] properties = 
				{
					(Int32)(23<<20),
					(Int32)(2),
					(Int32)(3),
					(Int32)(0),
					(Int32)(2),
					(Int32)(5),
					"bt4",
					false
				};

        public static byte[] Compress(byte[] inputBytes) {
            using (MemoryStream _input = new MemoryStream(inputBytes)) {
                using (MemoryStream _output = new MemoryStream())
                using (BinaryWriter _writer = new BinaryWriter(_output)) {
                    Compress(_input, _writer);
                    return _output.ToArray();
                }
            }
        }

        /// <summary>
        /// The header records input.Length for the whole stream while encoding reads from the
        /// current position, so pass the stream at position 0.
        /// </summary>
        public static byte[] Compress(MemoryStream input) {
            using (MemoryStream _output = new MemoryStream())
            using (BinaryWriter _writer = new BinaryWriter(_output)) {
                Compress(input, _writer);
                return _output.ToArray();
            }
        }

        private static void Compress(MemoryStream input, BinaryWriter writer) {
            Encoder encoder = new Encoder();
            encoder.SetCoderProperties(propertyIDs, properties);
            encoder.WriteCoderProperties(writer.BaseStream);
            // input.Length is a long, so this adds 8 bytes, making a 13-byte header.
            writer.Write(input.Length);
            encoder.Code(input, writer.BaseStream, -1, -1, null);
        }

        public static byte[] Decompress(byte[] inputBytes) {
            using (MemoryStream _input = new MemoryStream(inputBytes))
            using (BinaryReader _reader = new BinaryReader(_input))
            using (MemoryStream _output = new MemoryStream()) {
                Decompress(_reader, _output);
                return _output.ToArray();
            }
        }

        private static void Decompress(BinaryReader reader, MemoryStream output) {
            Decoder decoder = new Decoder();
            // These 5 bytes match what WriteCoderProperties wrote, and the 8-byte length Compress
            // stored follows them.
            decoder.SetDecoderProperties(reader.ReadBytes(5));
            long outSize = reader.ReadInt64();
            decoder.Code(reader.BaseStream, output, -1, outSize, null);
        }
    }
}
