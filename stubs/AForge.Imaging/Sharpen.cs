// Stand-in for AForge.Imaging.Filters.Sharpen (AForge.Imaging is served by no registry here):
// a 3x3 sharpen convolution (0 -1 0 / -1 5 -1 / 0 -1 0) over each colour channel.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging.Filters
{
    public class Sharpen
    {
        public Bitmap Apply(Bitmap image)
        {
            Rectangle area = new Rectangle(0, 0, image.Width, image.Height);
            // Converts any input to 24bpp RGB and always returns 24bpp, dropping alpha. AForge's
            // Sharpen keeps the source's own pixel format and throws for formats it does not
            // support.
            Bitmap origem = image.Clone(area, PixelFormat.Format24bppRgb);
            Bitmap destino = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
            BitmapData dadosOrigem = origem.LockBits(area, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData dadosDestino = destino.LockBits(area, ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            int passo = dadosOrigem.Stride;
            byte[] entrada = new byte[passo * image.Height];
            byte[] saida = new byte[passo * image.Height];
            Marshal.Copy(dadosOrigem.Scan0, entrada, 0, entrada.Length);
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        int i = y * passo + x * 3 + c;
                        int valor = 5 * entrada[i]
                            - (x > 0 ? entrada[i - 3] : entrada[i])
                            - (x < image.Width - 1 ? entrada[i + 3] : entrada[i])
                            - (y > 0 ? entrada[i - passo] : entrada[i])
                            - (y < image.Height - 1 ? entrada[i + passo] : entrada[i]);
                        saida[i] = (byte)Math.Max(0, Math.Min(255, valor));
                    }
                }
            }
            Marshal.Copy(saida, 0, dadosDestino.Scan0, saida.Length);
            origem.UnlockBits(dadosOrigem);
            destino.UnlockBits(dadosDestino);
            origem.Dispose();
            return destino;
        }
    }
}
