using System;
using System.Windows.Forms;
using SelraVex.ui;

namespace SelraVex
{
    public class Program
    {
        // args: plogin e login (servidor FTP, usuário e senha nos campos 3, 4 e 5, separados por '|')
        [STAThread]
        public static void Main(string[] args)
        {
            MainFrame mainFrame = new MainFrame(args[0], args[1]);
            mainFrame.inicializarDiretorio();
            Application.Run(mainFrame);
        }
    }
}
