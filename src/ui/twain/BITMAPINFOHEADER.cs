/*
 * Managed copy of the 40-byte Windows BITMAPINFOHEADER, laid out sequentially so
 * Marshal.PtrToStructure can read it from the start of a DIB. The field order must not change.
 */
using System.Runtime.InteropServices;

namespace SelraVex.ui.twain
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class BITMAPINFOHEADER
    {
        public int biSize;
        public int biWidth;
        public int biHeight;
        public short biPlanes;
        public short biBitCount;
        public int biCompression;
        public int biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public int biClrUsed;
        public int biClrImportant;
    }
}
