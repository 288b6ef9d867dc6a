using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using FFTAROMEditor;
using Xunit;
using static FFTA_TextEditor.Tests.TestRom;

namespace FFTA_TextEditor.Tests
{
    public class MapTests
    {
        const int MapData = 0x569104;

        static void Pointer(byte[] rom, int map, int field, int offset)
        {
            Put(rom, MapData + 0x58 * map + field, (byte)offset, (byte)(offset >> 8), (byte)(offset >> 16), 0);
        }

        [Fact]
        public void LoadMap_ReadsPaletteTilesAndHeightsFromTheMapRecord()
        {
            byte[] rom = new byte[MapData + 0x3000];
            // Map 1's palette: two colours, 0x7FFF and 0x001F, stored plain.
            Pointer(rom, 1, 0xC, 0x100);
            Put(rom, MapData + 0x100, 0x00, 0x04, 0x00, 0x00, 0xFF, 0x7F, 0x1F, 0x00);
            // Its tiles: LZ77 after the token and a field whose bit 0x4000 puts animation 0 on top.
            byte[] tiles = Enumerable.Range(0, 64).Select(i => (byte)(i % 8 == 0 ? 0x11 : i % 3)).ToArray();
            byte[] packed = new byte[200];
            int size = new LZ77().Compress(tiles.Length, tiles, ref packed);
            Pointer(rom, 1, 0x0, 0x200);
            Put(rom, MapData + 0x200, 0x10, 0x00, 0x40, 0x00);
            Put(rom, MapData + 0x204, packed.Take(size).ToArray());
            // Its heights redirect to map 0's, which are packed: 4 bytes written at 0x40.
            Pointer(rom, 1, 0x10, 0x300);
            Put(rom, MapData + 0x300, 0x01, 0x00, 0x00, 0x00);
            Pointer(rom, 0, 0x10, 0x310);
            Put(rom, MapData + 0x310, 0x01, 0xFF, 0xFF, 0xFF, 0x40, 0x00, 0x04, 0x00, 1, 2, 3, 4, 0x00, 0x00, 0x00, 0x00);
            // Its arrangement: raw.
            Pointer(rom, 1, 0x4, 0x800);
            Put(rom, MapData + 0x800, 0x01, 0xFF, 0xFF, 0xFF);

            string path = Save(rom);
            FFTAMap map = new FFTAMap(path, 1);
            File.Delete(path);

            Assert.Equal(new[] { Color.FromArgb(248, 248, 248), Color.FromArgb(248, 0, 0) }, Get<Color[]>(map, "_palette"));
            Assert.Equal(tiles, Get<List<byte[]>>(map, "_tiledata").Single());
            Assert.True(Get<bool>(map, "_anim0OnTopOfTiles"));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, Get<byte[]>(map, "_permissiondata").Skip(0x40).Take(4));
            Assert.Equal(new[] { 2, 3 }, new[] { Get<int>(map, "_mapwidth"), Get<int>(map, "_mapdepth") });
        }

        [Fact]
        public void LoadMap_ReadsAFileOpenElsewhereAndGetTileDrawsEveryPixel()
        {
            byte[] rom = new byte[MapData + 0x3000];
            byte[] packed = new byte[200];
            // Map 0's palette: 32 colours, each as red as its number, packed into more than 64 bytes.
            byte[] colours = Enumerable.Range(0, 64).Select(i => (byte)(i % 2 == 0 ? i / 2 : 0)).ToArray();
            int size = new LZ77().Compress(colours.Length, colours, ref packed);
            Pointer(rom, 0, 0xC, 0x100);
            Put(rom, MapData + 0x100, packed.Take(size).ToArray());
            // Two tiles of random pixels.
            byte[] tiles = new byte[64];
            new System.Random(1).NextBytes(tiles);
            size = new LZ77().Compress(tiles.Length, tiles, ref packed);
            Pointer(rom, 0, 0x0, 0x200);
            Put(rom, MapData + 0x200, 0x10, 0x00, 0x00, 0x00);
            Put(rom, MapData + 0x204, packed.Take(size).ToArray());
            // Heights: one cell, the last of the first row.
            Pointer(rom, 0, 0x10, 0x300);
            Put(rom, MapData + 0x300, 0x01, 0xFF, 0xFF, 0xFF, 0x1E, 0x00, 0x02, 0x00, 1, 2, 0x00, 0x00, 0x00, 0x00);
            Pointer(rom, 0, 0x4, 0x800);
            Put(rom, MapData + 0x800, 0x01, 0xFF, 0xFF, 0xFF);

            string path = Save(rom);
            FFTAMap map;
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                map = new FFTAMap(path, 0);
            }
            File.Delete(path);

            Assert.Equal(new[] { 16, 1 }, new[] { Get<int>(map, "_mapwidth"), Get<int>(map, "_mapdepth") });
            // Tile 1 under palette 1: the low nibble is the left pixel, and colour 16 is transparent.
            Bitmap tile = (Bitmap)Call(map, "GetTile", 1, 1);
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++)
                {
                    int colour = 16 + ((tiles[32 + y * 4 + x / 2] >> (x % 2 * 4)) & 0xF);
                    Color pixel = tile.GetPixel(x, y);
                    Assert.Equal(colour == 16 ? 0 : Color.FromArgb(colour * 8, 0, 0).ToArgb(), pixel.A == 0 ? 0 : pixel.ToArgb());
                }
        }
    }
}
