/*
 * Keeps card definitions in tblCard, building each SQL statement as text and running it through
 * the inherited DRAVIREX helpers. A new card's ID is one above the larger of the table's highest
 * CardID and a stored counter read through DALID. After a successful insert, that counter is
 * advanced through DALID. Deletion is soft: DeleteDate is stamped and queue links are removed, and
 * the name lookup and the list skip rows that have a DeleteDate. Errors are logged and then
 * rethrown to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using GallaVo.ObroRio;

namespace DRAVIREX
{
    /// <summary>
    /// Every query and command here runs through the inherited DoCmd, DataSetFill and GetDateTime
    /// members.
    /// </summary>
    internal class DALCard : DRAVIREX
    {

        /// <summary>
        /// Inserts one card row under a fresh ID and returns that ID. Any failure is logged and
        /// rethrown, so a caller never receives the initial 0. The counter update runs only after
        /// the insert reports at least one affected row.
        /// </summary>
        public int CreateCard(short cardType, string partNumber, string descr, short thickness, int mag, short coercivity,
                              int contact, int nonContact, short tempTopSingle, short tempBotSingle, short tempTopDouble, short tempBotDouble,
                              double speedInputSingle, double speedOutputSingle, double speedInputDouble, double speedOutputDouble,
                              short lamAdjTopTemp, short lamAdjBotTemp, double lamAdjSpeed, short calTable)
        {
            int newID = 0;

            try
            {
                int cardID = this.getNextCardID();

                // getNextCardID rethrows its own errors, so a number always comes back here; zero
                // is still refused before any SQL runs.
                if (cardID == 0)
                {
                    throw new System.ArgumentException("Invalid Card ID");
                }

                // Text values go through sqlEscape and are single-quoted, while numbers are
                // appended bare. The GetDateTime result is placed unquoted, so it has to form a
                // complete SQL value by itself.
                string sql = "Insert Into" +
                             " tblCard (CardID,CardType,PartNumber,Descr,Thickness,Mag,Coercivity,Contact,NonContact," + 
                             " XferTempTopSingle,XferTempBotSingle,XferTempTopDouble,XferTempBotDouble," + 
                             " XferSpeedInputSingle,XferSpeedOutputSingle,XferSpeedInputDouble,XferSpeedOutputDouble," + 
                             " LamAdjTopTemp,LamAdjBotTemp,LamAdjSpeed,CalTable,CreateDate)" + 
                             " Values (" +
                             cardID.ToString() + "," + 
                             cardType.ToString() + ", '" + sqlEscape(partNumber) + "', '" + sqlEscape(descr) + "'," +
                             thickness.ToString() + "," + mag.ToString() + "," + coercivity.ToString() + "," + 
                             contact.ToString() + "," + nonContact.ToString() + "," + 
                             tempTopSingle.ToString() + "," + tempBotSingle.ToString() + "," + 
                             tempTopDouble.ToString() + "," + tempBotDouble.ToString() + "," + 
                             speedInputSingle.ToString(CultureInfo.InvariantCulture) + "," + speedOutputSingle.ToString(CultureInfo.InvariantCulture) + "," + 
                             speedInputDouble.ToString(CultureInfo.InvariantCulture) + "," + speedOutputDouble.ToString(CultureInfo.InvariantCulture) + "," + 
                             lamAdjTopTemp.ToString() + "," + lamAdjBotTemp.ToString() + "," + lamAdjSpeed.ToString(CultureInfo.InvariantCulture) + "," + 
                             calTable.ToString() + "," + base.GetDateTime() + ")";

                int rows = base.DoCmd(sql);
                // Zero affected rows counts as failure even when DoCmd raises no exception.
                if (rows == 0)
                {
                    throw new System.ArgumentException("Card [" + descr + "] not added");
                }
                
                // updateCardID only logs its own errors, so a failed counter update leaves the new
                // row in place and the ID is still returned.
                this.updateCardID(cardID);

                newID = cardID;
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
            finally
            {
                // Runs both on success and after the rethrow, so the inherited Dispose is called
                // once per CreateCard call whatever the outcome.
                base.Dispose();
            }
            return newID;
        }

        /// <summary>
        /// Doubles each single quote so the value stays one SQL string literal; for example, 12'B
        /// becomes 12''B. Null passes through as null, and C# concatenation then adds nothing,
        /// which leaves an empty literal ''.
        /// </summary>
        private static string sqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Advances the stored card counter through its own DALID, which the using block disposes.
        /// Errors are only logged, so CreateCard cannot fail at this step.
        /// </summary>
        private void updateCardID(int cardID)
        {
            try
            {
                using (DALID dALID = new DALID())
                {
                    dALID.UpdateCardID(cardID);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Removes the card's tblQueueCard rows, then stamps DeleteDate on the tblCard row instead
        /// of removing it. The two row counts are summed, so the method throws only when neither
        /// command touched a row. For example, a card with no queue rows and an existing tblCard
        /// row gives 0 + 1 = 1 and succeeds.
        /// </summary>
        public void DeleteCard(int cardID)
        {
            try
            {
                int rows = base.DoCmd("Delete tblQueueCard Where CardID = " + cardID.ToString());

                rows += base.DoCmd("Update tblCard Set DeleteDate = " + base.GetDateTime() + " Where CardID = " + cardID.ToString());
                if (rows == 0)
                {
                    throw new System.ArgumentException("Card not deleted");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Returns one more than the larger of MAX(CardID) and DALID.GetID("card"). For example, a
        /// table max of 41 and a stored counter of 45 give Max(41, 45) + 1 = 46, so the new ID is
        /// above both values.
        /// </summary>
        private int getNextCardID()
        {
            int nextID = 0;
            int storedID = 0;
            try
            {
                using (DataSet dataSet = base.DataSetFill("Select Max(CardID) As m From tblCard", "gncid"))
                {
                    // If DataSetFill returns null, nextID stays 0 and the stored counter alone
                    // decides.
                    if (dataSet != null)
                    {
                        nextID = Globals.ConvertDataType<int>(dataSet.Tables[0].Rows[0][0]);
                    }
                }
                storedID = new DALID().GetID("card");
                nextID = System.Math.Max(nextID, storedID);
                nextID++;
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return nextID;
        }

        /// <summary>
        /// Returns the highest CardID, soft-deleted rows included, without adding one and without
        /// reading the stored counter.
        /// </summary>
        internal int GetLastCardID()
        {
            int result = 0;
            try
            {
                using (DataSet dataSet = base.DataSetFill("Select Max(CardID) As m From tblCard", "gncid"))
                {
                    if (dataSet != null)
                    {
                        result = Globals.ConvertDataType<int>(dataSet.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Returns the ID of the active card whose Descr matches exactly; if several match, the
        /// first row is used. When none matches, Rows[0] throws, and the exception is logged and
        /// rethrown rather than yielding 0.
        /// </summary>
        public int GetCardID(string descr)
        {
            int result = 0;
            try
            {
                using (DataSet dataSet = base.DataSetFill("Select CardID From tblCard Where Descr = '" + sqlEscape(descr) + "' And DeleteDate Is Null", "getcardid"))
                {
                    if (dataSet != null)
                    {
                        result = Globals.ConvertDataType<int>(dataSet.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception ex)
            {
                result = 0;
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Reads the row with this ID with no DeleteDate filter, so deleted cards load too.
        /// rec.cardID is zeroed first and written last, so it stays 0 when DataSetFill returns
        /// null.
        /// </summary>
        public void GetCardRec(int cardID, ref CARD_REC rec)
        {
            try
            {
                rec.cardID = 0;
                using (DataSet dataSet = base.DataSetFill("Select * From tblCard Where CardID = " + cardID.ToString(), "getcardrec"))
                {
                    if (dataSet != null)
                    {
                        rec.cardType = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["CardType"]);
                        rec.partNumber = dataSet.Tables[0].Rows[0]["PartNumber"].ToString();
                        rec.descr = dataSet.Tables[0].Rows[0]["Descr"].ToString();
                        rec.thickness = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["Thickness"]);
                        rec.mag = Globals.ConvertDataType<bool>(dataSet.Tables[0].Rows[0]["Mag"]);
                        rec.contact = Globals.ConvertDataType<bool>(dataSet.Tables[0].Rows[0]["Contact"]);
                        rec.nonContact = Globals.ConvertDataType<bool>(dataSet.Tables[0].Rows[0]["NonContact"]);
                        rec.xferTempTopSingle = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["XferTempTopSingle"]);
                        rec.xferTempBotSingle = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["XferTempBotSingle"]);
                        rec.xferTempTopDouble = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["XferTempTopDouble"]);
                        rec.xferTempBotDouble = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["XferTempBotDouble"]);
                        rec.xferSpeedInputSingle = Globals.ConvertDataType<double>(dataSet.Tables[0].Rows[0]["XferSpeedInputSingle"]);
                        rec.xferSpeedOutputSingle = Globals.ConvertDataType<double>(dataSet.Tables[0].Rows[0]["XferSpeedOutputSingle"]);
                        rec.xferSpeedInputDouble = Globals.ConvertDataType<double>(dataSet.Tables[0].Rows[0]["XferSpeedInputDouble"]);
                        rec.xferSpeedOutputDouble = Globals.ConvertDataType<double>(dataSet.Tables[0].Rows[0]["XferSpeedOutputDouble"]);
                        rec.lamAdjTopTemp = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["LamAdjTopTemp"]);
                        rec.lamAdjBotTemp = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["LamAdjBotTemp"]);
                        rec.lamAdjSpeed = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["LamAdjSpeed"]);
                        rec.calTable = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["CalTable"]);
                        // A null date column gives a DateTime? with no value, whose ToString() is
                        // an empty string.
                        rec.createDate = Globals.ConvertDataType<DateTime?>(dataSet.Tables[0].Rows[0]["CreateDate"]).ToString();
                        rec.deleteDate = Globals.ConvertDataType<DateTime?>(dataSet.Tables[0].Rows[0]["DeleteDate"]).ToString();
                        rec.updtDate = Globals.ConvertDataType<DateTime?>(dataSet.Tables[0].Rows[0]["UpdtDate"]).ToString();
                        // A stored coercivity of 0 maps to HighCo, and any other value maps to
                        // LowCo.
                        if (Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["Coercivity"]) == 0)
                        {
                            rec.coercivity = MAG_COERCIVITY.HighCo;
                        }
                        else
                        {
                            rec.coercivity = MAG_COERCIVITY.LowCo;
                        }
                        rec.cardID = Globals.ConvertDataType<int>(dataSet.Tables[0].Rows[0]["CardID"]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Returns the active cards in the chosen order. The caller owns the returned DataSet and
        /// disposes it.
        /// </summary>
        public DataSet dsCardList(CARD_ORDER_BY orderBy, ORDER_TYPE orderType)
        {
            DataSet result = null;
            try
            {
                string sql = "Select * From tblCard Where DeleteDate Is Null ";
                switch (orderBy)
                {
                    case CARD_ORDER_BY.CardType:
                        sql += "Order By tblCard.CardType ";
                        break;
                    case CARD_ORDER_BY.Descr:
                        sql += "Order By tblCard.Descr ";
                        break;
                    case CARD_ORDER_BY.CardID:
                        sql += "Order By tblCard.CardID ";
                        break;
                }
                // Adds DESC after the ORDER BY clause; for example, CardID with Descending gives
                // Order By tblCard.CardID DESC.
                if (orderType == ORDER_TYPE.Descending)
                {
                    sql += "DESC";
                }
                result = base.DataSetFill(sql, "getcardlist");
            }
            catch (Exception ex)
            {
                if (result != null)
                {
                    result.Dispose();
                    result = null;
                }
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return result;
        }

        static internal byte[] l = new byte[]
	    {
		    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
	    };
        static internal byte[] _a = new byte[]
	    {
		    0x00, 0x00, 0x00, 0x00
	    };
    }
}
