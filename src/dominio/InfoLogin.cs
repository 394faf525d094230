/*
 * Holds one login string in a static property, so every part of the process sees the same value.
 */
using System;

namespace SelraVex.dominio
{
    public class InfoLogin
    {
        private static string _varLogin;

        public static string VarLogin
        {
            get
            {
                return _varLogin;
            }
            set
            {
                _varLogin = value;
            }
        }
    }
}
