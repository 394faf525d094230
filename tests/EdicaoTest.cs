/*
 * Checks page editing both through the main window and on ImageEdit directly: rotation, undo,
 * save, zoom and the format kept on save. The window tests act on a page that Janela.Pagina
 * prepares. They assert on toolbar state, on the file on disk and on the thumbnail.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using SelraVex.image;
using Xunit;

namespace SelraVex.Tests
{
    public class EdicaoTest
    {
        [Fact]
        public void GirarDesfazerESalvarGravaAPaginaVirada()
        {
            using (Janela j = new Janela())
            {
                string pagina = Janela.Pagina("a");
                j.Abrir();
                j.Clicar(j.Miniatura(pagina));
                ToolStrip barra = j.Campo<ToolStrip>("tbrMain");
                j.Botao("tbRight");
                Assert.True(barra.Items["tbSave"].Enabled && barra.Items["tbUndo"].Enabled);
                // After right, right, left and undo, the net sum is two quarter turns whichever
                // sign each button uses, so the saved page is a half turn of the original.
                j.Botao("tbRight");
                j.Botao("tbLeft");
                j.Botao("tbUndo");
                j.Botao("tbSave");
                // Save empties the edit list, so with nothing pending both buttons turn off.
                Assert.False(barra.Items["tbSave"].Enabled || barra.Items["tbUndo"].Enabled);
                // a página salva segue indexável
                j.Indexar("CTRC", "SAO", "12345");
                Assert.StartsWith("CTRC|SAO|12345|", File.ReadAllText(Janela.Indice(pagina)));

                // meia volta: o quadrado preto passa do canto superior esquerdo para o inferior direito
                Bitmap salva = new Bitmap(new MemoryStream(File.ReadAllBytes(pagina)));
                Assert.Equal(new Size(400, 300), salva.Size);
                Assert.True(salva.GetPixel(390, 290).R < 60 && salva.GetPixel(10, 10).R > 200);
                Bitmap miniatura = (Bitmap)j.Miniatura(pagina).Image;
                Assert.True(miniatura.GetPixel(miniatura.Width - 3, miniatura.Height - 3).R < 60);
            }
        }

        [Fact]
        public void ZoomMostraAPaginaNaEscala()
        {
            using (Janela j = new Janela())
            {
                string pagina = Janela.Pagina("a");
                j.Abrir();
                // antes de escolher uma página
                j.Campo<ToolStripComboBox>("cboZoom").SelectedItem = "50%";
                j.Clicar(j.Miniatura(pagina));
                j.Campo<ToolStripComboBox>("cboZoom").SelectedItem = "200%";
                // ImageEdit.Image scales the 400x300 page by 200 / 100, while txtPoint shows the
                // unscaled Width and Height.
                Assert.Equal(new Size(800, 600), j.Campo<PictureBox>("pctMain").Image.Size);
                Assert.Equal("400 x 300", j.Campo<ToolStripLabel>("txtPoint").Text);
            }
        }

        [Fact]
        public void GirosDesfazerEscalaEFormato()
        {
            string arquivo = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".png");
            Bitmap original = new Bitmap(40, 20);
            original.SetPixel(0, 0, Color.Red);
            original.Save(arquivo, ImageFormat.Png);
            ImageEdit edicao = new ImageEdit(arquivo, new Bitmap(new MemoryStream(File.ReadAllBytes(arquivo))));
            Assert.False(edicao.IsChanged);

            edicao.Rotations = -1;
            Assert.Equal(new Size(20, 40), new Size(edicao.Width, edicao.Height));
            // One -1 step becomes 3, the 270° clockwise turn. The 40x20 page becomes 20x40 and its
            // top-left pixel lands at the bottom-left, (0,39).
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)edicao.Image).GetPixel(0, 39).ToArgb());
            edicao.Rotations = -1;
            edicao.Undo();
            Assert.True(edicao.IsChanged);
            Assert.Equal(20, edicao.Width);
            edicao.Undo();
            // The second Undo finds the list empty and does nothing.
            edicao.Undo();
            Assert.False(edicao.IsChanged);
            Assert.Equal(40, edicao.Width);

            edicao.Scale = 50;
            Assert.Equal(new Size(20, 10), edicao.Image.Size);
            // Scale changes only the rendered Image: 40x20 at 50% is 20x10, while Width still
            // reports 40.
            Assert.Equal(40, edicao.Width);

            edicao.Rotations = 1;
            edicao.Save();
            Bitmap salva = new Bitmap(arquivo);
            Assert.Equal(ImageFormat.Png, salva.RawFormat);
            // A clockwise quarter turn moves (0,0) to (19,0) of the 20x40 page. The page is saved
            // at full size despite Scale 50, and still as PNG because the format comes from the
            // loaded image's RawFormat.
            Assert.Equal(Color.Red.ToArgb(), salva.GetPixel(19, 0).ToArgb());
        }
    }
}
