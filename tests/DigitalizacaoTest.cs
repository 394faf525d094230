/*
 * Exercises scanning through the Janela window helper, and tests PicForm's DIB conversion
 * directly. Alimentador writes plain sheets into an "alimentador" folder and sets
 * SELRAVEX_ALIMENTADOR to its full path. Each UI test then clicks toolbar or menu items and hands
 * Filtrar the condition to reach before asserting.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SelraVex.ui.twain;
using Xunit;

namespace SelraVex.Tests
{
    public class DigitalizacaoTest
    {
        // Alimentador do scanner stand-in com folhas BMP: quadrado cinza no meio de uma folha branca
        public static void Alimentador(params string[] folhas)
        {
            string pasta = Path.GetFullPath("alimentador");
            Directory.CreateDirectory(pasta);
            foreach (string folha in folhas)
            {
                Bitmap bmp = new Bitmap(200, 150, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    // Color.Gray is 128 per channel; the square covers x 50 to 149 and y 50 to 99.
                    g.FillRectangle(Brushes.Gray, 50, 50, 100, 50);
                }
                bmp.Save(Path.Combine(pasta, folha), ImageFormat.Bmp);
            }
            Environment.SetEnvironmentVariable("SELRAVEX_ALIMENTADOR", pasta);
        }

        [Fact]
        public void DispositivoEDigitalizarTrazAFolhaRealcadaComoJpeg()
        {
            using (Janela j = new Janela())
            {
                // Two sheets are supplied, but one thumbnail is expected here.
                // MultiplasPaginasTrazTodasAsFolhas feeds the same two sheets, clicks
                // mnMultiplasPaginas and expects both.
                Alimentador("1.bmp", "2.bmp");
                j.Abrir();
                j.Campo<MenuItem>("menuItemSelSrc").PerformClick();
                j.Botao("tbScan");
                j.Filtrar(() => j.Miniaturas.Length == 1);
                string pagina = j.Miniaturas[0].ImageLocation;
                Assert.Equal(Janela.Pasta, Path.GetDirectoryName(pagina));
                Assert.True(File.Exists(Janela.Indice(pagina)));
                Assert.Empty(Directory.GetFiles(Janela.Pasta, "*.png"));
                Bitmap salva = new Bitmap(pagina);
                Assert.Equal(ImageFormat.Jpeg, salva.RawFormat);
                // realce: a borda do quadrado escurece, o meio fica cinza
                Assert.True(salva.GetPixel(50, 75).R < 70);
                Assert.InRange(salva.GetPixel(100, 75).R, 100, 160);
            }
        }

        [Fact]
        public void MultiplasPaginasTrazTodasAsFolhas()
        {
            using (Janela j = new Janela())
            {
                Alimentador("1.bmp", "2.bmp");
                j.Abrir();
                j.Campo<MenuItem>("mnMultiplasPaginas").PerformClick();
                j.Botao("tbScan");
                j.Filtrar(() => j.Miniaturas.Length == 2);
                j.Filtrar(() => !j.Campo<bool>("msgfilter"));
                Assert.Equal(2, Directory.GetFiles(Janela.Pasta, "*.jpg").Length);
            }
        }

        [Fact]
        public void AlimentadorVazioNaoAcrescentaNada()
        {
            using (Janela j = new Janela())
            {
                Alimentador();
                j.Abrir();
                j.Botao("tbScan");
                j.Filtrar(() => !j.Campo<bool>("msgfilter"));
                Assert.Empty(j.Miniaturas);
                // The window must be enabled again after a scan that brought no pages.
                Assert.True(j.Frame.Enabled);
            }
        }

        [Fact]
        public void PicFormGravaODibComoPng()
        {
            // DIB de 1 bit 8x2, de baixo para cima, sem biSizeImage nem biClrUsed: paleta preto e branco
            byte[] dib = new byte[40 + 8 + 8];
            // Only biSize 40, width 8, height 2, planes 1 and 1 bit per pixel are set. The zeroed
            // biSizeImage and biClrUsed make PicForm derive 8 pixel bytes and a 2-entry palette at
            // offset 40.
            BitConverter.GetBytes(40).CopyTo(dib, 0);
            BitConverter.GetBytes(8).CopyTo(dib, 4);
            BitConverter.GetBytes(2).CopyTo(dib, 8);
            BitConverter.GetBytes((short)1).CopyTo(dib, 12);
            BitConverter.GetBytes((short)1).CopyTo(dib, 14);
            // Palette entry 0 stays black; entry 1, at offset 44, is white.
            dib[44] = dib[45] = dib[46] = 255;
            // The DIB is bottom-up, so offset 48 is the bottom row (y = 1): 0xFF makes all 8
            // pixels white.
            dib[48] = 0xFF;
            // Top row (y = 0): 0x0F leaves the first four pixels black and the last four white,
            // hence the checks at (0,0) and (7,0).
            dib[52] = 0x0F;
            IntPtr handle = Marshal.AllocHGlobal(dib.Length);
            Marshal.Copy(dib, 0, handle, dib.Length);
            string arquivo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

            PicForm pic = new PicForm(handle);
            pic.save(arquivo);
            pic.Close();
            Bitmap png = new Bitmap(arquivo);
            Assert.Equal(ImageFormat.Png, png.RawFormat);
            Assert.Equal(new Size(8, 2), png.Size);
            Assert.Equal(Color.Black.ToArgb(), png.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), png.GetPixel(7, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), png.GetPixel(0, 1).ToArgb());
        }
    }
}
