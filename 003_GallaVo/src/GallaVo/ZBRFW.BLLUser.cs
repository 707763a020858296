using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using System.Management;
using System.Net.Sockets;
using log4net;
using log4net.Config;
using GallaVo.ObroRio;
using DRAVIREX;

namespace GallaVo
{
	public partial class ZBRFW
	{
		/// <summary>
		/// _DAL is internal, so other classes in the assembly can reach this DALUser directly.
		/// </summary>
		public class BLLUser : IDisposable
		{
			internal DALUser _DAL;

			/* public functions */

			public BLLUser()
			{
				InitLogger.Init();
				_DAL = new DALUser();
			}
			~BLLUser()
			{
				Dispose();
			}

			//Input:       string               UserName           User log in name
			//             string               Password           User's Password
			//             string               DisplayName        User's display name
			//             ZBRFW.ROLE           Role               User's Role
			//             string               Email              User's E-mail address
			//             string               Phone              User's Phone Number
			//             string               MobilePhone        User's Mobile Phone Number
			public void Add(string userName, string password, string displayName, ROLE role, string email, string phone, string mobilePhone)
			{
				try
				{
					// Exists checks active users only. The second check, with false, also finds a
					// user that was deleted, which is then restored in place instead of inserted
					// again.
					if (Exists(userName))
					{
						throw new ArgumentException("User [" + userName + "] already exists");
					}
					else if (_DAL.UserExists(userName, false))
					{
						//clear the delete date
						_DAL.ClearDate(userName, JOB_DATE.DeleteDate);
						//update info
						_DAL.UpdateUserRec(userName, displayName, (short)role, email, password, phone, mobilePhone);
					}
					else
					{
						_DAL.CreateUser(userName, password, displayName, (short)role, email, phone, mobilePhone);
					}
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					throw;
				}
			}
			//Input:       string               UserName           User log in name
			public void Delete(string userName)
			{
				try
				{
					int _userID = _DAL.GetUserIDByUserName(userName);
					if (_userID == 0)
					{
						throw new ArgumentException("User not found");
					}
					_DAL.DeleteUser(_userID);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					throw;
				}
			}
			//Input:       string               UserName           User log in name
			//             string               DisplayName        User's display name
			//             System.Nullable<ZBRFW.ROLE>           Role               User's Role
			//             string               Email              User's E-mail address
			//             string               Password           User's Password  
			//             string               Phone              User's Phone Number
			//             string               MobilePhone        User's Mobile Phone Number
			public void Update(string userName, string displayName, Nullable<ROLE> role, string email, string password, string phone, string mobilePhone)
			{
				try
				{
					// An empty or null user name is rejected before anything reaches the data
					// layer.
					if (string.IsNullOrEmpty(userName))
					{
						throw new ArgumentException("User name cannot be null");
					}
					// The role is passed as a nullable short, so a null role reaches the data
					// layer as null.
					_DAL.UpdateUserRec(userName, displayName, (short?)role, email, password, phone, mobilePhone);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					throw;
				}
			}
			//Input:       string               UserName           User log in name
			//Return:      bool                 True - if exists. otherwise - False
			public bool Exists(string userName)
			{
				bool isExists;
				try
				{
					isExists = _DAL.UserExists(userName, true);
				}
				catch
				{
					// Lookup errors are reported as "user does not exist".
					isExists = false;
				}
				return isExists;
			}
			//Input:       string               UserName           User log in name
			//Output:      ref ZBRFW.USER_REC   rec                User Record
			public void GetRec(string userName, ref USER_REC rec)
			{
				try
				{
					int _userID = _DAL.GetUserIDByUserName(userName);
					if (_userID == 0)
					{
						throw new ArgumentException("User not found");
					}
					_DAL.GetUserRec(_userID, ref rec);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					throw;
				}
			}
			//Returns:     void
			//Input:       string               UserName           User log in name
			//             string               Password           Password
			public void UpdatePassword(string userName, string password)
			{
				try
				{
					// This local DALUser hides the field and opens a separate data layer instance
					// just for this call.
					using (DALUser _DAL = new DALUser())
					{
						int _userID = _DAL.GetUserIDByUserName(userName);
						if (_userID == 0)
						{
							throw new ArgumentException("User [" + userName + "] not found");
						}
						// The password goes through the generic field update, keyed by user ID and
						// not by name.
						_DAL.UpdateField(_userID, USER_FIELD.Password, password);
					}
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					throw;
				}
			}
			//Output:      ref ZBRFW.USER_REC[] UserList        User Record Array
			//Return:      Int                  UserCount      
			public int List(ref USER_REC[] recs)
			{
				int _userCount = 0;
				try
				{
					_userCount = _DAL.GetUserList(ref recs);
				}
				catch (Exception ex)
				{
					_userCount = 0;
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					throw;
				}
				return _userCount;
			}
			//Description: Retrieve User Details of all User in DB
			//Input:       ZBRFW.USER_ORDER_BY  orderBy        UserID/UserName/DisplayName/Email/Password
			//             ZBRFW.ORDER_TYPE     orderType      Ascending/Descending
			//Output:      ref ZBRFW.USER_LIST[]  UserList      User List Array
			//Return:      Int                  User Count
			public int List(USER_ORDER_BY orderBy, ORDER_TYPE orderType, ref USER_LIST[] userList)
			{
				int userCount = 0;
				try
				{
					using (DataSet ds = _DAL.dsUserList(orderBy, orderType))
					{
						// When no DataSet is returned, the count stays 0 and the array is left
						// unchanged.
						if (ds != null)
						{
							userCount = ds.Tables[0].Rows.Count;
							userList = new USER_LIST[userCount];
							short _roleNum = 0;
							for (int i = 0; i < userCount; i++)
							{
								userList[i].userID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["UserID"]);
								userList[i].userName = ds.Tables[0].Rows[i]["UserName"].ToString();
								userList[i].displayName = ds.Tables[0].Rows[i]["DisplayName"].ToString();
								userList[i].email = ds.Tables[0].Rows[i]["Email"].ToString();
								userList[i].phone = ds.Tables[0].Rows[i]["Phone"].ToString();
								userList[i].mobilePhone = ds.Tables[0].Rows[i]["MobilePhone"].ToString();
								_roleNum = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["Role"]);
								// The role is read as a short first and then converted to ROLE.
								// strRole below holds its enum name, or null if the number matches
								// no member.
								userList[i].role = Globals.ConvertDataType<ROLE>((object)_roleNum);
								userList[i].strRole = Enum.GetName(typeof(ROLE), userList[i].role);
							}
						}
					}
				}
				catch (Exception ex)
				{
					userCount = 0;
					// On failure the caller's array is set to null before the exception is
					// rethrown.
					userList = null;
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					throw;
				}
				return userCount;
			}

			#region IDisposable Members

			public void Dispose()
			{
				if (_DAL != null)
				{
					_DAL.Dispose();
					_DAL = null;
				}
				GC.SuppressFinalize(this);
			}
			void IDisposable.Dispose()
			{
				this.Dispose();
				GC.SuppressFinalize(this);
			}

			#endregion
		}
	}
}
