/*
 * Packs and unpacks an LZ-style byte format: a 4-byte big-endian unpacked length, then commands
 * picked by their first byte. The commands are back-references of three sizes into output already
 * written, literal runs, and runs of 00 or FF bytes. Compress walks the input and gathers the
 * bytes before each usable earlier match into a pending range. It codes that range as runs and
 * literals, then codes the match. The Decompress overloads replay the commands into a caller-given
 * or a new buffer, and DefineCompression walks them the same way to list them as text.
 * GetCompressionIndex holds the three back-reference limits the encoder checks.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
namespace FFTAROMEditor
{
    /// <summary>
    /// Holds no fields; every method works only on its arguments, so one instance can serve any
    /// number of blocks.
    /// </summary>
    class LZSS
    {
        
        /// <summary>
        /// Lists the commands in a block as text and writes no output. It reads up to twice destLen
        /// bytes of source after the header, the most a block of destLen bytes can take.
        /// </summary>
        public string DefineCompression(BinaryReader br)
        {
            StringBuilder sb = new StringBuilder();
            byte[] source;
            int destLen, sourcePos = 0, destPos = 0;
            int copyPos = 0;

            int count, distance;

            source = br.ReadBytes(4);
            // The length is big-endian with byte 0 the highest, so a header of 00 00 12 34
            // declares 4660 unpacked bytes.
            destLen = source[3] | (source[2] << 8) | (source[1] << 16) | (source[0] << 24);

            source = br.ReadBytes(destLen * 2);
            while (destPos < destLen)
            {
                // Commands are tested in this order: a set high bit wins over 0x40, which wins
                // over 0x20 and then 0x10. Only first bytes below 0x10 are read as the whole
                // values 0, 1 and 2. A first byte from 3 to 15 matches no branch and is passed
                // over by the increment at the end of the loop.
                if ((source[sourcePos] & 0x80) == 0x80)
                {
                    // Two-byte back-reference: the low 3 bits and the second byte form an 11-bit
                    // distance, and copyPos lies that distance plus one behind destPos. The text
                    // shows copyPos, the output position the copy starts from, rather than the
                    // distance.
                    copyPos = destPos - ((source[sourcePos] & 7) << 8) - source[sourcePos + 1] - 1;
                    sb.AppendLine(source[sourcePos].ToString("X2") + " " + source[sourcePos + 1].ToString("X2") + " -- --: Track back " + copyPos.ToString() + " bytes from data and copy " + (((source[sourcePos] >> 3) & 0xF) + 3).ToString() + " bytes.");
                    count = ((source[sourcePos] >> 3) & 0xF) + 3;

                    // Only destPos moves, since nothing is written; keeping it in step is what
                    // makes each later copyPos match the position Decompress would use.
                    for (; count > 0; count--)
                    {
                        destPos++;
                    }
                    sourcePos += 1;
                }
                else if ((source[sourcePos] & 0x40) == 0x40)
                {
                    // Literal run of 1 to 64 bytes; the loop prints each byte and steps sourcePos
                    // onto it, so the shared increment at the loop's end lands on the next
                    // command.
                    sb.Append(source[sourcePos].ToString("X2") + " -- -- --: The following " + ((source[sourcePos] & 0x3F) + 1).ToString() + " byte(s) are uncompressed:          ");
                    count = (source[sourcePos] & 0x3F) + 1;
                    for (; count > 0; count--)
                    {
                        sourcePos++;
                        sb.Append(source[sourcePos].ToString("X2") + " ");
                        destPos++;
                    }
                    sb.AppendLine();
                }
                else if ((source[sourcePos] & 0x20) == 0x20)
                {
                    // Short zero run: the low 5 bits plus 2 give 2 to 33 bytes in a one-byte
                    // command.
                    sb.AppendLine(source[sourcePos].ToString("X2") + " -- -- --: Output " + ((source[sourcePos] & 0x1F) + 2).ToString() + " 00-Bytes");
                    count = (source[sourcePos] & 0x1F) + 2;
                    for (; count > 0; count--)
                    {
                        destPos++;
                    }
                }
                else if ((source[sourcePos] & 0x10) == 0x10)
                {
                    // Three-byte back-reference: a 14-bit distance from the low 6 bits of the
                    // second byte and the whole third byte; a copyPos before the start of output
                    // is clamped to 0.
                    distance = ((source[sourcePos + 1] & 0x3F) << 8) | (source[sourcePos + 2]);
                    copyPos = destPos - distance - 1;
                    if (copyPos < 0)
                    {
                        copyPos = 0;
                    }

                    sb.AppendLine(source[sourcePos].ToString("X2") + " " + source[sourcePos + 1].ToString("X2") + " " + source[sourcePos + 2].ToString("X2") + " --: Track back " + copyPos.ToString() + " bytes from data and copy " + ((((source[sourcePos + 1] >> 2) & 48) | (source[sourcePos] & 15)) + 4).ToString() + " bytes.");

                    count = (((source[sourcePos + 1] >> 2) & 48) | (source[sourcePos] & 15)) + 4;
                    for (; count > 0; count--)
                    {
                        destPos++;
                    }
                    sourcePos += 2;
                }
                else if (source[sourcePos] == 1)
                {
                    // FF run: the second byte plus 3 gives 3 to 258 bytes.
                    sb.AppendLine(source[sourcePos].ToString("X2") + " " + source[sourcePos + 1].ToString("X2") + " -- --: Output " + (source[sourcePos + 1] + 3).ToString() + " FF-Bytes");

                    count = source[sourcePos + 1] + 3;
                    for (; count > 0; count--)
                    {
                        destPos++;
                    }
                    sourcePos++;
                }
                else if (source[sourcePos] == 2)
                {
                    sb.AppendLine(source[sourcePos].ToString("X2") + " " + source[sourcePos + 1].ToString("X2") + " -- --: Output " + (source[sourcePos + 1] + 3).ToString() + " 00-Bytes");

                    count = source[sourcePos + 1] + 3;
                    for (; count > 0; count--)
                    {
                        destPos++;
                    }
                    sourcePos++;

                }
                else if (source[sourcePos] == 0)
                {
                    // Four-byte back-reference: byte 1 is the count less 5 (5 to 260), and bytes 2
                    // and 3 are a big-endian 16-bit distance.
                    distance = source[sourcePos + 3] | (source[sourcePos + 2] << 8);
                    copyPos = destPos - distance - 1;
                    if (copyPos < 0)
                    {
                        copyPos = 0;
                    }
                    sb.AppendLine(source[sourcePos].ToString("X2") + " " + source[sourcePos + 1].ToString("X2") + " " + source[sourcePos + 2].ToString("X2") + source[sourcePos + 3].ToString("X2") + ": Track back " + copyPos.ToString() + " bytes from data and copy " + (source[sourcePos + 1] + 5).ToString() + " bytes.");
                    count = source[sourcePos + 1] + 5;
                    for (; count > 0; count--)
                    {
                        destPos++;
                    }
                    sourcePos += 3;
                }
                // Every branch leaves sourcePos on its command's last byte, so this single step
                // moves to the next command.
                sourcePos++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Drops the consumed-size figure of the full overload; the result is still the unpacked
        /// length, or -1 after the error box.
        /// </summary>
        public int Decompress(byte[] source, ref byte[] dest)
        {
            int i;
            return Decompress(source, ref dest, out i);
        }

        /// <summary>
        /// Decodes an in-memory block whose first four bytes are the header. dest must already hold
        /// at least the unpacked length; it is written from index 0 and is never resized. inSize
        /// counts the header and commands together, so it is the offset in source of whatever
        /// follows the block.
        /// </summary>
        public int Decompress(byte[] source, ref byte[] dest, out int inSize)
        {
            try
            {
                int destLen, sourcePos = 0, destPos = 0;
                int copyPos = 0, distance = 0, count;

                destLen = source[3] | (source[2] << 8) | (source[1] << 16) | (source[0] << 24);
                sourcePos = 4;
                while (destPos < destLen)
                {
                    if ((source[sourcePos] & 0x80) == 0x80) //And with 1000 0000
                    {
                        // Copies go forward one byte at a time, so a distance shorter than the
                        // count repeats bytes. For example, distance 0 at destPos 10 sets copyPos
                        // to 9 and copies byte 9 into 10, 11, 12 and so on.
                        copyPos = destPos - ((source[sourcePos] & 7) << 8) - source[sourcePos + 1] - 1;
                        count = ((source[sourcePos] >> 3) & 0xF) + 3;

                        for (; count > 0; count--)
                        {
                            dest[destPos] = dest[copyPos];
                            destPos++;
                            copyPos++;
                        }
                        sourcePos++;
                    }
                    else if ((source[sourcePos] & 0x40) == 0x40) //And with 0100 0000
                    {
                        count = (source[sourcePos] & 0x3F) + 1;
                        for (; count > 0; count--)
                        {
                            sourcePos++;
                            dest[destPos] = source[sourcePos];
                            destPos++;
                            // Stopping at destLen also ends the outer loop, since its condition
                            // fails once destPos reaches destLen.
                            if (destPos >= destLen)
                            {
                                break;
                            }
                        }
                    }
                    else if ((source[sourcePos] & 0x20) == 0x20) //And with 0010 0000
                    {
                        count = (source[sourcePos] & 0x1F) + 2;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = 0;
                            destPos++;
                            if (destPos >= destLen)
                            {
                                break;
                            }
                        }
                    }
                    else if ((source[sourcePos] & 0x10) == 0x10) //And with 0001 0000
                    {
                        distance = ((source[sourcePos + 1] & 0x3F) << 8) | (source[sourcePos + 2]);
                        copyPos = destPos - distance - 1;
                        if (copyPos < 0)
                        {
                            copyPos = 0;
                        }
                        // The count's low 4 bits come from the first byte and bits 4 and 5 from
                        // the top two bits of the second byte, giving 4 to 67. For example, 14 93
                        // 88 gives count 0x24 + 4 = 40 and distance 0x1388 = 5000, so 40 bytes are
                        // copied from 5001 bytes back.
                        count = (((source[sourcePos + 1] >> 2) & 48) | (source[sourcePos] & 15)) + 4;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = dest[copyPos];
                            copyPos++;
                            destPos++;
                            if (destPos >= destLen)
                            {
                                break;
                            }
                        }
                        sourcePos += 2;
                    }
                    else if (source[sourcePos] == 1)
                    {
                        count = source[sourcePos + 1] + 3;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = 0xFF;
                            destPos++;
                            if (destPos >= destLen)
                            {
                                break;
                            }
                        }
                        sourcePos++;
                    }
                    else if (source[sourcePos] == 2)
                    {
                        count = source[sourcePos + 1] + 3;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = 0;
                            destPos++;
                            if (destPos >= destLen)
                            {
                                break;
                            }
                        }
                        sourcePos++;

                    }
                    else if (source[sourcePos] == 0)
                    {
                        // The 16-bit distance reaches up to 65536 bytes back, the widest of the
                        // three back-reference forms.
                        distance = source[sourcePos + 3] | (source[sourcePos + 2] << 8);
                        copyPos = destPos - distance - 1;
                        if (copyPos < 0)
                        {
                            copyPos = 0;
                        }
                        count = source[sourcePos + 1] + 5;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = dest[copyPos];
                            destPos++;
                            if (destPos >= destLen)
                            {
                                break;
                            }
                            copyPos++;
                        }
                        sourcePos += 3;
                    }
                    sourcePos++;
                }
                // sourcePos began at 4, so this figure includes the header.
                inSize = sourcePos;
                return destLen;
            }
            catch (Exception ex)
            {
                // Any exception, such as an index past either array, ends decoding here with a
                // message box, and the caller sees -1 in both the result and inSize.
                MessageBox.Show(ex.Message, "LZSS Decompression Error");
                inSize = -1;
                return -1;
            }
        }

        /// <summary>
        /// Reads the header and body from a stream and allocates dest itself. It refuses lengths
        /// over 65536 and returns -1 with a null dest. The reader ends just after the block.
        /// </summary>
        public int Decompress(BinaryReader br, out byte[] dest, out int inSize)
        {
            try
            {
                byte[] source;
                int destLen, sourcePos = 0, destPos = 0;
                int copyPos = 0, distance = 0, count;
                source = br.ReadBytes(4);
                destLen = source[3] | (source[2] << 8) | (source[1] << 16) | (source[0] << 24);
                // A negative length comes from a header whose first byte has its top bit set. A
                // length of 0 reads no body and returns 0 with inSize 4.
                if (destLen < 0 || destLen > 65536)
                {
                    dest = null;
                    inSize = 0;
                    return -1;
                }
                // A block takes at most two bytes for each byte it unpacks.
                source = br.ReadBytes(destLen * 2);
                // The loops below have no destLen checks. A command that would write past dest, or
                // read past the bytes read, throws and ends in the catch, which returns -1 with a
                // null dest.
                dest = new byte[destLen];

                while (destPos < destLen)
                {
                    if ((source[sourcePos] & 0x80) == 0x80) //And with 1000 0000
                    {
                        copyPos = destPos - ((source[sourcePos] & 7) << 8) - source[sourcePos + 1] - 1;
                        count = ((source[sourcePos] >> 3) & 0xF) + 3;

                        for (; count > 0; count--)
                        {
                            dest[destPos] = dest[copyPos];
                            destPos++;
                            copyPos++;
                        }
                        sourcePos++;
                    }
                    else if ((source[sourcePos] & 0x40) == 0x40) //And with 0100 0000
                    {
                        count = (source[sourcePos] & 0x3F) + 1;
                        for (; count > 0; count--)
                        {
                            sourcePos++;
                            dest[destPos] = source[sourcePos];
                            destPos++;
                        }
                    }
                    else if ((source[sourcePos] & 0x20) == 0x20) //And with 0010 0000
                    {
                        count = (source[sourcePos] & 0x1F) + 2;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = 0;
                            destPos++;
                        }
                    }
                    else if ((source[sourcePos] & 0x10) == 0x10) //And with 0001 0000
                    {
                        distance = ((source[sourcePos + 1] & 0x3F) << 8) | (source[sourcePos + 2]);
                        copyPos = destPos - distance - 1;
                        if (copyPos < 0)
                        {
                            copyPos = 0;
                        }
                        count = (((source[sourcePos + 1] >> 2) & 48) | (source[sourcePos] & 15)) + 4;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = dest[copyPos];
                            copyPos++;
                            destPos++;
                        }
                        sourcePos += 2;
                    }
                    else if (source[sourcePos] == 1)
                    {
                        count = source[sourcePos + 1] + 3;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = 0xFF;
                            destPos++;
                        }
                        sourcePos++;
                    }
                    else if (source[sourcePos] == 2)
                    {
                        count = source[sourcePos + 1] + 3;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = 0;
                            destPos++;
                        }
                        sourcePos++;

                    }
                    else if (source[sourcePos] == 0)
                    {
                        distance = source[sourcePos + 3] | (source[sourcePos + 2] << 8);
                        copyPos = destPos - distance - 1;
                        if (copyPos < 0)
                        {
                            copyPos = 0;
                        }
                        count = source[sourcePos + 1] + 5;
                        for (; count > 0; count--)
                        {
                            dest[destPos] = dest[copyPos];
                            destPos++;
                            copyPos++;
                        }
                        sourcePos += 3;
                    }
                    sourcePos++;
                }
                // sourcePos here counts from the first body byte, so the 4 header bytes are added
                // back.
                inSize = sourcePos + 4;
                // ReadBytes can return fewer than destLen * 2 bytes near the end of the stream, so
                // the rewind uses source.Length, the count actually read.
                br.BaseStream.Position -= source.Length - sourcePos;
                return destLen; 

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "LZSS Decompression Error");
                inSize = -1;
                dest = null;
                return -1;
            }
        }

        public int Decompress(BinaryReader br, out byte[] dest)
        {
            int size;
            return Decompress(br, out dest, out size);
        }

        /// <summary>
        /// Counts how many bytes in a row equal match. Going forward, it checks start, start+1 and
        /// so on for up to length bytes. Going backwards, it checks start+length down to start+1,
        /// so the byte at start is never looked at and a length of 0 or less returns 0. For
        /// example, 07 05 00 00 with start 0 and length 3 backwards gives 2.
        /// </summary>
        private int CompareBytes(byte[] source, int start, int length, byte match, bool backwards)
        {
            int count = 0;
            if (backwards)
            {
                for (int i = 0; i < length; i++)
                {
                    if (source[start + (length - i)] != match)
                    {
                        break;
                    }
                    count++;
                }
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    if (source[start + i] != match)
                    {
                        break;
                    }
                    count++;
                }
            }
            return count;
        }

        private int CompareBytes(byte[] source, int start, int length, byte match)
        {
            return CompareBytes(source, start, length, match, false);
        }
        private int CompareBytes(byte[] source, byte match)
        {
            return CompareBytes(source, 0, source.Length, match, false);
        }

        /// <summary>
        /// Scans source from start for length bytes and finds the first run of match at least
        /// minLen long, including a run that reaches the end of the range. It returns the run's
        /// offset from start and sets len to the run's length. Shorter runs are dropped and the
        /// scan goes on. When none qualifies, len is below minLen and the result is -1, or the
        /// offset of a short run at the very end. For example, 05 00 07 00 00 00 with match 0 and
        /// minLen 2 gives 3 with len 3.
        /// </summary>
        private int FindFirstInstanceOfArray(byte[] source, int start, int length, byte match, int minLen, out int len)
        {
            int ret = -1;
            int count = 0;
            bool found = false;
            for (int i = 0; i < length; i++)
            {
                if (source[start + i] == match)
                {
                    if (found)
                    {
                        count++;
                    }
                }

                if ((source[start + i] == match) && !found)
                {
                    found = true;
                    count = 1;
                    ret = i;
                }

                if (source[start + i] != match)
                {
                    if (found)
                    {
                        // The run that just ended is long enough, so the first qualifying run is
                        // returned even if a longer one follows.
                        if (count >= minLen)
                        {
                            break;
                        }
                        else
                        {
                            ret = -1;
                            found = false;
                        }
                    }
                }
            }
            len = count;
            return ret;
        }

        /// <summary>
        /// Tries every earlier position as the source of a match for the bytes at start, and
        /// returns the best position (or -1) and its length. A match may run past start into the
        /// bytes it describes, which the decoders allow because they copy forward one byte at a
        /// time. Each call compares against all start earlier positions, so its cost grows with the
        /// position.
        /// </summary>
        private int FindLongestSubArray(byte[] source, int start, out int length)
        {
            int longestLength = 0, longestPos = -1;
            // Holds the command index of the best match so far. 4 is above every real index, so
            // the first encodable match that is not all 00 or all FF is taken.
            int minCompression = 4;
            for (int i = 0; i < start; i++)
            {
                int j = 0;
                while (source[i + j] == source[start + j])
                {
                    if (i + j >= start + j)
                    {
                        break;
                    }
                    j++;
                    // Stops at the end of the data so the next comparison does not read past it.
                    if (start + j >= source.Length)
                    {
                        break;
                    }
                }
                if (j > 0)
                {

                    if (start + j < source.Length)
                    {
                        // When the match ends in a 00 byte, the byte after it is also 00, and one
                        // byte less fits a smaller command, the match is cut by one. The cut zero
                        // is then left for the zero-run commands. For example, length 19 at
                        // distance 100 needs the 3-byte form, while 18 fits the 2-byte form.
                        if (CompareBytes(source, start, j - 1, 0, true) >= 1 && source[start + j] == 0 && GetCompressionIndex(j - 1, start - i - 1) != 0 && GetCompressionIndex(j - 1, start - i - 1) < GetCompressionIndex(j, start - i - 1))
                        {
                            j--;
                        }
                    }

                    // A longer match passes. A shorter one also passes when it uses a smaller
                    // command and falls short by no more than the difference in index. For
                    // example, if the best so far is 10 bytes at index 2, a 9-byte match at index
                    // 1 passes since 9 >= 10 - (2 - 1). An equal length at the same index keeps
                    // the earlier, farther position.
                    if ((j > longestLength || (j >= (longestLength - (minCompression - GetCompressionIndex(j, start - i - 1))) && GetCompressionIndex(j, start - i - 1) < minCompression)))
                    {
                        // Rejects matches with no encodable form, and matches made only of 00 or
                        // only of FF bytes, which are left to the run commands.
                        if (GetCompressionIndex(j, start - i - 1) != 0 && j > CompareBytes(source, start, j, 0) && j > CompareBytes(source, start, j, 0xFF))
                        {
                            longestLength = j;
                            longestPos = i;
                            minCompression = GetCompressionIndex(j, start - i - 1);
                        }
                    }
                }
            }
            length = longestLength;
            return longestPos;
        }
        /// <summary>
        /// Maps a match to the smallest back-reference that can hold it: 1 for the 2-byte form
        /// (length 3 to 18, distance under 2048), 2 for the 3-byte form (4 to 67, under 16384), 3
        /// for the 4-byte form (5 to 260, under 65536), and 0 when none fits. The distance is the
        /// stored value, one less than the gap between the two positions.
        /// </summary>
        private int GetCompressionIndex(int length, int distance)
        {
            if (length >= 3 && length <= 18 && distance < 2048)
            {
                return 1;
            }
            else if (length >= 4 && length <= 67 && distance < 16384)
            {
                return 2;
            }
            else if (length >= 5 && length <= 260 && distance < 65536)
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// Returns the packed length and sets dest to the packed bytes, header included. An input
        /// over 65536 bytes gets a header that the stream overload of Decompress refuses.
        /// </summary>
        public int Compress(byte[] source, out byte[] dest)
        {
            List<byte> ret = new List<byte>();
            int i = 0, j = 0, k = 0;
            int sourceSize = source.Length, found;
            int foundLength;
            // The header is the input length in big-endian order, as the decoders read it.
            ret.Add((byte)((sourceSize / 0x1000000) & 0xFF));
            ret.Add((byte)((sourceSize / 0x10000) & 0xFF));
            ret.Add((byte)((sourceSize / 0x100) & 0xFF));
            ret.Add((byte)(sourceSize & 0xFF));

            // Each pass collects the bytes before the next usable match as a pending range of
            // uncompressed bytes, codes that range, then codes the match. At the top of each pass,
            // i is the first byte not yet coded.
            while (i < sourceSize)
            {
                int trailingZeros, uncompressed = 0;
                int trailingFFs;

                foundLength = 0;
                found = -1;
                // k walks forward from i, and each rejected position adds one byte to the pending
                // range, so k stays equal to i + uncompressed.
                k = i;
                while (found == -1)
                {
                    // At the end of the input the whole rest stays pending and no match is coded
                    // in this pass.
                    if (k >= sourceSize)
                    {
                        break;
                    }

                    found = FindLongestSubArray(source, k, out foundLength);

                    if (found != -1)
                    {
                        // These count runs of 00 and FF at the end of the pending range, not
                        // counting its first byte; with fewer than two pending bytes both are 0.
                        trailingZeros = CompareBytes(source, i, uncompressed - 1, 0, true);
                        trailingFFs = CompareBytes(source, i, uncompressed - 1, 0xFF, true);
                        // Dropping a match moves k on by one, so the byte it started on becomes
                        // pending, where it can join a 00 or FF run.
                        if (uncompressed == 1 && source[i] == 0 && source[i + 1] == 0) //Prevent yet more single bytes from disappearing
                        {
                            found = -1;
                        }
                        else if (uncompressed == 1 && source[i] == 0xFF && source[i + 1] == 0xFF && source[i + 2] == 0xFF)//Do the same, but with 0xFF
                        {
                            found = -1;
                        }
                        else if (uncompressed == 2 && source[i] == 0xFF && source[i + 1] == 0xFF)
                        {
                            found = -1;
                        }
                        else
                        {

                            if (trailingZeros > 0)
                            {
                                // The pending zeros and the zeros that open the match would
                                // together make a run of two or more, which the zero-run commands
                                // can code, so the match is dropped.
                                if ((j = CompareBytes(source, k, foundLength, 0)) > 0)
                                {
                                    if (trailingZeros + j >= 2)
                                    {
                                        found = -1; //Prevent disappearing bytes before 0s via commands 0x00.
                                    }
                                }
                            }

                            if (trailingFFs > 0)
                            {
                                if ((j = CompareBytes(source, k, foundLength, 0xFF)) > 0)
                                {
                                    if (trailingFFs + j >= 3)
                                    {
                                        found = -1; //Prevent disappearing bytes before 0xFFs via commands 0x01.
                                    }
                                }
                            }

                            //Another fix has to be made in the scenario where I would use a 0x00 command when there's already one before or two before, causing extra bytes to be added. The fix: don't. Use another compression index instead - or uncompressed. This issue occurs when compression is 3:1 (for example the first issue that pops up is at the end of MANDRAKE.BIN)
                            if (trailingZeros == 0)
                            {
                                // With no pending zeros, a match of at least two zeros that is all
                                // zeros but for at most one byte is dropped as well.
                                j = CompareBytes(source, k, foundLength, 0);
                                if (j >= foundLength - 1 && j >= 2)
                                {
                                    found = -1;
                                }
                            }
                        }
                    }

                    // Either there is no match here or it was dropped, so the byte at k joins the
                    // pending range.
                    if (found == -1)
                    {
                        uncompressed++;
                        k++;
                    }
                }

                int uncomprBack = -1;
                int uncomprBackFF = -1;
                int uncomprOpFF = -1, uncomprOp0 = -1;

                // Codes the pending range front to back. The first 00 run of two or more, or FF
                // run of three or more, is coded together with the literals before it, and the
                // search repeats on what is left. With no such run, everything left goes out as
                // literals.
                while (uncompressed > 0)
                {
                    uncomprBack = FindFirstInstanceOfArray(source, i, uncompressed, 0, 2, out uncomprOp0);
                    uncomprBackFF = FindFirstInstanceOfArray(source, i, uncompressed, 0xFF, 3, out uncomprOpFF);

                    if (uncomprOp0 >= 2 || uncomprOpFF >= 3)
                    {
                        // Takes the zero run when it starts first or when there is no FF run of
                        // three; otherwise takes the FF run.
                        if (uncomprBack < uncomprBackFF && uncomprBack > -1 || uncomprOpFF < 3)
                        {
                            //Handle uncompressed copying
                            if (uncomprBack > 0)
                            {
                                // Literal commands hold at most 64 bytes, as below.
                                while (uncomprBack > 64)
                                {
                                    // 0x7F is a 64-byte literal command (0x40 | 63). The loop runs
                                    // only while more than 64 bytes remain, so the last command
                                    // holds 1 to 64 bytes; for example, 130 bytes go out as 64, 64
                                    // and 2.
                                    ret.Add((byte)(0x7F));
                                    for (j = 0; j < 64; j++)
                                    {
                                        ret.Add(source[i]);
                                        i++;
                                        uncompressed--;
                                        uncomprBack--;
                                    }
                                }

                                //Copy backwards block
                                ret.Add((byte)(0x40 + (((uncomprBack - 1) & 0x3F))));

                                if (i + uncomprBack > sourceSize)
                                {
                                    uncomprBack = sourceSize - i;
                                }
                                while (uncomprBack > 0)
                                {
                                    ret.Add(source[i]);
                                    i++;
                                    uncompressed--;
                                    uncomprBack--;
                                }
                            }

                            // A zero run of 2 to 33 takes the one-byte 0x20 form holding the count
                            // less 2; longer runs take 02 followed by the count less 3.
                            if (uncomprOp0 >= 2 && uncomprOp0 <= 33)
                            {
                                uncomprOp0 -= 2;
                                uncomprOp0 &= 0x1F;
                                ret.Add((byte)(0x20 | uncomprOp0));
                                uncompressed -= uncomprOp0 + 2;
                                i += uncomprOp0 + 2;
                            }
                            else if (uncomprOp0 >= 3)
                            {
                                ret.Add((byte)(0x02));
                                uncomprOp0 -= 3;
                                // Masking keeps the count byte and the amount consumed in step.
                                // For example, a 300-byte run first codes 44 zeros (297 & 0xFF =
                                // 41), which leaves 256 for the next pass, coded as 02 FD.
                                uncomprOp0 &= 0xFF;
                                ret.Add((byte)uncomprOp0);
                                uncompressed -= uncomprOp0 + 3;
                                i += uncomprOp0 + 3;
                            }
                        }
                        else
                        {
                            //Handle uncompressed copying
                            if (uncomprBackFF > 0)
                            {
                                // Literal commands hold at most 64 bytes, as below.
                                while (uncomprBackFF > 64)
                                {
                                    ret.Add((byte)(0x7F));
                                    for (j = 0; j < 64; j++)
                                    {
                                        ret.Add(source[i]);
                                        i++;
                                        uncompressed--;
                                        uncomprBackFF--;
                                    }
                                }

                                //Copy backwards block
                                ret.Add((byte)(0x40 + (((uncomprBackFF - 1) & 0x3F))));

                                if (i + uncomprBackFF > sourceSize)
                                {
                                    uncomprBackFF = sourceSize - i;
                                }
                                while (uncomprBackFF > 0)
                                {
                                    ret.Add(source[i]);
                                    i++;
                                    uncompressed--;
                                    uncomprBackFF--;
                                }
                            }

                            // FF runs have only the two-byte 01 form, 3 to 258 long, and longer
                            // runs are masked the same way as long zero runs.
                            if (uncomprOpFF >= 3)
                            {
                                ret.Add((byte)(0x01));
                                uncomprOpFF -= 3;
                                uncomprOpFF &= 0xFF;
                                ret.Add((byte)uncomprOpFF);
                                uncompressed -= uncomprOpFF + 3;
                                i += uncomprOpFF + 3;
                            }
                        }
                        // Looks again at the shrunken pending range, which may hold further runs.
                        continue;
                    }

                    while (uncompressed > 64)
                    {
                        ret.Add((byte)(0x7F));
                        for (j = 0; j < 64; j++)
                        {
                            ret.Add(source[i]);
                            i++;
                            uncompressed--;
                        }
                    }

                    // The last literal command takes what is left. uncompressed ends at 0, which
                    // ends the loop with i equal to k.
                    ret.Add((byte)(0x40 + (((uncompressed - 1) & 0x3F))));
                    if (i + uncompressed > sourceSize)
                    {
                        uncompressed = sourceSize - i;
                    }

                    while (uncompressed > 0)
                    {
                        ret.Add(source[i]);
                        i++;
                        uncompressed--;
                    }
                }

                if (found != -1)
                {
                    // i has reached k, the match start, so backDist is the same stored distance
                    // GetCompressionIndex accepted inside FindLongestSubArray.
                    int backDist = i - found - 1;
                    switch (GetCompressionIndex(foundLength, backDist))
                    {
                        case 1:
                            // For example, length 5 at backDist 300 (0x12C) gives 91 2C: bits 3 to
                            // 6 hold 2 and bits 0 to 2 hold 1.
                            ret.Add((byte)(0x80 | (((foundLength - 3) & 0xF) << 3) | ((backDist & 0x700) >> 0x8)));
                            ret.Add((byte)(backDist % 0x100));
                            break;
                        case 2:
                            // Length less 4 is split: its low 4 bits go here, and bits 4 and 5 go
                            // in the top of the next byte beside distance bits 8 to 13. For
                            // example, length 40 at backDist 5000 gives 14 93 88.
                            ret.Add((byte)(0x10 | ((foundLength - 4) & 0xF)));
                            ret.Add((byte)(((((foundLength - 4) & 0x30) << 2) | (((backDist & 0x3F00)) >> 0x8))));
                            ret.Add((byte)(backDist % 0x100));
                            break;
                        case 3:
                            // Four-byte form: 00, length less 5, then backDist big-endian.
                            ret.Add(0x00);
                            ret.Add((byte)(foundLength - 5));
                            ret.Add((byte)((backDist & 0xFF00) >> 0x8));
                            ret.Add((byte)(backDist % 0x100));
                            break;
                        default:
                            break;
                    }
                    // The matched bytes are now coded, so the next pass starts after them.
                    i += foundLength;
                }
            }
            dest = ret.ToArray();
            return ret.Count;
        }
    }
}
