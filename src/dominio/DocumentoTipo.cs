/*
 * Plain holder that pairs a document type's sigla with its additional-information text. Both
 * values come from the constructor and can be replaced through the read-write properties, with no
 * checks on either.
 */
using System;

namespace SelraVex.dominio
{
    public class DocumentoTipo
    {
        private string _sigla;
        private string _infAdic;

        public DocumentoTipo(string sigla, string infAdic)
        {
            this._sigla = sigla;
            this._infAdic = infAdic;
        }

        public string Sigla
        {
            get
            {
                return _sigla;
            }
            set
            {
                _sigla = value;
            }
        }

        public string InfAdic
        {
            get
            {
                return _infAdic;
            }
            set
            {
                _infAdic = value;
            }
        }
    }
}
