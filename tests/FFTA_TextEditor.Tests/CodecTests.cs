/*
 * Round-trip and format checks for the two codecs. LZSS blocks start with the 4-byte big-endian
 * length that FFTAString.ReadString reads before decompressing; LZ77 is the other codec. Sample
 * builds repeatable test data for the round-trip tests. The other tests feed hand-made blocks to
 * the LZSS stream reader and to its DefineCompression listing. Both the array and the BinaryReader
 * overloads of Decompress are run, and each is held to consuming exactly the bytes Compress
 * produced.
 */
using System;
using System.IO;
using System.Linq;
using FFTAROMEditor;
using Xunit;

namespace FFTA_TextEditor.Tests
{
    public class CodecTests
    {
        /// <summary>
        /// Text-like bytes with near and far repeats, runs of 0x00 and 0xFF, and bytes that repeat
        /// nothing.
        /// </summary>
        static byte[] Sample(int length, int noiseLength)
        {
            // Seeding with length makes every call with the same length return the same bytes, so
            // failures repeat from run to run.
            Random random = new Random(length);
            byte[] far = new byte[24];
            random.NextBytes(far);
            byte[] noise = new byte[noiseLength];
            random.NextBytes(noise);
            // The pattern is 30 text bytes, 40 zeros, 24 random bytes, nine 0xFF, the noise, the
            // same 24 bytes again and a 5-byte tail: 2232 bytes when noiseLength is 2100.
            byte[] all = System.Text.Encoding.ASCII.GetBytes("Marche, Marche and Montblanc. ").Concat(new byte[40]).Concat(far)
                .Concat(Enumerable.Repeat((byte)0xFF, 9)).Concat(noise).Concat(far).Concat(new byte[] { 0, 7, 0xFF, 0xFF, 7 }).ToArray();
            // Longer samples wrap around the pattern, so a 2300-byte sample ends with its first 68
            // bytes again, a repeat far back in the data.
            return Enumerable.Range(0, length).Select(i => all[i % all.Length]).ToArray();
        }

        [Fact]
        public void Lzss_RoundTripsWhatItCompresses()
        {
            LZSS lzss = new LZSS();
            byte[] source = Sample(2300, 2100);
            byte[] block;
            int size = lzss.Compress(source, out block);
            byte[] back = new byte[source.Length];
            int used;

            // The array overload returns the unpacked length and, through used, the block bytes it
            // consumed, which must equal the size Compress reported.
            Assert.Equal(source.Length, lzss.Decompress(block, ref back, out used));
            Assert.Equal(source, back);
            Assert.Equal(size, used);
            // The sample must really shrink, so a compressor that wrote only literals would fail
            // here.
            Assert.True(size < source.Length);
        }

        [Fact]
        public void Lzss_KeepsLiteralRunsOver64BytesBeforeAFillAndReadsBlocksLongerThanTheirData()
        {
            LZSS lzss = new LZSS();
            foreach (byte[] fill in new[] { new byte[] { 0, 0 }, new byte[] { 0xFF, 0xFF, 0xFF } })
            {
                // Bytes 1 to 70 repeat nothing, giving a literal run longer than 64, followed by
                // either two zeros or three 0xFF.
                byte[] source = Enumerable.Range(1, 70).Select(i => (byte)i).Concat(fill).ToArray();
                byte[] block;
                int size = lzss.Compress(source, out block);
                byte[] back = new byte[source.Length];
                Assert.Equal(source.Length, lzss.Decompress(block, ref back));
                Assert.Equal(source, back);

                // 70 literals and a fill take more bytes than they unpack to.
                BinaryReader br = new BinaryReader(new MemoryStream(block.Concat(new byte[8]).ToArray()));
                // Eight zero bytes after the block let the listing read past its end, and the last
                // command it lists must still be the fill.
                Assert.EndsWith((fill[0] == 0 ? "Output 2 00-Bytes" : "Output 3 FF-Bytes") + Environment.NewLine, lzss.DefineCompression(br));
                br.BaseStream.Position = 0;
                // The stream read runs with the "LZSS Decompression Error" box answered OK and
                // must still return every source byte.
                using (TestRom.Answer("LZSS Decompression Error", "OK"))
                {
                    Assert.Equal(source.Length, lzss.Decompress(br, out back));
                }
                Assert.Equal(source, back);
                // The reader must stop right after the block, at the size Compress gave, and not
                // in the padding.
                Assert.Equal(size, br.BaseStream.Position);
            }
        }

        [Fact]
        public void Lzss_DefineCompressionListsTheCommandsOfABlock()
        {
            // Three literals, 4 bytes copied from 3 back, then three zeros: "abcabca" and 00 00 00.
            byte[] block = { 0x00, 0x00, 0x00, 0x0A, 0x42, 0x61, 0x62, 0x63, 0x88, 0x02, 0x21 };
            // The first four bytes, 00 00 00 0A, are the big-endian length 10, matching the ten
            // bytes asserted below.
            string[] listing = new LZSS().DefineCompression(new BinaryReader(new MemoryStream(block))).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(new[] {
                "42 -- -- --: The following 3 byte(s) are uncompressed:          61 62 63 ",
                "88 02 -- --: Track back 0 bytes from data and copy 4 bytes.",
                "21 -- -- --: Output 3 00-Bytes" }, listing);

            byte[] unpacked;
            new LZSS().Decompress(new BinaryReader(new MemoryStream(block)), out unpacked);
            Assert.Equal(new byte[] { 0x61, 0x62, 0x63, 0x61, 0x62, 0x63, 0x61, 0, 0, 0 }, unpacked);
        }

        [Fact]
        public void Lzss_StreamDecompressRefusesLengthsOver65536()
        {
            byte[] unpacked;
            int used;
            // 00 01 00 01 is a length of 65537, one over the limit, so Decompress returns -1 and
            // leaves unpacked null.
            Assert.Equal(-1, new LZSS().Decompress(new BinaryReader(new MemoryStream(new byte[] { 0x00, 0x01, 0x00, 0x01, 0x40, 0x00 })), out unpacked, out used));
            Assert.Null(unpacked);
        }

        [Fact]
        public void Lz77_RoundTripsAnyLength()
        {
            LZ77 lz77 = new LZ77();
            foreach (int length in new[] { 17, 100, 1000, 5000 })
            {
                byte[] source = Sample(length, 200);
                // The buffer allows two bytes per source byte plus 8, room for data that does not
                // compress.
                byte[] packed = new byte[length * 2 + 8];
                int size = lz77.Compress(length, source, ref packed);
                byte[] back = new byte[length];

                Assert.Equal(length, lz77.Decompress(packed.Take(size).ToArray(), ref back));
                Assert.Equal(source, back);
                // size counts a 4-byte header, so the data alone must be smaller than the source,
                // even at 17 bytes.
                Assert.True(size - 4 < length, length + " bytes packed to " + size + " with the header");

                BinaryReader br = new BinaryReader(new MemoryStream(packed));
                // Reading the whole oversized buffer as a stream must still stop at size.
                Assert.Equal(length, lz77.Decompress(br, out back));
                Assert.Equal(source, back);
                Assert.Equal(size, br.BaseStream.Position);
            }
        }
    }
}
