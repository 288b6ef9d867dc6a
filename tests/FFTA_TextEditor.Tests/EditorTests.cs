/*
 * Drives the text editor form end to end with the TestRom helpers. Each test opens a ROM built by
 * Rom, sets values on named controls and calls the form's handlers directly. Assertions then read
 * the form's labels, text boxes, list and tree. Answer is set before each click that raises a
 * dialog with the title it names. The save tests compare the file on disk with the form's ROMarray
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FFTAROMEditor;
using Xunit;
using static FFTA_TextEditor.Tests.TestRom;

namespace FFTA_TextEditor.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// The text holds a new line, bracketed codes and a lone 0x07. None of these reads back as
        /// plain ASCII, so loading it checks that brackets come back as written.
        /// </summary>
        const string PlainText = "Hi there\n[8140][40AB][07]ok";
        const string PackedText = "Squeeze squeeze squeeze!";
        /// <summary>
        /// Packed is the LZSS block of PackedText alone, without the 2-byte header that Rom puts
        /// before it.
        /// </summary>
        static readonly byte[] Packed = Pack(PackedText);

        static byte[] Pack(string text)
        {
            byte[] block;
            new LZSS().Compress(Text(text), out block);
            return block;
        }

        /// <summary>
        /// A string pointed to from 0x100, one with a plain header, one with an LZSS header and two
        /// that hold "text".
        /// </summary>
        static byte[] Rom()
        {
            byte[] rom = New(0x1000);
            // 00 02 00 08 read little-endian is 0x08000200, the ROM pointer to the string at
            // 0x200.
            Put(rom, 0x100, 0x00, 0x02, 0x00, 0x08);
            Put(rom, 0x200, Text(PlainText));
            // 00 1A read little-endian is 0x1A00, with bit 0x0002 clear, so this header marks
            // plain text.
            Put(rom, 0x300, 0x00, 0x1A);
            Put(rom, 0x302, Text("Plain header"));
            // 02 00 is 0x0002, the LZSS bit.
            Put(rom, 0x400, 0x02, 0x00);
            Put(rom, 0x402, Packed);
            Put(rom, 0x500, Text("Some text here"));
            Put(rom, 0x540, Text("More text"));
            return rom;
        }

        /// <summary>
        /// Every load in these tests goes through here, so the offset and header box are set before
        /// each call to the load handler.
        /// </summary>
        static void Load(frmFFTATextEditor editor, int offset, bool header)
        {
            Get<NumericUpDown>(editor, "numStringLocation").Value = offset;
            Get<CheckBox>(editor, "chkHasHeader").Checked = header;
            Click(editor, "btnLoadString_Click");
        }

        static string Shown(frmFFTATextEditor editor, string control)
        {
            return Get<Control>(editor, control).Text;
        }

        static string[] Info(frmFFTATextEditor editor)
        {
            // The four labels in the order the tests compare them: header, compression, read size
            // and pointer.
            return new[] { "lblHasHeader", "lblCompression", "lblStringSize", "lblPointerStyle" }.Select(l => Shown(editor, l)).ToArray();
        }

        static IEnumerable<string> Results(frmFFTATextEditor editor)
        {
            // Each call runs the find again. With chkFindAll off, successive calls step on to the
            // next hit.
            Click(editor, "btnFind_Click");
            return Get<ListBox>(editor, "lstSearchResults").Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        [Fact]
        public void OpenRom_AcceptsOnlyTheUsGameCodeAndEnablesTheEditor()
        {
            using (frmFFTATextEditor editor = new frmFFTATextEditor())
            {
                // A ROM made with the code "AFXJ" must be refused, and one made with New's default
                // code accepted.
                Assert.False((bool)Call(editor, "OpenROM", Save(New(0x200, "AFXJ"))));
                Assert.True((bool)Call(editor, "OpenROM", Save(New(0x200))));
            }
            using (frmFFTATextEditor editor = Open(Rom()))
            {
                foreach (string control in new[] { "btnLoadString", "btnSaveString", "chkHasHeader", "txtSearchField", "btnFind", "chkFindStart", "chkFindAll" })
                {
                    Assert.True(Get<Control>(editor, control).Enabled, control);
                }
                // No bookmarks were given, so the tree stays empty.
                Assert.Empty(Get<TreeView>(editor, "trvBookmarks").Nodes);
            }
        }

        [Fact]
        public void LoadString_ReadsPlainHeaderedAndPackedStrings()
        {
            using (frmFFTATextEditor editor = Open(Rom()))
            {
                Load(editor, 0x200, false);
                // The edit box shows new lines as Environment.NewLine, so the expected text is
                // converted the same way.
                Assert.Equal(PlainText.Replace("\n", Environment.NewLine), Shown(editor, "txtStringEdit"));
                // Pointer 0000100 is where the pointer put at 0x100 in Rom is found.
                Assert.Equal(new[] { "Header: None", "Compression: None", "Read Size: " + Text(PlainText).Length + " Bytes", "Pointer: 0000100" }, Info(editor));

                Load(editor, 0x300, true);
                Assert.Equal("Plain header", Shown(editor, "txtStringEdit"));
                // 16 bytes: the 2-byte header, then "Plain header", whose 12 characters take 13
                // bytes because the space is 40 73, then the 0x00.
                Assert.Equal(new[] { "Header: 00 1A", "Compression: None", "Read Size: 16 Bytes", "Pointer: Not Found" }, Info(editor));

                Load(editor, 0x400, true);
                Assert.Equal(PackedText, Shown(editor, "txtStringEdit"));
                // For a packed string the read size is the block's bytes plus the header, not the
                // length of the unpacked text.
                Assert.Equal(new[] { "Header: 02 00", "Compression: LZSS", "Read Size: " + (Packed.Length + 2) + " Bytes", "Pointer: Not Found" }, Info(editor));
            }
        }

        [Fact]
        public void Find_ListsEveryStringHoldingTheText()
        {
            using (frmFFTATextEditor editor = Open(Rom()))
            {
                Get<TextBox>(editor, "txtSearchField").Text = "text";
                // Each hit is listed at the start of its string, the offset just after the
                // preceding 0x00, together with the whole string.
                Assert.Equal(new[] { "0000500 Some text here", "0000540 More text" }, Results(editor));
            }
        }

        [Fact]
        public void Find_StepsThroughHitsOrListsThemAtTheirOwnOffsets()
        {
            using (frmFFTATextEditor editor = Open(Rom()))
            {
                Get<TextBox>(editor, "txtSearchField").Text = "text";
                Get<CheckBox>(editor, "chkFindAll").Checked = false;
                // Stepping writes two spaces after the offset, and the second call moves past the
                // first hit to 0x540.
                Assert.Equal(new[] { "0000500  Some text here" }, Results(editor));
                Assert.Equal(new[] { "0000540  More text" }, Results(editor));

                Get<CheckBox>(editor, "chkFindAll").Checked = true;
                Get<CheckBox>(editor, "chkFindStart").Checked = false;
                // Without chkFindStart the offset is the hit itself. "Some " is four letters plus
                // the two-byte space, so 0x500 + 6 = 0x506, and 0x540 + 6 = 0x546.
                Assert.Equal(new[] { "0000506 text", "0000546 text" }, Results(editor));
            }
        }

        [Fact]
        public void Editor_KeepsRunningOnUnencodableSearchesBadBlocksAndHeaderEditsAfterAFind()
        {
            using (frmFFTATextEditor editor = Open(Rom()))
            {
                Get<TextBox>(editor, "txtSearchField").Text = "\u00E9";
                // The é has no encoding, so FindNextString catches the exception and returns -1:
                // an empty list rather than a crash.
                Assert.Empty(Results(editor));

                // "Some text here" read as a header: 53 6F has bit 0x02, "me" and a space a length over 65536.
                Load(editor, 0x500, true);
                // The four bytes after the header, 6D 65 40 73, read big-endian as 0x6D654073, so
                // the read gives empty text.
                Assert.Equal("", Shown(editor, "txtStringEdit"));
                Assert.Equal("Compression: LZSS", Shown(editor, "lblCompression"));

                // The header dialog must show 00 1A, the header of this string. The find that
                // follows changes LastReadLength but not LastReadHeader.
                Load(editor, 0x300, true);
                Get<TextBox>(editor, "txtSearchField").Text = "text";
                Results(editor);
                string opened = null;
                // The callback reads the dialog's header label before OK closes it.
                Answer("String Header Editor", "OK", f => opened = Get<Label>(f, "lblHexHeader").Text);
                Click(editor, "btnEditHeader_Click");
                Assert.Equal("00 1A", opened);
            }
        }

        [Fact]
        public void Preview_DrawsTheTextInTheChosenPalette()
        {
            using (frmFFTATextEditor editor = Open(Rom()))
            {
                PictureBox preview = Get<PictureBox>(editor, "picPreviewText");
                Get<TextBox>(editor, "txtStringEdit").Text = "AB\nC";
                // Two lines make the image 32 pixels high at 16 a line. Its width is the picture
                // box's width rounded down to whole 8-pixel tiles.
                Assert.Equal(new Size(preview.Width / 8 * 8, 32), preview.Image.Size);
                // Glyphs use colour 1 only, so each palette yields one ink colour: palette 0 gives
                // (16,16,8), as pixel (0,0) does in the tile test.
                Assert.Equal(new[] { Color.FromArgb(16, 16, 8) }, Ink(preview.Image));

                Get<ComboBox>(editor, "cboTextPal").SelectedIndex = 1;
                Assert.Equal(new[] { Color.FromArgb(248, 248, 248) }, Ink(preview.Image));

                Get<ComboBox>(editor, "cboTextPal").SelectedIndex = 2;
                // Changing the text redraws it in the palette already chosen.
                Get<TextBox>(editor, "txtStringEdit").Text = "ABC";
                Assert.Equal(new[] { Color.FromArgb(56, 48, 40) }, Ink(preview.Image));
            }
        }

        [Fact]
        public void WriteSize_FollowsTheTextAndTheHeader()
        {
            using (frmFFTATextEditor editor = Open(Rom()))
            {
                Load(editor, 0x400, true);
                // Before any edit, the write size equals the read size and names LZSS.
                Assert.Equal("Write Size: " + (Packed.Length + 2) + " Bytes LZSS", Shown(editor, "lblNewStringSize"));

                // Unticking the dialog's first check box turns the header into 00 00. The write
                // size then becomes the plain encoding plus 2 header bytes.
                Answer("String Header Editor", "OK", f => f.Controls.OfType<CheckBox>().First().Checked = false);
                Click(editor, "btnEditHeader_Click");
                Assert.Equal("Header: 00 00", Shown(editor, "lblHasHeader"));
                Assert.Equal("Write Size: " + (Text(PackedText).Length + 2) + " Bytes", Shown(editor, "lblNewStringSize"));

                // [123] has three hex digits, which GetBytes refuses, so the label shows the error
                // instead of a size.
                Get<TextBox>(editor, "txtStringEdit").Text = "Bad [123]";
                Assert.Equal("Error Calculating", Shown(editor, "lblNewStringSize"));
            }
        }

        [Fact]
        public void SaveString_WritesTheFileAndTheLoadedCopy()
        {
            using (frmFFTATextEditor editor = Open(Rom()))
            {
                // The path the ROM was opened from is where the save writes.
                string path = Get<string>(editor, "ROMFile");
                Load(editor, 0x540, false);
                Get<TextBox>(editor, "txtStringEdit").Text = "Less";
                Answer("Commit Action", "Yes");
                Click(editor, "btnSaveString_Click");
                // The file must hold "Less" and its 0x00 at 0x540, five bytes in all.
                Assert.Equal(Text("Less"), File.ReadAllBytes(path).Skip(0x540).Take(5));

                Load(editor, 0x400, true);
                Answer("String Header Editor", "OK", f => f.Controls.OfType<CheckBox>().First().Checked = false);
                Click(editor, "btnEditHeader_Click");
                Answer("Commit Action", "Yes");
                Click(editor, "btnSaveString_Click");

                // After the second save, the editor's copy of the ROM must match the file byte for
                // byte.
                Assert.Equal(File.ReadAllBytes(path), Get<List<byte>>(editor, "ROMarray"));
                Load(editor, 0x400, true);
                Assert.Equal(PackedText, Shown(editor, "txtStringEdit"));
                // The string that was packed now loads as plain text behind header 00 00.
                Assert.Equal(new[] { "Header: 00 00", "Compression: None" }, Info(editor).Take(2));
                Load(editor, 0x540, false);
                Assert.Equal("Less", Shown(editor, "txtStringEdit"));
            }
        }

        [Fact]
        public void SaveString_PacksAPlainStringWhenTheHeaderEditTicksLzss()
        {
            byte[] rom = Rom();
            // 01 01 is 0x0101, with bit 0x0002 clear, so the string loads as plain text.
            Put(rom, 0x300, 0x01, 0x01);
            using (frmFFTATextEditor editor = Open(rom))
            {
                Load(editor, 0x300, true);
                Answer("String Header Editor", "OK", f => f.Controls.OfType<CheckBox>().First().Checked = true);
                Click(editor, "btnEditHeader_Click");
                Get<TextBox>(editor, "txtStringEdit").Text = "Kupo!";
                Assert.EndsWith("LZSS", Shown(editor, "lblNewStringSize"));
                Answer("Commit Action", "Yes");
                Click(editor, "btnSaveString_Click");

                Load(editor, 0x300, true);
                Assert.Equal("Kupo!", Shown(editor, "txtStringEdit"));
                // Ticking LZSS adds bit 0x0002 and keeps the others: 0x0101 becomes 0x0103, shown
                // as 03 01.
                Assert.Equal(new[] { "Header: 03 01", "Compression: LZSS" }, Info(editor).Take(2));
            }
        }

        [Fact]
        public void Bookmarks_ListTheTablesStringsAndLoadOnDoubleClick()
        {
            byte[] rom = Rom();
            // 0x800 holds the pointers 0x08000810 and 0x08000900. The first leads to two more
            // pointers, to 0x500 and 0x540.
            Put(rom, 0x800, 0x10, 0x08, 0x00, 0x08, 0x00, 0x09, 0x00, 0x08);
            Put(rom, 0x810, 0x00, 0x05, 0x00, 0x08, 0x40, 0x05, 0x00, 0x08);
            // At 0x900 the 16-bit values 0x10 and 0x20 point to strings at 0x910 and 0x920, as
            // offsets from the table.
            Put(rom, 0x900, 0x10, 0x00, 0x20, 0x00);
            Put(rom, 0x910, 0x00, 0x1A);
            Put(rom, 0x912, Text("Packed one"));
            Put(rom, 0x920, 0x02, 0x00);
            Put(rom, 0x922, Packed);
            // The list bookmark starts at 0x800 and the packed one at 0x804, each with two
            // entries.
            string bookmarks = "<bookmarks><list><name>Lists</name><pointer>800</pointer><count>2</count></list>"
                + "<packed><name>Packs</name><pointer>804</pointer><count>2</count></packed></bookmarks>";

            using (frmFFTATextEditor editor = Open(rom, bookmarks))
            {
                TreeView tree = Get<TreeView>(editor, "trvBookmarks");
                Assert.Equal(new[] { "Lists (2)", "Packs (2)" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "0000500 Some text here", "0000540 More text" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Entries under the packed bookmark show their header in brackets and, for the
                // LZSS one, the unpacked text.
                Assert.Equal(new[] { "0000910 [00 1A] Packed one", "0000920 [02 00] " + PackedText }, tree.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));

                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                // The double-click handler gets null arguments, so which string loads can come
                // only from the selected node.
                Call(editor, "trvBookmarks_NodeMouseDoubleClick", null, null);
                Assert.Equal("More text", Shown(editor, "txtStringEdit"));
            }
        }
    }
}
