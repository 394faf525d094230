/*
 * Keeps an image loaded from disk together with a list of pending quarter-turn edits, and renders
 * the edited page on demand. Rotations are not applied to the stored image: each setter call
 * appends a step, Undo drops the last one, and Width, Height and Image recompute from the whole
 * list. Save bakes the steps into the stored image, writes it back in its original format and then
 * empties the list. Every change raises OnChange so a viewer can redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace SelraVex.image
{
    public class ImageEdit : IDisposable
    {
        /// <summary>
        /// Indexed by Rotations (0 to 3), so entry 3 is the clockwise 270° turn that one
        /// anticlockwise step (-1) produces.
        /// </summary>
        private static RotateFlipType[] m_Giros = { RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate90FlipNone,
            RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate270FlipNone };

        private string _filename;
        private Image _original;
        private ImageFormat _formato;
        private List<int> _alteracoes = new List<int>();
        private int _scale = 100;

        public event EventHandler OnChange;

        public ImageEdit()
        {
        }

        public ImageEdit(string filename, Image image)
        {
            this._filename = filename;
            this._original = image;
            this._formato = image.RawFormat;
        }

        // Página como está agora, na escala atual
        public Image Image
        {
            get
            {
                if (_original == null)
                {
                    return null;
                }
                Image pagina = this.Pagina();
                // Scale is a percentage of the rotated size, so 400x300 at 200% gives 800x600.
                // Math.Max keeps a very small scale from asking for a zero-sized bitmap. Each call
                // returns a new bitmap that the caller owns.
                Image imagem = new Bitmap(pagina, Math.Max(1, this.Width * _scale / 100), Math.Max(1, this.Height * _scale / 100));
                pagina.Dispose();
                return imagem;
            }
        }

        public int Width
        {
            get
            {
                if (_original == null)
                {
                    return 0;
                }
                // An odd number of quarter turns swaps the sides, so a 40x20 page reports a width
                // of 20 after one step. Scale is not applied here.
                return this.Rotations % 2 == 0 ? _original.Width : _original.Height;
            }
        }

        public int Height
        {
            get
            {
                if (_original == null)
                {
                    return 0;
                }
                return this.Rotations % 2 == 0 ? _original.Height : _original.Width;
            }
        }

        public int Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }

        // Quartos de volta no sentido horário (1) ou anti-horário (-1); cada um é uma alteração
        public int Rotations
        {
            get
            {
                int soma = 0;
                foreach (int giro in _alteracoes)
                {
                    soma += giro;
                }
                // Brings the sum into 0..3 even when it is negative: a single -1 gives ((-1 % 4) +
                // 4) % 4 = 3.
                return ((soma % 4) + 4) % 4;
            }
            set
            {
                // Setting adds a step rather than replacing the total, so assigning 1 twice means
                // a half turn.
                _alteracoes.Add(value);
                this.Alterado();
            }
        }

        public bool IsChanged
        {
            get
            {
                return _alteracoes.Count > 0;
            }
        }

        public void Undo()
        {
            if (_alteracoes.Count > 0)
            {
                _alteracoes.RemoveAt(_alteracoes.Count - 1);
                this.Alterado();
            }
        }

        public void Save()
        {
            Image pagina = this.Pagina();
            // Written at full size: Scale only affects the Image getter.
            pagina.Save(_filename, _formato);
            this._original = pagina;
            _alteracoes.Clear();
            this.Alterado();
        }

        public void SaveAs()
        {
            SaveFileDialog dialogo = new SaveFileDialog();
            dialogo.FileName = _filename;
            if (dialogo.ShowDialog() == DialogResult.OK)
            {
                this._filename = dialogo.FileName;
                this.Save();
            }
        }

        public static ImageEdit Open()
        {
            OpenFileDialog dialogo = new OpenFileDialog();
            dialogo.Filter = "Imagens (*.jpg;*.png;*.gif)|*.jpg;*.png;*.gif";
            if (dialogo.ShowDialog() != DialogResult.OK)
            {
                return null;
            }
            // Decoding from the file's bytes in memory leaves the image tied to a MemoryStream
            // rather than to the file on disk.
            return new ImageEdit(dialogo.FileName, Image.FromStream(new MemoryStream(File.ReadAllBytes(dialogo.FileName))));
        }

        public void Dispose()
        {
            if (_original != null)
            {
                _original.Dispose();
            }
        }

        private Image Pagina()
        {
            Bitmap pagina = new Bitmap(_original);
            pagina.RotateFlip(m_Giros[this.Rotations]);
            return pagina;
        }

        private void Alterado()
        {
            if (OnChange != null)
            {
                OnChange(this, new EventArgs());
            }
        }
    }
}
