/*
 * Main window of a scanning and indexing tool: it gathers page images from a TWAIN scanner or a
 * fixed work folder, shows them as thumbnails, lets the user edit and index each one, and hands
 * the folder to an FTP upload thread. Each image is added through AddImage, which builds a
 * thumbnail viewer and runs doAutomaticIndex; that either fills the index fields from the viewer's
 * Documento or starts a background decode whose result comes back through setDocumento and is
 * polled by timerProgress. Index data lives beside each image in a .csv file of the same name.
 * Uploads run on threadArquivos and report back through setAndamento and setFinished, which
 * timerEnviaArquivos polls.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using SelraVex.image;
using SelraVex.io;
using SelraVex.ui.twain;
using SelraVex.dominio;
using System.Net;
using System.Threading;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace SelraVex.ui
{
	/// <summary>
	/// Implements IMessageFilter so that, while a scan is running, every window message first goes
	/// to the TWAIN wrapper in PreFilterMessage.
	/// </summary>
	public class MainFrame : Form, IMessageFilter
	{
        private System.Windows.Forms.MenuItem menuMainFile;
        private System.Windows.Forms.MenuItem menuItemScan;
        private System.Windows.Forms.MenuItem menuItemSelSrc;
        private System.Windows.Forms.MenuItem menuItemExit;
        private System.Windows.Forms.MenuItem menuItemSepr;
		private System.Windows.Forms.MainMenu mainFrameMenu;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem mnMultiplasPaginas;
		private System.Windows.Forms.ToolStrip tbrMain;
		private System.Windows.Forms.ToolStripButton tbAnterior;
		private System.Windows.Forms.ToolStripButton tbSave;
		private System.Windows.Forms.ToolStripButton tbUndo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton tbRight;
		private System.Windows.Forms.ToolStripButton tbLeft;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripLabel txtPoint;
		private System.Windows.Forms.ToolStripComboBox cboZoom;
		private System.Windows.Forms.ToolStripButton tbProximo;
		private System.Windows.Forms.MenuItem mnExibirConfig;
		private System.Windows.Forms.MenuItem menuItem4;
		/// <summary>
		/// DocumentoTipo entries built by setDropDownList, one per additional-information label of
		/// each document type; getDocumentoTipo searches it in order.
		/// </summary>
		private System.Collections.ArrayList arrInfAdic;
		private ThumbnailController m_Controller;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
		private System.Windows.Forms.ToolStripButton tbScan;
		private System.Windows.Forms.Timer timerProgress;
        /// <summary>
        /// Viewer whose image is shown in pctMain and whose Documento the index fields edit; null
        /// until a thumbnail is clicked and again after send clears the panel.
        /// </summary>
        private ImageViewer m_ActiveImageViewer = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.WebBrowser webBrowser1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnDetalhes;
		private System.Windows.Forms.TextBox txtNrDoc;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbSigDoc;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cbTpDoc;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnSalvarIndice;
		private System.Windows.Forms.ToolStripButton tbExcluir;
		private System.Windows.Forms.Timer timerEnviaArquivos;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		/// <summary>
		/// Result of the background decode, set through setDocumento; timerProgress_Tick polls
		/// until it is non-null, so doAutomaticIndex resets it to null before starting a decode.
		/// </summary>
		private Documento docReady;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.PictureBox pctMain;
		/// <summary>
		/// Upload progress counters: the current file and the total come from setAndamento, and the
		/// other two let timerEnviaArquivos_Tick notice when the current file stops advancing.
		/// </summary>
		private int _andamento = 0;
		private int _totalFiles = 0;
		private int _andamentoAnterior = 0;
		private int _acompanhaAndamento = 0;
		/// <summary>
		/// True while a numeric zoom is chosen rather than the fit-to-screen entry at index 0 of
		/// cboZoom.
		/// </summary>
		private bool _showRealSize = false;
		/// <summary>
		/// Editable copy of the image shown in pctMain; it is replaced and the old one disposed
		/// each time another image is shown.
		/// </summary>
		private image.ImageEdit _image = new image.ImageEdit();
		private SelraVex.image.ThumbnailFlowLayoutPanel flowLayoutPanelMain;
		private Label lblIndex;
		private PictureBox picMsg;
		private ToolStripButton tbTransfer;
		private MenuItem mnitemIDAut;
		private MenuItem menuItem5;
        /// <summary>
        /// Final upload message from setFinished; a value starting with "NOK" is shown in the
        /// status bar instead of reloading the work folder.
        /// </summary>
        private string m_finished = null;
		private CheckBox ckVerso;
		private Label lblInfo;
		private Label label4;
		private CheckBox ckUnico;
		private Label label5;
		private Thread threadArquivos = null;
		private DelegateAddImage m_AddImageDelegate;
		/// <summary>
		/// True while this form is registered as a message filter, so doScan adds it only once and
		/// EndingScan removes it only once.
		/// </summary>
		private bool msgfilter;
		private Twain tw;
		/// <summary>
		/// Counts completed scan transfers; it is only incremented here.
		/// </summary>
		private int picnumber;

		private string login = "";
		private string plogin = "";
		/// <summary>
		/// Sigla saved by the last salvaIndice, preselected in cbSigDoc whenever another thumbnail
		/// is clicked.
		/// </summary>
		private string _sigDocAnt = "";

		public event ThumbnailImageEventHandler OnImageSizeChanged;
		
		/// <summary>
		/// The order is required: controls must exist before Twain.Init gets the window handle and
		/// before setDropDownList fills the combo boxes, and those lists must be loaded before
		/// loadWork, because AddImage may select list items by value.
		/// </summary>
		public MainFrame(string plogin, string login)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.tw = new Twain();
			////make the form handle known to twain
			this.tw.Init(this.Handle);
			this.m_AddImageDelegate = new DelegateAddImage(this.AddImage);
			m_Controller = new ThumbnailController();
            m_Controller.OnStart += new ThumbnailControllerEventHandler(m_Controller_OnStart);
            m_Controller.OnAdd += new ThumbnailControllerEventHandler(m_Controller_OnAdd);
            m_Controller.OnEnd += new ThumbnailControllerEventHandler(m_Controller_OnEnd);			

			this.login = login;
			this.plogin = plogin;
			this.setDropDownList();

            loadWork();
		}
        /// <summary>
        /// Fixed thumbnail side in pixels, applied to every viewer and passed on in
        /// OnImageSizeChanged.
        /// </summary>
        private int ImageSize
        {
            get
            {
                return 128;
            }
        }

		#region File Browser
        void m_Controller_OnStart(object sender, ThumbnailControllerEventArgs e)
        {
        }

        /// <summary>
        /// AddImage marshals itself onto the UI thread, so this handler may be raised from a worker
        /// thread.
        /// </summary>
        void m_Controller_OnAdd(object sender, ThumbnailControllerEventArgs e)
        {
            this.AddImage(e.ImageFilename);
            this.Invalidate();
        }

        void m_Controller_OnEnd(object sender, ThumbnailControllerEventArgs e)
        {
			// When raised off the UI thread the handler re-invokes itself through Invoke and
			// returns; on the UI thread it does nothing more.
			if (InvokeRequired)
			{
				// We're not in the UI thread, so we need to call Invoke
				this.Invoke(new ThumbnailControllerEventHandler(m_Controller_OnEnd), new object[] { sender, e });
				return;
			}
		}

		/// <summary>
		/// Unlike loadWork, this clears the panel first and adds every file in the folder with no
		/// extension filter.
		/// </summary>
		public void AddFolder()
		{
			this.toolStripStatusLabel1.Text = "Carregando documentos não enviados...";
			this.timerProgress.Enabled = true;
			this.flowLayoutPanelMain.Controls.Clear();
			string[] contents = System.IO.Directory.GetFiles("C:\\SistemaTelrebex\\Digitalizar");
			foreach (string filename in contents)
			{
				this.AddImage(filename);
			}
			this.toolStripStatusLabel1.Text = "";
			this.timerProgress.Enabled = false;
        }
        

		// Delegate for adding images to the imagesViewInner
		private delegate void DelegateAddImage(string imageFilename);

		/// <summary>
		/// Callers may run on the scan, controller or other threads; Invoke blocks until the same
		/// call has run on the UI thread, and the early return stops the work from running twice.
		/// </summary>
		private void AddImage(string imageFilename)
		{
			//Invokes the delegate on the GUI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(m_AddImageDelegate, new object[] { imageFilename });
                return;
            }
            int size = this.ImageSize;
			ImageViewer imageViewer = new ImageViewer(this);
			imageViewer.Dock = DockStyle.Bottom;
            // The image is decoded at up to 256 by 256 and the control is then sized to ImageSize,
            // 128 by 128.
            imageViewer.LoadImage(imageFilename, 256, 256);
			
            // Set height and width later 
            imageViewer.Width = size;
            imageViewer.Height = size;
            imageViewer.IsThumbnail = true;
			imageViewer.MouseClick += new MouseEventHandler(this.imageViewer_MouseClick);
			// Every viewer subscribes to OnImageSizeChanged, so one raise resizes all thumbnails.
			this.OnImageSizeChanged += new ThumbnailImageEventHandler(imageViewer.ImageSizeChanged);
			this.flowLayoutPanelMain.Controls.Add(imageViewer);
			// msgDoc comes first so the counters include the new viewer, then doAutomaticIndex may
			// overwrite the index fields or start a decode.
			this.msgDoc();
			this.doAutomaticIndex (imageViewer);
		}
		/// <summary>
		/// Also called from moveNext and movePrior with null event args, which this handler never
		/// reads.
		/// </summary>
		private void imageViewer_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            if (this.m_ActiveImageViewer != null)
            {
                this.m_ActiveImageViewer.IsActive = false;
            }
			// Clearing the number and restoring the previous sigla gives each newly selected page
			// a fresh form that keeps the last sigla; doAutomaticIndex below overwrites them if
			// the page is already indexed.
			txtNrDoc.Text = "";
			cbSigDoc.SelectedIndex = cbSigDoc.Items.IndexOf(_sigDocAnt);
            this.m_ActiveImageViewer = (ImageViewer)sender;
            this.m_ActiveImageViewer.IsActive = true;
			flowLayoutPanelMain.ActualImgViewer = m_ActiveImageViewer;

			this.visualizarImg (this.m_ActiveImageViewer.ImageLocation);
			this.doAutomaticIndex (this.m_ActiveImageViewer);

		}

		private void trackBarSize_ValueChanged(object sender, EventArgs e)
		{
            this.OnImageSizeChanged(this, new ThumbnailImageEventArgs(this.ImageSize));
		}

		private void visualizarImg(string filename)
		{
			// Zoom index is read before the image changes so it can be applied again to the new
			// one.
			int cbSelected = this.cboZoom.SelectedIndex;

			// Reading the file into a MemoryStream leaves no handle on the file, so it can later
			// be deleted or overwritten while the image is on screen.
			var imgStream = new MemoryStream(File.ReadAllBytes(filename));
			var myImg = System.Drawing.Image.FromStream(imgStream);
			this.pctMain.Image = myImg;
			this._image.Dispose();
			this._image = new SelraVex.image.ImageEdit (filename, myImg);
			this._image.OnChange += new EventHandler(Image_OnChange);
			// Setting SelectedIndex to its current value raises no change event, so Zoom is called
			// directly to apply the scale to the new image.
			if (cbSelected >= 0)
			{
				this.cboZoom.SelectedIndex = cbSelected;
				this.Zoom();
			}

		}

		#endregion
		private void mnExibirConfig_Click(object sender, EventArgs e)
		{
			mnExibirConfig.Checked = !mnExibirConfig.Checked;
		}

		private void mnMultiplasPaginas_Click(object sender, EventArgs e)
		{
			mnMultiplasPaginas.Checked = !mnMultiplasPaginas.Checked;
		}
		private void tbScan_Click(object sender, EventArgs e)
		{
			this.doScan();
		}
		private void menuItemScan_Click(object sender, EventArgs e)
		{
			this.doScan();
		}
		private void MainFrame_FormClosed(object sender, FormClosedEventArgs e)
		{
			Application.Exit();
		}
		private void menuItemExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		private void timerProgress_Tick(object sender, EventArgs e)
		{
			// Bar steps by 10 and wraps: at 100, 110 exceeds 100, so it resets to 0 and then shows
			// 10.
			if (this.toolStripProgressBar1.Visible)
			{
			    if ((this.toolStripProgressBar1.Value + 10) > 100)
			    {
			        this.toolStripProgressBar1.Value = 0;
			    }
			    this.toolStripProgressBar1.Value += 10;
			}

			// The decode thread has delivered its Documento; the timer stops and the form fields
			// are filled from it.
			if (docReady != null)
			{
				this.timerProgress.Enabled = false;
				if (this.toolStripProgressBar1.Visible)
				{
					this.toolStripProgressBar1.Visible = false;
					this.toolStripProgressBar1.Value = 0;
				}
				if (docReady.Numero != null)
				{
					txtNrDoc.Text = docReady.Numero;
				}
				if (docReady.Sigla != null && !docReady.Sigla.Equals(""))
				{
					cbSigDoc.SelectedIndex = cbSigDoc.Items.IndexOf(docReady.Sigla);
				}
				if (docReady.Tipo != null && !docReady.Tipo.Equals(""))
				{
					cbTpDoc.SelectedIndex = cbTpDoc.Items.IndexOf(docReady.Tipo);
				}
				this.ckVerso.Checked = docReady.IsVerso;

				this.toolStripStatusLabel1.Text = "";
				msgDoc();
			}
		}

		private void exibirDetalhes()
		{
			// Both the number and the sigla are needed to build the query, so nothing happens if
			// either is blank.
			if (this.txtNrDoc.Text.Trim().Equals("") || this.cbSigDoc.Text.Trim().Equals(""))
			{
				return;
			}

			// A warning only: the page still opens for an index that is not valid.
			if (this.m_ActiveImageViewer != null && !this.m_ActiveImageViewer.Documento.IsValid)
			{
				MessageBox.Show(this, "O índice deste documento não é válido!", "Telrebex",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			// Number and sigla go into the query string as typed and trimmed, without URL
			// encoding.
			string url = "http://www.tracking.example/tracksimplescli.asp?ND=" +
				this.txtNrDoc.Text.Trim() + "&SIG=" + this.cbSigDoc.Text.Trim() + "&at=1";
			// Navega para uma URL
			this.webBrowser1.Navigate(url);
		}

		/// <summary>
		/// Makes three kinds of blocking HTTP requests on the UI thread: one for siglas, one for
		/// types and one more per type for its additional-information labels. A reply fills a list
		/// only when its first pipe-separated token is "OK", and an exception from DownloadString
		/// propagates to the constructor.
		/// </summary>
		private void setDropDownList()
		{

			arrInfAdic = new ArrayList();
			
			// Selects the designer's single "ND" item before the remote list is loaded.
			cbTpDoc.SelectedIndex = 0;
			string url = "http://www.tracking.example/ctrl/ged/service.aspx?id=getSigDoc&plogin=";
			url += plogin;
			WebClient client = new WebClient();
			string resposta = client.DownloadString(url);
			if (resposta != null)
			{
				if (resposta.StartsWith("OK"))
				{
					// Retorno: OK|SD2|SD1
					string[] lista = resposta.Split(new char[]{'|'});
					if (lista != null && lista[0].Equals("OK"))
					{
						cbSigDoc.Items.Clear();
						for(int i=1;i<lista.Length;i++)
						{
							cbSigDoc.Items.Add(lista[i]);
						}
					}
				}
			}
			cbTpDoc.SelectedIndex = 0;
			url = "http://www.tracking.example/ctrl/ged/service.aspx?id=getTpDoc&plogin=";
			url += plogin;
			client = new WebClient();
			resposta = client.DownloadString(url);
			if (resposta != null)
			{
				if (resposta.StartsWith("OK"))
				{
					// Retorno: OK|SD4|Tipo 01
					string[] lista = resposta.Split(new char[]{'|'});
					if (lista != null && lista[0].Equals("OK"))
					{
						// Types are replaced only when the reply starts with OK; otherwise "ND"
						// stays the only item.
						cbTpDoc.Items.Clear();
						for(int i=1;i<lista.Length;i++)
						{
							cbTpDoc.Items.Add(lista[i]);
							// resposta is reused here but lista has already been split, so the
							// outer loop is not affected.
							url = "http://www.tracking.example/ctrl/ged/service.aspx?id=getTpDocInfAdic&sigDoc=";
							url += lista[i];
							client = new WebClient();
							resposta = client.DownloadString(url);
							if (resposta != null)
							{
								if (resposta.StartsWith("OK"))
								{
									string[] listaInfAdic = resposta.Split(new char[]{'|'});
									if (listaInfAdic != null && listaInfAdic[0].Equals("OK"))
									{
										// A reply such as OK|Label1|Label2 creates two
										// DocumentoTipo entries for the same type, one per label.
										for(int j=1;j<listaInfAdic.Length;j++)
										{
											DocumentoTipo dt = new DocumentoTipo(lista[i], listaInfAdic[j]);
											arrInfAdic.Add(dt);
										}
									}
								}
							}
						}
					}
				}
			}			
		}
		private void btnDetalhes_Click(object sender, EventArgs e)
		{
			this.exibirDetalhes();
		}

		private void MainFrame_Load(object sender, EventArgs e)
		{

		}

		private void btnSalvarIndice_Click(object sender, EventArgs e)
		{
			this.salvaIndice();
		}

		/// <summary>
		/// For a page with a valid Documento this copies its values into the form; for any other
		/// page it makes sure a .csv exists when automatic identification is off and then decodes
		/// the image on a new thread.
		/// </summary>
		private void doAutomaticIndex(ImageViewer imgvwr)
		{
			Documento doc = imgvwr.Documento;
			if (doc != null && doc.IsValid)
			{
				if (doc.Numero != null)
				{
					txtNrDoc.Text = doc.Numero;
				}
				if (doc.Sigla != null && !doc.Sigla.Equals(""))
				{
					cbSigDoc.SelectedIndex = cbSigDoc.Items.IndexOf(doc.Sigla);
				}
				if (doc.Tipo != null && !doc.Tipo.Equals(""))
				{
					cbTpDoc.SelectedIndex = cbTpDoc.Items.IndexOf(doc.Tipo);
				}
				this.msgDoc();
			}
			else
			{
				imgvwr.Plogin = plogin;
				if (!mnitemIDAut.Checked)
				{
					// Verificar se .csv existe
					string content = null;
					// Sidecar name replaces the last three characters of the image path, so
					// work0123.jpg becomes work0123.csv; this assumes a three-letter extension.
					if (File.Exists(imgvwr.ImageLocation.Substring(0, imgvwr.ImageLocation.Length-3)+"csv"))
					{
						// Arquivo com índice
						var reader = File.OpenText(imgvwr.ImageLocation.Substring(0, imgvwr.ImageLocation.Length-3)+"csv");
						content = reader.ReadToEnd();
						reader.Close();
					}
					// An empty .csv counts as missing and is overwritten.
					if (content == null || content.Equals(""))
					{
						// Não tem arquivo de índice
						// Cria um mesmo que não tenha índice
						var writer = new StreamWriter(imgvwr.ImageLocation.Substring(0, imgvwr.ImageLocation.Length-3)+"csv");
						string tpDoc = this.cbTpDoc.Text;
						if (tpDoc.Equals(""))
						{
							tpDoc = "ND";
						}
						// Writes one pipe-separated record: type (or "ND"), two empty fields,
						// plogin, a ddMMyyHHmmss timestamp, four "N" flags and an empty trailing
						// field.
						writer.WriteLine(tpDoc + "|||" + plogin + "|" + string.Format("{0:ddMMyyHHmmss}", System.DateTime.Now) + "|N|N|N|N|");
						writer.Close();
					}
				}
				// The timer starts only after docReady is cleared, so a value left by an earlier
				// page cannot end the wait.
				this.docReady = null;
				this.timerProgress.Enabled = true;
				// Thread
				Thread thDecode = new Thread(new ThreadStart(imgvwr.decode));
				thDecode.Start();
			}
		}

		/// <summary>
		/// Stores a decoded Documento for timerProgress_Tick to apply on the UI thread; this method
		/// only assigns a field.
		/// </summary>
		public void setDocumento(Documento doc)
		{
			this.docReady = doc;
		}


		private void doScan()
		{
			//hook the app to receive messages
            if (!this.msgfilter)
            {
                this.msgfilter = true;
                Application.AddMessageFilter(this);
            }
			// The flag from the "Exibir Configurações" menu is passed to Acquire; results come
			// back later as messages handled in PreFilterMessage.
			this.tw.Acquire(this.mnExibirConfig.Checked);
		}
		/// <summary>
		/// Writes the form values into the active page's Documento, asks for any required extra
		/// information, then moves to the next page. With "Único" checked, each following page with
		/// no number gets the same index by recursion; this stops at the last page, where moveNext
		/// does not change the active viewer, or at a page that already has a number.
		/// </summary>
		private void salvaIndice()
		{
			if (this.m_ActiveImageViewer != null)
			{
				bool unico = this.ckUnico.Checked;
				if (cbTpDoc.Text.Equals(""))
				{
					// An empty type is stored as "ND", the same default used for new .csv files.
					cbTpDoc.Text = "ND";
				}
				string tpDoc = cbTpDoc.Text;
				string nrDoc = txtNrDoc.Text;
				string sigDoc = cbSigDoc.Text;
				bool verso = this.ckVerso.Checked;
				bool isInfAdicOK = false;
				string infAdic = null;
				Documento doc = this.m_ActiveImageViewer.Documento;
				if (doc != null)
				{
					this._sigDocAnt = cbSigDoc.Text;
					// Salva dados localmente
					doc.Tipo = tpDoc;
					doc.Numero = nrDoc;
					doc.Sigla = sigDoc;
					doc.IsVerso = verso;
					doc.Plogin = this.plogin;
					doc.isAutomatic = false;
					// Marked not valid here; ImageViewer.validaDoc, called from
					// verInformacoesAdicionais, handles validation.
					doc.IsValid = false;	// Processado validação via servidor
					this.verInformacoesAdicionais(doc);
					isInfAdicOK = doc.IsInfAdicOK;
					infAdic = doc.InfAdic;
					this.m_ActiveImageViewer.Invalidate();
				}
				// Lets the code tell whether moveNext actually moved; without this check the
				// recursion below would never end on the last page.
				ImageViewer atual = this.m_ActiveImageViewer;
				this.moveNext();
				// Repete indice se o check 'Único' estiver selecionado
				if (unico && this.m_ActiveImageViewer != atual)
				{
					doc = this.m_ActiveImageViewer.Documento;
					if (doc != null)
					{
						// moveNext has already cleared the fields through imageViewer_MouseClick,
						// so the saved values are written back before the next page is saved.
						if (doc.Numero == null || doc.Numero.Equals(""))
						{
						cbTpDoc.Text = tpDoc;
						txtNrDoc.Text = nrDoc;
						cbSigDoc.Text = sigDoc;
						ckVerso.Checked = verso;
						ckUnico.Checked = unico;
						doc.IsInfAdicOK = isInfAdicOK;
						doc.InfAdic = infAdic;
							this.salvaIndice();
						}
					}
				}
			}
			cbSigDoc.Focus();
		}
		
		/// <summary>
		/// Selects the viewer after the active one in panel order; does nothing when no viewer is
		/// active or the active one is last.
		/// </summary>
		private void moveNext()
		{
			bool start = false;
			foreach (Control c in flowLayoutPanelMain.Controls)
			{
				if (start)
				{
					ImageViewer imgvwr = (ImageViewer) c;
					imageViewer_MouseClick(imgvwr, null);
					break;
				}
				if (c == this.m_ActiveImageViewer)
				{
					start=true;
				}
			}
		}
		/// <summary>
		/// Selects the viewer before the active one; the loop keeps going afterwards, but the new
		/// active viewer is at an earlier index, so no second match is found.
		/// </summary>
		private void movePrior()
		{
			int actual=0;
			foreach (Control c in flowLayoutPanelMain.Controls)
			{
				if (c == this.m_ActiveImageViewer && actual > 0)
				{
					ImageViewer imgvwr = (ImageViewer) this.flowLayoutPanelMain.Controls[actual-1];
					imageViewer_MouseClick(imgvwr, null);
				}
				actual++;
			}
		}

		/// <summary>
		/// Runs limparDiretorio on a new thread, so this returns before the files are removed.
		/// </summary>
		public void inicializarDiretorio()
		{
			Thread thDiretorio = new Thread(new ThreadStart(limparDiretorio));
			thDiretorio.Start();
		}
		
		/// <summary>
		/// Updates the status area: the count of pages whose Documento is missing or not valid, a
		/// warning or OK icon, and the active page's additional information.
		/// </summary>
		private void msgDoc()
		{
			// This text is replaced by the assignment further down.
			this.lblIndex.Text = Convert.ToString(this.flowLayoutPanelMain.Controls.Count) + " documento(s)";
			int naoIndec = 0;
			foreach (Control c in this.flowLayoutPanelMain.Controls)
			{
				ImageViewer imgvwr = (ImageViewer)c;
				Documento doc = imgvwr.Documento;
				if (doc == null || !doc.IsValid)
				{
					naoIndec++;
				}
			}
			this.lblIndex.Text = "";
			if (naoIndec > 0)
			{
	            this.picMsg.Image = System.Drawing.SystemIcons.Warning.ToBitmap();
				this.lblIndex.Text = Convert.ToString(naoIndec) + " documento(s) não indexado(s) de " + Convert.ToString(this.flowLayoutPanelMain.Controls.Count) + " documento(s).";
			}
			else 
			{
				if (this.flowLayoutPanelMain.Controls.Count == 0)
				{
					this.picMsg.Image = null;
					this.pctMain.Image = null;
				}
				else
				{
			        // Image bytes are read into memory so the icon file stays unlocked.
			        this.picMsg.Image = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes("C:\\SistemaTelrebex\\Digitalizar\\logo\\ok.png")));
				}
			}
			this.lblInfo.Text = "";
			if (this.m_ActiveImageViewer != null)
			{
				Documento doc = this.m_ActiveImageViewer.Documento;
				if (doc != null)
				{
					string infAdic = doc.InfAdic;
					if (infAdic == null)
				    {
						infAdic = "";
				    }
					string infAdicTxt = "";
				    if (!infAdic.Equals(""))
				    {
						// The label comes from the type's DocumentoTipo; its pipe-separated parts
						// are joined with no separator, so "Motorista|Placa" and value X show as
						// "MotoristaPlaca: X".
						DocumentoTipo dt = this.getDocumentoTipo(doc.Tipo);
						if (dt != null && dt.InfAdic != null && !dt.InfAdic.Equals(""))
						{
							string[] arrInfAdicTxt = dt.InfAdic.Split (new char[]{'|'});
							for (int i=0;i<arrInfAdicTxt.Length;i++)
							{
								infAdicTxt += arrInfAdicTxt[i];
							}
						}
						if (!infAdicTxt.Equals(""))
						{
					        infAdicTxt += ": ";
						}
				    }
					this.lblInfo.Text = infAdicTxt + infAdic;
				}
			}
		}
		/// <summary>
		/// Removes jpg, png and gif files in the work folder that have no .csv of the same name,
		/// together with a matching .webp.
		/// </summary>
		private void limparDiretorio()
		{
            string[] contents = Directory.GetFiles("C:\\SistemaTelrebex\\Digitalizar");
            foreach (string filename in contents)
            {
				if (filename.ToLower().EndsWith("jpg") ||
					filename.ToLower().EndsWith("png") ||
					filename.ToLower().EndsWith("gif"))
				{
					// Se não tem .csv pode ser apagado
					if (!File.Exists(filename.Substring(0, filename.Length-3)+"csv"))
					{
						File.Delete(filename);
						if (File.Exists(filename.Substring(0, filename.Length-3)+"webp"))
						{
							File.Delete(filename.Substring(0, filename.Length-3)+"webp");
						}
					}
				}
			}
		}

        /// <summary>
        /// The setter disposes the previous ImageEdit, puts an empty ImageEdit in place of null so
        /// _image is never null, subscribes to its changes and always redraws, even when the value
        /// is the same.
        /// </summary>
        public ImageEdit Image
        {
            get
            {
                return _image;
            }

            set
            {
                if (_image != value)
                {
					_image.Dispose ();
                    _image = value;
                    if(_image == null)
                    {
                        _image = new ImageEdit();
                    }
                    _image.OnChange += new EventHandler(Image_OnChange);
                }
                ShowPicture();
            }
        }
        public event EventHandler OnChange;
        void Image_OnChange(object sender, EventArgs e)
        {
            ShowPicture();
        }
        private void pnlMain_Resize(object sender, EventArgs e)
        {
            ShowPicture();
        }

        /// <summary>
        /// Save and Undo are enabled only while the image has unsaved changes.
        /// </summary>
        private void ShowPicture()
        {
			this.tbSave.Enabled = this.tbUndo.Enabled = _image.IsChanged;
            // Aspectos a serem definidos
            if (_showRealSize)
            {
                // Assigns Scale to itself, which re-runs the setter of ImageEdit.Scale.
                _image.Scale = _image.Scale;
            }
			pctMain.Image = _image.Image;
            txtPoint.Text = _image.Width + " x " + _image.Height;
            cboZoom.Text = _image.Scale + "%";

            // caso necessário... Muito retrabalho na UI!
            Application.DoEvents();

            if (OnChange != null)
            {
                OnChange(this, new EventArgs());
            }
        }

        private void cboZoom_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A negative index means the text was typed; that case is handled by the Enter key in
            // cboZoom_KeyDown.
            if (cboZoom.SelectedIndex < 0)
            {
                return;
            }

            Zoom();
        }

        private void cboZoom_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Zoom();
            }
        }

        /// <summary>
        /// Index 0 ("Ajustar à tela") gives 100 with real size off; any other index, including -1
        /// for typed text, parses the text: "80%" becomes 80, and text that is not a number becomes
        /// 0, which fails the 10 to 500 check and shows a message.
        /// </summary>
        private void Zoom()
        {
            // Real size
            int newZoom = 100;
            bool isRealSize = cboZoom.SelectedIndex != 0;
            if (isRealSize)
            {
                // Zoom text
                string textZoom = cboZoom.Text;
                if (textZoom.EndsWith("%"))
                {
                    textZoom = textZoom.Substring(0, textZoom.Length - 1);
                }
                try
                {
                    newZoom = Convert.ToInt32(textZoom);
                }
                catch
                {
                    newZoom = 0;
                }
            }

            if (newZoom >= 10 && newZoom <= 500)
            {
                // Change scale
                if (_showRealSize != isRealSize)
                {
                    _showRealSize = isRealSize;
                }
                // Zoom
                _image.Scale = newZoom;
                ShowPicture();
            }
            else
            {
                MessageBox.Show("Zoom/Scale must be between 10% and 500%!");
            }
        }

        /// <summary>
        /// A single handler for the toolbar buttons, dispatched by comparing sender with each
        /// button.
        /// </summary>
        private void Command_Click(object sender, EventArgs e)
        {
            if (sender == tbSave)
            {
                Save();
            }
            else if (sender == tbUndo)
            {
                Undo();
            }
            else if (sender == tbLeft)
            {
                RotateLeft();
            }
            else if (sender == tbRight)
            {
                RotateRight();
            }
			else if (sender == tbExcluir)
			{
				Delete();
			}
			else if (sender == tbProximo)
			{
				moveNext();
			}
			else if (sender == tbAnterior)
			{
				movePrior();
			}
			else if (sender == tbTransfer)
			{
				send();
			}

            // Later... Too much UI rework!
            Application.DoEvents();
        }

		/// <summary>
		/// Removes the image, its .csv and its .webp from disk, then drops the viewer from the
		/// panel even if a delete failed; m_ActiveImageViewer keeps pointing to the removed viewer.
		/// </summary>
		public void Delete()
		{
			if (this.m_ActiveImageViewer != null)
			{
				try 
				{
					// Remove images and files (jpg and printerfile)					
					File.Delete (this.m_ActiveImageViewer.ImageLocation);
					if (File.Exists(m_ActiveImageViewer.ImageLocation.Substring(0, m_ActiveImageViewer.ImageLocation.Length-3) + "csv"))
					{
						File.Delete(this.m_ActiveImageViewer.ImageLocation.Substring(0, this.m_ActiveImageViewer.ImageLocation.Length-3)+"csv");
					}
					if (File.Exists(m_ActiveImageViewer.ImageLocation.Substring(0, m_ActiveImageViewer.ImageLocation.Length-3) + "webp"))
					{
						File.Delete(this.m_ActiveImageViewer.ImageLocation.Substring(0, this.m_ActiveImageViewer.ImageLocation.Length-3)+"webp");
					}
				}
				catch (Exception e)
				{
					ShowMessage(e.Message);
				}
				// Retira da lista de imagens
				this.flowLayoutPanelMain.Controls.Remove(this.m_ActiveImageViewer);
                this.flowLayoutPanelMain.Invalidate();
			}
			this.msgDoc();
		}

        public void Open()
        {
            
            ImageEdit img = null;
            try
            {
                // Any error from ImageEdit.Open is shown in a message box and the current image
                // stays as it was.
                img = ImageEdit.Open();
            }
            catch(Exception e)
            {
                ShowMessage(e.Message);
            }
            if (img != null)
            {
                Image = img;
            }

           
        }

        /// <summary>
        /// After saving, the thumbnail is refreshed and doAutomaticIndex runs again on the panel's
        /// current viewer.
        /// </summary>
        public void Save()
        {
            try
            {
                _image.Save();
				this.flowLayoutPanelMain.ActualImgViewer.Refresh();
				this.doAutomaticIndex(this.flowLayoutPanelMain.ActualImgViewer);
            }
            catch (Exception e)
            {
                ShowMessage(e.Message);
            }
        }

        public void SaveAs()
        {
            try
            {
                _image.SaveAs();
            }
            catch (Exception e)
            {
                ShowMessage(e.Message);
            }
        }

        public void Undo()
        {
            _image.Undo();
            ShowPicture();
        }

        public void RotateLeft()
        {
            // Rotate and show
            _image.Rotations = - 1;
            ShowPicture();
        }

        public void RotateRight()
        {
            // Rotate and show
            _image.Rotations = 1;
            ShowPicture();
        }

        private void ShowMessage(string message)
        {
            MessageBox.Show(message, "Image Editor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void menuItemSelSrc_Click(object sender, System.EventArgs e)
        {
            this.tw.Select();
        }
		/// <summary>
		/// Looks through the installed decoders for one whose FormatID matches the format's Guid,
		/// and returns null if none matches.
		/// </summary>
		ImageCodecInfo GetEncoder(ImageFormat format)
		{
			ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

			foreach (ImageCodecInfo codec in codecs)
			{
				if (codec.FormatID == format.Guid)
				{
					return codec;
				}
			}
			return null;
		}

		#region WIN support for TWAIN directly through IMessageFilter
		/// <summary>
		/// Returning false lets a message go on to normal dispatch; true means the TWAIN wrapper
		/// consumed it. Close requests, close confirmations and device events all end the scan and
		/// close the source.
		/// </summary>
		bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            //respond according to the command returned by the twain class
            TwainCommand cmd = tw.PassMessage(ref m);
            if (cmd == TwainCommand.Not)
                return false;

            switch (cmd)
            {
				case TwainCommand.None:
					return false;
				case TwainCommand.CloseRequest:
					{
						EndingScan();
						tw.CloseSrc();
						break;
					}
				case TwainCommand.CloseOk:
					{
						EndingScan();
						tw.CloseSrc();
						break;
					}
				case TwainCommand.DeviceEvent:
					{
						EndingScan();
						tw.CloseSrc();
						break;
					}
				case TwainCommand.TransferReady:
					{
						// Pictures are transferred before EndingScan and CloseSrc, since the
						// handles come from the open source.
						ArrayList pics = tw.TransferPictures();
						EndingScan();
						tw.CloseSrc();
						this.picnumber++;
						try
						{
							for (int i = 0; i < pics.Count; i++)
							{
								IntPtr hbitmap = (IntPtr) pics[i];
								PicForm thepic = new PicForm(hbitmap);
								// Name is "work", the page index and a ddMMyyyyHHmmss timestamp,
								// such as work012012024153000.png; pages from one transfer differ
								// by index even within the same second.
								String filename = Path.Combine("C:\\SistemaTelrebex\\Digitalizar", "work" + Convert.ToString(i) + string.Format("{0:ddMMyyyyHHmmss}",System.DateTime.Now) + ".png");
								thepic.save(filename);
								thepic.Close();
								

								AForge.Imaging.Filters.Sharpen filtro = new AForge.Imaging.Filters.Sharpen();
								// Loaded from a memory copy so the png is not locked, allowing
								// File.Delete below; the sharpen filter runs on a separate Bitmap
								// copy.
								System.Drawing.Image lida = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(filename)));
								Bitmap copia = new Bitmap(lida);
								Bitmap realcada = filtro.Apply (copia);
								lida.Dispose();
								copia.Dispose();
								File.Delete(filename);
								ImageCodecInfo myImageCodecInfo;
								System.Drawing.Imaging.Encoder myEncoder;
								EncoderParameters myEncoderParameters;
								EncoderParameter myEncoderParameter;
		
								myImageCodecInfo = GetEncoder(ImageFormat.Jpeg);
		
								// Create an Encoder object based on the GUID for the Quality parameter category.
								myEncoder = System.Drawing.Imaging.Encoder.Quality;
	    
								// Create an EncoderParameters object.
								// An EncoderParameters object has an array of EncoderParameter objects. In this case, there is only one
								// EncoderParameter object in the array.
								myEncoderParameters = new EncoderParameters(1);
		
								// Save the image file with a quality of 60.
								myEncoderParameter = new EncoderParameter(myEncoder, 60L);
								myEncoderParameters.Param[0] = myEncoderParameter;
								filename = filename.Substring(0, filename.Length-3) + "jpg";
								realcada.Save(filename, myImageCodecInfo, myEncoderParameters);
								realcada.Dispose();
								AddImage(filename);

								// With multiple pages on, a new acquisition starts after the last
								// picture of a batch, which keeps scanning going until the device
								// reports a close or an error.
								if (this.mnMultiplasPaginas.Checked && i == pics.Count - 1)
								{
									this.doScan();
								}
							}
						}
						catch (Exception e)
						{
							MessageBox.Show(e.Message);
						}
						break;
					}
            }


            return true; //this filter filtered a windows message
        }

		/// <summary>
		/// Unregisters the message filter only if doScan registered it, then enables and activates
		/// the form.
		/// </summary>
		private void EndingScan()
		{
            //stop listening for the windows messages
            if (this.msgfilter)
            {
                Application.RemoveMessageFilter(this);
                this.msgfilter = false;
            }

            // enable
            this.Enabled = true;
            this.Activate();
		}
        #endregion

        #region picutre changes
        /// <summary>
        /// returns a pointer to the pixel bits of a device independent bitmap
        /// </summary>
        /// <param name="bmpptr"></param>
        /// <returns>the pointer to the pixel bits</returns>
        protected IntPtr GetPixelInfo(IntPtr bmpptr)
        {
            this.bmi = new BITMAPINFOHEADER();
            Marshal.PtrToStructure(bmpptr, this.bmi);

            this.bmprect.X = this.bmprect.Y = 0;
            this.bmprect.Width = this.bmi.biWidth;
            this.bmprect.Height = this.bmi.biHeight;

            // Rows are padded to 4 bytes: width 100 at 24 bits gives (2400 + 31) & ~31 = 2400
            // bits, or 300 bytes per row, times the height.
            if (this.bmi.biSizeImage == 0)
                this.bmi.biSizeImage = (((this.bmi.biWidth * this.bmi.biBitCount + 31) & ~31) >> 3)
                    * this.bmi.biHeight;

            int palettesize = this.bmi.biClrUsed;
            // With no color count given, a palette of 8 bits or fewer has 2^bits entries of 4
            // bytes each: 8 bits gives 256 × 4 = 1024 bytes, so the pixels begin 1024 + biSize
            // bytes after bmpptr.
            if (palettesize == 0 && this.bmi.biBitCount <= 8)
                palettesize = (1 << this.bmi.biBitCount);
            palettesize = palettesize * 4 + this.bmi.biSize + (int)bmpptr;

            return (IntPtr)(palettesize);
        }

        BITMAPINFOHEADER bmi;
        Rectangle bmprect;

        [DllImport("gdi32.dll", ExactSpelling=true)]
        internal static extern int SetDIBitsToDevice(IntPtr hdc, int xdst, int ydst, int width, int height, int xsrc, int ysrc, int start, int lines, IntPtr bitsptr, IntPtr bmiptr, int color);
        [DllImport("kernel32.dll", ExactSpelling=true)]
        internal static extern IntPtr GlobalLock(IntPtr handle);
        [DllImport("kernel32.dll", ExactSpelling=true)]
        internal static extern IntPtr GlobalFree(IntPtr handle);
        #endregion       

        #region Debug
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString([In] string outstr);
        #endregion 
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The TWAIN wrapper is shut down before the designer components are disposed.
				tw.Finish();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrame));
			this.menuMainFile = new System.Windows.Forms.MenuItem();
			this.menuItemSelSrc = new System.Windows.Forms.MenuItem();
			this.mnExibirConfig = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemScan = new System.Windows.Forms.MenuItem();
			this.mnMultiplasPaginas = new System.Windows.Forms.MenuItem();
			this.menuItemSepr = new System.Windows.Forms.MenuItem();
			this.mnitemIDAut = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.mainFrameMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.tbrMain = new System.Windows.Forms.ToolStrip();
			this.tbScan = new System.Windows.Forms.ToolStripButton();
			this.tbAnterior = new System.Windows.Forms.ToolStripButton();
			this.tbProximo = new System.Windows.Forms.ToolStripButton();
			this.tbSave = new System.Windows.Forms.ToolStripButton();
			this.tbExcluir = new System.Windows.Forms.ToolStripButton();
			this.tbUndo = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tbRight = new System.Windows.Forms.ToolStripButton();
			this.tbLeft = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.txtPoint = new System.Windows.Forms.ToolStripLabel();
			this.cboZoom = new System.Windows.Forms.ToolStripComboBox();
			this.tbTransfer = new System.Windows.Forms.ToolStripButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
			this.timerProgress = new System.Windows.Forms.Timer(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.pctMain = new System.Windows.Forms.PictureBox();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.ckUnico = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.ckVerso = new System.Windows.Forms.CheckBox();
			this.lblInfo = new System.Windows.Forms.Label();
			this.picMsg = new System.Windows.Forms.PictureBox();
			this.lblIndex = new System.Windows.Forms.Label();
			this.btnSalvarIndice = new System.Windows.Forms.Button();
			this.btnDetalhes = new System.Windows.Forms.Button();
			this.txtNrDoc = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbSigDoc = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cbTpDoc = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.timerEnviaArquivos = new System.Windows.Forms.Timer(this.components);
			this.flowLayoutPanelMain = new SelraVex.image.ThumbnailFlowLayoutPanel();
			this.tbrMain.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pctMain)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picMsg)).BeginInit();
			this.SuspendLayout();
			// 
			// menuMainFile
			// 
			this.menuMainFile.Index = 0;
			this.menuMainFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemSelSrc,
            this.mnExibirConfig,
            this.menuItem4,
            this.menuItemScan,
            this.mnMultiplasPaginas,
            this.menuItemSepr,
            this.mnitemIDAut,
            this.menuItem5,
            this.menuItemExit});
			this.menuMainFile.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
			this.menuMainFile.Text = "&Arquivo";
			// 
			// menuItemSelSrc
			// 
			this.menuItemSelSrc.Index = 0;
			this.menuItemSelSrc.MergeOrder = 11;
			this.menuItemSelSrc.Text = "D&ispositivo...";
			this.menuItemSelSrc.Click += new System.EventHandler(this.menuItemSelSrc_Click);
			// 
			// mnExibirConfig
			// 
			this.mnExibirConfig.Index = 1;
			this.mnExibirConfig.Text = "Exibir Configurações";
			this.mnExibirConfig.Click += new System.EventHandler(this.mnExibirConfig_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// menuItemScan
			// 
			this.menuItemScan.Index = 3;
			this.menuItemScan.MergeOrder = 12;
			this.menuItemScan.Text = "&Digitalizar...";
			this.menuItemScan.Click += new System.EventHandler(this.menuItemScan_Click);
			// 
			// mnMultiplasPaginas
			// 
			this.mnMultiplasPaginas.Index = 4;
			this.mnMultiplasPaginas.Text = "&Múltiplas páginas";
			this.mnMultiplasPaginas.Click += new System.EventHandler(this.mnMultiplasPaginas_Click);
			// 
			// menuItemSepr
			// 
			this.menuItemSepr.Index = 5;
			this.menuItemSepr.MergeOrder = 19;
			this.menuItemSepr.Text = "-";
			// 
			// mnitemIDAut
			// 
			this.mnitemIDAut.Index = 6;
			this.mnitemIDAut.Text = "&Identificar Documento";
			this.mnitemIDAut.Click += new System.EventHandler(this.mnitemIDAut_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 7;
			this.menuItem5.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 8;
			this.menuItemExit.MergeOrder = 21;
			this.menuItemExit.Text = "&Sair";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// mainFrameMenu
			// 
			this.mainFrameMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuMainFile,
            this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2});
			this.menuItem1.Text = "&Envio de Documentos";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "&Enviar agora";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// tbrMain
			// 
			this.tbrMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbScan,
            this.tbAnterior,
            this.tbProximo,
            this.tbSave,
            this.tbExcluir,
            this.tbUndo,
            this.toolStripSeparator1,
            this.tbRight,
            this.tbLeft,
            this.toolStripSeparator2,
            this.txtPoint,
            this.cboZoom,
            this.tbTransfer});
			this.tbrMain.Location = new System.Drawing.Point(0, 0);
			this.tbrMain.Name = "tbrMain";
			this.tbrMain.Size = new System.Drawing.Size(1281, 25);
			this.tbrMain.TabIndex = 2;
			this.tbrMain.Text = "toolStrip1";
			// 
			// tbScan
			// 
			this.tbScan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbScan.Image = ((System.Drawing.Image)(resources.GetObject("tbScan.Image")));
			this.tbScan.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbScan.Name = "tbScan";
			this.tbScan.Size = new System.Drawing.Size(23, 22);
			this.tbScan.Text = "toolStripButton1";
			this.tbScan.ToolTipText = "Digitalizar";
			this.tbScan.Click += new System.EventHandler(this.tbScan_Click);
			// 
			// tbAnterior
			// 
			this.tbAnterior.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbAnterior.Image = ((System.Drawing.Image)(resources.GetObject("tbAnterior.Image")));
			this.tbAnterior.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbAnterior.Name = "tbAnterior";
			this.tbAnterior.Size = new System.Drawing.Size(23, 22);
			this.tbAnterior.Text = "Open Image File";
			this.tbAnterior.ToolTipText = "Anterior";
			this.tbAnterior.Click += new System.EventHandler(this.Command_Click);
			// 
			// tbProximo
			// 
			this.tbProximo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbProximo.Image = ((System.Drawing.Image)(resources.GetObject("tbProximo.Image")));
			this.tbProximo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbProximo.Name = "tbProximo";
			this.tbProximo.Size = new System.Drawing.Size(23, 22);
			this.tbProximo.Text = "toolStripButton1";
			this.tbProximo.ToolTipText = "Próxima";
			this.tbProximo.Click += new System.EventHandler(this.Command_Click);
			// 
			// tbSave
			// 
			this.tbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbSave.Image = ((System.Drawing.Image)(resources.GetObject("tbSave.Image")));
			this.tbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbSave.Name = "tbSave";
			this.tbSave.Size = new System.Drawing.Size(23, 22);
			this.tbSave.Text = "Save Changes";
			this.tbSave.ToolTipText = "Salvar";
			this.tbSave.Click += new System.EventHandler(this.Command_Click);
			// 
			// tbExcluir
			// 
			this.tbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbExcluir.Image = ((System.Drawing.Image)(resources.GetObject("tbExcluir.Image")));
			this.tbExcluir.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbExcluir.Name = "tbExcluir";
			this.tbExcluir.Size = new System.Drawing.Size(23, 22);
			this.tbExcluir.ToolTipText = "Excluir";
			this.tbExcluir.Click += new System.EventHandler(this.Command_Click);
			// 
			// tbUndo
			// 
			this.tbUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbUndo.Image = ((System.Drawing.Image)(resources.GetObject("tbUndo.Image")));
			this.tbUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbUndo.Name = "tbUndo";
			this.tbUndo.Size = new System.Drawing.Size(23, 22);
			this.tbUndo.Text = "Undo Last Change";
			this.tbUndo.ToolTipText = "Desfazer";
			this.tbUndo.Click += new System.EventHandler(this.Command_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// tbRight
			// 
			this.tbRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbRight.Image = ((System.Drawing.Image)(resources.GetObject("tbRight.Image")));
			this.tbRight.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbRight.Name = "tbRight";
			this.tbRight.Size = new System.Drawing.Size(23, 22);
			this.tbRight.Text = "Girar sentido horário";
			this.tbRight.Click += new System.EventHandler(this.Command_Click);
			// 
			// tbLeft
			// 
			this.tbLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbLeft.Image = ((System.Drawing.Image)(resources.GetObject("tbLeft.Image")));
			this.tbLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbLeft.Name = "tbLeft";
			this.tbLeft.Size = new System.Drawing.Size(23, 22);
			this.tbLeft.Text = "Girar sentido anti-horário";
			this.tbLeft.Click += new System.EventHandler(this.Command_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// txtPoint
			// 
			this.txtPoint.AutoSize = false;
			this.txtPoint.Name = "txtPoint";
			this.txtPoint.Size = new System.Drawing.Size(65, 22);
			this.txtPoint.Text = "0, 0";
			// 
			// cboZoom
			// 
			this.cboZoom.AutoSize = false;
			this.cboZoom.Items.AddRange(new object[] {
            "Ajustar à tela",
            "100%",
            "200%",
            "300%",
            "500%",
            "80%",
            "60%",
            "50%",
            "30%",
            "10%"});
			this.cboZoom.Name = "cboZoom";
			this.cboZoom.Size = new System.Drawing.Size(75, 21);
			this.cboZoom.Text = "80%";
			this.cboZoom.SelectedIndexChanged += new System.EventHandler(this.cboZoom_SelectedIndexChanged);
			this.cboZoom.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cboZoom_KeyDown);
			// 
			// tbTransfer
			// 
			this.tbTransfer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbTransfer.Image = ((System.Drawing.Image)(resources.GetObject("tbTransfer.Image")));
			this.tbTransfer.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbTransfer.Name = "tbTransfer";
			this.tbTransfer.Size = new System.Drawing.Size(23, 22);
			this.tbTransfer.ToolTipText = "Enviar arquivos";
			this.tbTransfer.Click += new System.EventHandler(this.Command_Click);
			// 
			// panel2
			// 
			this.panel2.AutoSize = true;
			this.panel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel2.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 25);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(1281, 0);
			this.panel2.TabIndex = 8;
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripProgressBar1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 487);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(1281, 22);
			this.statusStrip1.TabIndex = 10;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
			// 
			// toolStripProgressBar1
			// 
			this.toolStripProgressBar1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripProgressBar1.Name = "toolStripProgressBar1";
			this.toolStripProgressBar1.Size = new System.Drawing.Size(400, 16);
			this.toolStripProgressBar1.Visible = false;
			// 
			// timerProgress
			// 
			this.timerProgress.Interval = 300;
			this.timerProgress.Tick += new System.EventHandler(this.timerProgress_Tick);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.Controls.Add(this.splitContainer1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 25);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1281, 462);
			this.panel1.TabIndex = 11;
			// 
			// splitContainer1
			// 
			this.splitContainer1.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Window;
			this.splitContainer1.Panel2.Controls.Add(this.webBrowser1);
			this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
			this.splitContainer1.Size = new System.Drawing.Size(1281, 462);
			this.splitContainer1.SplitterDistance = 850;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 10;
			// 
			// splitContainer2
			// 
			this.splitContainer2.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.pctMain);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.flowLayoutPanelMain);
			this.splitContainer2.Size = new System.Drawing.Size(850, 462);
			this.splitContainer2.SplitterDistance = 338;
			this.splitContainer2.SplitterWidth = 1;
			this.splitContainer2.TabIndex = 7;
			// 
			// pctMain
			// 
			this.pctMain.BackColor = System.Drawing.SystemColors.Window;
			this.pctMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pctMain.Location = new System.Drawing.Point(0, 0);
			this.pctMain.Name = "pctMain";
			this.pctMain.Size = new System.Drawing.Size(850, 338);
			this.pctMain.TabIndex = 3;
			this.pctMain.TabStop = false;
			// 
			// webBrowser1
			// 
			this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser1.Location = new System.Drawing.Point(0, 198);
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.Size = new System.Drawing.Size(430, 264);
			this.webBrowser1.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.AutoSize = true;
			this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.groupBox1.BackColor = System.Drawing.SystemColors.Window;
			this.groupBox1.Controls.Add(this.ckUnico);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.ckVerso);
			this.groupBox1.Controls.Add(this.lblInfo);
			this.groupBox1.Controls.Add(this.picMsg);
			this.groupBox1.Controls.Add(this.lblIndex);
			this.groupBox1.Controls.Add(this.btnSalvarIndice);
			this.groupBox1.Controls.Add(this.btnDetalhes);
			this.groupBox1.Controls.Add(this.txtNrDoc);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.cbSigDoc);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.cbTpDoc);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(430, 198);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Identificação do Documento";
			// 
			// ckUnico
			// 
			this.ckUnico.AutoSize = true;
			this.ckUnico.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ckUnico.Location = new System.Drawing.Point(213, 61);
			this.ckUnico.Name = "ckUnico";
			this.ckUnico.Size = new System.Drawing.Size(12, 11);
			this.ckUnico.TabIndex = 23;
			this.ckUnico.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(176, 60);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(35, 13);
			this.label5.TabIndex = 22;
			this.label5.Text = "Único";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(241, 60);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(34, 13);
			this.label4.TabIndex = 21;
			this.label4.Text = "Verso";
			// 
			// ckVerso
			// 
			this.ckVerso.AutoSize = true;
			this.ckVerso.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ckVerso.Location = new System.Drawing.Point(276, 61);
			this.ckVerso.Name = "ckVerso";
			this.ckVerso.Size = new System.Drawing.Size(12, 11);
			this.ckVerso.TabIndex = 20;
			this.ckVerso.UseVisualStyleBackColor = true;
			// 
			// lblInfo
			// 
			this.lblInfo.ForeColor = System.Drawing.Color.Gray;
			this.lblInfo.Location = new System.Drawing.Point(15, 134);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(277, 48);
			this.lblInfo.TabIndex = 19;
			// 
			// picMsg
			// 
			this.picMsg.Location = new System.Drawing.Point(300, 44);
			this.picMsg.Name = "picMsg";
			this.picMsg.Size = new System.Drawing.Size(37, 50);
			this.picMsg.TabIndex = 18;
			this.picMsg.TabStop = false;
			// 
			// lblIndex
			// 
			this.lblIndex.AutoSize = true;
			this.lblIndex.ForeColor = System.Drawing.Color.Brown;
			this.lblIndex.Location = new System.Drawing.Point(15, 113);
			this.lblIndex.Name = "lblIndex";
			this.lblIndex.Size = new System.Drawing.Size(0, 13);
			this.lblIndex.TabIndex = 17;
			// 
			// btnSalvarIndice
			// 
			this.btnSalvarIndice.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnSalvarIndice.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSalvarIndice.Location = new System.Drawing.Point(169, 80);
			this.btnSalvarIndice.Name = "btnSalvarIndice";
			this.btnSalvarIndice.Size = new System.Drawing.Size(60, 22);
			this.btnSalvarIndice.TabIndex = 14;
			this.btnSalvarIndice.Text = "Salvar";
			this.btnSalvarIndice.UseVisualStyleBackColor = false;
			this.btnSalvarIndice.Click += new System.EventHandler(this.btnSalvarIndice_Click);
			// 
			// btnDetalhes
			// 
			this.btnDetalhes.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnDetalhes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnDetalhes.Location = new System.Drawing.Point(232, 80);
			this.btnDetalhes.Name = "btnDetalhes";
			this.btnDetalhes.Size = new System.Drawing.Size(60, 22);
			this.btnDetalhes.TabIndex = 15;
			this.btnDetalhes.Text = "Detalhes";
			this.btnDetalhes.UseVisualStyleBackColor = false;
			this.btnDetalhes.Click += new System.EventHandler(this.btnDetalhes_Click);
			// 
			// txtNrDoc
			// 
			this.txtNrDoc.Location = new System.Drawing.Point(14, 84);
			this.txtNrDoc.Name = "txtNrDoc";
			this.txtNrDoc.Size = new System.Drawing.Size(151, 20);
			this.txtNrDoc.TabIndex = 13;
			this.txtNrDoc.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNrDoc_KeyPress);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 67);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(117, 13);
			this.label3.TabIndex = 14;
			this.label3.Text = "Número do Documento";
			// 
			// cbSigDoc
			// 
			this.cbSigDoc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSigDoc.FormattingEnabled = true;
			this.cbSigDoc.Location = new System.Drawing.Point(173, 35);
			this.cbSigDoc.Name = "cbSigDoc";
			this.cbSigDoc.Size = new System.Drawing.Size(119, 21);
			this.cbSigDoc.TabIndex = 12;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(170, 18);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(103, 13);
			this.label2.TabIndex = 12;
			this.label2.Text = "Sigla do Documento";
			// 
			// cbTpDoc
			// 
			this.cbTpDoc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTpDoc.FormattingEnabled = true;
			this.cbTpDoc.Items.AddRange(new object[] {
            "ND"});
			this.cbTpDoc.Location = new System.Drawing.Point(12, 36);
			this.cbTpDoc.Name = "cbTpDoc";
			this.cbTpDoc.Size = new System.Drawing.Size(154, 21);
			this.cbTpDoc.TabIndex = 11;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(99, 13);
			this.label1.TabIndex = 10;
			this.label1.Text = "Tipo de documento";
			// 
			// timerEnviaArquivos
			// 
			this.timerEnviaArquivos.Interval = 300;
			this.timerEnviaArquivos.Tick += new System.EventHandler(this.timerEnviaArquivos_Tick);
			// 
			// flowLayoutPanelMain
			// 
			this.flowLayoutPanelMain.ActualImgViewer = null;
			this.flowLayoutPanelMain.AutoScroll = true;
			this.flowLayoutPanelMain.BackColor = System.Drawing.SystemColors.Window;
			this.flowLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanelMain.Margin = new System.Windows.Forms.Padding(1);
			this.flowLayoutPanelMain.Name = "flowLayoutPanelMain";
			this.flowLayoutPanelMain.Size = new System.Drawing.Size(850, 123);
			this.flowLayoutPanelMain.TabIndex = 7;
			// 
			// MainFrame
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1281, 509);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.tbrMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainFrameMenu;
			this.Name = "MainFrame";
			this.Text = "Telrebex Cargas Aéreas - Digitalização de Comprovantes";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.MainFrame_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainFrame_FormClosed);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MainFrame_KeyPress);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFrame_FormClosing);
			this.tbrMain.ResumeLayout(false);
			this.tbrMain.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pctMain)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picMsg)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Enter in the number box saves the index, the same as the Salvar button.
		/// </summary>
		private void txtNrDoc_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Enter)
			{
				this.salvaIndice();
			}
		}

		private void MainFrame_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Caso Delete
			if (e.KeyChar == 127)
			{
				if (this.m_ActiveImageViewer != null)
				{
					this.flowLayoutPanelMain.Controls.Remove(this.m_ActiveImageViewer);
				}
			}
		}

		/// <summary>
		/// Takes the pipe-separated login string, passes its fourth, fifth and sixth fields to
		/// FtpClient, and starts sending only when no client is already active.
		/// </summary>
		private void enviarArquivos()
		{
			string[] camposLogin = this.login.Split(new char[]{'|'});
			if (!FtpClient.IsAtivo)
			{
				FtpClient cliente = new FtpClient(this, camposLogin[3], camposLogin[4], camposLogin[5]);
				cliente.send();
			}
		}

        public void setFinished(string msg)
        {
            this.m_finished = msg;
        }

		/// <summary>
		/// While an upload is active the bar cycles and the counters are checked; once it is no
		/// longer active the timer stops and shows either the NOK message or reloads the folder.
		/// </summary>
		private void timerEnviaArquivos_Tick(object sender, EventArgs e)
		{
			if (FtpClient.IsAtivo)
			{
                if (_totalFiles == 0)
                {
					this.toolStripStatusLabel1.Text = "Enviando arquivos...";
                }
                else
                {
					this.toolStripStatusLabel1.Text = "Enviando arquivo " + Convert.ToString(_andamento) + " de " + Convert.ToString (_totalFiles) + "...";
                }
				this.toolStripProgressBar1.Visible = true;
			    if ((this.toolStripProgressBar1.Value + 10) > 100)
			    {
			        this.toolStripProgressBar1.Value = 0;
			    }
			    this.toolStripProgressBar1.Value += 10;

				// Validação para reprocessar zip - caso trava na UI
				if (this._andamentoAnterior == this._andamento)
				{
					this._acompanhaAndamento++;
				}
				else
				{
					this._acompanhaAndamento = 0;
				}
				this._andamentoAnterior = this._andamento;
				// Reinicia processo de envio dos arquivos
				if (this._acompanhaAndamento >= 90)
				{
					if (this.threadArquivos != null)
					{
						this.threadArquivos.Abort();
					}
					// send clears the panel again and starts a new upload thread.
					send();
				}
			}
			else
			{
                if (m_finished != null && m_finished.StartsWith("NOK"))
                {
					this.toolStripStatusLabel1.Text = m_finished;
                }
                else
                {
					// Todos os documentos devem ser carregados apenas ao término do envio dos arquivos
					loadWork();
					this.toolStripStatusLabel1.Text = "Pronto.";
				}
				this.timerEnviaArquivos.Enabled = false;
				this.toolStripProgressBar1.Visible = false;
				this.toolStripProgressBar1.Value = 0;
				msgDoc();
			}
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			this.send();
		}

		/// <summary>
		/// Clears the thumbnails and all progress state before starting the timer and the upload
		/// thread; the counters must be reset first so the stall check starts from zero.
		/// </summary>
		private void send()
		{

			// Limpa imagens em tela e variáveis / contadores
			if (this.m_ActiveImageViewer != null)
			{
				this.m_ActiveImageViewer.IsActive = false;
			}
			this.m_ActiveImageViewer = null;
			this.flowLayoutPanelMain.Controls.Clear();
			try 
			{
				this.pctMain.Image = null;
			}
			catch
			{
			}
			this.docReady = null;
			this._totalFiles = 0;
			this._andamento = 0;
			this._acompanhaAndamento = 0;
			this.timerEnviaArquivos.Enabled = true;
            m_finished = null;
			this.threadArquivos = new System.Threading.Thread(enviarArquivos);
			this.threadArquivos.Start();
		}

		private void loadWork()
		{
			string[] contents = System.IO.Directory.GetFiles("C:\\SistemaTelrebex\\Digitalizar");
			foreach (string filename in contents)
			{
				if (filename.ToLower().EndsWith("jpg") ||
					filename.ToLower().EndsWith("png") ||
					filename.ToLower().EndsWith("gif"))
				{
					this.AddImage(filename);
				}
			}
		}

		private void mnitemIDAut_Click(object sender, EventArgs e)
		{
			mnitemIDAut.Checked = !mnitemIDAut.Checked;
		}

		/// <summary>
		/// Called with the total number of files and the number currently being sent;
		/// timerEnviaArquivos_Tick reads both on the UI thread.
		/// </summary>
		public void setAndamento(int total, int andamento)
		{
			this._totalFiles = total;
			this._andamento = andamento;
		}

		private void MainFrame_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Aborta threadArquivos ao término da execução...
			if (this.threadArquivos != null)
			{
				this.threadArquivos.Abort();
			}
		}
		
		/// <summary>
		/// Linear search that returns the first DocumentoTipo whose Sigla equals the given type, or
		/// null; a type with several labels has several entries, and only the first is returned.
		/// </summary>
		private DocumentoTipo getDocumentoTipo(string sigTpDoc)
		{
			for (int i=0;i<this.arrInfAdic.Count;i++)
			{
				DocumentoTipo dt = (DocumentoTipo) arrInfAdic[i];
				if (dt.Sigla.Equals(sigTpDoc))
				{
					return dt;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Prompts once for each non-empty label of the document's type, using the current value as
		/// the default. An empty answer marks the information as missing, a filled one stores it,
		/// so with several labels the last answer decides both the flag and the stored value.
		/// </summary>
		private void verInformacoesAdicionais(Documento doc)
		{
			doc.IsInfAdicOK = true;
			DocumentoTipo dt = this.getDocumentoTipo(doc.Tipo);
			if (dt != null)
			{
				//Motorista|Placa do Veículo
				string[] infAdic = dt.InfAdic.Split (new char[]{'|'});
				for (int i=0;i<infAdic.Length;i++)
				{
				  // Exibe mensagem desabilitando o envio e informando a necessidade de preencher as informações
				  if (!infAdic[i].Equals(""))
				  {
				        string infAdicStr = doc.InfAdic;
				        if (infAdicStr == null)
				        {
				          infAdicStr = "";
				        }
				        string inf = Microsoft.VisualBasic.Interaction.InputBox(infAdic[i], "Informações obrigatórias", infAdicStr, 0, 0);
				        if (inf == null || inf.Equals(""))
				        {
				          doc.IsInfAdicOK = false;
				        }
				        else
				        {
				          doc.IsInfAdicOK = true;
				          doc.InfAdic = inf;
				        }
				  }
				}
			}
			// Validation runs on the active viewer, the one whose Documento salvaIndice passed in,
			// and msgDoc then refreshes the counters.
			this.m_ActiveImageViewer.validaDoc ();
			this.msgDoc();
		}
	}
}
