/*
 * Reads a barcode from one page bitmap with ZXing and turns it into a Documento. The page is
 * always wrapped in the result. Tipo, Sigla and Numero are filled, and isAutomatic set, only when
 * the decoded text splits on '|' into at least three fields; any extra fields are ignored.
 */
using System;
using System.Drawing;
using SelraVex.dominio;
using ZXing;

namespace SelraVex.ocr
{
    public class Decoder
    {
        private Bitmap _pagina;

        public Decoder(Bitmap pagina)
        {
            this._pagina = pagina;
        }

        // Lê o código de barras da página: "tipo|sigla|numero"
        public Documento doDecode()
        {
            Documento doc = new Documento(this._pagina);
            BarcodeReader leitor = new BarcodeReader();
            leitor.Options.TryHarder = true;
            Result resultado = leitor.Decode(this._pagina);
            if (resultado != null)
            {
                string[] indice = resultado.Text.Split('|');
                if (indice.Length >= 3)
                {
                    doc.Tipo = indice[0];
                    doc.Sigla = indice[1];
                    doc.Numero = indice[2];
                    doc.isAutomatic = true;
                }
            }
            return doc;
        }
    }
}
