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
        /// Returns the value before adding, like a postfix increment by optionalValue.
        /// </summary>
        int Inc(ref int variable, int optionalValue = 1) {
            int temp = variable;
            variable = variable + optionalValue;
            return temp;
        }

        int Dec(ref int source) {
            int temp = source;
            source--;
            return temp;
        }

        /// <summary>
        /// dest must already hold at least header / 256 bytes; that size is also the return value.
        /// </summary>
        public int Decompress(byte[] source, ref byte[] dest)
        {
            int DataSize = source[0] | (source[1] << 8) | (source[2] << 16) | (source[3] << 24);
            int j, disp;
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
                        int toInt = (source[sourcepos] << 8) | (source[sourcepos + 1]);
                        sourcepos += 2;
                        blockcount = (toInt >> 12) + 3;
                        disp = (toInt & 0x0FFF);

                        int displacementCount = destpos - disp - 1;

                        // Copies byte by byte, so an overlapping copy repeats recent output;
                        // distance 1 fills a run.
                        for (count = 0; count < blockcount; count++)
                        {
                            // Positions before the start of the output are skipped, and those
                            // bytes are left as they are.
                            if (displacementCount >= 0)
                                dest[destpos] = dest[displacementCount];
                            destpos++;
                            displacementCount++;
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
            int j, disp;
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
                        int toInt = (br.ReadByte() << 8) | br.ReadByte();
                        blockcount = (toInt >> 12) + 3;
                        disp = (toInt & 0x0FFF);

                        int displacementCount = destpos - disp - 1;

                        for (count = 0; count < blockcount; count++)
                        {
                            if (displacementCount >= 0)
                                dest[destpos] = dest[displacementCount];
                            destpos++;
                            displacementCount++;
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
            int outflag = 0; //Stores the amount of blocks compressed
            int srcpos = 0;  //Stores the actual position in the source for compression operations
            int blockFill = 0; //Stores the scan position in the source while looking for a match

            int bufferpos;   //Stores temporary position in buffer for certain calculations

            int srcBackPosSubtr; //Stores temporary rel. difference for another calculation
            int amountComprSize; //Buffer value

            byte flags;        //Stores flags for Unknown stuffs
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
                        amountComprSize = srcpos;
                    else
                        amountComprSize = 4096;

                    int lastmax = 0;
                    int comprLength = 0;

                    while (amountComprSize > 1)
                    {
                        blockFill = srcpos;
                        srcbackpos = srcpos - amountComprSize;

                        while (source[Inc(ref blockFill)] == source[Inc(ref srcbackpos)])
                        {
                            if (blockFill >= sourceSize) break;
                        }

                        bufferpos = blockFill - srcpos - 1;
                        srcBackPosSubtr = blockFill - srcbackpos - 1;

                        if (bufferpos > lastmax)
                        {
                            lastmax = bufferpos;
                            comprLength = srcBackPosSubtr;
                        }
                        // 18 is the longest match a reference can encode (15 + 3).
                        if (lastmax > 18) break;

                        Dec(ref amountComprSize);
                    }

                    // Shorter matches stay literals, since a reference takes two bytes.
                    if (lastmax >= 3)
                    {
                        flags = (byte)(flags | (1 << i));

                        if (lastmax >= 18)
                            lastmax = 18;

                        buffer[i, 0] = (byte)((lastmax - 3) * 0x10 | (comprLength / 256));
                        buffer[i, 1] = (byte)(comprLength % 256);

                        Inc(ref srcpos, lastmax);

                        Inc(ref outflag, 2);
                    }
                    else
                    {
                        buffer[i, 0] = source[Inc(ref srcpos)];

                        Inc(ref outflag, 1); // Number of blocks + 1; because a raw block only has a size of 8 bits
                    }
                }

                #endregion

                #region Data Block Writing
                //Write the "value" to which block should use which compression mechanism    
                dest[Inc(ref destpos) + 4] = flags;

                for (int block = 7; block > i; block--) //Only the blocks coded above, so the last group ends with the source
                {
                    // Output positions are offset by 4 to leave room for the header.
                    dest[Inc(ref destpos) + 4] = buffer[block, 0]; //Write the block buffered above

                    if ((flags >= 0x80)) dest[Inc(ref destpos) + 4] = buffer[block, 1];


                    flags = (byte)(flags * 2 % 256);
                }
                #endregion
            }
            return destpos + 4;
        }
    }
}
