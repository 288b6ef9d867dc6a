/*
 * Loads one map's assets from a ROM image: its palette, 4-bit tile graphics, height/permission
 * grid and tile arrangement, each found through a 0x58-byte record in a table of map records.
 * LoadMap reads the whole file into memory and calls the loaders in turn. Each loader seeks to a
 * field in the record, follows the 32-bit offset stored there (relative to the table base) and
 * decodes the data according to its leading token byte, using the LZ77 and LZSS decoders. For some
 * tokens, a 24-bit pointer other than 0xFFFFFF redirects the loader to another map index, and it
 * retries with that record. GetTile then combines the decoded graphics and palette into cached 8x8
 * bitmaps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace FFTAROMEditor
{
    class FFTAMap
    {
        /// <summary>
        /// The record for map n starts at mapDataBase + n * mapDataSize; e.g. map 2 starts at
        /// 0x5691B4, so its arrangement pointer (offset 0x4) sits at 0x5691B8.
        /// </summary>
        const int mapDataBase = 0x569104;
        const int mapDataSize = 0x58;
        const int mapOffsetGraphics = 0x0;
        const int mapOffsetArrangement = 0x4;
        const int mapOffsetClipping = 0x8;
        const int mapOffsetPalette = 0xC;
        const int mapOffsetPermissions = 0x10;
        const int mapOffsetAnim0Data = 0x14;
        const int mapOffsetAnim0Graphics = 0x18;
        const int mapOffsetAnim0Dest = 0x1C;
        const int mapOffsetAnim1Data = 0x20;
        const int mapOffsetAnim2Data = 0x24;
        const int mapOffsetAnim3Data = 0x28;
        const int mapOffsetAnim4Data = 0x2C;
        const int mapOffsetAnim1Graphics = 0x30;
        const int mapOffsetAnim2Graphics = 0x34;
        const int mapOffsetAnim3Graphics = 0x38;
        const int mapOffsetAnim4Graphics = 0x3C;
        const int mapOffsetAnim1Dest = 0x40;
        const int mapOffsetAnim2Dest = 0x44;
        const int mapOffsetAnim3Dest = 0x48;
        const int mapOffsetAnim4Dest = 0x4C;
        const int mapOffset50 = 0x50;
        const int mapOffsetPaletteSource = 0x54;
        const int mapOffset55 = 0x55;
        const int mapOffsetPaletteIndex = 0x56;
        const int mapOffset57 = 0x57;
        /// <summary>
        /// Sizes of fully unpacked buffers; the permission buffer holds 16 rows of 32 bytes, which
        /// is a 16x16 grid of 2-byte cells.
        /// </summary>
        const int mapBufferPermissions = 0x0400;
        const int mapBufferPalette = 0x0800;
        const int mapBufferArrange = 0x2000;
        const int maxTiles = 1000;

        /// <summary>
        /// Decoded tile graphics buffers; GetTile reads only the first entry.
        /// </summary>
        private List<byte[]> _tiledata = new List<byte[]>();
        private List<Image> _frames = new List<Image>();
        /// <summary>
        /// Cache sheet: 1000 tiles of 8 pixels across, with one 8-pixel row of tiles for each of 8
        /// palettes.
        /// </summary>
        private Bitmap _tiles = new Bitmap(8000, 8 * 8);
        private int _mapwidth = 16;
        private int _mapdepth = 16;
        private string _ROM;

        private int[] _tilemap;
        private byte[] _permissiondata;
        private Color[] _palette;
        private Image _permissions;

        /// <summary>
        /// One flag per (tile, palette) slot of _tiles, indexed as tile + palette * maxTiles, set
        /// once that slot has been painted.
        /// </summary>
        private bool[] _tilesDrawn;

        private bool _anim0OnTopOfTiles;
        private int _anim0Size;
        

        private LZ77 lz77 = new LZ77();
        private LZSS lzss = new LZSS();

        /// <summary>
        /// Leaves the map unloaded until LoadMap is called.
        /// </summary>
        public FFTAMap(string ROM)
        {
            _ROM = ROM;
            Initiate();
        }

        public FFTAMap(string ROM, int mapIndex)
        {
            _ROM = ROM;
            Initiate();
            LoadMap(mapIndex);
        }

        private void Initiate()
        {
            // 8 slots per tile, matching the 8 palette rows of _tiles.
            _tilesDrawn = new bool[maxTiles * 8];

            for (int i = 0; i < _tilesDrawn.Length; i++)
            {
                _tilesDrawn[i] = false;
            }
        }

        public void LoadMap(int mapIndex)
        {
            // The whole file is copied into memory so every loader can seek freely, and
            // FileShare.ReadWrite lets the open succeed while another handle has the file open for
            // writing. Each loader sets the position itself, so the stream being left at its end
            // after CopyTo does no harm.
            MemoryStream ms = new MemoryStream();
            using (FileStream fs = new FileStream(_ROM, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.CopyTo(ms);
            }
            BinaryReader br = new BinaryReader(ms);
            // Cleared before LoadTiles appends, so a second LoadMap does not leave the previous
            // map's graphics at index 0, where GetTile reads.
            _tiledata.Clear();
            LoadPalette(br, mapIndex);
            LoadTiles(br, mapIndex);
            LoadPermissions(br, mapIndex);
            LoadTileMap(br, mapIndex);
        }

        /// <summary>
        /// An index past the end returns the last frame.
        /// </summary>
        private Image GetFrame(int frameIndex, float layer0Opacity, float layer1Opacity, float permissionsOpacity)
        {
            if (frameIndex >= _frames.Count)
            {
                frameIndex = _frames.Count - 1;
            }
            return _frames[frameIndex];
        }

        private void LoadTileMap(BinaryReader br, int mapIndex)
        {
            // The loop repeats only when a redirect names another map index, so a chain of
            // redirects is followed until a record holds data.
            bool complete = false;

            while (!complete)
            {
                br.BaseStream.Position = mapDataBase + (mapDataSize * mapIndex) + mapOffsetArrangement;

                // The field holds an offset from mapDataBase, not a file position.
                br.BaseStream.Position = mapDataBase + br.ReadInt32();

                byte token = br.ReadByte();

                byte[] result = new byte[mapBufferArrange];

                if (token == 0x01)
                {
                    // Little-endian 24-bit value: 0xFFFFFF means the data follows here, and
                    // anything else is the map index whose record is used instead.
                    int pointer = br.ReadByte() | br.ReadByte() * 0x100 | br.ReadByte() * 0x10000;

                    if (pointer != 0xFFFFFF)
                    {
                        mapIndex = pointer;
                        continue;
                    }

                    result = br.ReadBytes(mapBufferArrange);
                }
                else if (token == 0x10)
                {
                    // Stepping back lets the decoder read the token as the low byte of its 4-byte
                    // header, whose upper 24 bits give the output length.
                    br.BaseStream.Position -= 1;
                    lz77.Decompress(br, out result);
                }
                else if (token == 0x11)
                {
                    int pointer = br.ReadByte() | br.ReadByte() * 0x100 | br.ReadByte() * 0x10000;

                    if (pointer != 0xFFFFFF)
                    {
                        mapIndex = pointer;
                        continue;
                    }

                    // The 3 pointer bytes are already consumed here, so the decoder's header is
                    // the next 4 bytes.
                    lz77.Decompress(br, out result);
                }

                // Any other token leaves result as the zero-filled 0x2000-byte buffer.
                CreateTileMapFromArrangeData(result);

                complete = true;
            }
        }

        private void CreateTileMapFromArrangeData(byte[] arrangeData)
        {
            byte unk1 = arrangeData[0];
            byte unk2 = arrangeData[1];

            _tilemap = new int[mapBufferArrange];
        }

        private unsafe Image GetTile(int index, int palette)
        {
            Image tile = new Bitmap(8, 8);

            // Example: tile 3 in palette 2 uses flag slot 2003 and the square at x 24, y 16 of
            // _tiles.
            int pos = index + (palette * maxTiles);

            // The whole sheet is locked on each call, even when the tile is already cached; it is
            // unlocked before DrawImage copies from it.
            BitmapData data = _tiles.LockBits(new Rectangle(0, 0, _tiles.Width, _tiles.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            int stride = data.Stride;
            int colour = 0;
            int current = 0;

            byte* p = (byte*)data.Scan0;

            if (!_tilesDrawn[pos])
            {
                // Trace: tile 3, palette 2, row 1, column 5 reads byte 102 shifted right by 4, so
                // its high nibble; a nibble of 7 gives colour 39.
                for (int row = 0; row < 8; row++)
                {
                    for (int column = 0; column < 8; column++)
                    {
                        // A tile takes 32 bytes, 4 a row, two pixels a byte with the low nibble on the
                        // left. A nibble picks one of the 16 colours in this palette's row.
                        colour = ((_tiledata[0][index * 32 + row * 4 + column / 2] >> (column % 2 * 4)) & 0xF) + (palette * 16);
                        // The slot's 8x8 square: tiles side by side, one row of tiles per palette.
                        current = (palette * 8 + row) * stride + (index * 8 + column) * 4;

                        // Bytes go B, G, R, A because Format32bppArgb stores each pixel
                        // little-endian in memory; colour 0 of each palette row is made fully
                        // transparent.
                        p[current] = _palette[colour].B;
                        p[current + 1] = _palette[colour].G;
                        p[current + 2] = _palette[colour].R;
                        p[current + 3] = (colour % 16) == 0 ? (byte)0x00 : _palette[colour].A;
                    }
                }

                _tilesDrawn[pos] = true;
            }

            _tiles.UnlockBits(data);

            using (Graphics g = Graphics.FromImage(tile))
            {
                g.DrawImage(_tiles, new Rectangle(0, 0, 8, 8), new Rectangle(index * 8, palette * 8, 8, 8), GraphicsUnit.Pixel);
            }

            return tile;
        }

        /// <summary>
        /// A redirect may come from token 0x01 or 0x11. The packed forms go through
        /// UnpackMapHeightData, which also sets the grid size, while the full 0x400-byte forms fix
        /// it at 16x16.
        /// </summary>
        private void LoadPermissions(BinaryReader br, int mapIndex)
        {
            bool complete = false;
            while (!complete)
            {
                br.BaseStream.Position = mapDataBase + (mapDataSize * mapIndex) + mapOffsetPermissions;

                br.BaseStream.Position = mapDataBase + br.ReadInt32();

                byte token = br.ReadByte();

                if (token == 0x01)
                {
                    int pointer = br.ReadByte() | br.ReadByte() * 0x100 | br.ReadByte() * 0x10000;

                    if (pointer != 0xFFFFFF)
                    {
                        mapIndex = pointer;
                        continue;
                    }

                    // Reads a full buffer's worth of bytes, but UnpackMapHeightData stops at the
                    // terminating record.
                    _permissiondata = UnpackMapHeightData(br.ReadBytes(mapBufferPermissions));

                }
                else if (token == 0x10)
                {
                    br.BaseStream.Position -= 1;
                    lz77.Decompress(br, out _permissiondata);
                    _mapwidth = 16;
                    _mapdepth = 16;
                }
                else if (token == 0x11)
                {
                    int pointer = br.ReadByte() | br.ReadByte() * 0x100 | br.ReadByte() * 0x10000;

                    if (pointer != 0xFFFFFF)
                    {
                        mapIndex = pointer;
                        continue;
                    }
                    byte[] temp;
                    lz77.Decompress(br, out temp);
                    _permissiondata = UnpackMapHeightData(temp);
                }
                else
                {
                    // For any other token, the 0x400 bytes after the token byte are taken as the
                    // grid as it stands.
                    _permissiondata = br.ReadBytes(mapBufferPermissions);
                    _mapwidth = 16;
                    _mapdepth = 16;
                }
                complete = true;
            }
        }

        /// <summary>
        /// source is a series of records: a 16-bit little-endian byte offset into the grid, a
        /// 16-bit byte count, then that many bytes; a record whose offset and count are both 0 ends
        /// it. Cells are 2 bytes in rows of 32 bytes, and width and depth grow from 1x1 to cover
        /// the furthest column and row written.
        /// </summary>
        private byte[] UnpackMapHeightData(byte[] source)
        {
            _mapwidth = 1;
            _mapdepth = 1;

            bool complete = false;
            byte[] result = new byte[mapBufferPermissions];

            int data_pos = 0;
            while (!complete)
            {
                int pos = source[data_pos + 0] + source[data_pos + 1] * 0x100;
                int size = source[data_pos + 2] + source[data_pos + 3] * 0x100;

                data_pos += 4;

                if (pos == 0 && size == 0)
                {
                    complete = true;
                    break;
                }

                while (size > 0)
                {
                    result[pos] = source[data_pos];
                    result[pos + 1] = source[data_pos + 1];

                    pos += 2;
                    data_pos += 2;
                    size -= 2;

                    // pos - 2 is the cell just written.
                    if ((((pos - 2) % 32) / 2) + 1 > _mapwidth)
                    {
                        _mapwidth = (((pos - 2) % 32) / 2) + 1;
                    }

                    if (((pos - 2) / 32) + 1 > _mapdepth)
                    {
                        _mapdepth = ((pos - 2) / 32) + 1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The graphics pointer sits at offset 0 of the record.
        /// </summary>
        private void LoadTiles(BinaryReader br, int mapIndex)
        {
            br.BaseStream.Position = mapDataBase + (mapDataSize * mapIndex);

            br.BaseStream.Position = mapDataBase + br.ReadInt32();

            byte data_token = br.ReadByte();

            byte[] tempPointer = br.ReadBytes(3);

            // Bit 0x4000 of the 24 bits after the token (bit 6 of their middle byte) says whether
            // animation 0 draws above the tiles.
            _anim0OnTopOfTiles = ((tempPointer[0] | tempPointer[1] << 8 | tempPointer[2] << 16) & 0x004000) == 0x004000;

            // For 0x10 and 0x20, the decoder reads its own 4-byte header right after those bytes,
            // while 0x12 and 0x22 skip 4 more bytes first. Other tokens, or an empty result, add
            // nothing to _tiledata.
            if (data_token == 0x10)
            {
                byte[] result;

                if (lz77.Decompress(br, out result) > 0)
                {
                    _tiledata.Add(result);
                }
            }
            else if (data_token == 0x12)
            {
                br.BaseStream.Position += 4;
                byte[] result;

                if (lz77.Decompress(br, out result) > 0)
                {
                    _tiledata.Add(result);
                }
            }
            else if (data_token == 0x20)
            {
                byte[] result;
                if (lzss.Decompress(br, out result) > 0)
                {
                    _tiledata.Add(result);
                }
            }
            else if (data_token == 0x22)
            {
                br.BaseStream.Position += 4;
                byte[] result;
                if (lzss.Decompress(br, out result) > 0)
                {
                    _tiledata.Add(result);
                }
            }
        }

        private void LoadPalette(BinaryReader br, int mapIndex)
        {
            // The low 2 bits of the byte at 0x54 choose the source: 0 means the map's own palette
            // pointer, and any other value means a shared table.
            br.BaseStream.Position = mapDataBase + (mapDataSize * mapIndex) + mapOffsetPaletteSource;

            byte mapPaletteMetadata = (byte)(br.ReadByte() & 3);

            if (mapPaletteMetadata == 0)
            {
                br.BaseStream.Position = mapDataBase + (mapDataSize * mapIndex) + mapOffsetPalette;

                br.BaseStream.Position = mapDataBase + br.ReadInt32();

                if (br.ReadByte() == 0x10)
                {
                    br.BaseStream.Position -= 1;
                    byte[] result;
                    if (lz77.Decompress(br, out result) > 0)
                    {
                        CreatePaletteFromBytes(result, result.Length / 2);
                    }
                }
                else
                {
                    // The low 22 bits of the next 3 bytes give the raw length in bytes, at two
                    // bytes per colour.
                    int size = (br.ReadByte() | br.ReadByte() << 8 | br.ReadByte() << 16) & 0x3FFFFF;
                    byte[] data = br.ReadBytes(size);
                    CreatePaletteFromBytes(data, size / 2);
                }
            }
            else
            {
                // The byte at 0x56 picks an entry in the shared table.
                br.BaseStream.Position = mapDataBase + (mapDataSize * mapIndex) + mapOffsetPaletteIndex;

                int paletteindex = br.ReadByte();

                int paletteBase;

                // Mode 1 takes the table address from one fixed ROM location, and modes 2 and 3
                // take it from another; the mask keeps the low 25 bits so the stored address can
                // be used as a file position.
                if ((mapPaletteMetadata & 3) == 1)
                {
                    br.BaseStream.Position = 0x1A4F8;
                    paletteBase = br.ReadInt32() & 0x1FFFFFF;
                }
                else
                {
                    br.BaseStream.Position = 0x1A514;
                    paletteBase = br.ReadInt32() & 0x1FFFFFF;

                }
                // The table holds signed 16-bit offsets from its own base, two bytes per entry,
                // each pointing at LZSS data.
                br.BaseStream.Position = paletteBase + (paletteindex * 2);
                br.BaseStream.Position = paletteBase + br.ReadInt16();

                byte[] result;
                if (lzss.Decompress(br, out result) > 0) {
                    CreatePaletteFromBytes(result, result.Length / 2);
                }
            }
        }

        /// <summary>
        /// Colours are 16-bit little-endian, so length must be at most half of source's length.
        /// </summary>
        private void CreatePaletteFromBytes(byte[] source, int length)
        {
            _palette = new Color[length];
            
            for (int i = 0; i < length; i++)
            {
                _palette[i] = Get32BitColor((short)((source[i * 2]) | (source[(i * 2) + 1] << 8)));
            }
        }

        private Color Get32BitColor(short color)
        {
            // 15-bit colour: bits 0-4 are red, 5-9 green and 10-14 blue, each scaled by 8 to
            // 0-248; 0x001F gives (248, 0, 0) and 0x7FFF gives (248, 248, 248). Alpha is always
            // 0xFF here.
            return Color.FromArgb(0xFF, (color & 0x1F) * 0x08, (color & 0x3E0) / 0x20 * 0x08, (color & 0x7C00) / 0x400 * 0x08);
        }
    }
}
