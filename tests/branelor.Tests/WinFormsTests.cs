/*
 * Runs WinForms and System.Drawing helpers, which need a display and a message loop. A modal
 * MessageBox is closed by a timer and then checked for its result. The other checks cover screen
 * lookup by device name, drag-and-drop effects for file and text drops, image format and Base64
 * helpers, and a semi-transparent bitmap draw checked pixel by pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace branelor.Tests
{
    /// <summary>WinForms and drawing jobs; the README's command runs them under Xvfb.</summary>
    public class WinFormsTests
    {
        /// <summary>
        /// Base64 text of the 1x1 PNG that Base64StringToBitmap decodes below.
        /// </summary>
        const string onePixelPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==";

        [Fact]
        public void MessageBoxShowReturnsOnceTheDialogCloses()
        {
            var sawDialog = false;
            // Show blocks in a modal loop, so a WinForms timer, which ticks on that same loop,
            // looks for the open dialog every 300 ms and closes it.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<MessageBox>().FirstOrDefault();
                // Waiting for Visible keeps the timer from closing the dialog before it is shown.
                if (dialog != null && dialog.Visible)
                {
                    sawDialog = true;
                    timer.Stop();
                    dialog.Close();
                }
            };
            timer.Start();
            // Closing the dialog without pressing a button yields DialogResult.None.
            Assert.Equal(DialogResult.None, MessageBox.Show());
            Assert.True(sawDialog);
            timer.Dispose();
        }

        [Fact]
        public void ScreenFromDeviceName()
        {
            var primary = Screen.PrimaryScreen;
            // The name is lower-cased, so the lookup must ignore case.
            Assert.Equal(primary.Bounds, ScreenUtils.FromDeviceName(primary.DeviceName.ToLower()).Bounds);
            // An unknown name or an empty name gives null.
            Assert.Null(ScreenUtils.FromDeviceName("no such display"));
            Assert.Null(ScreenUtils.FromDeviceName(""));
        }

        static DataObject fileDrop(params string[] paths)
        {
            var data = new DataObject();
            data.SetData(DataFormats.FileDrop, paths);
            return data;
        }

        [Fact]
        public void GetDropEffectForFileDrops()
        {
            // Same drive gives Move and another drive gives Copy. Dropping the target folder onto
            // itself gives None, and with the last argument false a drop onto a file path gives
            // None.
            Assert.Equal(DragDropEffects.Move, PathUtils.GetDropEffect(DragDropEffects.None, fileDrop(@"C:\a\f.txt"), @"C:\b", true));
            Assert.Equal(DragDropEffects.Copy, PathUtils.GetDropEffect(DragDropEffects.None, fileDrop(@"D:\a\f.txt"), @"C:\b", true));
            Assert.Equal(DragDropEffects.None, PathUtils.GetDropEffect(DragDropEffects.None, fileDrop(@"C:\b"), @"C:\b", true));
            Assert.Equal(DragDropEffects.None, PathUtils.GetDropEffect(DragDropEffects.None, fileDrop(@"C:\a\f.txt"), @"C:\b\g.txt", false));
        }

        [Fact]
        public void GetDropEffectCopiesOnlyWellFormedUrlText()
        {
            // Only the http URL is accepted; text without a scheme and a mailto address are both
            // refused.
            Assert.Equal(DragDropEffects.Copy, PathUtils.GetDropEffect(DragDropEffects.None, new DataObject(DataFormats.UnicodeText, "http://h.com/a"), @"C:\b", true));
            Assert.Equal(DragDropEffects.None, PathUtils.GetDropEffect(DragDropEffects.None, new DataObject(DataFormats.UnicodeText, "h.com/a"), @"C:\b", true));
            Assert.Equal(DragDropEffects.None, PathUtils.GetDropEffect(DragDropEffects.None, new DataObject(DataFormats.UnicodeText, "mailto:me@h.com"), @"C:\b", true));
        }

        [Fact]
        public void ImageFormatsAndBase64()
        {
            Assert.Equal("png", ImageUtils.GetFileNameExtFromImageFormat(ImageFormat.Png));
            Assert.Equal("jpg", ImageUtils.GetFileNameExtFromImageFormat(ImageFormat.Jpeg));
            Assert.Equal("ico", ImageUtils.GetFileNameExtFromImageFormat(ImageFormat.Icon));
            // Formats with no mapped extension, and null, give an empty string.
            Assert.Equal("", ImageUtils.GetFileNameExtFromImageFormat(ImageFormat.Tiff));
            Assert.Equal("", ImageUtils.GetFileNameExtFromImageFormat(null));
            using (var bitmap = ImageUtils.Base64StringToBitmap(onePixelPng))
                Assert.Equal(new Size(1, 1), bitmap.Size);
            Assert.Throws<FormatException>(() => ImageUtils.Base64StrToBytes("not base64!"));
        }

        [Fact]
        public void DrawSemiTransparentDrawsAtTheLocation()
        {
            using (var red = new Bitmap(4, 4))
            using (var canvas = new Bitmap(20, 20))
            using (var g = Graphics.FromImage(canvas))
            {
                using (var rg = Graphics.FromImage(red)) rg.Clear(Color.Red);
                g.Clear(Color.White);
                // Without an opacity argument the square blends about half and half over white:
                // red stays 255 and green lands between 100 and 155, while (1,1) outside the
                // square stays white.
                red.DrawSemiTransparent(g, new Point(10, 10));
                g.Flush();
                Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(1, 1).ToArgb());
                var blended = canvas.GetPixel(11, 11);
                Assert.Equal(255, blended.R);
                Assert.InRange(blended.G, 100, 155);

                // With size 2x2 and opacity 1 the draw is opaque and scaled, so (1,1) turns pure
                // red while (3,3), outside the 2x2 area, stays white.
                red.DrawSemiTransparent(g, new Point(0, 0), new Size(2, 2), 1f);
                Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(3, 3).ToArgb());
            }
        }
    }
}
