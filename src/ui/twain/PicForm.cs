/*
 * Converts a TWAIN native-transfer DIB handle into a Bitmap and saves it as PNG. The constructor
 * locks the global memory, reads the header and fills in missing sizes. It then prepends a 14-byte
 * BMP file header and lets GDI+ decode the result. From then on the form owns the handle and frees
 * it on Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SelraVex.ui.twain
{
    // Página transferida pelo TWAIN (DIB)
    public class PicForm : Form
    {
        private IntPtr _dibHandle;
        private Bitmap _pagina;

        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GlobalLock(IntPtr handle);
        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern bool GlobalUnlock(IntPtr handle);
        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GlobalFree(IntPtr handle);

        public PicForm(IntPtr dibHandle)
        {
            this._dibHandle = dibHandle;
            IntPtr bmpptr = GlobalLock(dibHandle);
            BITMAPINFOHEADER bmi = new BITMAPINFOHEADER();
            Marshal.PtrToStructure(bmpptr, bmi);
            if (bmi.biSizeImage == 0)
            {
                // Rows are padded to 4 bytes: 8 pixels at 1 bit give (8+31)&~31 = 32 bits, which
                // is 4 bytes per row and 8 bytes for 2 rows.
                bmi.biSizeImage = (((bmi.biWidth * bmi.biBitCount + 31) & ~31) >> 3) * bmi.biHeight;
            }
            int palettesize = bmi.biClrUsed;
            if (palettesize == 0 && bmi.biBitCount <= 8)
            {
                // With no colour count given, 8 bits or fewer per pixel mean a full palette: 1 bit
                // gives 2 entries, or 8 bytes, so offBits is 40 + 8 = 48.
                palettesize = (1 << bmi.biBitCount);
            }
            int offBits = bmi.biSize + palettesize * 4;

            // Arquivo BMP: cabeçalho de 14 bytes seguido do DIB
            byte[] bmp = new byte[14 + offBits + bmi.biSizeImage];
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            // Offset of the pixel data within the file: file header, then info header, then
            // palette.
            BitConverter.GetBytes(14 + offBits).CopyTo(bmp, 10);
            Marshal.Copy(bmpptr, bmp, 14, offBits + bmi.biSizeImage);
            GlobalUnlock(dibHandle);
            this._pagina = new Bitmap(new MemoryStream(bmp));
        }

        public void save(string filename)
        {
            this._pagina.Save(filename, ImageFormat.Png);
        }

        protected override void Dispose(bool disposing)
        {
            // Freed on both dispose paths because the handle is unmanaged; the bitmap is disposed
            // only on the explicit path.
            if (this._dibHandle != IntPtr.Zero)
            {
                GlobalFree(this._dibHandle);
                this._dibHandle = IntPtr.Zero;
            }
            if (disposing && this._pagina != null)
            {
                this._pagina.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
