namespace EVVIFEN
{
    internal partial class MELVARIO
    {
        /// <summary>
        /// Series 7/8 printers take the Series 3 command channel and jobs. Unlike a Series 3 they
        /// answer a second connection while a job prints (a queue allows them two jobs), so a
        /// connection does not take the printer's mutex; their jobs still wait for each other on
        /// it. The alias may carry a port, as "address:port".
        /// </summary>
        public class Z8SDK : Z3SDK
        {
            internal static byte[] _c = new byte[] { 0x00, 0x00, 0x00, 0x00 };
            internal static byte[] g = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            protected override bool holdsPrinter
            {
                get { return false; }
            }
        }
    }
}
