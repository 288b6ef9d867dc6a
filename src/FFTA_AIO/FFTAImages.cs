/*
 * Unpacks entries of a packed graphics table in a ROM held as a byte list, and draws 4-bit tiled
 * pixel data as 32-bit bitmaps with one of three built-in palettes. FFTAImages reads the ROM
 * through the mArray list it shares with its caller, and the table's offsets and sizes are
 * big-endian. FFTAObject supplies little- and big-endian integer readers and conversions between
 * 15-bit and 24-bit colour.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FFTA_AIO
{
    class FFTAImages : FFTAObject
    {
        /// <summary>
        /// The 16-colour palettes in the order of the editor's palette box: Default, White and
        /// Textbox. Index 0 is drawn transparent whatever its colour; index 1 is the text ink.
        /// </summary>
        private Color[][] defPalettes = { new Color[] {
            Color.FromArgb(152, 136, 144), Color.FromArgb(16, 16, 8),
            Color.FromArgb(96, 128, 112), Color.FromArgb(248, 248, 232),
            Color.FromArgb(40, 72, 80), Color.FromArgb(168, 72, 8),
            Color.FromArgb(232, 136, 0), Color.FromArgb(248, 240, 0),
            Color.FromArgb(32, 80, 216), Color.FromArgb(88, 128, 248),
            Color.FromArgb(120, 200, 232), Color.FromArgb(192, 240, 232),
            Color.FromArgb(160, 192, 176), Color.FromArgb(32, 120, 8),
            Color.FromArgb(64, 192, 32), Color.FromArgb(128, 232, 32)}, new Color[] {
            Color.FromArgb(152, 136, 144), Color.FromArgb(248, 248, 248),
            Color.FromArgb(96, 128, 112), Color.FromArgb(248, 248, 232),
            Color.FromArgb(40, 72, 80), Color.FromArgb(168, 72, 8),
            Color.FromArgb(232, 136, 0), Color.FromArgb(248, 240, 0),
            Color.FromArgb(32, 80, 216), Color.FromArgb(88, 128, 248),
            Color.FromArgb(120, 200, 232), Color.FromArgb(192, 240, 232),
            Color.FromArgb(160, 192, 176), Color.FromArgb(32, 120, 8),
            Color.FromArgb(64, 192, 32), Color.FromArgb(128, 232, 32)}, new Color[] {
            Color.FromArgb(152, 136, 144), Color.FromArgb(56, 48, 40),
            Color.FromArgb(96, 128, 112), Color.FromArgb(248, 248, 232),
            Color.FromArgb(40, 72, 80), Color.FromArgb(168, 72, 8),
            Color.FromArgb(232, 136, 0), Color.FromArgb(248, 240, 0),
            Color.FromArgb(32, 80, 216), Color.FromArgb(88, 128, 248),
            Color.FromArgb(120, 200, 232), Color.FromArgb(192, 240, 232),
            Color.FromArgb(160, 192, 176), Color.FromArgb(32, 120, 8),
            Color.FromArgb(64, 192, 32), Color.FromArgb(128, 232, 32)} };

        /// <summary>
        /// Stores the caller's list itself, not a copy, so changes made on either side are seen by
        /// both.
        /// </summary>
        public FFTAImages(ref List<byte> ROM)
        {
            mArray = ROM;
        }

        public byte[] UnpackGraphics(int offset, int index)
        {
            return UnpackGraphics(offset, index, 1);
        }

        /// <summary>
        /// Returns the unpacked bytes of amount entries from index onward, joined into one array;
        /// an amount of -1 means every entry. At offset the table holds a big-endian entry count in
        /// bytes 2 and 3. At +4 it holds a big-endian offset to a shared dictionary header. From +8
        /// there is one big-endian 32-bit offset per entry. All offsets count from the table's
        /// start.
        /// </summary>
        public byte[] UnpackGraphics(int offset, int index, int amount)
        {

            List<byte> ret = new List<byte>();
            int entries = ((mArray[offset + 2] << 8) | mArray[offset + 3]);
            if (amount == -1)
            {
                index = 0;
                amount = entries;
            }
            // Clamps to the entries left; an index past the end makes amount negative, and the
            // result is empty.
            if (index + amount > entries)
            {
                amount = entries - index;
            }

            offset += 4;

            // offset - 4 is the table start again, the base for this offset.
            int relative = (offset - 4 + ((mArray[offset] << 24) | (mArray[offset + 1] << 16) | (mArray[offset + 2] << 8) | mArray[offset + 3]));
            int targetOffset = relative;

            offset += 4;
            int adjusted;

            for (int j = 0; j < amount; j++)
            {
                adjusted = offset - 8 + ((mArray[offset + (index * 4)] << 24) | (mArray[offset + (index * 4) + 1] << 16) | (mArray[offset + (index * 4) + 2] << 8) | mArray[offset + (index * 4) + 3]);
                // Every entry reuses the same dictionary at targetOffset.
                relative = targetOffset;

                int opType = mArray[relative];
                int opLen = mArray[relative + 1];
                int backLen = 0;
                // Types up to 2 carry a 16-bit big-endian size after the two type bytes. relative
                // ends past this header, at the dictionary data that back-references read from.
                if (opType <= 2)
                {
                    backLen = (((mArray[relative + 2]) << 8) | (mArray[relative + 3]));
                    relative += 2;
                }
                relative += 2;

                // opLen gives how many low bits of a 16-bit back-reference word hold the position.
                // For opLen 3 the mask is 0x0FFF, and countShift 5 leaves the top bits as the count.
                int mask = 0xFFFF >> (opLen + 1);

                int outSize = 0;
                int size = 0, backPos = 0;
                if (opType == 0) //uncompressed (copy out)
                {
                    outSize = backLen;
                }
                else if (opType == 3)
                {
                    // Type 3 takes the entry's size from the entry's own first two bytes instead
                    // of the dictionary header.
                    outSize = (((mArray[adjusted]) << 8) | (mArray[adjusted + 1]));
                    adjusted += 2;
                }
                else
                {
                    // Any other type returns null for the whole call, dropping entries already
                    // unpacked.
                    return null;
                }
                if (outSize != size)
                {
                    int countShift = 8 - opLen;
                    while (size != outSize)
                    {
                        int count;

                        // High bit set: a literal of the low 7 bits plus 1 bytes (1 to 128), taken
                        // from the entry itself.
                        if ((mArray[adjusted] & 0x80) == 0x80)
                        {
                            count = (mArray[adjusted] & 0x7F);
                            count++;
                            size = size + count;
                            count--;

                            adjusted++;

                            for (; count > -1; count--)
                            {
                                ret.Add((mArray[adjusted]));
                                adjusted++;
                            }

                            // Bytes past outSize stay in the result; the loop only stops.
                            if (size > outSize)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Otherwise the two bytes form a back-reference word. For example,
                            // with opLen 3, word 23 45 gives count (0x23 * 2) >> 5 + 3 = 5 and
                            // backPos 0x345, so 5 bytes are copied from relative + 0x345. Copies
                            // read the dictionary, never earlier output.
                            count = (mArray[adjusted] * 2) >> countShift;
                            count += 3;
                            count &= 0xFFFF;

                            backPos = (mArray[adjusted] << 8);
                            backPos |= mArray[adjusted + 1];
                            backPos &= mask;
                            size += count;
                            count--;

                            adjusted += 2;

                            for (int i = 0; count > -1; count--, i++)
                            {
                                ret.Add((mArray[relative + i + backPos]));
                            }

                            if (size > outSize)
                            {
                                break;
                            }
                        }
                    }
                }
                index++;
            }
            return ret.ToArray();
        }

        /// <summary>
        /// palIndex picks 0 Default, 1 White or 2 Textbox; any other value throws an index
        /// exception.
        /// </summary>
        public Image BuildTiledImageFromBytes(byte[] bytes, int palIndex, int width, int height)
        {
            return BuildTiledImageFromBytes(bytes, 0, ref defPalettes[palIndex], width, height);
        }
        public Image BuildTiledImageFromBytes(byte[] bytes, int index, int palIndex, int width, int height)
        {
            return BuildTiledImageFromBytes(bytes, index, ref defPalettes[palIndex], width, height);
        }

        /// <summary>
        /// Draws 4 bits per pixel in 8×8 tiles, placed left to right and then down, at 32 bytes a
        /// tile. Each byte holds two pixels with the low nibble on the left, so 0x31 gives palette
        /// colour 1 then colour 3. Returns null when bytes hold fewer than width * height / 2 bytes
        /// from index. The loops step a whole tile at a time, so width and height are taken as
        /// multiples of 8.
        /// </summary>
        public Image BuildTiledImageFromBytes(byte[] bytes, int index, ref Color[] palette, int width, int height)
        {
            if (bytes.Length < index + (width * height / 2))
            {
                return null;
            }
            Bitmap bmp = new Bitmap(width, height);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // The row stride in bytes; pixels are 4 bytes each in BGRA order.
            int stride = data.Stride;
            unsafe
            {
                byte* ptr = (byte*)data.Scan0;
                for (int yOffset = 0; yOffset < height; yOffset += 8)
                {
                    for (int xOffset = 0; xOffset < width; xOffset += 8)
                    {
                        for (int j = 0; j < 8; j++)
                        {
                            for (int k = 0; k < 8; k += 2)
                            {
                                // Colour index 0 gets alpha 0, so it is transparent whatever its
                                // palette entry.
                                ptr[((xOffset + k) * 4) + ((yOffset + j) * stride) + 3] = (byte)(((bytes[index] & 0xF) == 0) ? 0x0 : 255);
                                ptr[((xOffset + k) * 4) + ((yOffset + j) * stride) + 2] = palette[bytes[index] & 0xF].R;
                                ptr[((xOffset + k) * 4) + ((yOffset + j) * stride) + 1] = palette[bytes[index] & 0xF].G;
                                ptr[((xOffset + k) * 4) + ((yOffset + j) * stride) + 0] = palette[bytes[index] & 0xF].B;
                                ptr[((xOffset + k + 1) * 4) + ((yOffset + j) * stride) + 3] = (byte)(((bytes[index] / 0x10) == 0) ? 0x0 : 255);
                                ptr[((xOffset + k + 1) * 4) + ((yOffset + j) * stride) + 2] = palette[bytes[index] / 0x10].R;
                                ptr[((xOffset + k + 1) * 4) + ((yOffset + j) * stride) + 1] = palette[bytes[index] / 0x10].G;
                                ptr[((xOffset + k + 1) * 4) + ((yOffset + j) * stride) + 0] = palette[bytes[index] / 0x10].B;
                                index++;
                            }
                        }
                    }
                }
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// Reads length colours from the start of source, each a little-endian 16-bit value
        /// expanded by Get24BitColor.
        /// </summary>
        private Color[] CreatePaletteFromBytes(byte[] source, int length)
        {
            Color[] ret = new Color[length];
            for (int i = 0; i < length; i++)
            {
                ret[i] = Get24BitColor((short)(source[i * 2] | (source[i * 2 + 1] << 8)));
            }
            return ret;
        }
    }

    /// <summary>
    /// Base for the ROM readers: mArray holds the bytes that the instance readers index.
    /// </summary>
    public class FFTAObject
    {
        protected List<byte> mArray;

        /// <summary>
        /// Little-endian; the cast turns values from 0x8000 up negative, so low 00 and high 80 give
        /// -32768.
        /// </summary>
        public static Int16 GetInt16(byte low, byte high)
        {
            return (Int16)(low | (high << 8));
        }

        public static UInt16 GetUInt16(byte low, byte high)
        {
            return (UInt16)(low | (high << 8));
        }

        public static Int16 GetInt16(List<byte> array, int pos)
        {
            return GetInt16(array[pos], array[pos + 1]);
        }

        /// <summary>
        /// Big-endian form: the byte at pos is the high one.
        /// </summary>
        public static Int16 GetBigInt16(List<byte> array, int pos)
        {
            return GetInt16(array[pos + 1], array[pos]);
        }

        public static Int16 GetInt16(byte[] array, int pos)
        {
            return GetInt16(array[pos], array[pos + 1]);
        }

        public static Int16 GetBigInt16(byte[] array, int pos)
        {
            return GetInt16(array[pos + 1], array[pos]);
        }

        public Int16 GetInt16(int pos)
        {
            return GetInt16(mArray[pos], mArray[pos + 1]);
        }

        public Int16 GetBigInt16(int pos)
        {
            return GetInt16(mArray[pos + 1], mArray[pos]);
        }

        public UInt16 GetUInt16(int pos)
        {
            return GetUInt16(mArray[pos], mArray[pos + 1]);
        }

        /// <summary>
        /// byte0 is the lowest byte; a byte3 of 0x80 or above gives a negative result.
        /// </summary>
        public static int GetInt32(byte byte0, byte byte1, byte byte2, byte byte3)
        {
            return byte0 | (byte1 << 8) | (byte2 << 16) | (byte3 << 24);
        }

        public static int GetInt32(List<byte> array, int pos)
        {
            return GetInt32(array[pos], array[pos + 1], array[pos + 2], array[pos + 3]);
        }

        public static int GetInt32(byte[] array, int pos)
        {
            return GetInt32(array[pos], array[pos + 1], array[pos + 2], array[pos + 3]);
        }

        public static int GetBigInt32(List<byte> array, int pos)
        {
            return GetInt32(array[pos + 3], array[pos + 2], array[pos + 1], array[pos]);
        }

        public static int GetBigInt32(byte[] array, int pos)
        {
            return GetInt32(array[pos + 3], array[pos + 2], array[pos + 1], array[pos]);
        }



        public int GetInt32(int pos)
        {
            return GetInt32(mArray[pos], mArray[pos + 1], mArray[pos + 2], mArray[pos + 3]);
        }

        public int GetBigInt32(int pos)
        {
            return GetInt32(mArray[pos + 3], mArray[pos + 2], mArray[pos + 1], mArray[pos]);
        }

        /// <summary>
        /// Expands a 15-bit colour with red in bits 0 to 4, green in bits 5 to 9 and blue in bits
        /// 10 to 14, each shifted up 3. For example, 0x7FFF gives (248, 248, 248), and the low 3
        /// bits of each channel are always 0.
        /// </summary>
        public static Color Get24BitColor(Int16 color)
        {
            return Color.FromArgb(255, (color & 0x1F) << 0x3, (color & 0x3E0) >> 0x2, (color & 0x7C00) >> 0x7);
        }

        /// <summary>
        /// Packs back to the same 15-bit layout and drops the low 3 bits of each channel, so (255,
        /// 0, 7) gives 0x001F.
        /// </summary>
        public static Int16 Get15BitColor(byte r, byte g, byte b)
        {
            return (Int16)((r >> 0x3) | ((g >> 0x3) << 0x5) | ((b >> 0x3) << 0xA));
        }

        /// <summary>
        /// Puts the low byte in bits 0 to 4, the next byte in bits 5 to 9 and the third in bits 10
        /// to 14, ignoring the top byte.
        /// </summary>
        public static Int16 Get15BitColor(int color)
        {
            return (Int16)(((color & 0xFF) >> 0x3) | (((color & 0xFF00) >> 11)) << 0x5 | (((color & 0xFF0000) >> 19)) << 0xA);
        }

        public static Int16 Get15BitColor(Color color)
        {
            return (Int16)((color.R >> 0x3) | ((color.G >> 0x3) << 0x5) | ((color.B >> 0x3) << 0xA));
        }
    }
}
