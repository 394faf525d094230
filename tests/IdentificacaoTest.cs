/*
 * Tests automatic identification from a CODE_128 barcode drawn onto a page. The first case turns
 * on the mnitemIDAut menu item and places a barcoded page in the alimentador folder prepared by
 * DigitalizacaoTest.Alimentador. It then scans and expects an index file and filled-in index
 * fields. The second case decodes ImageViewer instances directly. A number the service is expected
 * not to know gives an automatic but invalid document. A page without a barcode gives neither, and
 * no .csv file is written.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using SelraVex.image;
using Xunit;

namespace SelraVex.Tests
{
    public class IdentificacaoTest
    {
        [Fact]
        public void IdentificarLeOCodigoValidaEGravaOIndice()
        {
            using (Janela j = new Janela())
            {
                j.Abrir();
                j.Campo<MenuItem>("mnitemIDAut").PerformClick();
                DigitalizacaoTest.Alimentador();
                // The barcoded page is saved again as a BMP into the feeder folder.
                new Bitmap(new MemoryStream(File.ReadAllBytes(Janela.Pagina("a", null, "CTRC|SAO|12345"))))
                    .Save(Path.Combine("alimentador", "1.bmp"), ImageFormat.Bmp);
                // The JPEG source is deleted so the scanned copy is the only page that can produce
                // a thumbnail.
                File.Delete(Path.Combine(Janela.Pasta, "a.jpg"));
                j.Botao("tbScan");
                // Filtrar is used instead of Esperar so that MainFrame's PreFilterMessage runs on
                // every poll while waiting for one thumbnail and an idle timer.
                j.Filtrar(() => j.Miniaturas.Length == 1 && j.Ocioso());
                // The expected line differs from a manually indexed page in the first and last
                // flags (S…N instead of N…S). The 12 digits are only checked for their count.
                Assert.Matches(@"^CTRC\|SAO\|12345\|operador\|\d{12}\|S\|S\|N\|N$", File.ReadAllText(Janela.Indice(j.Miniaturas[0].ImageLocation)).Trim());
                Assert.True(j.Miniaturas[0].Documento.IsValid);
                Assert.Equal("12345", j.Campo<TextBox>("txtNrDoc").Text);
                Assert.Equal("SAO", j.Campo<ComboBox>("cbSigDoc").Text);
                Assert.Equal("CTRC", j.Campo<ComboBox>("cbTpDoc").Text);
            }
        }

        [Fact]
        public void CodigoDesconhecidoOuAusenteDeixaAPaginaSemIndice()
        {
            using (Janela j = new Janela())
            {
                j.Abrir();
                // The assertions run right after decode(), so the test relies on decoding being
                // finished when it returns.
                ImageViewer desconhecido = new ImageViewer(j.Frame);
                desconhecido.ImageLocation = Janela.Pagina("a", null, "CTRC|SAO|99999");
                desconhecido.decode();
                Assert.Equal("99999", desconhecido.Documento.Numero);
                Assert.True(desconhecido.Documento.isAutomatic);
                Assert.False(desconhecido.Documento.IsValid);

                ImageViewer semCodigo = new ImageViewer(j.Frame);
                semCodigo.ImageLocation = Janela.Pagina("b");
                semCodigo.decode();
                Assert.False(semCodigo.Documento.isAutomatic || semCodigo.Documento.IsValid);
                // Neither page should produce an index file.
                Assert.Empty(Directory.GetFiles(Janela.Pasta, "*.csv"));
            }
        }
    }
}
