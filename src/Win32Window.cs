/*
 * Wraps a raw window handle as an IWin32Window so it can serve as the owner window for WinForms
 * calls such as ShowDialog or MessageBox.Show.
 */
using System;
using System.Windows.Forms;

namespace Bridador.BaseGisOper
{
    public class Win32Window : IWin32Window
    {
        private IntPtr _handle = IntPtr.Zero;

        public Win32Window(IntPtr handle)
        {
            _handle = handle;
        }

        public  IntPtr Handle
        {
            get   {   return _handle;    }
        }
    }
}
