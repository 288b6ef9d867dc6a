/*
 * Loads a Game Boy Advance ROM into memory, checks its game code and then lets the user find,
 * view, re-encode and write back individual text strings at file offsets. Opening succeeds first
 * through OpenROM and PrepareROM; only then are the controls enabled and fftaString built over
 * ROMarray, which every later handler reads through. A string is reached from the bookmark tree, a
 * search hit or the hex offset box, and LoadString reads it, fills the info labels and resets any
 * pending header edit. CalculateNewSize then encodes the edited text into lastCalculatedData,
 * which btnSaveString_Click writes to both the file and ROMarray before refreshing the matching
 * bookmark node.
 */
using FFTAROMEditor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace FFTA_TextEditor
{
	public partial class frmFFTATextEditor : Form
	{
		LZSS lzss = new LZSS();
		/// <summary>
		/// Encoded bytes for the current edit, filled by CalculateNewSize and written as-is by
		/// btnSaveString_Click; it stays null until the first successful calculation.
		/// </summary>
		byte[] lastCalculatedData;
		List<Byte> ROMarray;
		string ROMFile;
		FFTA_AIO.FFTAString fftaString;
		/// <summary>
		/// Header value chosen in the header editor; it only takes effect while overwriteHeader is
		/// true.
		/// </summary>
		UInt16 headerToSave;
		/// <summary>
		/// Set only when the header editor returns OK and cleared by every LoadString, so a pending
		/// header edit never carries over to another string.
		/// </summary>
		bool overwriteHeader;

		public frmFFTATextEditor()
		{
			InitializeComponent();
		}

		//Open ROM functions
		private bool OpenROM(string ROM)
		{
			//Check to see if file exists.
			if (File.Exists(ROM))
			{
				//Open the file.
				using (FileStream romStream = new FileStream(ROM, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					byte[] tempDataBytes = new byte[romStream.Length];
					romStream.Read(tempDataBytes, 0, (int)romStream.Length);

					// The game code sits at file offsets 0xAC to 0xAF. Only a file that reaches them
					// and whose code reads "AFXE" is accepted and recorded as the most recent one.
					if (tempDataBytes.Length > 175 && string.Concat((char)tempDataBytes[172], (char)tempDataBytes[173], (char)tempDataBytes[174], (char)tempDataBytes[175]) == "AFXE")
					{
						ROMFile = ROM;
						ROMarray = tempDataBytes.ToList();

						Properties.Settings.Default.MostRecentROM = ROMFile;
						Properties.Settings.Default.Save();

						return true;
					}

					romStream.Close();
				}
			}

			return false;
		}

		private void PrepareROM()
		{
			fftaString = new FFTA_AIO.FFTAString(ref ROMarray);
			// Replaces the designer limit of 0xFFFFFF so the offset box cannot go past the end of
			// the loaded file.
			this.numStringLocation.Maximum = ROMarray.Count;
			ParseStringBookmarks();
		}

		private void btnOpenROM_Click(object sender, EventArgs e)
		{
			OpenFileDialog romDialog = new OpenFileDialog();
			romDialog.Title = "Please select a ROM to open...";
			romDialog.CheckFileExists = true;
			romDialog.Filter = "Gameboy Advance ROM (*.GBA)|*.GBA|All Files|*.*";
			romDialog.AutoUpgradeEnabled = false;

			if (romDialog.ShowDialog(this) == DialogResult.OK)
			{
				if (!OpenROM(romDialog.FileName))
				{
					MessageBox.Show("That does not appear to be a Final Fantasy Tactics Advance (US) file.\n\nPlease try to open a ROM with the Game Code \"AFXE\".", "Something went wrong");
					return;
				}

				//Preparing the File
				PrepareROM();

				// These controls are enabled only after a ROM passes the game-code check;
				// btnEditHeader stays disabled until Has Header is checked.
				this.btnLoadString.Enabled = true;
				this.btnSaveString.Enabled = true;
				this.numStringLocation.Enabled = true;
				this.chkHasHeader.Enabled = true;
				this.txtSearchField.Enabled = true;
				this.btnFind.Enabled = true;
				this.chkFindStart.Enabled = true;
				this.chkFindAll.Enabled = true;
			}

		}

		private void btnFind_Click(object sender, EventArgs e)
		{
			// Does nothing before a ROM is open or while the search text is empty.
			if (fftaString != null && txtSearchField.Text.Length > 0)
			{
				lstSearchResults.Items.Clear();
				lstSearchResults.BeginUpdate();

				int offset = 0;
				int stringLength = 0;

				if (chkFindAll.Checked)
				{
					// Each hit moves SearchStartPos past itself by LastReadLength, and the loop
					// ends once FindNextString returns a negative offset.
					fftaString.SearchStartPos = offset;

					while (offset >= 0)
					{
						offset = fftaString.FindNextString(txtSearchField.Text, chkFindStart.Checked, out stringLength);

						if (offset >= 0)
						{
							// The first seven characters are always the offset in hex, which the
							// double-click handler parses back out; with Find Start checked, the
							// full string is shown with line breaks as spaces.
							lstSearchResults.Items.Add(offset.ToString("X7") + " " + (chkFindStart.Checked ? fftaString.ReadString(offset, " ") : txtSearchField.Text));
						}
						fftaString.SearchStartPos = offset + fftaString.LastReadLength;
					}
				}
				else
				{
					offset = fftaString.FindNextString(txtSearchField.Text, chkFindStart.Checked, out stringLength);

					if (offset >= 0)
					{
						lstSearchResults.Items.Add(offset.ToString("X7") + "  " + (chkFindStart.Checked ? fftaString.ReadString(offset, " ") : txtSearchField.Text));
					}

					// Moves the search start past the hit so the next click continues from there
					// instead of finding the same string again.
					fftaString.SearchStartPos = offset + fftaString.LastReadLength;
				}

				lstSearchResults.EndUpdate();
			}
		}

		#region Search Results Functions

		private void numStringLocation_ValueChanged(object sender, EventArgs e)
		{

		}

		private void btnLoadString_Click(object sender, EventArgs e)
		{
			LoadString();
		}

		private void lstSearchResults_SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		private void LoadString()
		{
			if (fftaString != null)
			{
				// Environment.NewLine is the separator here so line breaks show in the multiline
				// box, and the checkbox tells the reader whether two header bytes come first.
				txtStringEdit.Text = fftaString.ReadString((int)this.numStringLocation.Value, Environment.NewLine, chkHasHeader.Checked);

				lblCompression.Text = "Compression: " + ((fftaString.LastReadCompressed) ? "LZSS" : "None");
				lblStringSize.Text = "Read Size: " + fftaString.LastReadLength.ToString() + " Bytes";
				// The four hex digits are shown as two byte pairs swapped, low byte first as they
				// sit in the file, so "1A2B" appears as "2B 1A".
				lblHasHeader.Text = "Header: " + ((fftaString.LastReadHeader.Length > 0) ? fftaString.LastReadHeader.Substring(2, 2) + " " + fftaString.LastReadHeader.Substring(0, 2) : "None");

				int pointer = fftaString.FindPointer((int)numStringLocation.Value);
				// Only a positive result is shown as a seven-digit address; lblPointerStyle_Click
				// relies on that width.
				lblPointerStyle.Text = "Pointer: " + ((pointer > 0) ? pointer.ToString("X7") : "Not Found");

				// Setting the text above may already have run CalculateNewSize with the old header
				// flag, so the flag is reset and the size is recalculated.
				overwriteHeader = false;

				CalculateNewSize();
			}
		}

		private void lstSearchResults_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (lstSearchResults.Items.Count > 0 && lstSearchResults.SelectedIndex > -1)
			{
				int newStringStart = -1;
				// Only the leading seven hex digits are parsed; anything after them is display
				// text.
				if (int.TryParse(lstSearchResults.SelectedItem.ToString().Substring(0, 7), System.Globalization.NumberStyles.HexNumber, null, out newStringStart))
				{
					numStringLocation.Value = newStringStart;

					LoadString();
				}
			}
		}

		private void txtStringEdit_TextChanged(object sender, EventArgs e)
		{
			CalculateNewSize();
			if (fftaString != null)
			{
				// The combo index (Default, White, Textbox) is passed to DisplayString as the
				// palette choice.
				picPreviewText.Image = fftaString.DisplayString(txtStringEdit.Text, picPreviewText.Width, cboTextPal.SelectedIndex);
			}
		}

		private void CalculateNewSize()
		{
			try
			{
				// The edit box is enabled before any ROM is open, so a null fftaString lands in
				// the catch and shows the error text.
				byte[] textToInsert = fftaString.GetBytes(txtStringEdit.Text, FFTA_AIO.FFTAString.FFTAStringType.Any, true);

				// While a header edit is pending its bit 0x02 decides: LZSS when set, plain when
				// clear. Otherwise the text is packed as the loaded string was.
				if (overwriteHeader ? ((headerToSave & 0x02) == 0) : !fftaString.LastReadCompressed)
				{
					// Two bytes are added only when the string has a header.
					lblNewStringSize.Text = "Write Size: " + (textToInsert.Length + (chkHasHeader.Checked ? 2 : 0)).ToString() + " Bytes";
					lastCalculatedData = textToInsert;
				}
				else
				{
					lastCalculatedData = new byte[textToInsert.Length];
					// The out parameter replaces the array allocated above with the compressed
					// bytes; the shown size counts two extra bytes.
					lzss.Compress(textToInsert, out lastCalculatedData);

					lblNewStringSize.Text = "Write Size: " + (lastCalculatedData.Length + 2).ToString() + " Bytes LZSS";
				}
			}
			catch
			{
				lblNewStringSize.Text = "Error Calculating";
			}
		}
		#endregion

		#region Bookmarks Functions

		//Parses the bookmark xml file to provide prompts to locations we know strings are located at.
		private void ParseStringBookmarks()
		{
			XmlDocument bookmarks = new XmlDocument();
			bookmarks.Load(Application.StartupPath + "/Resources/StringBookmarks.xml");

			trvBookmarks.BeginUpdate();
			trvBookmarks.Nodes.Clear();
			int rootadded = 0;

			XmlNode descriptions = bookmarks.DocumentElement;
			foreach (XmlNode item in descriptions.ChildNodes)
			{
				try
				{
					XmlNode name = item.SelectSingleNode("name");
					XmlNode pointer = item.SelectSingleNode("pointer");
					XmlNode count = item.SelectSingleNode("count");

					// Both pointer and count are read as hex, so a count of "10" lists 16 strings.
					int address = int.Parse(pointer.InnerText, System.Globalization.NumberStyles.HexNumber);
					int stringCount = int.Parse(count.InnerText, System.Globalization.NumberStyles.HexNumber);

					trvBookmarks.Nodes.Add(name.InnerText + " (" + stringCount.ToString() + ")");

					// The element name selects the table layout; any other name yields a root node
					// with no children.
					switch (item.Name)
					{
						case "list":
							{
								for (int i = 0; i < stringCount; i++)
								{
									// A pointer at address leads to a table of 4-byte pointers,
									// one per string. Masking with 0x07FFFFFF turns a GBA bus
									// address into a file offset, for example 0x08123456 into
									// 0x0123456.
									int stringOffset = fftaString.GetInt32((fftaString.GetInt32(address) & 0x07FFFFFF) + i * 4) & 0x07FFFFFF;

									string childString = stringOffset.ToString("X7") + " " + fftaString.ReadString(stringOffset, "\\n", false);

									trvBookmarks.Nodes[rootadded].Nodes.Add(childString);
								}
							}
							break;
						case "packed":
							{
								for (int i = 0; i < stringCount; i++)
								{
									int packedOffset = fftaString.GetInt32(address) & 0x07FFFFFF;
									// Packed strings use 16-bit offsets relative to the block
									// start, two bytes per entry; the mask keeps each one
									// unsigned.
									int stringOffset = fftaString.GetInt16(packedOffset + i * 2) & 0xFFFF;

									string rawString = fftaString.ReadString(packedOffset + stringOffset, "\\n", true);
									// Display text is cut to 1024 characters to keep tree nodes
									// short.
									rawString = rawString.Substring(0, (rawString.Length > 1024 ? 1024 : rawString.Length));

									string childString = (packedOffset + stringOffset).ToString("X7") + " [" + fftaString.LastReadHeader.Substring(2, 2) + " " + fftaString.LastReadHeader.Substring(0, 2) + "] " + rawString;

									trvBookmarks.Nodes[rootadded].Nodes.Add(childString);
								}
							}
							break;
						default:
							break;
					}

					// Counts the roots added, so Nodes[rootadded] is the node just added. An
					// entry that fails after adding its root moves the count past it below.
					rootadded++;
				}
				catch
				{
					// The message appears once for each failing entry, and loading goes on with
					// the next one.
					rootadded = trvBookmarks.Nodes.Count;
					MessageBox.Show("String Bookmarks File Corrupt.");
				}
			}

			trvBookmarks.EndUpdate();
		}

		//Opens a string we know the location of.
		private void trvBookmarks_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			//Checks to ensure we're clicking a node that has a string in it.
			int newStringStart = -1;
			// Root nodes, which begin with a name rather than seven hex digits, are ignored.
			if (int.TryParse(trvBookmarks.SelectedNode.Text.Substring(0, 7), System.Globalization.NumberStyles.HexNumber, null, out newStringStart))
			{
				numStringLocation.Value = newStringStart;
				LoadString();
			}
		}
		#endregion

		#region String Info Group Functions

		private void btnEditHeader_Click(object sender, EventArgs e)
		{
			int currentHeader = 0;
			// A pending edit is kept; otherwise the editor starts from the header of the string
			// just loaded.
			if (int.TryParse(fftaString.LastReadHeader.Substring(0, 4), System.Globalization.NumberStyles.HexNumber, null, out currentHeader))
			{
				if (!overwriteHeader) headerToSave = (UInt16)currentHeader;
			}

			using (var stringHeaderEditor = new frmStringHeaderEditor(headerToSave))
			{
				var result = stringHeaderEditor.ShowDialog();
				// Cancelling leaves headerToSave and overwriteHeader unchanged.
				if (result == DialogResult.OK)
				{
					overwriteHeader = true;
					headerToSave = stringHeaderEditor.ReturnHeader;
					lblHasHeader.Text = "Header: " + headerToSave.ToString("X4").Substring(2, 2) + " " + headerToSave.ToString("X4").Substring(0, 2);
					CalculateNewSize();
				}
			}
		}

		private void chkHasHeader_CheckedChanged(object sender, EventArgs e)
		{
			// The string is read again because the header flag changes where its text starts.
			LoadString();

			btnEditHeader.Enabled = chkHasHeader.Checked;
		}

		private void lblPointerStyle_Click(object sender, EventArgs e)
		{
			int address = 0;
			// The last seven characters are the address; for "Pointer: Not Found" they are "t
			// Found", which fails to parse, so nothing is copied.
			if (int.TryParse(lblPointerStyle.Text.Substring(this.lblPointerStyle.Text.Length - 7, 7), System.Globalization.NumberStyles.HexNumber, null, out address))
			{
				Clipboard.SetText(address.ToString("X7"));
			}
		}

		private void btnSaveString_Click(object sender, EventArgs e)
		{
			if (lastCalculatedData != null)
			{
				if (MessageBox.Show("Overwrite existing data?", "Commit Action", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
				{
					FileStream romStream = new FileStream(ROMFile, FileMode.Open);
					BinaryWriter bw = new BinaryWriter(romStream);

					bw.Seek((int)numStringLocation.Value, System.IO.SeekOrigin.Begin);
					// BinaryWriter stores the UInt16 low byte first. With a header and no pending
					// edit, the two existing header bytes are skipped and left as they are.
					if (chkHasHeader.Checked && overwriteHeader) bw.Write(headerToSave);
					else if (chkHasHeader.Checked) bw.Seek((int)numStringLocation.Value + 2, SeekOrigin.Begin);

					bw.Write(lastCalculatedData);

					bw.Close();
					romStream.Close();

					int tempPos = (int)numStringLocation.Value;

					if (chkHasHeader.Checked && overwriteHeader)
					{
						// Mirrors the file write into ROMarray in the same byte order, so 0x1A2B
						// becomes 0x2B then 0x1A.
						ROMarray[tempPos + 0] = (Byte)(headerToSave & 0xFF);
						ROMarray[tempPos + 1] = (Byte)((headerToSave & 0xFF00) >> 8);
						tempPos += 2;
					}
					else if (chkHasHeader.Checked) tempPos += 2;

					for (int i = 0; i < lastCalculatedData.Length; i++)
					{
						ROMarray[tempPos + i] = lastCalculatedData[i];
					}

					// The selected node is refreshed when its offset matches; otherwise the whole
					// tree is searched for a child at this offset.
					bool nodeChecked = false;

					if (trvBookmarks.SelectedNode != null)
					{
						int selectedStringStart = -1;
						if (int.TryParse(trvBookmarks.SelectedNode.Text.Substring(0, 7), System.Globalization.NumberStyles.HexNumber, null, out selectedStringStart))
						{
							if ((int)numStringLocation.Value == selectedStringStart)
							{
								trvBookmarks.BeginUpdate();
								if (chkHasHeader.Checked)
								{
									string rawString = fftaString.ReadString(selectedStringStart, "\\n", true);
									rawString = rawString.Substring(0, (rawString.Length > 1024 ? 1024 : rawString.Length));

									string newString = selectedStringStart.ToString("X7") + " [" + fftaString.LastReadHeader.Substring(2, 2) + " " + fftaString.LastReadHeader.Substring(0, 2) + "] " + rawString;
									trvBookmarks.SelectedNode.Text = newString;
								}
								else
								{
									string newString = selectedStringStart.ToString("X7") + " " + fftaString.ReadString(selectedStringStart, "\\n", false);
									trvBookmarks.SelectedNode.Text = newString;
								}
								trvBookmarks.EndUpdate();

								nodeChecked = true;
							}
						}
					}

					if (!nodeChecked)
					{
						int selectedStringStart = (int)numStringLocation.Value;
						TreeNode foundBookmarkNode = FindBookmarkWithOffset(selectedStringStart);

						if (foundBookmarkNode != null)
						{
							trvBookmarks.BeginUpdate();
							if (chkHasHeader.Checked)
							{
								string rawString = fftaString.ReadString(selectedStringStart, "\\n", true);
								rawString = rawString.Substring(0, (rawString.Length > 1024 ? 1024 : rawString.Length));

								string newString = selectedStringStart.ToString("X7") + " [" + fftaString.LastReadHeader.Substring(2, 2) + " " + fftaString.LastReadHeader.Substring(0, 2) + "] " + rawString;
								foundBookmarkNode.Text = newString;
							}
							else
							{
								string newString = selectedStringStart.ToString("X7") + " " + fftaString.ReadString(selectedStringStart, "\\n", false);
								foundBookmarkNode.Text = newString;
							}
							trvBookmarks.EndUpdate();
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns the first child node whose leading seven hex digits equal offset, or null; only
		/// children are checked, and unparsable texts are skipped.
		/// </summary>
		private TreeNode FindBookmarkWithOffset(int offset)
		{
			foreach (TreeNode parent in trvBookmarks.Nodes)
			{
				foreach (TreeNode child in parent.Nodes)
				{
					try
					{
						if (int.Parse(child.Text.Substring(0, 7), System.Globalization.NumberStyles.HexNumber) == offset)
						{
							return child;
						}
					}
					catch { }
				}
			}

			return null;
		}

		private void cboTextPal_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Load sets the palette before any ROM is open, so fftaString is null on that
				// first call and the catch absorbs it.
				picPreviewText.Image = fftaString.DisplayString(txtStringEdit.Text, picPreviewText.Width, cboTextPal.SelectedIndex);
			}
			catch { }
		}

		private void frmFFTATextEditor_Load(object sender, EventArgs e)
		{
			cboTextPal.SelectedIndex = 0;
		}
	}
}
