/*
 * Stores printer groups in tblPrinterGroup through the base class's DoCmd and DataSetFill. Each
 * statement is built as text, and escapeSql doubles the quotes in any name or description. Groups
 * are soft-deleted: DeleteDate is stamped, and the name and id lookups ignore rows that carry one.
 * New ids come from getNextPrinterGroupID, which adds one to the larger of the table's highest
 * GroupID and the "group" counter held by DALID. CreatePrinterGroup then writes the used id back
 * to that counter after the insert. Most methods log and rethrow; only the counter update swallows
 * its error.
 */
using System;
using System.Data;
using GallaVo.ObroRio;

namespace DRAVIREX
{
	internal class DALPrinterGroup : DRAVIREX
	{
		public DALPrinterGroup()
			: base()
		{
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a SQL string literal, so a'b
		/// becomes a''b. Null stays null, which concatenates into an empty literal ''.
		/// </summary>
		private static string escapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		} //escapeSql

		//Methods
		public bool CreatePrinterGroup(string groupName, string groupDescr)
		{
			bool bRet = false;

			try
			{
				int id = this.getNextPrinterGroupID();
				if (id == 0)
				{
					throw new ArgumentException("Invalid PrinterGroup ID");
				}

				int rows;
				// CreateDate is filled with the provider-specific timestamp literal from
				// GetDateTime.
				rows = this.DoCmd("Insert Into tblPrinterGroup (GroupID, GroupName, GroupDescr, CreateDate)" +
								" Values (" + id.ToString() + ",'" + escapeSql(groupName) + "','" + escapeSql(groupDescr) + "'," + this.GetDateTime() + ")");

				if (rows == 0)
				{
					throw new ArgumentException("PrinterGroup not added [" + groupName + "]");
				}

				// Runs only after the row is inserted. A failure inside updateGroupID is logged
				// there and not rethrown, so the method still returns true.
				this.updateGroupID(id);
				bRet = true;
			}
			catch (Exception ex)
			{
				bRet = false;
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return bRet;
		} //CreatePrinterGroup

		private void updateGroupID(int groupID)
		{
			try
			{
				using (DALID id = new DALID())
				{
					id.UpdateGroupID(groupID);
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
			}
		} //updateGroupID

		public void DeletePrinterGroup(string groupName)
		{
			try
			{
				int rows;
				// The filter has no DeleteDate test, so rows already deleted under this name are
				// stamped again and count toward rows. Zero rows therefore means no row with this
				// name exists at all.
				rows = this.DoCmd("Update tblPrinterGroup Set DeleteDate = " + this.GetDateTime() + " Where GroupName = '" + escapeSql(groupName) + "'");
				if (rows == 0)
				{
					throw new ArgumentException("PrinterGroup not deleted");
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		} //DeletePrinterGroup

		public int SetDescr(string groupName, string groupDescr)
		{
			int rows = 0;

			try
			{
				// Zero is returned, not thrown, when no live group has this name.
				string sSql = "Update tblPrinterGroup Set GroupDescr = '" + escapeSql(groupDescr) + "', UpdtDate = " + this.GetDateTime();
				sSql = sSql + " Where GroupName = '" + escapeSql(groupName) + "' And DeleteDate Is Null";

				rows = this.DoCmd(sSql);
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return rows;
		} //SetDescr

		public bool GroupExists(string GroupName)
		{
			try
			{
				string sSql = "Select GroupName From tblPrinterGroup Where GroupName = '" + escapeSql(GroupName) + "' And DeleteDate Is Null";
				using (DataSet dset = this.DataSetFill(sSql, "GroupNameCheck"))
				{
					// DataSetFill returns null when the query yields no rows, so null means no
					// live group has this name and any row means it exists.
					if (dset == null)
					{
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return true;
		} //GroupExists

		private int getNextPrinterGroupID()
		{
			int id = 0;
			int nextID = 0;

			try
			{
				using (DataSet dset = this.DataSetFill("Select Max(GroupID) As m From tblPrinterGroup", "gnpid"))
				{
					if (dset != null)
					{
						id = Globals.ConvertDataType<int>(dset.Tables[0].Rows[0][0]);
					}
				}

				using (DALID gid = new DALID())
				{
					nextID = gid.GetID("group");
				}

				// The larger source wins before adding one: a table max of 7 and a counter of 9
				// give 10, while a table max of 12 and a counter of 9 give 13.
				id = Math.Max(id, nextID);
				id = id + 1;
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return id;
		} //getNextPrinterGroupID

		internal int GetLastPrinterGroupID()
		{
			int id = 0;

			try
			{
				// Unlike getNextPrinterGroupID, this reads only the table's highest GroupID,
				// deleted rows included, and does not consult the DALID counter.
				using (DataSet dset = this.DataSetFill("Select Max(GroupID) As m From tblPrinterGroup", "gnpid"))
				{
					if (dset != null)
					{
						id = Globals.ConvertDataType<int>(dset.Tables[0].Rows[0][0]);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return id;
		} //getLastPrinterGroupID

		public int GetPrinterGroupID(string groupName)
		{
			int id = 0;

			try
			{
				// With duplicate live names only the first returned row's id is used; with no
				// match the result stays 0.
				string sSql = "Select GroupID From tblPrinterGroup Where GroupName = '" + escapeSql(groupName) + "' And DeleteDate Is Null";

				using (DataSet dset = this.DataSetFill(sSql, "getprnid"))
				{
					if (dset != null)
					{
						id = Globals.ConvertDataType<int>(dset.Tables[0].Rows[0][0]);
					}
				}
			}
			catch (Exception ex)
			{
				id = 0;
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return id;
		} //GetPrinterGroupID

		public string GetPrinterGroupName(int groupID)
		{
			// Returned unchanged when no live group has this id.
			string sRet = "Not Assigned";

			try
			{
				string sSql = "Select GroupName From tblPrinterGroup Where GroupID = " + groupID.ToString() + " And DeleteDate Is Null";

				using (DataSet dset = this.DataSetFill(sSql, "getprnname"))
				{
					if (dset != null)
					{
						sRet = Globals.ConvertDataType<string>(dset.Tables[0].Rows[0][0]);
					}
				}
			}
			catch (Exception ex)
			{
				sRet = "Not Assigned";
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return sRet;
		} //GetPrinterGroupName

		public DataSet dsPrinterGroupList()
		{
			DataSet dset = null;

			try
			{
				string sSql = "Select GroupID, GroupName, GroupDescr From tblPrinterGroup Where DeleteDate Is Null ";
				sSql = sSql + "Order By GroupID";

				// The caller owns the returned DataSet and must dispose it; it is null when there
				// are no live groups.
				dset = this.DataSetFill(sSql, "getprintergrouplist");
			}
			catch (Exception ex)
			{
				if (dset != null)
				{
					dset.Dispose();
					dset = null;
				}
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return dset;
		} //dsPrinterGroupList
	} //class

} //namespace
