using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Braravik.Engine.Standard.Tests
{
    /// <summary>
    /// What every engine test needs: the OCR data file the engine checks for at start (made here,
    /// empty, at the path Configure builds) and a temporary folder with generated pages.
    /// </summary>
    public abstract class Engine : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "braravik-tests-" + Guid.NewGuid().ToString("N"));

        protected Engine()
        {
            OcrData("English");
            Directory.CreateDirectory(Folder);
        }

        protected static void OcrData(string description)
        {
            lock (typeof(Engine))
            {
                var data = AppContext.BaseDirectory + @"BraravikOcr\" + description + ".ocrdata";
                if (!System.IO.File.Exists(data))
                    System.IO.File.WriteAllText(data, "");
            }
        }

        protected string File(string name) => Path.Combine(Folder, name);

        /// <summary>A white 300 dpi page with whatever the caller draws on it, saved as PNG.</summary>
        protected string Page(string name, Action<Graphics> draw = null, int width = 600, int height = 800)
        {
            using (var page = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                page.SetResolution(300, 300);
                using (var g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    draw?.Invoke(g);
                }

                page.Save(File(name), ImageFormat.Png);
            }

            return File(name);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
                // Background clean-up of the engine may still hold a file.
            }
        }
    }
}
