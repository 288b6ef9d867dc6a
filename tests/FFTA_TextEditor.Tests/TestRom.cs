using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FFTA_AIO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FFTA_TextEditor.Tests
{
    /// <summary>
    /// Builds small ROM files in a temporary folder, laid out as the editor reads them, and drives
    /// the editor's form through its own handlers.
    /// </summary>
    static class TestRom
    {
        public static byte[] New(int size, string gameCode = "AFXE")
        {
            byte[] rom = new byte[size];
            for (int i = 0; i < 4; i++) rom[0xAC + i] = (byte)gameCode[i];
            return rom;
        }

        public static byte[] Text(string text)
        {
            List<byte> none = new List<byte>();
            return new FFTAString(ref none).GetBytes(text, FFTAString.FFTAStringType.Any, true);
        }

        public static void Put(byte[] rom, int offset, params byte[] data)
        {
            data.CopyTo(rom, offset);
        }

        public static string Save(byte[] rom)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, rom);
            return path;
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(owner, args);
        }

        public static void Click(object owner, string handler)
        {
            Call(owner, handler, null, EventArgs.Empty);
        }

        /// <summary>
        /// Answers the next modal window with this title: fill runs on it, then button is pressed.
        /// Disposing the timer stops waiting for a window that did not come.
        /// </summary>
        public static Timer Answer(string title, string button, Action<Form> fill = null)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form window = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title);
                if (window == null) return;
                timer.Stop();
                fill?.Invoke(window);
                window.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Opens the ROM through the Open ROM button. The bookmarks file is read from the running
        /// program's folder, which under the test host is the host's: the shipped file, or the given one,
        /// stands there meanwhile.
        /// </summary>
        public static frmFFTATextEditor Open(byte[] rom, string bookmarks = null)
        {
            string folder = Path.Combine(Application.StartupPath, "Resources");
            bool made = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            frmFFTATextEditor editor = new frmFFTATextEditor();
            editor.Show();
            try
            {
                File.WriteAllText(Path.Combine(folder, "StringBookmarks.xml"), bookmarks ?? File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "StringBookmarks.xml")));
                string path = Save(rom);
                Answer("Please select a ROM to open...", "Open", f => f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path);
                Click(editor, "btnOpenROM_Click");
            }
            finally
            {
                File.Delete(Path.Combine(folder, "StringBookmarks.xml"));
                if (made) Directory.Delete(folder);
            }
            return editor;
        }

        /// <summary>
        /// The colours of the image's opaque pixels.
        /// </summary>
        public static HashSet<Color> Ink(Image image)
        {
            Bitmap bitmap = (Bitmap)image;
            HashSet<Color> ink = new HashSet<Color>();
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (bitmap.GetPixel(x, y).A == 255) ink.Add(Color.FromArgb(bitmap.GetPixel(x, y).ToArgb()));
            return ink;
        }
    }
}
