using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using FFTAROMEditor;

namespace FFTA_AIO
{
    /// <summary>
    /// Reads, encodes and searches the game's text in the ROM bytes held in mArray. Text ends at
    /// 0x00; 0x40 XX is a control pair (40 6E new line, 40 73 space), a byte from 0x80 up starts a
    /// two-byte character, and 0x21-0x7E other than '@' and '[' is plain ASCII. Any other byte or
    /// pair is written in brackets as hex, e.g. [8140].
    /// </summary>
    class FFTAString : FFTAObject
    {
        public enum FFTAStringType { Any }

        /// <summary>
        /// A 3x5 font for 0x20 to 0x60, one row of 3 bits per 3 bits of the value, top row first and
        /// the left pixel highest. Lower case is drawn with the upper case glyphs.
        /// </summary>
        private static readonly ushort[] previewFont = {
            0x0000, 0x2482, 0x5A00, 0x5F7D, 0x3C9E, 0x52A5, 0x2AAB, 0x2400,
            0x1491, 0x4494, 0x0AA8, 0x05D0, 0x0014, 0x01C0, 0x0002, 0x12A4,
            0x7B6F, 0x2C97, 0x73E7, 0x73CF, 0x5BC9, 0x79CF, 0x79EF, 0x7249,
            0x7BEF, 0x7BCF, 0x0410, 0x0414, 0x1511, 0x0E38, 0x4454, 0x7282,
            0x7BE7, 0x2BED, 0x6BAE, 0x3923, 0x6B6E, 0x79A7, 0x79A4, 0x396B,
            0x5BED, 0x7497, 0x126A, 0x5BAD, 0x4927, 0x5FED, 0x6B6D, 0x2B6A,
            0x6BA4, 0x2B73, 0x6BAD, 0x388E, 0x7492, 0x5B6F, 0x5B6A, 0x5BFD,
            0x5AAD, 0x5A92, 0x72A7, 0x3493, 0x4889, 0x6496, 0x2A00, 0x0007,
            0x4400 };

        private int searchStartPos;
        private int lastReadLength;
        private bool lastReadCompressed;
        private string lastReadHeader = "";
        private LZSS lzss = new LZSS();
        private FFTAImages images;

        public FFTAString(ref List<byte> ROM)
        {
            mArray = ROM;
            images = new FFTAImages(ref ROM);
        }

        // Getters
        public int SearchStartPos { get => searchStartPos; set => searchStartPos = value; }
        public int LastReadLength { get => lastReadLength; }
        public bool LastReadCompressed { get => lastReadCompressed; }
        public string LastReadHeader { get => lastReadHeader; }

        /// <summary>
        /// Reads plain text with no header. Only LastReadLength is set: LastReadHeader and
        /// LastReadCompressed keep describing the last read with hasHeader given.
        /// </summary>
        public string ReadString(int offset, string newLine)
        {
            int length;
            string text = ReadText(mArray, offset, newLine, out length);
            lastReadLength = length;
            return text;
        }

        /// <summary>
        /// With a header the two bytes at offset are a little-endian header and the text follows
        /// them. Header bit 0x0002 marks an LZSS block instead of plain text; a block length the
        /// codec refuses (below 0 or over 65536) reads as empty text 2 bytes long. LastReadLength
        /// counts every byte the string takes in the ROM, header included.
        /// </summary>
        public string ReadString(int offset, string newLine, bool hasHeader)
        {
            int length;
            lastReadHeader = "";
            lastReadCompressed = false;

            if (!hasHeader)
            {
                return ReadString(offset, newLine);
            }

            UInt16 header = GetUInt16(offset);
            lastReadHeader = header.ToString("X4");

            if ((header & 0x0002) == 0)
            {
                string text = ReadText(mArray, offset + 2, newLine, out length);
                lastReadLength = 2 + length;
                return text;
            }

            lastReadCompressed = true;
            int blockLength = GetBigInt32(offset + 2);
            if (blockLength < 0 || blockLength > 65536)
            {
                lastReadLength = 2;
                return "";
            }

            // A block needs at most two source bytes for each byte it unpacks, past its 4-byte
            // length, so only that much of the ROM is copied out for the codec.
            byte[] unpacked = new byte[blockLength];
            byte[] block = mArray.GetRange(offset + 2, Math.Min(mArray.Count - offset - 2, 8 + unpacked.Length * 2)).ToArray();
            lzss.Decompress(block, ref unpacked, out length);

            lastReadLength = 2 + length;
            return ReadText(unpacked, 0, newLine, out length);
        }

        /// <summary>
        /// length is the bytes read through the 0x00, or to the end of data when there is none.
        /// </summary>
        private string ReadText(IList<byte> data, int offset, string newLine, out int length)
        {
            StringBuilder sb = new StringBuilder();
            int pos = offset;

            while (pos < data.Count && data[pos] != 0x00)
            {
                byte current = data[pos];

                if ((current == 0x40 || current >= 0x80) && pos + 1 < data.Count)
                {
                    if (current == 0x40 && data[pos + 1] == 0x6E) sb.Append(newLine);
                    else if (current == 0x40 && data[pos + 1] == 0x73) sb.Append(' ');
                    else sb.Append("[" + current.ToString("X2") + data[pos + 1].ToString("X2") + "]");
                    pos += 2;
                }
                else
                {
                    if (current >= 0x21 && current <= 0x7E && current != 0x40 && current != 0x5B) sb.Append((char)current);
                    else sb.Append("[" + current.ToString("X2") + "]");
                    pos++;
                }
            }

            length = Math.Min(pos + 1, data.Count) - offset;
            return sb.ToString();
        }

