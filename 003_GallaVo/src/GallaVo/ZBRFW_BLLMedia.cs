/*
 * Business-layer operations on media records: adding them with or without thickness, width,
 * registration and laminator settings, deleting them, reading one record, testing existence and
 * listing them. Every call goes through the _DAL data object. Records are addressed by their
 * description, which the DAL resolves to a numeric ID, and an ID of 0 is treated as not found. The
 * list methods receive a DataSet from the DAL, size the caller's array to its first table's row
 * count, and copy each row in through fillMediaRec. Failures are logged at Error level and
 * rethrown, except in Exists, which reports them as false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using log4net;
using log4net.Config;
using GallaVo.ObroRio;
using DRAVIREX;

//---------------------------------------------------------------//
// Contains all ZBRFW VELNOVO Framework BLL routines.
//---------------------------------------------------------------//
namespace GallaVo
{
    //-----------------------------------------------------------//
    // Framework Interface
    //-----------------------------------------------------------//
    public partial class ZBRFW
    {
        //-------------------------------------------------------//
        // Media
        //-------------------------------------------------------//
        public partial class BLLMedia : IDisposable
        {
            //---------------------------------------------------//
            // Methods
            //---------------------------------------------------//
            public void Add(MEDIA_TYPE mediaType, string descr, string oem, int initialSize)
            {
                // A description already in use is refused with ArgumentException, and this check
                // runs before the empty-description test. Both errors pass through the handler
                // below, which logs them before rethrowing. The thickness, width, registration and
                // laminator fields are stored as 0 or empty strings.
                try
                {
                    //-------------------------------------------//
                    // Media Exists? Raise Exception
                    //-------------------------------------------// 
                    if (this.Exists(descr))
                        throw new ArgumentException("Media [" + descr + "] already exists");

                    //-------------------------------------------//
                    // 6.2b: Media Description Required
                    //-------------------------------------------//
                    if (descr == "") throw new ArgumentException("No Description");

                    //-------------------------------------------//
                    // Create DB Record
                    //-------------------------------------------//
                    _DAL.CreateMedia((short)mediaType, 
                        descr, 
                        oem, 
                        initialSize,
                        0,
                        "",
                        "",
                        0,
                        0,
                        0);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            //---------------------------------------------------//
            // XPS Overloads
            //---------------------------------------------------//
            public void Add(MEDIA_TYPE mediaType, 
                string descr, 
                string oem, 
                int initialSize,
                double thickness,
                string width,
                string registration,
                short lamTopTemp,
                short lamBotTemp,
                double lamSpeed)
            {
                // Unlike the short overload, this one checks the description first. It then does
                // nothing when that description already exists, so calling it twice with the same
                // description creates one record, raises no error and leaves the stored values as
                // they were.
                try
                {
                    //-------------------------------------------//
                    // 6.2b: Media Description Required
                    //-------------------------------------------//
                    if (descr == "") throw new ArgumentException("No Description");

                    //-------------------------------------------//
                    // Media Not Found? Create
                    //-------------------------------------------// 
                    if (!this.Exists(descr))
                    {
                        //---------------------------------------//
                        // Create DB Record
                        //---------------------------------------//
                        _DAL.CreateMedia((short)mediaType, 
                            descr, 
                            oem, 
                            initialSize, 
                            thickness, 
                            width, 
                            registration, 
                            lamTopTemp, 
                            lamBotTemp, 
                            lamSpeed);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public void Delete(string descr)
            {
                try
                {
                    // The description is resolved to an ID first. An ID of 0 means no match and is
                    // raised as ArgumentException, so nothing is deleted.
                    int mediaID = _DAL.GetMediaID(descr);

                    if (mediaID == 0)
                        throw new ArgumentException("Media [" + descr + "] not found");

                    _DAL.DeleteMedia(mediaID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public void GetRec(string descr, ref MEDIA_REC rec)
            {
                try
                {
                    // The DAL fills rec in place only after the description resolves to a non-zero
                    // ID. Otherwise rec keeps whatever the caller passed in.
                    int mediaID = _DAL.GetMediaID(descr);

                    if (mediaID == 0)
                        throw new ArgumentException("Media [" + descr + "] not found");

                    _DAL.GetMediaRec(mediaID, ref rec);
                }
                catch (Exception ex)
                {
                    // As in the other members, a missing description or a DAL failure is logged
                    // and then rethrown, so the caller can tell that nothing was loaded.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public bool Exists(string descr) 
            {
                // Any exception from the lookup, not only a missing record, is swallowed without
                // logging and reported as false. Both Add overloads use this result to decide
                // whether to create a record.
                bool exists = false;

                try
                {
                    int mediaID = _DAL.GetMediaID(descr);
                    exists = (mediaID != 0);
                }
                catch
                {
                    exists = false;
                }

                return exists;
            }                  
            //---------------------------------------------------//
            public int List(MEDIA_ORDER_BY orderBy, 
                ORDER_TYPE orderType, 
                ref MEDIA_REC[] mediaList)
            {
                // recs is also the return value. If the DAL returns a null DataSet, mediaList
                // stays as the caller passed it and 0 is returned. Otherwise mediaList is replaced
                // by a new array sized to the first table's row count, so 5 rows give a 5-element
                // array filled by fillMediaRec. The DataSet is disposed when the using block ends.
                int recs = 0;

                try
                {
                    using (DataSet ds = _DAL.dsMediaList(orderBy, orderType))
                    {
                        if (ds != null)
                        {
                            recs = ds.Tables[0].Rows.Count;
                            mediaList = new MEDIA_REC[recs];

                            fillMediaRec(ds, ref mediaList);
                        }
                    }
                }
                catch (Exception ex)
                {
                    recs = 0;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return recs;
            }
            //-------------------------------------------------------//
            // Overloads
            //-------------------------------------------------------//
            public int ListByMediaType(MEDIA_TYPE mediaType, ref MEDIA_REC[] mediaList)
            {
                int recs = 0;

                try
                {
                    // Same flow as List, but the DAL filters by media type. A null DataSet leaves
                    // mediaList untouched and returns 0.
                    using (DataSet ds = _DAL.dsMediaListByMediaType(mediaType))
                    {
                        if (ds != null)
                        {
                            recs = ds.Tables[0].Rows.Count;
                            mediaList = new MEDIA_REC[recs];

                            fillMediaRec(ds, ref mediaList);
                        }
                    }
                }
                catch (Exception ex)
                {
                    recs = 0;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return recs;
            }
            //---------------------------------------------------//
            public int ListByPrinterType(PRINTER_TYPE printerType, ref MEDIA_REC[] mediaList)
            {
                int recs = 0;

                try
                {
                    // Same flow again, with the DAL filtering by printer type.
                    using (DataSet ds = _DAL.dsMediaListByPrinterType(printerType))
                    {
                        if (ds != null)
                        {
                            recs = ds.Tables[0].Rows.Count;
                            mediaList = new MEDIA_REC [recs];

                            fillMediaRec(ds, ref mediaList);
                        }
                    }
                }
                catch (Exception ex)
                {
                    recs = 0;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return recs;
            }
            //---------------------------------------------------//
            // Helper Routines
            //---------------------------------------------------//
            private void fillMediaRec(DataSet ds, ref MEDIA_REC[] mRec)
            {
                // Row i of the first table is copied into element i, so mRec must have at least as
                // many elements as there are rows; the list methods ensure this by sizing it from
                // the same count. The column names here must match those the DAL selects. Text
                // columns use ToString, which turns DBNull into an empty string. Numeric and enum
                // columns go through Globals.ConvertDataType.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    mRec[i].mediaID			= Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["MediaID"]);
	                mRec[i].descr			= ds.Tables[0].Rows[i]["descr"].ToString();
	                mRec[i].initialSize		= Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["InitialSize"]);
	                mRec[i].lamBotTemp		= Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["LamBotTemp"]);
	                mRec[i].lamSpeed		= Globals.ConvertDataType<double>(ds.Tables[0].Rows[i]["LamSpeed"]);
	                mRec[i].lamTopTemp		= Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["LamTopTemp"]);
	                mRec[i].oem				= ds.Tables[0].Rows[i]["OEM"].ToString();
	                mRec[i].registration	= ds.Tables[0].Rows[i]["Registration"].ToString();
	                mRec[i].thickness		= Globals.ConvertDataType<double>(ds.Tables[0].Rows[i]["Thickness"]);
	                mRec[i].width			= ds.Tables[0].Rows[i]["Width"].ToString();
	                mRec[i].printerType		= Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["PrinterType"]);
                    mRec[i].mediaType = Globals.ConvertDataType<MEDIA_TYPE>(ds.Tables[0].Rows[i]["MediaType"]);
                    // The dates are converted to DateTime? and formatted with the current culture.
                    // A null result becomes an empty string, because Nullable ToString returns ""
                    // when there is no value.
                    mRec[i].createDate = (Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[i]["CreateDate"]).ToString());
                    mRec[i].updtDate = (Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[i]["UpdtDate"]).ToString());
                    mRec[i].deleteDate = (Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[i]["DeleteDate"]).ToString());

                }
            }
            //---------------------------------------------------//
            // IDisposable Implementation
            //---------------------------------------------------//
            public void Dispose()
            {
                // _DAL is disposed once and then set to null, so a second Dispose call skips it.
                if (_DAL != null)
                {
                    _DAL.Dispose();
                    _DAL = null;
                }

                GC.SuppressFinalize(this);
            }
            //---------------------------------------------------//
            void IDisposable.Dispose()
            {
                // using blocks and other IDisposable callers reach this method, which runs the
                // public Dispose. Suppressing finalization again has no further effect.
                Dispose();
                GC.SuppressFinalize(this);
            }
        }
    }
}
