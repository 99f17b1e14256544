/*
 * Wraps a MapGIS HotKey so it can be shown as text such as "Ctrl+Shift+5", and lets the wrapped
 * key be read or replaced through a property that property grids do not show.
 */
using System;
using MapGIS.GISControl;
using System.ComponentModel;
using System.Windows.Forms;

namespace Bridador.BaseGisOper
{
    public class MyHotKey
    {
        #region  变量

        private HotKey hk;

        public MyHotKey(HotKey hk)
        {
            this.hk = hk;
        }
        #endregion

        #region  重载ToString
        /// <summary>
        /// A null key prints "none"; otherwise a nonzero Modifiers1 adds "Ctrl+", a nonzero
        /// Modifiers2 adds "Shift+", and a Key of zero adds nothing.
        /// </summary>
        public override string ToString()
        {
            string strStyle = @"none";
            if (this.hk == null)
            {  
                return strStyle;
            }
            string keyStr = this.hk.Key.ToString();
            if (this.hk.Key != Keys.D && ((this.hk.Key >= Keys.D0
                && this.hk.Key <= Keys.D9)
                || (this.hk.Key >= Keys.NumPad0 && this.hk.Key <= Keys.NumPad9))
                )
            {
                // Digit keys lose the letters in front of the digit, so both D5 and NumPad5 become
                // "5".
                char[] NumPad = new char[6] { 'N', 'u', 'm', 'P', 'a', 'd' };
                char[] NotNumPad = new char[1] { 'D' };
                if (this.hk.Key >= Keys.D0 && this.hk.Key <= Keys.D9)
                {
                    keyStr = keyStr.Trim(NotNumPad);
                }
                else
                {
                    keyStr = keyStr.Trim(NumPad);
                }

            }
           

            return (this.hk.Modifiers1 == 0 ? "" : "Ctrl+")
                + (this.hk.Modifiers2 == 0 ? "" : "Shift+") + (this.hk.Key == 0 ? "" : keyStr);
        }
        #endregion

        #region  Attribute
        /// <summary>
        /// Browsable(false) keeps this property out of a PropertyGrid.
        /// </summary>
        [Browsable(false)]
        public HotKey HotKey
        {
            get { return this.hk; }
            set { this.hk = value; }
        }
        #endregion
    }
}
