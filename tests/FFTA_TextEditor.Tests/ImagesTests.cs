/*
 * Checks the FFTAImages graphics unpacker, its tile renderer, and FFTAObject's byte-order and
 * colour helpers on small hand-built lists. Set writes chars as bytes so table data can be laid
 * out inline. Unpacked turns the unpacker's bytes into a string for comparison, or into null when
 * the unpacker returns null.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FFTA_AIO;
using Xunit;

namespace FFTA_TextEditor.Tests
{
    public class ImagesTests
    {
        static void Set(List<byte> rom, int offset, params char[] data)
        {
            for (int i = 0; i < data.Length; i++) rom[offset + i] = (byte)data[i];
        }

        /// <summary>
        /// An amount of -1 asks for every entry, concatenated.
        /// </summary>
        static string Unpacked(FFTAImages images, int offset, int index, int amount = 1)
        {
            byte[] result = images.UnpackGraphics(offset, index, amount);
            return result == null ? null : new string(result.Select(b => (char)b).ToArray());
        }

        [Fact]
        public void UnpackGraphics_DecodesRunsAndSharedDataReferencesAndRefusesOtherTypes()
        {
            // Offsets in the table count from its start, after a big-endian count of 2: 0x10 +
            // 0x20 = 0x30 for the header, then 0x40 and 0x50 for the entries.
            List<byte> rom = new List<byte>(new byte[0x80]);
            // Table at 0x10: two entries, the header at 0x30, the entries at 0x40 and 0x50.
            Set(rom, 0x10, '\0', '\0', '\0', '\x02', '\0', '\0', '\0', '\x20', '\0', '\0', '\0', '\x30', '\0', '\0', '\0', '\x40');
            // Type 0 with 12-bit positions: every entry unpacks to 10 bytes; shared data follows.
            Set(rom, 0x30, '\0', '\x03', '\0', '\x0A', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L');
            // A 3-byte run, then 7 bytes from shared position 2.
            Set(rom, 0x40, '\x82', 'x', 'y', 'z', '\x40', '\x02');
            // 4 bytes from shared position 0, then a 6-byte run.
            Set(rom, 0x50, '\x10', '\0', '\x85', '1', '2', '3', '4', '5', '6');
            // Table at 0x60: one entry; type 3 takes the size from the entry: 5 bytes.
            Set(rom, 0x60, '\0', '\0', '\0', '\x01', '\0', '\0', '\0', '\x10', '\0', '\0', '\0', '\x16');
            // Header 03 03 is followed by the shared data "PQRS" at 0x72. The entry at 0x76 gives
            // size 00 05, a 2-byte run "ok", then 00 01 for 3 bytes from shared position 1.
            Set(rom, 0x70, '\x03', '\x03', 'P', 'Q', 'R', 'S', '\0', '\x05', '\x81', 'o', 'k', '\0', '\x01');
            FFTAImages images = new FFTAImages(ref rom);

            // Entry 0: 0x82 copies the next 3 bytes, then 0x40 0x02 copies 7 bytes from position 2
            // of "ABCDEFGHIJKL", giving "xyz" and "CDEFGHI".
            Assert.Equal("xyzCDEFGHI", Unpacked(images, 0x10, 0));
            // Entry 1: 0x10 0x00 copies 4 bytes from position 0, "ABCD", then 0x85 copies the 6
            // bytes after it.
            Assert.Equal("ABCD123456", Unpacked(images, 0x10, 1));
            Assert.Equal("xyzCDEFGHIABCD123456", Unpacked(images, 0x10, 0, -1));
            // Five bytes: "ok" and "QRS".
            Assert.Equal("okQRS", Unpacked(images, 0x60, 0));
            // Type 1 is refused. The assertion relies on images reading rom itself, so it sees the
            // changed byte.
            rom[0x70] = 1;
            Assert.Null(Unpacked(images, 0x60, 0));
        }

        [Fact]
        public void BuildTiledImage_DrawsTilesInRowsWithColourZeroTransparent()
        {
            List<byte> rom = new List<byte>();
            FFTAImages images = new FFTAImages(ref rom);
            // 64 bytes are two 4bpp tiles of 32 bytes, side by side in a 16 by 8 image. Each byte
            // holds two pixels, the left one in its low nibble.
            byte[] bytes = new byte[64];
            bytes[0] = 0x21;
            bytes[5] = 0x30;
            bytes[32] = 0x0F;
            Bitmap image = (Bitmap)images.BuildTiledImageFromBytes(bytes, 0, 16, 8);

            // 0x21 gives pixel (0,0) colour 1 and pixel (1,0) colour 2 of palette 0.
            Assert.Equal(Color.FromArgb(16, 16, 8).ToArgb(), image.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(96, 128, 112).ToArgb(), image.GetPixel(1, 0).ToArgb());
            // Byte 5 is row 1, pixels 2 and 3: colour 0, then colour 3.
            Assert.Equal(Color.FromArgb(248, 248, 232).ToArgb(), image.GetPixel(3, 1).ToArgb());
            // Byte 32 starts the second tile, so 0x0F gives pixel (8,0) colour 15 and leaves (9,0)
            // at 0.
            Assert.Equal(Color.FromArgb(128, 232, 32).ToArgb(), image.GetPixel(8, 0).ToArgb());
            // Colour 0 is drawn with alpha 0.
            Assert.Equal(new byte[] { 0, 0, 0 }, new[] { image.GetPixel(2, 1).A, image.GetPixel(9, 0).A, image.GetPixel(15, 7).A });
            // 63 bytes are one short of the 64 a 16 by 8 image needs, so no image is built.
            Assert.Null(images.BuildTiledImageFromBytes(new byte[63], 0, 16, 8));
        }

        [Fact]
        public void FFTAObject_ConvertsColoursAndReadsBothByteOrders()
        {
            // Each 5-bit channel is shifted left by 3, so 31 gives 248.
            Assert.Equal(Color.FromArgb(248, 248, 248), FFTAObject.Get24BitColor(0x7FFF));
            // 0x0C3F splits into red 0x1F, green 1 and blue 3, giving 248, 8 and 24.
            Assert.Equal(Color.FromArgb(248, 8, 24), FFTAObject.Get24BitColor(0x0C3F));
            // The reverse drops the low 3 bits, so 250, 9, 31 also give 0x0C3F. The int form holds
            // red in its low byte: 0x1808F8.
            Assert.Equal(new short[] { 0x0C3F, 0x0C3F, 0x0C3F }, new[] {
                FFTAObject.Get15BitColor(248, 8, 24), FFTAObject.Get15BitColor(0x1808F8), FFTAObject.Get15BitColor(Color.FromArgb(250, 9, 31)) });

            List<byte> rom = new List<byte> { 0x12, 0x34, 0x56, 0x78 };
            FFTAImages images = new FFTAImages(ref rom);
            // Bytes 12 34 56 78 read little-endian and big-endian, as 16 and 32 bits.
            Assert.Equal(new[] { 0x3412, 0x1234, 0x78563412, 0x12345678 }, new[] { images.GetInt16(0), images.GetBigInt16(0), images.GetInt32(0), images.GetBigInt32(0) });
            // The static overloads read byte arrays and lists the same way.
            Assert.Equal(new[] { 0x3412, 0x1234, 0x12345678 }, new[] { FFTAObject.GetInt16(rom.ToArray(), 0), FFTAObject.GetBigInt16(rom, 0), FFTAObject.GetBigInt32(rom.ToArray(), 0) });
        }
    }
}
