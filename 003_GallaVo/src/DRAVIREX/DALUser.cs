/*
 * Keeps user accounts in tblUser through the inherited DRAVIREX helpers, with every statement
 * built as SQL text and all quoted text passed through sqlEscape. A new ID is one above the larger
 * of MAX(UserID) and the DALID counter, and the counter is advanced after a successful insert.
 * Deletion only stamps DeleteDate. Lookups by name and the lists skip soft-deleted rows, while
 * lookups by ID read them as well. Failures are logged; most are rethrown, but getNextUserID,
 * GetLastUserID and GetUserIDByUserName return a default value instead.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using GallaVo.ObroRio;
using System.ComponentModel;

namespace DRAVIREX
{
    internal class DALUser : DRAVIREX
    {

        /// <summary>
        /// Returns true once the row is inserted and the counter update has run. Every failure is
        /// logged and rethrown, so false never reaches the caller. Text fields are escaped and
        /// quoted, and role is written as a number.
        /// </summary>
        public bool CreateUser(string userName, string password, string displayName, short role, string email, string phone, string mobilePhone)
        {
            bool result = false;

            try
            {
                int userID = this.getNextUserID();

                // getNextUserID returns 0 when its table query fails, because it logs errors
                // without rethrowing. This check turns that 0 into an exception before any insert.
                if (userID == 0)
                {
                    throw new ArgumentException("Invalid User ID");
                }

                string sql = "Insert Into tblUser (UserID,UserName,Password,DisplayName,Role,Email,Phone,MobilePhone,CreateDate)" +
                             " Values (" + userID.ToString() + ",'" + sqlEscape(userName) + "','" + sqlEscape(password) + "','" + sqlEscape(displayName) + "'," + role.ToString() + ",'" +
                             sqlEscape(email) + "','" + sqlEscape(phone) + "','" + sqlEscape(mobilePhone) + "'," + base.GetDateTime() + ")";

                int rows = base.DoCmd(sql);
                if (rows == 0)
                {
                    throw new System.ArgumentException("User [" + userName + "] not added");
                }
                
                // updateUserID only logs its own errors, so the insert stands even if the counter
                // update fails.
                this.updateUserID(userID);

                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Doubles each single quote, so a'b becomes a''b. Null ends up as an empty literal after
        /// concatenation.
        /// </summary>
        private static string sqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void updateUserID(int userID)
        {
            try
            {
                using (DALID dALID = new DALID())
                {
                    dALID.UpdateUserID(userID);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// The row stays in the table; DeleteDate hides it from queries that filter on DeleteDate
        /// Is Null. Throws when no row has this ID. An already deleted user still matches and
        /// receives a newer DeleteDate.
        /// </summary>
        public void DeleteUser(int userID)
        {
            try
            {
                int rows = base.DoCmd("Update tblUser Set DeleteDate = " + base.GetDateTime() + " Where UserID = " + userID.ToString());
                if (rows == 0)
                {
                    throw new System.ArgumentException("::User not deleted");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Returns one more than the larger of MAX(UserID) and DALID.GetID("user"); for example, 12
        /// and 10 give 13. Errors are logged, not rethrown, and a failure of the first query yields
        /// 0.
        /// </summary>
        private int getNextUserID()
        {
            int nextID = 0;
            int storedID = 0;
            try
            {
                using (DataSet dataSet = base.DataSetFill("Select Max(UserID) As m From tblUser", "getnextuserid"))
                {
                    if (dataSet != null)
                    {
                        nextID = Globals.ConvertDataType<int>(dataSet.Tables[0].Rows[0][0]);
                    }
                }
                storedID = new DALID().GetID("user");
                nextID = System.Math.Max(nextID, storedID);
                nextID++;
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
            }
            return nextID;
        }

        /// <summary>
        /// Returns the highest UserID, deleted rows included, or 0 instead of throwing on error.
        /// </summary>
        internal int GetLastUserID()
        {
            int result = 0;
            try
            {
                using (DataSet dataSet = base.DataSetFill("Select Max(UserID) As m From tblUser", "getnextuserid"))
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
            }
            return result;
        }

        /// <summary>
        /// Copies the row with this ID into rec, deleted users included. Role is read as a short
        /// and converted to ROLE. strRole takes the enum name, which Enum.GetName returns as null
        /// for an unnamed value. userID is written last and reset to 0 before the rethrow. If
        /// DataSetFill returns null, rec is left untouched.
        /// </summary>
        public void GetUserRec(int userID, ref USER_REC rec)
        {
            try
            {
                short role;

                using (DataSet dataSet = base.DataSetFill("Select * From tblUser Where UserID = " + userID.ToString(), "getuserrec"))
                {
                    if (dataSet != null)
                    {
                        rec.userName = dataSet.Tables[0].Rows[0]["UserName"].ToString();
                        rec.displayName = dataSet.Tables[0].Rows[0]["DisplayName"].ToString();
                        rec.password = dataSet.Tables[0].Rows[0]["Password"].ToString();
                        role = Globals.ConvertDataType<short>(dataSet.Tables[0].Rows[0]["Role"]);
                        rec.email = dataSet.Tables[0].Rows[0]["Email"].ToString();
                        rec.phone = dataSet.Tables[0].Rows[0]["Phone"].ToString();
                        rec.mobilePhone = dataSet.Tables[0].Rows[0]["MobilePhone"].ToString();
                        rec.createDate = Globals.ConvertDataType<DateTime?>(dataSet.Tables[0].Rows[0]["CreateDate"]).ToString();
                        rec.updtDate = Globals.ConvertDataType<DateTime?>(dataSet.Tables[0].Rows[0]["UpdtDate"]).ToString();
                        rec.deleteDate = Globals.ConvertDataType<DateTime?>(dataSet.Tables[0].Rows[0]["DeleteDate"]).ToString();
                        rec.role = Globals.ConvertDataType<ROLE>(role);
                        rec.strRole = Enum.GetName(typeof(ROLE), rec.role);
                        rec.userID = Globals.ConvertDataType<int>(dataSet.Tables[0].Rows[0]["UserID"]);
                    }
                }
            }
            catch (Exception ex)
            {
                rec.userID = 0;
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Replaces recs with a new array holding only the userName of each active user, in
        /// UserName order, and returns the count. The other fields keep their default values. When
        /// DataSetFill returns null, recs is untouched and the method returns 0.
        /// </summary>
        public int GetUserList(ref USER_REC[] recs)
        {
            int result = 0;
            try
            {
                using (DataSet dataSet = base.DataSetFill("Select UserName From tblUser Where DeleteDate Is Null Order By UserName", "getuserrecs"))
                {
                    if (dataSet != null)
                    {
                        result = dataSet.Tables[0].Rows.Count;
                        recs = new USER_REC[result];
                        for (int i = 0; i < result; i++)
                        {
                            recs[i].userName = dataSet.Tables[0].Rows[i]["UserName"].ToString();
                        }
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
        /// Returns the active user's ID, or 0 when no user matches or any error occurs. Every
        /// exception is logged here and not passed on, including the one thrown for a null DataSet.
        /// </summary>
        public int GetUserIDByUserName(string userName)
        {
            int result = 0;
            try
            {
                using (DataSet dataSet = base.DataSetFill("Select UserID From tblUser Where UserName = '" + sqlEscape(userName) + "' And DeleteDate Is Null", "getuserid"))
                {
                    if (dataSet == null)
                    {
                        throw new System.ArgumentException("User not found");
                    }
                    result = Globals.ConvertDataType<int>(dataSet.Tables[0].Rows[0][0]);
                }
            }
            catch (Exception ex)
            {
                result = 0;
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
            }
            return result;
        }

        /// <summary>
        /// Has no DeleteDate filter, so deleted users' names are returned too. A null DataSet or a
        /// missing row throws; the error is logged and rethrown.
        /// </summary>
        public string GetUserNameByUserID(int userID)
        {
            string result = "";
            try
            {
                using (DataSet dataSet = base.DataSetFill("Select UserName From tblUser Where UserID = " + userID.ToString(), "getusername"))
                {
                    if (dataSet == null)
                    {
                        throw new System.ArgumentException("User not found");
                    }
                    result = dataSet.Tables[0].Rows[0][0].ToString();
                }
            }
            catch (Exception ex)
            {
                result = "";
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Returns true when at least one row has this name. With useDeleteDate set, only active
        /// users count; otherwise soft-deleted rows match as well.
        /// </summary>
        public bool UserExists(string userName, bool useDeleteDate)
        {
            bool result = false;
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Select UserID From tblUser");
                sb.Append(string.Format(" Where UserName = '{0}'", sqlEscape(userName)));
                if (useDeleteDate)
                {
                    sb.Append(" And DeleteDate Is Null");
                }
                using (DataSet dataSet = base.DataSetFill(sb.ToString(), "isuser"))
                {
                    if (dataSet != null && dataSet.Tables[0].Rows.Count > 0)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Sets the column named by the USER_FIELD member and always stamps UpdtDate. For example,
        /// Email with value a'b for user 7 gives Update tblUser Set Email = 'a''b', UpdtDate = ...
        /// Where UserID = 7. Returns the affected row count; a count of 0 is returned, not thrown.
        /// </summary>
        public int UpdateField(int userID, USER_FIELD field, object value)
        {
            int rows = 0;
            try
            {
                if (value == null)
                {
                    throw new System.ArgumentException("Invalid Value");
                }
                string sql = string.Format("Update tblUser Set {0} = ", field.ToString());

                // The switch compares full type names, so only System.String and System.Boolean
                // get special formatting; any other type is written with its ToString().
                switch (value.GetType().ToString())
                {
                    case "System.String":
                        sql = sql + "'" + sqlEscape(value.ToString()) + "',";
                        break;
                    case "System.Boolean":
                        sql += value.Equals(true) ? "1," : "0,";
                        break;
                    default:
                        sql = sql + value.ToString() + ",";
                        break;
                }
                sql = sql + " UpdtDate = " + base.GetDateTime() + " Where UserID = " + userID.ToString();
                rows = base.DoCmd(sql);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
            return rows;
        }

        /// <summary>
        /// Sets the column named by the JOB_DATE member to NULL for every row with this name,
        /// deleted ones included. With JOB_DATE.DeleteDate this reverses a soft delete. Throws when
        /// no row matched.
        /// </summary>
        public void ClearDate(string userName, JOB_DATE jobDate)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("Update tblUser SET {0}", jobDate.ToString()));
                sb.Append(string.Format(" = NULL WHERE UserName = '{0}'", sqlEscape(userName)));

                int num = DoCmd(sb.ToString());
                if (num == 0)
                {
                    throw new ArgumentException("Date not cleared");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Writes only the arguments that are non-null and non-empty (for role, those with a
        /// value), so a field cannot be set to an empty string here. Each clause ends with a comma
        /// because UpdtDate is always appended last. Matches rows by name with no DeleteDate
        /// filter, and throws when no row matched.
        /// </summary>
        public void UpdateUserRec(string userName, string displayName, short? role, string email, string password, string phone, string mobilePhone)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Update tblUser Set");
                if (!string.IsNullOrEmpty(displayName))
                {
                    sb.Append(string.Format(" DisplayName = '{0}',", sqlEscape(displayName)));
                }
                int value;
                if (role.HasValue)
                {
                    sb.Append(string.Format(" Role = {0},", role.ToString()));
                }
                if (!string.IsNullOrEmpty(email))
                {
                    sb.Append(string.Format(" Email = '{0}',", sqlEscape(email)));
                }
                if (!string.IsNullOrEmpty(password))
                {
                    sb.Append(string.Format(" Password = '{0}',", sqlEscape(password)));
                }
                if (!string.IsNullOrEmpty(phone))
                {
                    sb.Append(string.Format(" Phone = '{0}',", sqlEscape(phone)));
                }
                if (!string.IsNullOrEmpty(mobilePhone))
                {
                    sb.Append(string.Format(" MobilePhone = '{0}',", sqlEscape(mobilePhone)));
                }
                sb.Append(string.Format(" UpdtDate = {0}", GetDateTime()));
                sb.Append(string.Format(" Where UserName = '{0}'", sqlEscape(userName)));

                value = DoCmd(sb.ToString());

                if (value == 0)
                {
                    throw new System.ArgumentException("User [" + userName + "] not updated");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Returns active users with a fixed column list that leaves out Password, in the requested
        /// order. The caller owns the DataSet.
        /// </summary>
        public DataSet dsUserList(USER_ORDER_BY orderBy, ORDER_TYPE orderType)
        {
            DataSet result = null;
            try
            {
                string str = "Select UserID, UserName, DisplayName, Email, Role, Phone, MobilePhone From tblUser Where DeleteDate Is Null";
                switch (orderBy)
                {
                    case USER_ORDER_BY.DisplayName:
                        str += " Order By tblUser.DisplayName";
                        break;
                    case USER_ORDER_BY.Role:
                        str += " Order By tblUser.Role";
                        break;
                    case USER_ORDER_BY.UserName:
                        str += " Order By tblUser.UserName";
                        break;
                }
                if (orderType == ORDER_TYPE.Descending)
                {
                    str += " DESC";
                }
                result = base.DataSetFill(str, "userlist");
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

    }
}
