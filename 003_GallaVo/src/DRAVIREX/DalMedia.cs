/*
 * Stores and reads media records in the tblMedia table by building SQL text and passing it to the
 * DoCmd and DataSetFill methods inherited from the DRAVIREX base. New records get their ID from
 * getNextMediaID, which combines the table's highest MediaID with a separate counter read through
 * DALID. After a successful insert, updateMediaID passes the new ID on to DALID. Deletion is soft:
 * queue rows that point at the media are reset to 0 and the media row gets a DeleteDate. The three
 * list methods and GetMediaID skip rows whose DeleteDate is set. Errors are logged through Logger
 * and, except in updateMediaID, rethrown to the caller.
 */
using System;
using System.Data;
using System.Globalization;
using GallaVo.ObroRio;

namespace DRAVIREX
{
    internal class DALMedia : DRAVIREX
    {
        #region ctor

        #endregion ctor

        internal static byte[] saltBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        internal static byte[] t = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        #region sqlText

        /// <summary>
        /// Doubles each single quote so the text can sit between the single quotes of a SQL
        /// literal, e.g. O'Neil becomes O''Neil; null becomes the empty string, so a null argument
        /// is stored as '' rather than NULL.
        /// </summary>
        private static string sqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        #endregion sqlText

        #region CreateMedia

