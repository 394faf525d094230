/*
 * A double-buffered WinForms control that shows one scanned image scaled to fit and owns the
 * Documento extracted from it. LoadImage keeps only a resized copy plus the file path. decode
 * later rereads the full-size file and builds the Documento, either from the csv that
 * Documento.validaDoc wrote beside the image or by running Decoder on the bitmap. It then lets the
 * document validate itself and hands it to the MainFrame. OnPaint centers the image with a gray
 * border and adds a shadow, a red frame or a warning icon depending on the flags and the document
 * state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SelraVex.dominio;
using SelraVex.ocr;
using SelraVex.ui;

namespace SelraVex.image
{
    public class ImageViewer : UserControl
    {
        /// <summary>
        /// A resized copy made by LoadImage, not the original file contents; decode always rereads
        /// the file for full resolution.
        /// </summary>
        private Image m_Image;
        private string m_ImageLocation;
        private bool m_IsThumbnail;
        private bool m_IsActive;
        private Documento _documento;
        private string _plogin;
        private MainFrame mainFrame;
        private System.ComponentModel.IContainer components;

        public string Plogin
        {
            get
            {
                return _plogin;
            }
            set
            {
                _plogin = value;
            }
        }

        public Documento Documento
        {
            get
            {
                return _documento;
            }
            set
            {
                _documento = value;
            }
        }


        /// <summary>
        /// Requires ImageLocation to point to a readable file and mainFrame to be set, since both
        /// are used without checks.
        /// </summary>
        public void decode()
        {

            bool wasDecoded = false;

            // Reading the bytes into memory first means the image file is not kept open by GDI+;
            // the Bitmap copy gives the decoder an independent image.
            Bitmap bitmap = new Bitmap(Image.FromStream(new MemoryStream(System.IO.File.ReadAllBytes(m_ImageLocation))));
            if (_documento == null)
            {

                // The sidecar path uses the same three-character swap as Documento.validaDoc, e.g.
                // scan/0001.jpg becomes scan/0001.csv.
                if (File.Exists(m_ImageLocation.Substring(0, m_ImageLocation.Length - 3) + "csv"))
                {
                    try
                    {

                        StreamReader sr = File.OpenText(m_ImageLocation.Substring(0, m_ImageLocation.Length - 3) + "csv");
                        string file = sr.ReadToEnd();
                        sr.Close();

                        if (file != null && !file.Equals(""))
                        {
                            // Column layout matches what validaDoc writes: 0 Tipo, 1 Sigla, 2
                            // Numero, 3 login, 4 timestamp, 5 automatic, 6 valid, 7 verso, 8 info
                            // flag, 9 optional info. Columns 3 and 4 are not read back; the
                            // viewer's own Plogin is used instead.
                            string[] split = file.Split('|');
                            _documento = new Documento(bitmap);
                            _documento.Tipo = split[0];
                            _documento.Sigla = split[1];
                            _documento.Numero = split[2];
                            _documento.Plogin = _plogin;
                            // StartsWith rather than Equals, because the last column read still
                            // carries the line break written by WriteLine.
                            _documento.isAutomatic = split[5].StartsWith("S");
                            _documento.IsValid = split[6].StartsWith("S");
                            _documento.IsVerso = split[7].StartsWith("S");
                            _documento.IsInfAdicOK = split[8].StartsWith("S");
                            _documento.InfAdic = split.Length > 9 ? split[9] : null;
                            InfoLogin.VarLogin = _plogin;
                        }
                    }
                    catch
                    {
                    }
                }
                // Runs OCR only when no sidecar existed or it was empty; wasDecoded stops the same
                // bitmap from being decoded twice below.
                if (_documento == null)
                {
                    _documento = new Decoder(bitmap).doDecode();
                    wasDecoded = true;
                }
            }

            if (_documento != null)
            {
                // A document loaded from csv that came from automatic reading but was never
                // confirmed gets a fresh OCR attempt before validation.
                if (!_documento.IsValid && _documento.isAutomatic && !wasDecoded)
                {
                    _documento = new Decoder(bitmap).doDecode();
                }

                _documento.Plogin = _plogin;
                // May call the service and write the csv; Invalidate then repaints so the warning
                // icon disappears once the document is valid.
                validaDoc();
                this.Invalidate();
                mainFrame.setDocumento(_documento);
            }


        }

        public void validaDoc()
        {

            // Throws if no document has been built yet; decode only calls it after checking for
            // null.
            _documento.validaDoc(m_ImageLocation);
        }

        public ImageViewer(MainFrame mainFrame)
        {
            m_IsThumbnail = false;
            m_IsActive = false;
            this.mainFrame = mainFrame;
            InitializeComponent();
        }

        public Image Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
            }
        }

        public string ImageLocation
        {
            get
            {
                return m_ImageLocation;
            }
            set
            {
                m_ImageLocation = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return m_IsActive;
            }
            set
            {
                m_IsActive = value;
                Invalidate();
            }
        }

        public bool IsThumbnail
        {
            get
            {
                return m_IsThumbnail;
            }
            set
            {
                m_IsThumbnail = value;
            }
        }

        /// <summary>
        /// Applies one edge length to both sides, so the control is always square after this event.
        /// </summary>
        public void ImageSizeChanged(object sender, ThumbnailImageEventArgs e)
        {
            Width = e.Size;
            Height = e.Size;
            Invalidate();
        }

        /// <summary>
        /// Clearing the document makes the next decode rebuild it from the csv or OCR. The image is
        /// reloaded into the current scaled size, so m_Image must already exist.
        /// </summary>
        public void Refresh()
        {
            _documento = null;
            LoadImage(m_ImageLocation, m_Image.Width, m_Image.Height);
            Invalidate();
        }

        /// <summary>
        /// The path is stored only after the file reads successfully; on failure the message box is
        /// shown and the previous image and path remain.
        /// </summary>
        public void LoadImage(string imageFilename, int width, int height)
        {
            try
            {
                Image image = Image.FromStream(new MemoryStream(System.IO.File.ReadAllBytes(imageFilename)));
                this.m_ImageLocation = imageFilename;
                int imageWidth = image.Width;
                int imageHeight = image.Height;

                // compute sizes & ratios
                double ratioX = (double)width / imageWidth;
                double ratioY = (double)height / imageHeight;
                // Takes the smaller ratio so the whole image fits the box while keeping its aspect
                // ratio. For example, 2000x1000 into 200x200 gives ratios 0.1 and 0.2, so 0.1 is
                // used and the result is 200x100. Images smaller than the box are scaled up.
                double ratio = ratioX < ratioY ? ratioX : ratioY;
                imageWidth = (int)(imageWidth * ratio);
                imageHeight = (int)(imageHeight * ratio);
                this.m_Image = new Bitmap(imageWidth, imageHeight);
                Graphics g = Graphics.FromImage(m_Image);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, imageWidth, imageHeight);
                g.Dispose();
                image.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;   
            if (g == null) { return; }
            if (m_Image == null) { return; }
            int imageWidth = m_Image.Width;
            int imageHeight = m_Image.Height;
            // Leaves a 4-pixel margin on each side for the shadow and the active frame.
            int controlWidth = this.Width - 8;
            int controlHeight = this.Height - 8;

            // compute sizes & ratios
            double ratioX = (double)controlWidth / imageWidth;
            double ratioY = (double)controlHeight / imageHeight;
            double ratio = ratioX <= ratioY ? ratioX : ratioY;
            imageWidth = (int)(imageWidth * ratio);
            imageHeight = (int)(imageHeight * ratio);
            // Centers the scaled image inside the margin. In a 227x210 control, a 200x100 image
            // scales by 219/200 to 219x109 and lands at x 4, y 4 + (202 - 109) / 2 = 50.
            int imageX = 4 + (controlWidth - imageWidth) / 2;
            int imageY = 4 + (controlHeight - imageHeight) / 2;

            g.DrawRectangle(Pens.Gray, imageX, imageY, imageWidth, imageHeight);

            if (m_IsThumbnail)
            {
                // Three 1-pixel dark lines offset 3 pixels form a shadow under and to the right of
                // the image.
                for (int i = 0; i < 3; i++)
                {
                    g.DrawLine(Pens.DarkGray, new Point(imageX + 3, imageY + imageHeight + 1 + i), new Point(imageX + imageWidth + 3, imageY + imageHeight + 1 + i));
                    g.DrawLine(Pens.DarkGray, new Point(imageX + imageWidth + 1 + i, imageY + 3), new Point(imageX + imageWidth + 1 + i, imageY + imageHeight + 3));
                }
            }

            g.DrawImage(m_Image, imageX, imageY, imageWidth, imageHeight);

            if (m_IsActive)
            {
                // The white line overwrites the gray border, and the 2-pixel red frame sits 2
                // pixels outside it.
                g.DrawRectangle(Pens.White, imageX, imageY, imageWidth, imageHeight);
                Pen moldura = new Pen(Color.Red, 2);
                g.DrawRectangle(moldura, imageX - 2, imageY - 2, imageWidth + 4, imageHeight + 4);
                moldura.Dispose();
            }


            // Shown when no document was built yet or validation has not succeeded; it is drawn 50
            // pixels in from the image corner.
            if (Documento == null || !Documento.IsValid)
            {
                g.DrawIcon(SystemIcons.Warning, imageX + 50, imageY + 50);

            }
        }

        /// <summary>
        /// Repaints so the centering in OnPaint is recomputed for the new size.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// DoubleBuffered makes OnPaint draw off-screen, avoiding flicker when the border, image
        /// and frame are drawn in layers.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.DoubleBuffered = true;
            this.Name = "ImageViewer";
            this.Size = new System.Drawing.Size(227, 210);
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// Carries the path of the image file an event refers to.
    /// </summary>
    public class ThumbnailControllerEventArgs : EventArgs
    {
        public string ImageFilename;

        public ThumbnailControllerEventArgs(string imageFilename)
        {
            this.ImageFilename = imageFilename;
        }
    }
}
