/*
 * Shows a message box reading "test"; nothing here reads or changes any data.
 */
using MapGIS.GeoObjects.Att;
using MapGIS.GeoDataBase;
using System.Windows.Forms;

namespace Bridador.BaseGisOper.ProgramTest
{
    public class TestClass
    {
        public static void testFun()
        {
            MessageBox.Show("test");
        }
    }

}
