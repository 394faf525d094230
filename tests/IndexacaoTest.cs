/*
 * Runs indexing through the main window. It covers loading the two lists and existing pages at
 * startup, viewing a page, moving with previous and next, and the extra-info label. It also covers
 * indexing with Enter in the number box, the ckUnico repeat mode, the details button, deleting a
 * page and exiting during a stalled transfer. Each test creates pages with Janela.Pagina, opens
 * the window with Janela.Abrir and reads private MainFrame fields through Janela.Campo.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelraVex.image;
using SelraVex.io;
using Xunit;

namespace SelraVex.Tests
{
    public class IndexacaoTest
    {
        /// <summary>
        /// A complete index line reused as an already indexed page. Tests read it back as CTRC in
        /// cbTpDoc, SAO in cbSigDoc and 12345 in txtNrDoc.
        /// </summary>
        private const string Valido = "CTRC|SAO|12345|operador|010126120000|N|S|N|S";

        [Fact]
        public void IniciarCarregaListasPaginasEIndices()
        {
            using (Janela j = new Janela())
            {
                string semIndice = Janela.Pagina("a");
                Janela.Pagina("b", Valido);
                j.Abrir();
                // Both the contents and the order of the lists are checked. ND comes first and is
                // also the type written for pages without an index.
                Assert.Equal(new[] { "ND", "CTRC", "NF", "CANHOTO" }, j.Campo<ComboBox>("cbTpDoc").Items.Cast<string>());
                Assert.Equal(new[] { "SAO", "RIO", "BSB", "POA" }, j.Campo<ComboBox>("cbSigDoc").Items.Cast<string>());
                Assert.Equal(2, j.Miniaturas.Length);
                // A page found without an index gets one at startup: type ND, empty second and
                // third fields, four N flags and a trailing empty field.
                Assert.Matches(@"^ND\|\|\|operador\|\d{12}\|N\|N\|N\|N\|$", File.ReadAllText(Janela.Indice(semIndice)).Trim());
                // Page b has a valid index and page a does not, which gives 1 of 2.
                Assert.Equal("1 documento(s) não indexado(s) de 2 documento(s).", j.Campo<Label>("lblIndex").Text);

                // This page is created after startup, and then inicializarDiretorio runs again.
                // The test expects the new file to be deleted and the page loaded at startup to
                // stay.
                string solta = Janela.Pagina("c");
                j.Frame.inicializarDiretorio();
                j.Esperar(() => !File.Exists(solta));
                Assert.True(File.Exists(semIndice));
            }
        }

        [Fact]
        public void VerPaginaMostraSeuIndiceEAnteriorProximaMovem()
        {
            using (Janela j = new Janela())
            {
                string valida = Janela.Pagina("a", Valido);
                Janela.Pagina("b");
                j.Abrir();
                j.Clicar(j.Miniatura(valida));
                Assert.Same(j.Miniatura(valida), j.Ativa);
                Assert.NotNull(j.Campo<PictureBox>("pctMain").Image);
                Assert.Equal("CTRC", j.Campo<ComboBox>("cbTpDoc").Text);
                Assert.Equal("SAO", j.Campo<ComboBox>("cbSigDoc").Text);
                Assert.Equal("12345", j.Campo<TextBox>("txtNrDoc").Text);

                ImageViewer[] miniaturas = j.Miniaturas;
                // Thumbnails are ordered as in the panel, so next from the first goes to the
                // second and previous goes back.
                j.Clicar(miniaturas[0]);
                j.Botao("tbProximo");
                Assert.Same(miniaturas[1], j.Ativa);
                j.Botao("tbAnterior");
                Assert.Same(miniaturas[0], j.Ativa);
            }
        }

        [Fact]
        public void InformacaoAdicionalSegueOTipoDaPaginaAtiva()
        {
            using (Janela j = new Janela())
            {
                // The tenth field of this CANHOTO index is expected in lblInfo after "Motorista:
                // ".
                string canhoto = Janela.Pagina("a", "CANHOTO|POA|4242|operador|010126120000|N|S|N|S|Joao Silva");
                string semIndice = Janela.Pagina("b");
                j.Abrir();
                j.Clicar(j.Miniatura(canhoto));
                Assert.Equal("Motorista: Joao Silva", j.Campo<Label>("lblInfo").Text);
                // outra página decodificada antes: o rótulo ainda vem do tipo da página ativa
                j.Clicar(j.Miniatura(semIndice));
                j.Clicar(j.Miniatura(canhoto));
                Assert.Equal("Motorista: Joao Silva", j.Campo<Label>("lblInfo").Text);
            }
        }

        [Fact]
        public void IndexarValidaGravaOIndiceEPassaParaAProxima()
        {
            using (Janela j = new Janela())
            {
                Janela.Pagina("a");
                Janela.Pagina("b");
                j.Abrir();
                ImageViewer primeira = j.Miniaturas[0], segunda = j.Miniaturas[1];
                j.Clicar(primeira);
                // Indexar selects both combo boxes, sets the number and sends Enter. The test
                // expects the index written, the document valid and the next thumbnail active.
                j.Indexar("CTRC", "SAO", "12345");
                Assert.Matches(@"^CTRC\|SAO\|12345\|operador\|\d{12}\|N\|S\|N\|S$", File.ReadAllText(Janela.Indice(primeira.ImageLocation)).Trim());
                Assert.True(primeira.Documento.IsValid);
                Assert.Same(segunda, j.Ativa);

                // número que o serviço não conhece: a página fica sem índice
                j.Indexar("CTRC", "SAO", "99999");
                Assert.False(segunda.Documento.IsValid);
                // The rejected page gets an ND index. The first page is now valid and the second
                // is not, so the count is again 1 of 2.
                Assert.StartsWith("ND|||", File.ReadAllText(Janela.Indice(segunda.ImageLocation)));
                Assert.Equal("1 documento(s) não indexado(s) de 2 documento(s).", j.Campo<Label>("lblIndex").Text);
            }
        }

        [Fact]
        public void UnicoRepeteOIndiceNasProximasPaginas()
        {
            using (Janela j = new Janela())
            {
                Janela.Pagina("a");
                Janela.Pagina("b");
                Janela.Pagina("c");
                j.Abrir();
                j.Clicar(j.Miniaturas[0]);
                // With ckUnico checked, one Enter on the first page is expected to write the same
                // type, sigla and number to all three pages.
                j.Campo<CheckBox>("ckUnico").Checked = true;
                j.Indexar("CTRC", "RIO", "20001");
                foreach (ImageViewer miniatura in j.Miniaturas)
                {
                    Assert.StartsWith("CTRC|RIO|20001|operador|", File.ReadAllText(Janela.Indice(miniatura.ImageLocation)));
                }
                // Width 4 matches the 4x4 ok.png saved by the Janela constructor, so picMsg is
                // expected to show that image.
                Assert.Equal(4, j.Campo<PictureBox>("picMsg").Image.Width);

                // número vazio na última página: não há próxima onde repetir
                j.Indexar("CTRC", "RIO", "");
                // The third thumbnail stays active.
                Assert.Same(j.Miniaturas[2], j.Ativa);
            }
        }

        [Fact]
        public void DetalhesDeUmIndiceValidoSegueSemAviso()
        {
            using (Janela j = new Janela())
            {
                string pagina = Janela.Pagina("a", Valido);
                j.Abrir();
                // nenhuma página ativa, o índice decodificado na partida nos campos
                Assert.Equal("12345", j.Campo<TextBox>("txtNrDoc").Text);
                // A modal message box would keep PerformClick from returning and the test would
                // hang. Reaching the assertion shows that neither click, with no page active or
                // with the valid page active, raised one.
                j.Campo<Button>("btnDetalhes").PerformClick();
                j.Clicar(j.Miniatura(pagina));
                j.Campo<Button>("btnDetalhes").PerformClick();
                Assert.True(j.Miniaturas[0].Documento.IsValid);
            }
        }

        [Fact]
        public void ExcluirApagaAPaginaSeusArquivosEAMiniatura()
        {
            using (Janela j = new Janela())
            {
                string pagina = Janela.Pagina("a", Valido);
                // An empty .webp file beside the page checks that deleting the page also removes
                // that file.
                string webp = pagina.Replace(".jpg", ".webp");
                File.WriteAllText(webp, "");
                Janela.Pagina("b");
                j.Abrir();
                j.Clicar(j.Miniatura(pagina));
                j.Botao("tbExcluir");
                Assert.False(File.Exists(pagina) || File.Exists(Janela.Indice(pagina)) || File.Exists(webp));
                // Only page b remains.
                Assert.Single(j.Miniaturas);
            }
        }

        [Fact]
        public void SairInterrompeOEnvioEFechaAJanela()
        {
            using (Janela j = new Janela())
            {
                Janela.Pagina("a", Valido);
                // um servidor que não responde como FTP: o envio fica parado
                j.Abrir("operador|||localhost:8765|selravex|selravex");
                j.Botao("tbTransfer");
                // FtpClient.IsAtivo is static, so it can still be polled after the frame is
                // disposed. Exiting is expected to bring it back to false.
                j.Esperar(() => FtpClient.IsAtivo);
                j.Campo<MenuItem>("menuItemExit").PerformClick();
                // The exit item is expected to dispose the frame before PerformClick returns.
                Assert.True(j.Frame.IsDisposed);
                j.Esperar(() => !FtpClient.IsAtivo);
            }
        }
    }
}
