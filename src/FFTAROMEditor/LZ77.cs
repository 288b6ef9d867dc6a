using System;
using System.IO;

namespace FFTAROMEditor
{
    /// <summary>
    /// LZ77 in the GBA BIOS layout. A 4-byte header holds the type in its low byte and the unpacked
    /// size in its upper 24 bits, followed by groups of eight items under one flag byte.
    /// </summary>
    class LZ77
    {
        /// <summary>
        /// dest must already hold at least header / 256 bytes; that size is also the return value.
        /// </summary>
        public int Decompress(byte[] source, ref byte[] dest)
        {
            int DataSize = source[0] | (source[1] << 8) | (source[2] << 16) | (source[3] << 24);
            int disp;
            int sourcepos = 4, destpos = 0;
            int blockcount, count, bit;
            int sizeRemaining = DataSize / 256;
            int returnvalueSize = sizeRemaining;

            while (sizeRemaining > 0)
            {
                byte flags = source[sourcepos];
                sourcepos++;
                // Flag bits are read from the top bit down. A set bit means a 2-byte
                // back-reference and a clear bit a literal byte.
                for (bit = 0; bit <= 7; bit++)
                {
                    if ((flags & 0x80) != 0)
                    {
                        // Big-endian pair: the top 4 bits are length minus 3 and the low 12 bits
                        // distance minus 1, so 0x30 0x05 copies 6 bytes from 6 back.
                        int pair = (source[sourcepos] << 8) | (source[sourcepos + 1]);
                        sourcepos += 2;
                        blockcount = (pair >> 12) + 3;
                        disp = (pair & 0x0FFF);

                        int copyPos = destpos - disp - 1;

                        // Copies byte by byte, so an overlapping copy repeats recent output;
                        // distance 1 fills a run.
                        for (count = 0; count < blockcount; count++)
                        {
                            // Positions before the start of the output are skipped, and those
                            // bytes are left as they are.
                            if (copyPos >= 0)
                                dest[destpos] = dest[copyPos];
                            destpos++;
                            copyPos++;
                            sizeRemaining--;
                            // Stops mid-group as soon as the size is reached; the remaining items
                            // are ignored.
                            if (sizeRemaining == 0)
                            {
                                return returnvalueSize;
                            }
                        }
                    }
                    else
                    {
                        dest[destpos] = source[sourcepos];
                        destpos++;
                        sourcepos++;
                        sizeRemaining--;
                        if (sizeRemaining == 0)
                        {
                            return returnvalueSize;
                        }
                    }
                    flags = (byte)((2 * flags) % 256);
                }
            }

            return returnvalueSize;
        }

        public int Decompress(BinaryReader br, out byte[] dest)
        {
            int DataSize = br.ReadInt32();
            int disp;
            int destpos = 0;
            int blockcount, count, bit;
            int sizeRemaining = DataSize / 256;
            int returnvalueSize = sizeRemaining;
            dest = new byte[returnvalueSize];
            // Reads the input a byte at a time, however many bytes it packs into, so the reader
            // ends just after the last item used.
            while (sizeRemaining > 0)
            {
                byte flags = br.ReadByte();
                for (bit = 0; bit <= 7; bit++)
                {
                    if ((flags & 0x80) != 0)
                    {
                        int pair = (br.ReadByte() << 8) | br.ReadByte();
                        blockcount = (pair >> 12) + 3;
                        disp = (pair & 0x0FFF);

                        int copyPos = destpos - disp - 1;

                        for (count = 0; count < blockcount; count++)
                        {
                            if (copyPos >= 0)
                                dest[destpos] = dest[copyPos];
                            destpos++;
                            copyPos++;
                            sizeRemaining--;
                            if (sizeRemaining == 0)
                            {
                                return returnvalueSize;
                            }
                        }
                    }
                    else
                    {
                        dest[destpos] = br.ReadByte();
                        destpos++;
                        sizeRemaining--;
                        if (sizeRemaining == 0)
                        {
                            return returnvalueSize;
                        }
                    }
                    flags = (byte)((2 * flags) % 256);
                }
            }

            return returnvalueSize;
        }

        /// <summary>
        /// Writes the 0x10 header with a 24-bit size, then the packed groups, and returns the bytes
        /// written including the header. The caller sizes dest.
        /// </summary>
        public int Compress(int sourceSize, byte[] source, ref byte[] dest)
        {
            int destpos = 0; //The position of the destination's current write address
            int srcbackpos;  //The source position in a previous block to compress from
            int srcpos = 0;  //Stores the actual position in the source for compression operations
            int scanPos = 0; //Stores the scan position in the source while looking for a match

            int matchLength; //Stores the length of the match at the distance being tried

            int matchDistance; //Stores that distance minus 1, as a reference holds it
            int lookBack;    //Stores how far back the match being tried starts

            byte flags;        //Stores one bit per block, set where the block is a reference
            byte[,] buffer = new byte[8, 2]; //Contains 8 blocks of 16 bits each

            // A sourceSize of 0x2000 gives the header 10 00 20 00.
            dest[0] = 0x10;
            dest[1] = (byte)(sourceSize % 256);
            dest[2] = (byte)((sourceSize / 256) % 256);
            dest[3] = (byte)((sourceSize / 65536) % 256);

            while (sourceSize > srcpos)
            {
                flags = 0;
                int i;

                #region Data Block Preparation

                for (i = 7; i >= 0 && srcpos < sourceSize; i--) //Codes 8 blocks, fewer where the source ends
                {
                    // The look-back window is capped at 4096 because distances have 12 bits.
                    if (srcpos < 4096)
                        lookBack = srcpos;
                    else
                        lookBack = 4096;

                    int longestMatch = 0;
                    int longestDistance = 0;

                    while (lookBack > 1)
                    {
                        scanPos = srcpos;
                        srcbackpos = srcpos - lookBack;

                        while (source[scanPos++] == source[srcbackpos++])
                        {
                            if (scanPos >= sourceSize) break;
                        }

                        matchLength = scanPos - srcpos - 1;
                        matchDistance = scanPos - srcbackpos - 1;

                        if (matchLength > longestMatch)
                        {
                            longestMatch = matchLength;
                            longestDistance = matchDistance;
                        }
                        // 18 is the longest match a reference can encode (15 + 3).
                        if (longestMatch > 18) break;

                        lookBack--;
                    }

                    // Shorter matches stay literals, since a reference takes two bytes.
                    if (longestMatch >= 3)
                    {
                        flags = (byte)(flags | (1 << i));

                        if (longestMatch >= 18)
                            longestMatch = 18;

                        buffer[i, 0] = (byte)((longestMatch - 3) * 0x10 | (longestDistance / 256));
                        buffer[i, 1] = (byte)(longestDistance % 256);

                        srcpos += longestMatch;
                    }
                    else
                    {
                        buffer[i, 0] = source[srcpos++];
                    }
                }

                #endregion

                #region Data Block Writing
                //Write the "value" to which block should use which compression mechanism    
                dest[4 + destpos++] = flags;

                for (int block = 7; block > i; block--) //Only the blocks coded above, so the last group ends with the source
                {
                    // Output positions are offset by 4 to leave room for the header.
                    dest[4 + destpos++] = buffer[block, 0]; //Write the block buffered above

                    if ((flags >= 0x80)) dest[4 + destpos++] = buffer[block, 1];


                    flags = (byte)(flags * 2 % 256);
                }
                #endregion
            }
            return destpos + 4;
        }
    }
}
