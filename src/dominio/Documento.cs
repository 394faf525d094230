/*
 * Holds the Tipo, Sigla and Numero read from a scanned image, plus status flags, and confirms them
 * against a remote HTTP service. validaDoc sends the three values and the automatic flag as a
 * query string. When the reply starts with OK, it replaces them with the values the service
 * returns and marks the document valid. It then writes every field and flag as one pipe-separated
 * line to a csv file beside the image. ImageViewer.decode reads that line back on a later load, so
 * the column order written here must match the indices it parses.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SelraVex.dominio
{
    public class Documento
    {
        private string _tipo;
        private string _sigla;
        private string _numero;
        private Bitmap _img;
        /// <summary>
        /// Once true, validaDoc returns at its first check, so the service is not queried again and
        /// the csv is not rewritten.
        /// </summary>
        private bool _isValid;
        private string _plogin;
        private bool _isAutomatic;
        private bool _verso;
        private bool _isInfAdicOK;
        private string _infAdic;
        /// <summary>
        /// Written as the eighth csv column (index 7); ImageViewer.decode restores it from there.
        /// </summary>
        private bool _isVerso;


        public bool IsVerso
        {
            get { return _isVerso; }
            set { _isVerso = value; }
        }
        public string InfAdic
        {
            get
            {
                return _infAdic;
            }
            set
            {
                // Null is stored as is; other text is trimmed, which also strips the line break
                // left on the last csv column when ImageViewer reads it back.
                if (value != null)
                {
                    value = value.Trim();
                }
                _infAdic = value;
            }
        }
        public bool IsInfAdicOK
        {
            get
            {
                return _isInfAdicOK;
            }
            set
            {
                _isInfAdicOK = value;
            }
        }
        public bool Verso
        {
            get
            {
                return _verso;
            }
            set
            {
                _verso = value;
            }
        }

        public bool isAutomatic
        {
            get
            {
                return _isAutomatic;
            }
            set
            {
                _isAutomatic = value;
            }
        }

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

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                _isValid = value;
            }
        }

        public Documento(Bitmap img)
        {
            _img = img;
            _isValid = false;
        }
        public Bitmap Img
        {
            get
            {
                return _img;
            }
            set
            {
                _img = value;
            }
        }

        public string Tipo
        {
            get
            {
                return _tipo;
            }
            set
            {
                _tipo = value;
            }
        }
        public string Sigla
        {
            get
            {
                return _sigla;
            }
            set
            {
                // Expects a non-null value, since Trim is called on it directly; the stored text
                // has no surrounding spaces.
                _sigla = value.Trim();
            }
        }
        public string Numero
        {
            get
            {
                return _numero;
            }
            set
            {
                _numero = value.Trim();
            }
        }


        // Chamado pela thread de decodificação e pela tela (Único) sobre o mesmo documento
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void validaDoc(string imgLocation)
        {
            // The Synchronized attribute locks on this instance, so two callers cannot interleave
            // the query, the field updates and the file write.
            try
            {
                // Skips the call when any of the three values is null or empty, or when the
                // document is already valid.
                if (_tipo == null || _sigla == null || _numero == null || _numero.Equals("") || _sigla.Equals("") || _tipo.Equals("") || _isValid)
                {

                    return;
                }

                string URI = "http://www.cargoservice.example/ctrl/ged/service.aspx?id=docByOCR&plogin=";

                // A null Plogin is sent as an empty parameter; the value is percent-escaped so
                // characters such as & cannot break the query.
                URI += Uri.EscapeDataString(_plogin ?? "");


                // Each part is escaped on its own, and literal pipes separate them. For example,
                // Tipo "A", Sigla "B", Numero " 123 " and automatic mode give pOCR=A|B|123|S.
                URI += "&pOCR=" + Uri.EscapeDataString(_tipo.Trim()) + "|" + Uri.EscapeDataString(_sigla.Trim()) + "|" + Uri.EscapeDataString(_numero.Trim()) + "|" + (_isAutomatic ? "S" : "N");

                WebClient wc = new WebClient();
                // Blocks until the reply arrives; network or HTTP errors throw into the catch
                // below and leave _isValid false.
                string resposta = wc.DownloadString(URI);
                // Any other reply leaves the fields and _isValid unchanged, so the save step below
                // is skipped too.
                if (resposta != null && resposta.StartsWith("OK"))
                {
                    // Expects OK|tipo|sigla|numero|info; with fewer than five parts an index
                    // throws before _isValid is set. The values go straight into the fields,
                    // bypassing the setters' Trim; the save step trims them instead.
                    string[] split = resposta.Split('|');
                    _tipo = split[1];
                    _sigla = split[2];
                    _numero = split[3];
                    string info = split[4];
                    if (info != null && !info.Equals(""))
                    {
                        _infAdic = info;
                    }
                    _isValid = true;
                }


                //salvando

                if (_isValid && imgLocation != null && !imgLocation.Equals(""))
                {
                    // Swaps the last three characters of the path, e.g. scan/0001.jpg becomes
                    // scan/0001.csv, so the image path is assumed to end in a three-letter
                    // extension.
                    TextWriter tw = new StreamWriter(imgLocation.Substring(0, imgLocation.Length - 3) + "csv");
                    // The two branches differ only in the tenth column: the line has nine columns
                    // without extra info and ten with it, which decode detects through
                    // split.Length > 9.
                    if (!string.IsNullOrEmpty(_infAdic))
                    {
                        tw.WriteLine(_tipo.Trim() + "|" + _sigla.Trim() + "|" + _numero.Trim() + "|" + (_plogin ?? "").Trim() + "|" + string.Format("{0:ddMMyyHHmmss}", DateTime.Now) + "|" + (_isAutomatic ? "S" : "N") + "|" + (_isValid ? "S" : "N") + "|" + (_isVerso ? "S" : "N") + "|" + (_isInfAdicOK ? "S" : "N") + "|" + _infAdic.Trim());
                    }
                    else
                    {
                        tw.WriteLine(_tipo.Trim() + "|" + _sigla.Trim() + "|" + _numero.Trim() + "|" + (_plogin ?? "").Trim() + "|" + string.Format("{0:ddMMyyHHmmss}", DateTime.Now) + "|" + (_isAutomatic ? "S" : "N") + "|" + (_isValid ? "S" : "N") + "|" + (_isVerso ? "S" : "N") + "|" + (_isInfAdicOK ? "S" : "N"));
                    }
                    tw.Close();
                }


            }
            catch (Exception e)
            {
                // Every failure ends here and nothing is rethrown, so callers can tell the outcome
                // only from IsValid.
                MessageBox.Show(e.Message);
            }
        }
    }
}
