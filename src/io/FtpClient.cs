/*
 * Uploads scanned pages that are ready to an FTP server and removes them from the local scan
 * folder. send picks out image files whose sibling .csv index has fields 6 and 8 beginning with S.
 * For each of them it uploads the image and the .csv through enviar, deletes both locally and
 * removes any .webp twin. It reports progress and a final OK or NOK line to the MainFrame. The
 * static IsAtivo flag is true only while send runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SelraVex.ui;

namespace SelraVex.io
{
    public class FtpClient
    {
        /// <summary>
        /// Static, so it is shared by every FtpClient instance.
        /// </summary>
        private static bool _isAtivo = false;
        private MainFrame _mainFrame;
        private string _servidor;
        private string _usuario;
        private string _senha;

        public FtpClient(MainFrame mainFrame, string servidor, string usuario, string senha)
        {
            this._mainFrame = mainFrame;
            this._servidor = servidor;
            this._usuario = usuario;
            this._senha = senha;
        }

        public static bool IsAtivo
        {
            get
            {
                return _isAtivo;
            }
            set
            {
                _isAtivo = value;
            }
        }

        // Envia as imagens prontas (índice válido e informações adicionais preenchidas) com seus .csv
        public void send()
        {
            FtpClient.IsAtivo = true;
            try
            {
                List<string> prontos = new List<string>();
                foreach (string filename in Directory.GetFiles("C:\\SistemaTelrebex\\Digitalizar"))
                {
                    // Swaps the last three characters for csv, so x.JPG pairs with x.csv.
                    string csv = filename.Substring(0, filename.Length - 3) + "csv";
                    if ((filename.ToLower().EndsWith("jpg") ||
                        filename.ToLower().EndsWith("png") ||
                        filename.ToLower().EndsWith("gif")) && File.Exists(csv))
                    {
                        string[] indice = File.ReadAllText(csv).Split('|');
                        // Needs at least nine fields. A shorter or unmarked .csv leaves the image
                        // in the folder for a later run.
                        if (indice.Length > 8 && indice[6].StartsWith("S") && indice[8].StartsWith("S"))
                        {
                            prontos.Add(filename);
                        }
                    }
                }
                // An exception part way through stops the loop. Pages already sent stay deleted,
                // the rest stay in the folder, and the catch reports NOK with the exception's
                // message.
                for (int i = 0; i < prontos.Count; i++)
                {
                    this._mainFrame.setAndamento(prontos.Count, i + 1);
                    string csv = prontos[i].Substring(0, prontos[i].Length - 3) + "csv";
                    this.enviar(prontos[i]);
                    this.enviar(csv);
                    File.Delete(prontos[i]);
                    File.Delete(csv);
                    if (File.Exists(prontos[i].Substring(0, prontos[i].Length - 3) + "webp"))
                    {
                        File.Delete(prontos[i].Substring(0, prontos[i].Length - 3) + "webp");
                    }
                }
                this._mainFrame.setFinished("OK - " + Convert.ToString(prontos.Count) + " arquivo(s) enviado(s).");
            }
            catch (Exception e)
            {
                this._mainFrame.setFinished("NOK - " + e.Message);
            }
            finally
            {
                FtpClient.IsAtivo = false;
            }
        }

        private void enviar(string filename)
        {
            // Each file goes to the server root under its bare name, without the local folder
            // path.
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + this._servidor + "/" + Path.GetFileName(filename));
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(this._usuario, this._senha);
            byte[] conteudo = File.ReadAllBytes(filename);
            Stream stream = request.GetRequestStream();
            stream.Write(conteudo, 0, conteudo.Length);
            stream.Close();
            // Reading the response completes the upload; a failed transfer throws here and ends
            // send.
            request.GetResponse().Close();
        }
    }
}
