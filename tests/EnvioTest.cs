/*
 * Tests the transfer button from start to finish. Pages and index files are written into the work
 * folder, the window is opened, tbTransfer is clicked, and the test waits on the status strip. It
 * then compares the files in the folder named by SELRAVEX_FTP with what stayed behind locally. The
 * second case points the login at a port where the connection is expected to fail. It expects a
 * status starting with "NOK - ", with the page and its index still in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SelraVex.Tests
{
    public class EnvioTest
    {
        [Fact]
        public void EnviarMandaAsPaginasProntasERecarregaAsOutras()
        {
            using (Janela j = new Janela())
            {
                string a = Janela.Pagina("envio-a", "CTRC|SAO|12345|operador|010126120000|N|S|N|S");
                string b = Janela.Pagina("envio-b", "NF|BSB|777|operador|010126120000|S|S|N|S");
                // informações adicionais não preenchidas: fica
                string c = Janela.Pagina("envio-c", "CANHOTO|POA|4242|operador|010126120000|N|S|N|N");
                // These are read before the transfer because sent pages and their index files are
                // expected to be gone from the work folder afterwards. The uploads are compared
                // byte for byte with these copies.
                byte[] imagemA = File.ReadAllBytes(a), indiceB = File.ReadAllBytes(Janela.Indice(b));
                j.Abrir();
                j.Botao("tbTransfer");
                // The text "Pronto." marks the end of the transfer. Esperar fails the test after
                // 15 seconds if it never appears.
                j.Esperar(() => j.Campo<StatusStrip>("statusStrip1").Items[0].Text == "Pronto.");

                // SELRAVEX_FTP is used here as a local folder path, so uploaded files are read
                // straight from disk.
                string ftp = Environment.GetEnvironmentVariable("SELRAVEX_FTP");
                Assert.Equal(imagemA, File.ReadAllBytes(Path.Combine(ftp, "envio-a.jpg")));
                Assert.Equal(indiceB, File.ReadAllBytes(Path.Combine(ftp, "envio-b.csv")));
                Assert.True(File.Exists(Path.Combine(ftp, "envio-a.csv")) && File.Exists(Path.Combine(ftp, "envio-b.jpg")));
                Assert.False(File.Exists(a) || File.Exists(b) || File.Exists(Janela.Indice(a)));
                // Only page c, whose last index flag is N, is expected back as a thumbnail.
                Assert.Equal(new[] { c }, j.Miniaturas.Select(m => m.ImageLocation));
            }
        }

        [Fact]
        public void EnvioSemServidorMostraNokEGuardaAsPaginas()
        {
            using (Janela j = new Janela())
            {
                string a = Janela.Pagina("a", "CTRC|SAO|12345|operador|010126120000|N|S|N|S");
                // The fourth login field names localhost:1, where no server is expected to accept
                // the connection.
                j.Abrir("operador|||localhost:1|selravex|selravex");
                j.Botao("tbTransfer");
                j.Esperar(() => j.Campo<StatusStrip>("statusStrip1").Items[0].Text.StartsWith("NOK - "));
                Assert.True(File.Exists(a) && File.Exists(Janela.Indice(a)));
            }
        }
    }
}
