/*
 * BLLID creates a DALID when it is constructed and releases it on Dispose or finalization. Each of
 * its three update methods passes 0 to the matching DALID call and returns that call's result
 * unchanged. After Dispose, _DAL is null, so the update methods need an instance that has not been
 * disposed.
 */
using System;

using DRAVIREX;
using GallaVo.ObroRio;

namespace GallaVo
{
    public partial class ZBRFW
    {
        //-------------------------------------------------------------------------
        /// <summary>
        /// Keeps tblID at the largest IDs in use. Each update reads the stored value and the
        /// table's maximum through DALID (argument 0) and writes the larger one.
        /// </summary>
        internal class BLLID : IDisposable
        {
            private DALID _DAL;
            //-------------------------------------------------------------------------
            public BLLID()
            {
                InitLogger.Init();
                _DAL = new DALID();
            }
            //-------------------------------------------------------------------------
            ~BLLID()
            {
                // The finalizer reaches the same release path as Dispose, and the null check makes
                // a second run do nothing.
                Dispose();
            }
            //-------------------------------------------------------------------------
            public int UpdatePrinterID()
            {
                return _DAL.UpdatePrinterID(0);
            }
            //-------------------------------------------------------------------------
            public int UpdateJobDataID()
            {
                return _DAL.UpdateJobDataID(0);
            }
            //-------------------------------------------------------------------------
            public int UpdateZPSActionID()
            {
                return _DAL.UpdateZPSActionID(0);
            }
            //-------------------------------------------------------------------------
            public void Dispose()
            {
                if (_DAL != null)
                {
                    _DAL.Dispose();
                    // Clearing the field lets any later Dispose call skip releasing DALID again.
                    _DAL = null;
                }
                // Once DALID is released, the finalizer has nothing left to do, so it is
                // suppressed.
                GC.SuppressFinalize(this);
            }
        }
    }
}
