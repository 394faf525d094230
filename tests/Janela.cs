/*
 * Test harness shared by the window tests. Each Janela creates a new temporary root, makes it the
 * current directory and creates Pasta under it. Pages and their index files are generated on disk,
 * MainFrame is shown, and private controls are reached by reflection. Esperar pumps the message
 * loop until a condition holds or 15 seconds pass. Ocioso counts a stopped timerProgress as idle.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SelraVex.image;
using SelraVex.ui;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelraVex.Tests
{
    // Uma pasta de trabalho nova (C:\SistemaTelrebex\Digitalizar na pasta corrente) e a janela sobre ela,
    // com os stand-ins de stubs/executar.sh
    public class Janela : IDisposable
    {
        public const string Pasta = "C:\\SistemaTelrebex\\Digitalizar";
        /// <summary>
        /// The default login line. Tests replace the host:port in the fourth field to send the
        /// transfer elsewhere.
        /// </summary>
        public const string Login = "operador|||localhost:2121|selravex|selravex";
        public MainFrame Frame;

        public Janela()
        {
            // A new GUID per instance keeps each test from seeing another test's files.
            string raiz = Path.Combine(Path.GetTempPath(), "selravex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(raiz, Pasta));
            // The current directory is shared by the whole process, which is why the assembly
            // turns off parallel test runs.
            Directory.SetCurrentDirectory(raiz);
            new Bitmap(4, 4).Save(Pasta + "\\logo\\ok.png", ImageFormat.Png);
        }

        public void Abrir(string login = Login)
        {
            this.Frame = new MainFrame("operador", login);
            this.Frame.Show();
            // Startup counts as done when every thumbnail has a Documento and timerProgress has
            // stopped.
            this.Esperar(() => this.Miniaturas.All(m => m.Documento != null) && this.Ocioso());
        }

        // Página branca com um quadrado preto no canto superior esquerdo; índice e código de barras opcionais
        public static string Pagina(string nome, string indice = null, string codigo = null)
        {
            string arquivo = Path.Combine(Pasta, nome + ".jpg");
            // A 400x300 white page with a 60x60 black square. When requested, the 300x80 barcode
            // is drawn at (80, 180), inside the page.
            Bitmap pagina = new Bitmap(400, 300);
            using (Graphics g = Graphics.FromImage(pagina))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 0, 0, 60, 60);
                if (codigo != null)
                {
                    ZXing.BarcodeWriter escritor = new ZXing.BarcodeWriter();
                    escritor.Format = ZXing.BarcodeFormat.CODE_128;
                    escritor.Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 80 };
                    g.DrawImage(escritor.Write(codigo), 80, 180);
                }
            }
            pagina.Save(arquivo, ImageFormat.Jpeg);
            if (indice != null)
            {
                // The index is a single line ending in \n, saved next to the page with the same
                // name.
                File.WriteAllText(Indice(arquivo), indice + "\n");
            }
            return arquivo;
        }

        public static string Indice(string pagina)
        {
            // Replaces the last three characters, so a.jpg becomes a.csv. This assumes a
            // three-letter extension.
            return pagina.Substring(0, pagina.Length - 3) + "csv";
        }

        public T Campo<T>(string nome)
        {
            // Reads a private instance field of MainFrame by name. A wrong name makes GetField
            // return null, and the call then throws NullReferenceException.
            return (T)typeof(MainFrame).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.Frame);
        }

        public void Botao(string nome)
        {
            // Finds a toolbar item by Name in tbrMain, clicks it and waits for idle.
            this.Campo<ToolStrip>("tbrMain").Items[nome].PerformClick();
            this.Esperar(this.Ocioso);
        }

        public ImageViewer[] Miniaturas
        {
            get
            {
                // Cast assumes every control in the panel is an ImageViewer, and the array keeps
                // the panel's order.
                return this.Campo<ThumbnailFlowLayoutPanel>("flowLayoutPanelMain").Controls.Cast<ImageViewer>().ToArray();
            }
        }

        public ImageViewer Miniatura(string pagina)
        {
            // Single throws if no thumbnail, or more than one, has that path.
            return this.Miniaturas.Single(m => m.ImageLocation == pagina);
        }

        public ImageViewer Ativa
        {
            get
            {
                // Null when no thumbnail is active. Throws if more than one is active.
                return this.Miniaturas.SingleOrDefault(m => m.IsActive);
            }
        }

        public void Clicar(ImageViewer miniatura)
        {
            // OnMouseClick is protected, so it is called by reflection with a single left click at
            // (10, 10). This runs the viewer's click handlers without real input.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(miniatura, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
            this.Esperar(this.Ocioso);
        }

        public void Indexar(string tipo, string sigla, string numero)
        {
            this.Campo<ComboBox>("cbTpDoc").SelectedItem = tipo;
            this.Campo<ComboBox>("cbSigDoc").SelectedItem = sigla;
            TextBox txtNrDoc = this.Campo<TextBox>("txtNrDoc");
            txtNrDoc.Text = numero;
            // Enter ('\r') is sent through the protected OnKeyPress, as if typed in the number
            // box.
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(txtNrDoc, new object[] { new KeyPressEventArgs('\r') });
            this.Esperar(this.Ocioso);
        }

        // Passa mensagens pelo filtro da janela, como o laço de mensagens, até a condição
        public void Filtrar(Func<bool> condicao)
        {
            this.Esperar(() =>
            {
                // An empty message with id 0 is passed to PreFilterMessage on every poll, before
                // the condition is checked.
                Message m = Message.Create(this.Frame.Handle, 0, IntPtr.Zero, IntPtr.Zero);
                ((IMessageFilter)this.Frame).PreFilterMessage(ref m);
                return condicao();
            });
        }

        // sem decodificação pendente (MainFrame.timerProgress parado)
        public bool Ocioso()
        {
            return !this.Campo<System.Windows.Forms.Timer>("timerProgress").Enabled;
        }

        public void Esperar(Func<bool> condicao)
        {
            // Between checks, DoEvents handles pending messages and timer ticks on this thread
            // every 20 ms, up to the 15-second limit.
            DateTime limite = DateTime.Now.AddSeconds(15);
            while (!condicao() && DateTime.Now < limite)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The condition is checked once more, so a success right at the limit still passes.
            Assert.True(condicao(), "tempo esgotado");
        }

        public void Dispose()
        {
            // Skips the frame when it is already disposed, as after the exit menu item has run.
            if (this.Frame != null && !this.Frame.IsDisposed)
            {
                this.Frame.Dispose();
            }
        }
    }
}
