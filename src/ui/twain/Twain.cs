/*
 * Drives a TWAIN session through the Data Source Manager's single DSM_Entry function. Init opens
 * the manager for a parent window and loads the default source identity, and Select lets the user
 * pick another source. Acquire opens and enables that source, after which the host window must
 * hand every message to PassMessage. When that reports TransferReady, TransferPictures pulls the
 * DIB handles, and CloseSrc or Finish shuts the source and manager down. _appid.Id doubles as the
 * flag that the manager is open, and _fonteAberta as the flag that the source is open.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SelraVex.ui.twain
{
    // Acesso ao TWAIN Data Source Manager (twain_32.dll, DSM_Entry)
    public class Twain
    {
        private const int DG_CONTROL = 0x0001;
        private const int DG_IMAGE = 0x0002;
        private const short DAT_EVENT = 0x0002;
        private const short DAT_IDENTITY = 0x0003;
        private const short DAT_PARENT = 0x0004;
        private const short DAT_PENDINGXFERS = 0x0005;
        private const short DAT_USERINTERFACE = 0x0009;
        private const short DAT_IMAGENATIVEXFER = 0x0104;
        private const short MSG_GET = 0x0001;
        private const short MSG_GETDEFAULT = 0x0003;
        private const short MSG_XFERREADY = 0x0101;
        private const short MSG_CLOSEDSREQ = 0x0102;
        private const short MSG_CLOSEDSOK = 0x0103;
        private const short MSG_DEVICEEVENT = 0x0104;
        private const short MSG_OPENDSM = 0x0301;
        private const short MSG_CLOSEDSM = 0x0302;
        private const short MSG_OPENDS = 0x0401;
        private const short MSG_CLOSEDS = 0x0402;
        private const short MSG_USERSELECT = 0x0403;
        private const short MSG_DISABLEDS = 0x0501;
        private const short MSG_ENABLEDS = 0x0502;
        private const short MSG_PROCESSEVENT = 0x0601;
        private const short MSG_ENDXFER = 0x0701;
        private const short TWRC_SUCCESS = 0;
        private const short TWRC_NOTDSEVENT = 5;
        private const short TWRC_XFERDONE = 6;

        /// <summary>
        /// Parent window given to the manager; Select and Acquire reuse it when they have to reopen
        /// the manager.
        /// </summary>
        private IntPtr _hwnd;
        private TwIdentity _appid;
        /// <summary>
        /// Identity of the chosen data source, filled in by the manager on MSG_GETDEFAULT or
        /// MSG_USERSELECT and passed back on every source call.
        /// </summary>
        private TwIdentity _srcds;
        private bool _fonteAberta = false;

        public Twain()
        {
            // Id is left at 0. The manager writes its assigned Id into this object when
            // MSG_OPENDSM succeeds, and the class reads 0 as "manager not open".
            _appid = new TwIdentity();
            _appid.MajorNum = 1;
            _appid.Language = -1;
            _appid.Country = 55;
            _appid.Info = "SelraVex";
            _appid.ProtocolMajor = 1;
            _appid.ProtocolMinor = 9;
            _appid.SupportedGroups = DG_CONTROL | DG_IMAGE;
            _appid.Manufacturer = "Telrebex";
            _appid.ProductFamily = "Digitalizacao";
            _appid.ProductName = "SelraVex";
            _srcds = new TwIdentity();
        }

        public void Init(IntPtr hwnd)
        {
            // Closing first makes a repeated Init start a fresh session instead of leaving the old
            // manager open.
            this.Finish();
            this._hwnd = hwnd;
            if (DSM_Entry(_appid, null, DG_CONTROL, DAT_PARENT, MSG_OPENDSM, ref hwnd) == TWRC_SUCCESS)
            {
                // Runs only after the manager opened; on failure _srcds keeps its empty identity.
                DSM_Entry(_appid, null, DG_CONTROL, DAT_IDENTITY, MSG_GETDEFAULT, _srcds);
            }
        }

        public void Select()
        {
            this.CloseSrc();
            // Reopens the manager if Finish ran or no session is open.
            if (_appid.Id == 0)
            {
                this.Init(_hwnd);
            }
            DSM_Entry(_appid, null, DG_CONTROL, DAT_IDENTITY, MSG_USERSELECT, _srcds);
        }

        public void Acquire(bool showUI)
        {
            this.CloseSrc();
            if (_appid.Id == 0)
            {
                this.Init(_hwnd);
            }
            // A failure here leaves the source closed and returns without telling the caller.
            if (DSM_Entry(_appid, null, DG_CONTROL, DAT_IDENTITY, MSG_OPENDS, _srcds) != TWRC_SUCCESS)
            {
                return;
            }
            _fonteAberta = true;
            TwUserInterface interfaceUsuario = new TwUserInterface();
            interfaceUsuario.ShowUI = (short)(showUI ? 1 : 0);
            interfaceUsuario.ModalUI = 1;
            interfaceUsuario.ParentHand = _hwnd;
            if (DSM_Entry(_appid, _srcds, DG_CONTROL, DAT_USERINTERFACE, MSG_ENABLEDS, interfaceUsuario) != TWRC_SUCCESS)
            {
                // If enabling fails the source is closed again, so PassMessage then returns Not
                // for every message.
                this.CloseSrc();
            }
        }

        public TwainCommand PassMessage(ref Message m)
        {
            // Without an open source nothing reaches the manager, so every message stays with the
            // window.
            if (!_fonteAberta)
            {
                return TwainCommand.Not;
            }
            WinMsg msg = new WinMsg();
            msg.hwnd = m.HWnd;
            msg.message = m.Msg;
            msg.wParam = m.WParam;
            msg.lParam = m.LParam;
            TwEvent evento = new TwEvent();
            // The manager expects a pointer to a Windows MSG, so the fields are copied into
            // unmanaged memory for the call and freed straight after it.
            evento.EventPtr = Marshal.AllocHGlobal(Marshal.SizeOf(msg));
            Marshal.StructureToPtr(msg, evento.EventPtr, false);
            short rc = DSM_Entry(_appid, _srcds, DG_CONTROL, DAT_EVENT, MSG_PROCESSEVENT, evento);
            Marshal.FreeHGlobal(evento.EventPtr);
            // TWRC_NOTDSEVENT means the message was not for the source, so the window should
            // process it as usual.
            if (rc == TWRC_NOTDSEVENT)
            {
                return TwainCommand.Not;
            }
            switch (evento.Message)
            {
                case MSG_XFERREADY:
                    return TwainCommand.TransferReady;
                case MSG_CLOSEDSREQ:
                    return TwainCommand.CloseRequest;
                case MSG_CLOSEDSOK:
                    return TwainCommand.CloseOk;
                case MSG_DEVICEEVENT:
                    return TwainCommand.DeviceEvent;
                // Any other message means the source consumed the event and the host has nothing
                // to do.
                default:
                    return TwainCommand.None;
            }
        }

        // Transferências nativas das páginas pendentes: lista de handles de DIB
        public ArrayList TransferPictures()
        {
            ArrayList pics = new ArrayList();
            TwPendingXfers pendentes = new TwPendingXfers();
            do
            {
                IntPtr hbitmap = IntPtr.Zero;
                // A successful native transfer returns TWRC_XFERDONE and puts a global DIB handle
                // in hbitmap. The caller owns each handle, which PicForm later frees.
                if (!_fonteAberta || DSM_Entry(_appid, _srcds, DG_IMAGE, DAT_IMAGENATIVEXFER, MSG_GET, ref hbitmap) != TWRC_XFERDONE)
                {
                    break;
                }
                pics.Add(hbitmap);
                // Ending a transfer also reports how many transfers remain in pendentes.Count. Any
                // non-zero value, including -1, loops for another page, and a failure keeps the
                // pages already collected.
                if (DSM_Entry(_appid, _srcds, DG_CONTROL, DAT_PENDINGXFERS, MSG_ENDXFER, pendentes) != TWRC_SUCCESS)
                {
                    break;
                }
            }
            while (pendentes.Count != 0);
            return pics;
        }

        public void CloseSrc()
        {
            if (_fonteAberta)
            {
                // Disables the source before closing it; when no source is open the whole call
                // does nothing, so it can be called repeatedly.
                DSM_Entry(_appid, _srcds, DG_CONTROL, DAT_USERINTERFACE, MSG_DISABLEDS, new TwUserInterface());
                DSM_Entry(_appid, null, DG_CONTROL, DAT_IDENTITY, MSG_CLOSEDS, _srcds);
                _fonteAberta = false;
            }
        }

        public void Finish()
        {
            this.CloseSrc();
            if (_appid.Id != 0)
            {
                DSM_Entry(_appid, null, DG_CONTROL, DAT_PARENT, MSG_CLOSEDSM, ref _hwnd);
                // Resetting Id marks the manager as closed for the Id == 0 checks in Select and
                // Acquire.
                _appid.Id = 0;
            }
        }

        /// <summary>
        /// One native entry point is declared five times. The declarations differ only in the type
        /// of the data argument, so the marshaller passes each structure the way that call needs.
        /// </summary>
        [DllImport("twain_32.dll", EntryPoint = "DSM_Entry")]
        private static extern short DSM_Entry([In, Out] TwIdentity origin, [In, Out] TwIdentity dest, int dg, short dat, short msg, ref IntPtr data);
        [DllImport("twain_32.dll", EntryPoint = "DSM_Entry")]
        private static extern short DSM_Entry([In, Out] TwIdentity origin, [In, Out] TwIdentity dest, int dg, short dat, short msg, [In, Out] TwIdentity data);
        [DllImport("twain_32.dll", EntryPoint = "DSM_Entry")]
        private static extern short DSM_Entry([In, Out] TwIdentity origin, [In, Out] TwIdentity dest, int dg, short dat, short msg, [In, Out] TwUserInterface data);
        [DllImport("twain_32.dll", EntryPoint = "DSM_Entry")]
        private static extern short DSM_Entry([In, Out] TwIdentity origin, [In, Out] TwIdentity dest, int dg, short dat, short msg, [In, Out] TwEvent data);
        [DllImport("twain_32.dll", EntryPoint = "DSM_Entry")]
        private static extern short DSM_Entry([In, Out] TwIdentity origin, [In, Out] TwIdentity dest, int dg, short dat, short msg, [In, Out] TwPendingXfers data);

        // Estruturas da especificação TWAIN (alinhamento de 2 bytes)
        [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Ansi)]
        private class TwIdentity
        {
            public int Id;
            public short MajorNum;
            public short MinorNum;
            public short Language;
            public short Country;
            /// <summary>
            /// Fixed 34-character inline fields; CharSet.Ansi stores one byte per character.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
            public string Info;
            public short ProtocolMajor;
            public short ProtocolMinor;
            public int SupportedGroups;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
            public string Manufacturer;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
            public string ProductFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
            public string ProductName;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private class TwUserInterface
        {
            public short ShowUI;
            public short ModalUI;
            public IntPtr ParentHand;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private class TwEvent
        {
            public IntPtr EventPtr;
            /// <summary>
            /// Filled in by the source with the TWAIN message the event carried.
            /// </summary>
            public short Message;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private class TwPendingXfers
        {
            /// <summary>
            /// Number of transfers still pending after MSG_ENDXFER.
            /// </summary>
            public short Count;
            public int EOJ;
        }

        /// <summary>
        /// Mirrors the Windows MSG layout: window, message, wParam, lParam, time, and the cursor
        /// point as x and y.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinMsg
        {
            public IntPtr hwnd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public int time;
            public int x;
            public int y;
        }
    }
}