        /// <summary>
        /// Inserts one media row without a PrinterType value and returns true; every failure,
        /// including a zero result from DoCmd, is logged and rethrown, so false never reaches the
        /// caller.
        /// </summary>
        public bool CreateMedia(
                                short mediaType,
                                string descr,
                                string oem,
                                int initialSize,
                                double thickness,
                                string width,
                                string registration,
                                short lamTopTemp,
                                short lamBotTemp,
                                double lamSpeed
                                )
        {
            bool okStatus = false;
            Int32 mediaID = 0;
            try
            {
                mediaID = getNextMediaID();
                // A zero ID is rejected before any SQL runs.
                if (mediaID == 0)
                    throw new ArgumentException("Invalid Next Media ID");

                // Numbers are written as bare literals and strings are quoted after sqlText;
                // doubles use the invariant culture so 0.25 is written as 0.25 even where the
                // current culture would write 0,25, which would split into two entries in the
                // Values list.
                int ret = base.DoCmd("Insert Into tblMedia (MediaID,MediaType,Descr,OEM,InitialSize,Thickness,Width,Registration, LamTopTemp,LamBotTemp,LamSpeed,CreateDate) Values (" +
                          mediaID.ToString() + "," + mediaType.ToString() + ",'" + sqlText(descr) + "','" + sqlText(oem) + "'," + initialSize.ToString() + "," + thickness.ToString(CultureInfo.InvariantCulture) + ",'" + sqlText(width) + "','" + sqlText(registration) + "'," +
                          lamTopTemp.ToString() + "," + lamBotTemp.ToString() + "," + lamSpeed.ToString(CultureInfo.InvariantCulture) + "," + GetDateTime() + ")");
                // A zero result from DoCmd is treated as no row inserted; the ArgumentException is
                // caught just below, logged and rethrown.
                if (ret == 0)
                    throw new ArgumentException("Media not added [" + descr + "]");

                // Runs only after the insert succeeded; updateMediaID logs its own errors without
                // rethrowing, so a failure there still leaves the new row in place and the method
                // returns true.
                updateMediaID(mediaID);

                okStatus = true;
            }
            catch (Exception e)
            {
                mediaID = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return okStatus;
        }

        /// <summary>
        /// Same as the overload above but also stores printerType in the PrinterType column, which
        /// dsMediaListByPrinterType later tests as a bit mask.
        /// </summary>
        public bool CreateMedia(
                                short mediaType,
                                string descr,
                                string oem,
                                int initialSize,
                                double thickness,
                                string width,
                                string registration,
                                short lamTopTemp,
                                short lamBotTemp,
                                double lamSpeed,
                                int printerType
                                )
        {
            bool okStatus = false;
            Int32 mediaID = 0;
            try
            {
                mediaID = getNextMediaID();
                if (mediaID == 0)
                    throw new ArgumentException("Invalid Next Media ID");

                // Column order matches the Values list, with printerType placed just before
                // CreateDate.
                int ret = base.DoCmd("Insert Into tblMedia (MediaID,MediaType,Descr,OEM,InitialSize,Thickness,Width,Registration, LamTopTemp,LamBotTemp,LamSpeed,PrinterType,CreateDate) Values (" +
                          mediaID.ToString() + "," + mediaType.ToString() + ",'" + sqlText(descr) + "','" + sqlText(oem) + "'," + initialSize.ToString() + "," + thickness.ToString(CultureInfo.InvariantCulture) + ",'" + sqlText(width) + "','" + sqlText(registration) + "'," +
                          lamTopTemp.ToString() + "," + lamBotTemp.ToString() + "," + lamSpeed.ToString(CultureInfo.InvariantCulture) + "," + printerType.ToString() + "," + GetDateTime() + ")");
                if (ret == 0)
                    throw new ArgumentException("Media not added [" + descr + "]");

                updateMediaID(mediaID);

                okStatus = true;
            }
            catch (Exception e)
            {
                mediaID = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return okStatus;
        }
        #endregion CreateMedia

        #region updateMediaID

        /// <summary>
        /// Passes the ID just used to DALID's UpdateMediaID; DALID is disposed by the using block
        /// and any exception is only logged, never rethrown.
        /// </summary>
        private void updateMediaID(int mediaID)
        {
            try
            {
                using (DALID ctlID = new DALID())
                {
                    ctlID.UpdateMediaID(mediaID);
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
            }
        }

        #endregion updateMediaID

        #region DeleteMedia
        public void DeleteMedia(int mediaID)
        {
            try
            {
                // Each of the four queue columns that can hold a media ID is reset to 0 before the
                // media row is stamped, so no queue entry keeps pointing at deleted media; if any
                // command throws, the later ones do not run and the exception is logged and
                // rethrown.
                base.DoCmd("Update tblQueue Set RibbonTypeID = 0 Where RibbonTypeID = " + mediaID.ToString());
                base.DoCmd("Update tblQueue Set FilmTypeID = 0 Where FilmTypeID = " + mediaID.ToString());
                base.DoCmd("Update tblQueue Set LamBotID = 0 Where LamBotID = " + mediaID.ToString());
                base.DoCmd("Update tblQueue Set LamTopID = 0 Where LamTopID = " + mediaID.ToString());
                // The row stays in tblMedia with DeleteDate set, which the list methods and
                // GetMediaID filter out, while GetMediaRec and GetMediaDescr still find it by ID.
                base.DoCmd("Update tblMedia Set DeleteDate = " + GetDateTime() + " Where MediaID = " + mediaID.ToString());
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        #endregion DeleteMedia

        #region getNextMediaID
        /// <summary>
        /// Returns one more than the larger of the table's highest MediaID and the "media" value
        /// from DALID, e.g. table max 41 and counter 45 give 46, table max 50 and counter 45 give
        /// 51, so the new ID lies above both.
        /// </summary>
        private int getNextMediaID()
        {
            int maxID = 0;
            int idMaxID;
            try
            {
                using (DataSet ds = this.DataSetFill("Select Max(MediaID) As m From tblMedia", "gnmid"))
                {
                    // If DataSetFill returns null, the table maximum counts as 0 and the result
                    // rests on the DALID value alone.
                    if (ds != null)
                    {
                        maxID = Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[0][0]);
                    }
                }
                idMaxID = new DALID().GetID("media");

                maxID = Math.Max(maxID, idMaxID);
                maxID = maxID + 1;

            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return maxID;
        }

        #endregion getNextMediaID

        #region GetLastMediaID
        /// <summary>
        /// Returns the highest MediaID in tblMedia, deleted rows included, without consulting
        /// DALID, so it can be lower than getNextMediaID's result minus one.
        /// </summary>
        internal int GetLastMediaID()
        {
            int maxID = 0;
            try
            {
                using (DataSet ds = this.DataSetFill("Select Max(MediaID) As m From tblMedia", "gnmid"))
                {
                    if (ds != null)
                    {
                        maxID = Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return maxID;
        }

        #endregion GetLastMediaID

        #region GetMediaDescr

        /// <summary>
        /// Returns the description for the given ID whether or not it is marked deleted; a null
        /// DataSet leaves the empty string, and no matching row makes Rows[0] throw, which is
        /// logged and rethrown.
        /// </summary>
        public string GetMediaDescr(int mediaID)
        {
            string mediaDescr = "";
            try
            {
                using (DataSet ds = DataSetFill("Select Descr From tblMedia Where MediaID = " + mediaID.ToString(), "getqueuedescr"))
                {
                    if (ds != null)
                    {
                        mediaDescr = ds.Tables[0].Rows[0][0].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                mediaDescr = "Error";
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return mediaDescr;
        }

        #endregion GetMediaDescr

        #region GetMediaRec

        /// <summary>
        /// Fills the caller's MEDIA_REC from the row with the given ID; a null DataSet leaves rec
        /// unchanged.
        /// </summary>
        public void GetMediaRec(int mediaID, ref MEDIA_REC rec)
        {
            try
            {
                using (DataSet ds = DataSetFill("Select * From tblMedia Where MediaID = " + mediaID.ToString(), "getmediarec"))
                {
                    if (ds != null)
                        fillMediaRec(ds, ref rec);
                }
            }
            catch (Exception e)
            {
                // Because rec is passed by ref, a caller that catches the rethrown exception sees
                // mediaID 0 even if some fields were already written.
                rec.mediaID = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Reads only the first row; the three dates are converted to nullable DateTime and then to
        /// text, so a conversion that yields null becomes the empty string.
        /// </summary>
        private void fillMediaRec(DataSet ds, ref MEDIA_REC mRec)
        {
            mRec.descr = ds.Tables[0].Rows[0]["Descr"].ToString();
            mRec.oem = ds.Tables[0].Rows[0]["OEM"].ToString();
            mRec.initialSize = Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[0]["InitialSize"]);
            mRec.createDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["CreateDate"]).ToString();
            mRec.updtDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["UpdtDate"]).ToString();
            mRec.deleteDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["DeleteDate"]).ToString();
            mRec.mediaID = Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[0]["MediaID"]);
            mRec.printerType = Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[0]["PrinterType"]);

            // The stored short is mapped onto MEDIA_TYPE case by case, and any value not listed
            // becomes Unknown rather than being cast directly.
            Int16 mediaType = Globals.ConvertDataType<Int16>(ds.Tables[0].Rows[0]["MediaType"]);
            switch (mediaType)
            {
                case (int)MEDIA_TYPE.Film:
                    mRec.mediaType = MEDIA_TYPE.Film;
                    break;
                case (int)MEDIA_TYPE.LaminateBottom:
                    mRec.mediaType = MEDIA_TYPE.LaminateBottom;
                    break;
                case (int)MEDIA_TYPE.LaminateTop:
                    mRec.mediaType = MEDIA_TYPE.LaminateTop;
                    break;
                case (int)MEDIA_TYPE.Ribbon:
                    mRec.mediaType = MEDIA_TYPE.Ribbon;
                    break;
                default:
                    mRec.mediaType = MEDIA_TYPE.Unknown;
                    break;
            }
        }
        #endregion GetMediaRec

        #region GetMediaID

        /// <summary>
        /// Looks up a non-deleted media by exact description; if several match, the first row
        /// returned wins, and no match makes Rows[0] throw, which is logged and rethrown.
        /// </summary>
        public int GetMediaID(string descr)
        {
            int mediaID = 0;
            try
            {
                using (DataSet ds = DataSetFill("Select MediaID From tblMedia Where Descr = '" + sqlText(descr) + "' And DeleteDate Is Null", "getqueueid"))
                {
                    if (ds != null)
                    {
                        mediaID = Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception e)
            {
                mediaID = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return mediaID;
        }

        #endregion GetMediaID

        #region dsMediaList

        /// <summary>
        /// Builds a query over non-deleted media with an optional sort; the caller owns the
        /// returned DataSet and should dispose it.
        /// </summary>
        public DataSet dsMediaList(MEDIA_ORDER_BY orderBy, ORDER_TYPE orderType)
        {
            DataSet ds = null;
            try
            {
                string strCmd = "Select * From tblMedia Where DeleteDate Is Null ";

                // Each Order By clause ends with a space so that DESC can be appended directly.
                switch (orderBy)
                {
                    case MEDIA_ORDER_BY.MediaType:
                        strCmd += "Order By tblMedia.MediaType ";
                        break;
                    case MEDIA_ORDER_BY.Descr:
                        strCmd += "Order By tblMedia.Descr ";
                        break;
                    case MEDIA_ORDER_BY.MediaID:
                        strCmd += "Order By tblMedia.MediaID ";
                        break;
                    case MEDIA_ORDER_BY.OEM:
                        strCmd += "Order By tblMedia.OEM ";
                        break;
                    case MEDIA_ORDER_BY.PrinterType:
                        strCmd += "Order By tblMedia.PrinterType ";
                        break;
                }

                // For Descending, DESC follows the chosen column, e.g. orderBy Descr gives "Order
                // By tblMedia.Descr DESC".
                if (orderType == ORDER_TYPE.Descending)
                {
                    strCmd += "DESC";
                }

                ds = DataSetFill(strCmd, "getmedialist");
            }
            catch (Exception e)
            {
                if (ds != null)
                {
                    ds.Dispose();
                    ds = null;
                }
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return ds;
        }

        #endregion dsMediaList

        #region dsMediaListByMediaType

        /// <summary>
        /// Returns non-deleted media of one type sorted by description, with the enum written into
        /// the SQL as its short value.
        /// </summary>
        public DataSet dsMediaListByMediaType(MEDIA_TYPE mediaType)
        {
            DataSet ds = null;
            try
            {
                short mType = (short)mediaType;
                string strCmd = "Select * From tblMedia Where DeleteDate Is Null And MediaType = " + mType.ToString();

                strCmd += " Order By tblMedia.Descr";

                ds = DataSetFill(strCmd, "getmedialist");
            }
            catch (Exception e)
            {
                if (ds != null)
                {
                    ds.Dispose();
                    ds = null;
                }
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return ds;
        }

        #endregion dsMediaListByMediaType

        #region dsMediaListByPrinterType
        /// <summary>
        /// Treats PrinterType as a bit mask and keeps rows whose mask contains every bit of
        /// printerType, e.g. with printerType 4 a row holding 6 matches because 6 &amp; 4 = 4,
        /// while a row holding 3 does not because 3 &amp; 4 = 0; results are sorted by description.
        /// </summary>
        internal DataSet dsMediaListByPrinterType(PRINTER_TYPE printerType)
        {
            DataSet ds = null;
            try
            {
                int pType = (int)printerType;
                string strCmd = "Select * From tblMedia Where DeleteDate Is Null And PrinterType & " + pType.ToString() + " = " + pType.ToString();

                strCmd += " Order By tblMedia.Descr";

                ds = DataSetFill(strCmd, "getmedialist");
            }
            catch (Exception e)
            {
                if (ds != null)
                {
                    ds.Dispose();
                    ds = null;
                }
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return ds;
        }
        #endregion dsMediaListByPrinterType
    }
}