        /// <summary>
        /// The inverse of ReadString: a new line becomes 40 6E, a space 40 73, and 2 or 4 hex digits
        /// in brackets the bytes they name. Any other character throws. addEnd appends the 0x00.
        /// </summary>
        public byte[] GetBytes(string text, FFTAStringType type, bool addEnd)
        {
            List<byte> ret = new List<byte>();

            for (int i = 0; i < text.Length; i++)
            {
                char current = text[i];

                // "\r\n" is written once, by its '\n'.
                if (current == '\r' && i + 1 < text.Length && text[i + 1] == '\n') continue;

                if (current == '\n')
                {
                    ret.Add(0x40);
                    ret.Add(0x6E);
                }
                else if (current == ' ')
                {
                    ret.Add(0x40);
                    ret.Add(0x73);
                }
                else if (current == '[')
                {
                    int end = text.IndexOf(']', i);
                    string hex = text.Substring(i + 1, end - i - 1);
                    if (hex.Length != 2 && hex.Length != 4)
                    {
                        throw new FormatException("Bracketed codes take 2 or 4 hex digits: [" + hex + "]");
                    }

                    int value = int.Parse(hex, NumberStyles.AllowHexSpecifier);
                    if (hex.Length == 4) ret.Add((byte)(value >> 8));
                    ret.Add((byte)(value & 0xFF));
                    i = end;
                }
                else if (current >= 0x21 && current <= 0x7E)
                {
                    ret.Add((byte)current);
                }
                else
                {
                    throw new FormatException("The character '" + current + "' has no encoding.");
                }
            }

            if (addEnd) ret.Add(0x00);

            return ret.ToArray();
        }

        /// <summary>
        /// Looks for the encoded text from SearchStartPos on. Returns the offset of the hit, or with
        /// findStart the offset just after the 0x00 before it, and -1 when there is none. The
        /// length of the encoded text is given back through stringLength and LastReadLength.
        /// Text that has no encoding is found nowhere.
        /// </summary>
        public int FindNextString(string text, bool findStart, out int stringLength)
        {
            byte[] search;
            stringLength = 0;
            try
            {
                search = GetBytes(text, FFTAStringType.Any, false);
            }
            catch
            {
                return -1;
            }
            stringLength = search.Length;
            lastReadLength = search.Length;

            for (int pos = Math.Max(searchStartPos, 0); pos + search.Length <= mArray.Count; pos++)
            {
                int matched = 0;
                while (matched < search.Length && mArray[pos + matched] == search[matched])
                {
                    matched++;
                }

                if (matched == search.Length)
                {
                    if (findStart)
                    {
                        while (pos > 0 && mArray[pos - 1] != 0x00)
                        {
                            pos--;
                        }
                    }
                    return pos;
                }
            }

            return -1;
        }

        /// <summary>
        /// Finds the first 4-byte aligned ROM pointer (0x08000000 + offset) to offset, or -1.
        /// </summary>
        public int FindPointer(int offset)
        {
            for (int pos = 0; pos + 3 < mArray.Count; pos += 4)
            {
                if (GetInt32(pos) == 0x08000000 + offset)
                {
                    return pos;
                }
            }

            return -1;
        }

        /// <summary>
        /// Draws the text as colour 1 of the palette into 4bpp tiles, 8 pixels wide and 16 high a
        /// character, one text line under another. width is rounded down to whole tiles.
        /// </summary>
        public Image DisplayString(string text, int width, int palIndex)
        {
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            width -= width % 8;
            int height = lines.Length * 16;
            byte[] tiles = new byte[width * height / 2];

            for (int line = 0; line < lines.Length; line++)
            {
                for (int column = 0; column < lines[line].Length && column < width / 8; column++)
                {
                    int character = lines[line][column];
                    if (character >= 0x61 && character <= 0x7E) character -= 0x20;
                    if (character < 0x20 || character > 0x60) continue;

                    // Each glyph pixel is drawn 2 by 2, leaving a border of 1 at the sides and 3 at
                    // the top of the character.
                    for (int bit = 0; bit < 15; bit++)
                    {
                        if ((previewFont[character - 0x20] & (0x4000 >> bit)) == 0) continue;

                        for (int pixel = 0; pixel < 4; pixel++)
                        {
                            int x = column * 8 + 1 + (bit % 3) * 2 + pixel % 2;
                            int y = line * 16 + 3 + (bit / 3) * 2 + pixel / 2;
                            int index = ((y / 8) * (width / 8) + x / 8) * 32 + (y % 8) * 4 + (x % 8) / 2;
                            tiles[index] |= (byte)((x % 2 == 0) ? 0x01 : 0x10);
                        }
                    }
                }
            }

            return images.BuildTiledImageFromBytes(tiles, palIndex, width, height);
        }
    }
}
