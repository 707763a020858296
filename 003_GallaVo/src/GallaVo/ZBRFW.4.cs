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
		public static partial class BLLXML
		{
			public static void UpdateConfiguration(string databaseType, string connectionString, string workingPath,
												   string displayGroup, string msgLevel, string printManagerAddr, int httpPort)
			{
				// This stays false when every argument is empty or httpPort is not positive. In
				// that case the file is never rewritten.
				bool isChanged = false;

				try
				{
					try
					{
						/* attempt to load the existing configuration file */
						string cfgData = Globals.GetConfigData();

						if (!string.IsNullOrEmpty(cfgData))
						{
							using (MemoryStream cfgStream_ = new MemoryStream(Encoding.UTF8.GetBytes(cfgData)))
							{
								XmlDocument cfgXmlDoc = new XmlDocument();
								cfgXmlDoc.Load(cfgStream_);
								/* modify the user supplied parameters, if supplied */
								if (!string.IsNullOrEmpty(databaseType))
								{
									XmlNodeList node = cfgXmlDoc.GetElementsByTagName("database_type");
									// The existing file must already contain this element. If it
									// is missing, node[0] throws before anything is written.
									node[0].InnerText = databaseType;
									isChanged = true;
								}

								if (!string.IsNullOrEmpty(connectionString))
								{
									XmlNodeList node = cfgXmlDoc.GetElementsByTagName("connection_string");
									node[0].InnerText = connectionString;
									isChanged = true;
								}

								if (!string.IsNullOrEmpty(workingPath))
								{
									XmlNodeList node = cfgXmlDoc.GetElementsByTagName("working_path");
									node[0].InnerText = workingPath;
									isChanged = true;
								}

								if (!string.IsNullOrEmpty(displayGroup))
								{
									XmlNodeList node = cfgXmlDoc.GetElementsByTagName("display_group");
									//display_group should always be lower case
									node[0].InnerText = displayGroup.ToLower();
									isChanged = true;
								}

								if (!string.IsNullOrEmpty(msgLevel))
								{
									XmlNodeList node = cfgXmlDoc.GetElementsByTagName("msg_level");
									//msg_level should always be lower case
									node[0].InnerText = msgLevel.ToLower();
									isChanged = true;
								}

								if (!string.IsNullOrEmpty(printManagerAddr))
								{
									//make sure the input is a valid IP address
									if (!Globals.IsIPAddr(printManagerAddr))
									{
										throw new ArgumentException(string.Format("Invalid printManagerAddr value - {0}", printManagerAddr));
									}

									XmlNodeList node = cfgXmlDoc.GetElementsByTagName("print_manager_address");
									//in case it doesn't exist yet
									if (node.Count == 0)
									{
										XmlElement newEle = cfgXmlDoc.CreateElement("print_manager_address");
										XmlText newText = cfgXmlDoc.CreateTextNode(printManagerAddr);

										cfgXmlDoc.DocumentElement.AppendChild(newEle);
										// LastChild is the element appended on the line above, so
										// the text lands inside it.
										cfgXmlDoc.DocumentElement.LastChild.AppendChild(newText);
										isChanged = true;
									}
									else
									{
										node[0].InnerText = printManagerAddr;
										isChanged = true;
									}
								}

								// Zero or a negative port means "leave unchanged". Unlike the
								// string settings, there is no empty value to test.
								if (httpPort > 0)
								{
									XmlNodeList node = cfgXmlDoc.GetElementsByTagName("http_port");
									//in case it doesn't exist yet
									if (node.Count == 0)
									{
										XmlElement newEle = cfgXmlDoc.CreateElement("http_port");
										XmlText newText = cfgXmlDoc.CreateTextNode(Convert.ToString(httpPort));

										cfgXmlDoc.DocumentElement.AppendChild(newEle);
										cfgXmlDoc.DocumentElement.LastChild.AppendChild(newText);
										isChanged = true;
									}
									else
									{
										node[0].InnerXml = Convert.ToString(httpPort);
										isChanged = true;
									}
								}

								// The document is saved only after every edit has succeeded. If a
								// step throws earlier, for example on an invalid address, the file
								// on disk is left untouched.
								if (isChanged)
								{
									//write the changes into a memory stream and overwrite the configuration file
									using (MemoryStream outStream = new MemoryStream())
									{
										// Saving to memory first means WriteConfigData receives
										// the complete document as one byte array.
										cfgXmlDoc.Save(outStream);
										Globals.WriteConfigData(outStream.ToArray());
									}
								}
							}
						}
						else
						{
							// An empty read is reported as a plain Exception. The inner catch does
							// not handle it, so it is only logged and rethrown by the outer catch.
							throw new Exception("Error reading configuration file.");
						}
					}
					//If there is no configuration file yet, try to create it with the parameters passed
					catch (ArgumentException e)
					{
						// Only an ArgumentException whose message matches "Configuration file does
						// not exist." (ignoring case) leads to creating a new file. Any other
						// ArgumentException is rethrown, including the one for an invalid
						// printManagerAddr.
						if (Regex.IsMatch(e.Message, "Configuration file does not exist.", RegexOptions.IgnoreCase))
						{
							// The new file is written from the raw arguments. Null or empty values
							// are written as given, and display_group and msg_level are not
							// lowercased on this path.
							buildConfigurationFile(databaseType, connectionString, workingPath, displayGroup, msgLevel, printManagerAddr, httpPort);
						}
						else
						{
							throw;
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
			/// This overload writes only the first five settings. print_manager_address and
			/// http_port are left out of the file.
			/// </summary>
			private static void buildConfigurationFile(string databaseType, string connectionString, string workingPath,
													   string displayGroup, string msgLevel)
			{
                try                
				{
					string cfgFile = string.Format("{0}\\Fabrikam Labs\\Enterprise\\ZXP\\Common\\configuration.xml",
						Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString());
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Indent = true;
					// XmlWriter.Create replaces any existing file at this path.
					using (XmlWriter configWriter = XmlWriter.Create(cfgFile, settings))
					{
						configWriter.WriteStartDocument();
						configWriter.WriteStartElement("zxp_config");

						configWriter.WriteStartElement("database_type");
						configWriter.WriteValue(databaseType);
						configWriter.WriteEndElement();
						
						configWriter.WriteStartElement("connection_string");
						configWriter.WriteValue(connectionString);
						configWriter.WriteEndElement();

                        configWriter.WriteStartElement("working_path");
						configWriter.WriteValue(workingPath);
						configWriter.WriteEndElement();

                        configWriter.WriteStartElement("display_group");
						configWriter.WriteValue(displayGroup);
						configWriter.WriteEndElement();

						configWriter.WriteStartElement("msg_level");
                        configWriter.WriteValue(msgLevel);
						configWriter.WriteEndElement();

						configWriter.WriteEndElement();
						configWriter.WriteEndDocument();
					}
				}                
				catch (Exception ex)
				{
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					throw;
				}
			}
			/// <summary>
			/// This creates or overwrites configuration.xml under the common application data
			/// folder. It writes all seven settings in a fixed order under the root element
			/// zxp_config.
			/// </summary>
			private static void buildConfigurationFile(string databaseType, string connectionString, string workingPath,
													   string displayGroup, string msgLevel, string printManagerAddr,
													   int httpPort)
			{
				try
				{
					string cfgFile = string.Format("{0}\\Fabrikam Labs\\Enterprise\\ZXP\\Common\\configuration.xml",
						Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString());
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Indent = true;
					using (XmlWriter configWriter = XmlWriter.Create(cfgFile, settings))
					{
						configWriter.WriteStartDocument();
						configWriter.WriteStartElement("zxp_config");

						configWriter.WriteStartElement("database_type");
						configWriter.WriteValue(databaseType);
						configWriter.WriteEndElement();

						configWriter.WriteStartElement("connection_string");
						configWriter.WriteValue(connectionString);
						configWriter.WriteEndElement();

                        configWriter.WriteStartElement("working_path");
						configWriter.WriteValue(workingPath);
						configWriter.WriteEndElement();

                        configWriter.WriteStartElement("display_group");
						configWriter.WriteValue(displayGroup);
						configWriter.WriteEndElement();

                        configWriter.WriteStartElement("msg_level");
						configWriter.WriteValue(msgLevel);
						configWriter.WriteEndElement();

						configWriter.WriteStartElement("print_manager_address");
						configWriter.WriteValue(printManagerAddr);
						configWriter.WriteEndElement();

						configWriter.WriteStartElement("http_port");
						configWriter.WriteValue(httpPort);
						configWriter.WriteEndElement();

						configWriter.WriteEndElement();
						configWriter.WriteEndDocument();
					}
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
					throw;
				}
			}

			//Description: Clears Card Record
			//Input:       ref ZBRFW.CARD_REC      rec             Holds card details
			private static void cardRecClear(ref CARD_REC rec)
			{
				rec.calTable = 0;
				rec.cardID = 0;
				rec.cardType = 0;
				rec.coercivity = MAG_COERCIVITY.HighCo;
				rec.contact = false;
				rec.descr = "";
				rec.lamAdjBotTemp = 0;
				rec.lamAdjSpeed = 0;
				rec.lamAdjTopTemp = 0;
				rec.mag = false;
				rec.nonContact = false;
				rec.partNumber = "";
				rec.thickness = 30;
				rec.xferSpeedInputDouble = 0;
				rec.xferSpeedInputSingle = 0;
				rec.xferSpeedOutputDouble = 0;
				rec.xferSpeedOutputSingle = 0;
				rec.xferTempBotDouble = 0;
				rec.xferTempBotSingle = 0;
				rec.xferTempTopDouble = 0;
				rec.xferTempTopSingle = 0;
			}
			//Description: Clears Media Record
			//Input:       ref ZBRFW.MEDIA_REC     rec             Holds media details
			private static void mediaRecClear(ref MEDIA_REC rec)
			{
				rec.descr = "";
				rec.initialSize = 0;
				rec.mediaID = 0;
				rec.mediaType = MEDIA_TYPE.Unknown;
				rec.oem = "";
				rec.thickness = 0;
				rec.width = "";
				rec.registration = "";
				rec.lamTopTemp = 0;
				rec.lamBotTemp = 0;
				rec.lamSpeed = 0;
			}
		}

		/// <summary>
		/// This class owns a DALLog for its whole lifetime. Dispose releases it once, and later
		/// calls see null and skip it.
		/// </summary>
		public class BLLLog : IDisposable
		{
			private DALLog _DAL;

			/* public functions */

			public BLLLog()
			{
				// The logger is initialised before the data layer is created, so failures during
				// construction can be logged.
				InitLogger.Init();
				_DAL = new DALLog();
			}
			~BLLLog()
			{
				Dispose();
			}

			//Description: Add an event to the log
			//Input:       string                   UserName           login name of the user
			//             string                   Alias              Alias of the event source
			//             ZBRFW.EVENT_CATEGORY     Category           Category of the event
			//             ZBRFW.EVENT_ACTION_TYPE  ActionType         Action type of the event
			//             string                   Descr              Event description (max. 100 characters)
			public void AddLogEvent(string userName, string alias, EVENT_CATEGORY category, EVENT_ACTION_TYPE actionType, string descr)
			{
				try
				{
					int UserID = 0;
					// This local DALUser hides the DALLog field only inside the using block. After
					// the block, _DAL refers to the DALLog field again.
					using (DALUser _DAL = new DALUser())
					{
						UserID = _DAL.GetUserIDByUserName(userName);
					}
					// A user ID of 0 means the user name was not found. No event is written in
					// that case.
					if (UserID == 0)
					{
						throw new ArgumentException("Invalid User Name", "userName");
					}
					// Descriptions longer than 100 characters are cut to their first 100. For
					// example, a 130-character text keeps characters 0 to 99.
					if (descr.Length > 100)
					{
						string newDescr = descr.Substring(0, 100);
						descr = newDescr;
					}
					// A false result from the data layer is turned into an exception, so callers
					// never see a silent failure.
					if (!_DAL.CreateLogEvent(UserID, alias, (short)category, (short)actionType, descr))
					{
						throw new ArgumentException("Invalid Log event ID");
					}
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(string.Format("Add Log Event Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
			}
			//Input:       string               StartDate          Log Event Start Date
			//             string               EndDate            Log Event End Date
			//             ZBRFW.EVENT_CATEGORY Category           Category of the event
			//Output:      ref ZBRFW.LOG_EVENT_REC[]  rec          Log Event List
			//Return:      Int                Event Count
			public int GetLogEventHistory(string startDate, string endDate, EVENT_CATEGORY category, ref LOG_EVENT_REC[] rec)
			{
				int iLogEvents = 0;
				try
				{
					iLogEvents = _DAL.GetLogEventHistory(startDate, endDate, (short)category, ref rec);
				}
				catch (Exception ex)
				{
					iLogEvents = 0;
					Logger.WriteToLog(string.Format("Get Log Event History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogEvents;
			}
			//Input:       string               UserName           login name of the user
			//             string               StartDate          Log Event Start Date
			//             string               EndDate            Log Event End Date
			//             ZBRFW.EVENT_CATEGORY Category           Category of the event
			//Output:      ref ZBRFW.LOG_EVENT_REC[]  rec          Log Event List
			//Return:      Int                Event Count
			public int GetLogEventHistory(string loggedInUser, string startDate, string endDate, EVENT_CATEGORY category,
																ref LOG_EVENT_REC[] rec)
			{
				int iLogEvents = 0;
				try
				{
					int _userID = 0;
					// The local DALUser is used only for the lookup. The history query below goes
					// through the DALLog field.
					using (DALUser _DAL = new DALUser())
					{
						_userID = _DAL.GetUserIDByUserName(loggedInUser);
					}
					// Unlike AddLogEvent, a user ID of 0 is not rejected here and is passed on to
					// the query.
					iLogEvents = _DAL.GetLogEventHistory(_userID, startDate, endDate, (short)category, ref rec);
				}
				catch (Exception ex)
				{
					iLogEvents = 0;
					Logger.WriteToLog(string.Format("Get Log Event History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogEvents;
			}
			//Input:       string               PrinterAlias       Printer alias
			//             string               PrinterName        Printer name
			//             string               Status             Printer Status
			//             string               Descr              Printer Description
			//             int                  AlertID            Printer Alert ID
			public void AddLogPrinter(string printerAlias, string printerName, string status, string descr, int alertID)
			{
				try
				{
					_DAL.CreateLogPrinter(printerAlias, printerName, status, descr, alertID);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(string.Format("Add Log Printer Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
			}
			//Input:       string                 StartDate          Log Printer Start Date
			//             string                 EndDate            Log Printer End Date
			//Output:      ref ZBRFW.LOG_PRINTER_REC[]  rec          Log Printer List
			//Return:      Int                  Printer Count
			public int GetLogPrinterHistory(string startDate, string endDate, ref LOG_PRINTER_REC[] rec)
			{
				int iLogPrinter = 0;
				try
				{
					iLogPrinter = _DAL.GetLogPrinterHistory(startDate, endDate, ref rec);
				}
				catch (Exception ex)
				{
					iLogPrinter = 0;
					Logger.WriteToLog(string.Format("Get Log Printer History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogPrinter;
			}
			//Input:       string                 PrinterName        Printer Name
			//             string                 StartDate          Log Printer Start Date
			//             string                 EndDate            Log Printer End Date
			//Output:      ref ZBRFW.LOG_PRINTER_REC[]  rec          Log Printer List
			//Return:      Int                  Printer Count
			public int GetLogPrinterHistory(string printerName, string startDate, string endDate, ref LOG_PRINTER_REC[] rec)
			{
				int iLogPrinter = 0;
				try
				{
					iLogPrinter = _DAL.GetLogPrinterHistory(printerName, startDate, endDate, ref rec);
				}
				catch (Exception ex)
				{
					iLogPrinter = 0;
					Logger.WriteToLog(string.Format("Get Log Printer History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogPrinter;
			}
			//Input:       string               UserName           login name of the user
			//             ZBRFW.ROLE           Role               Role of the user affected by action
			//             ZBRFW.EVENT_ACTION_TYPE      ActionType         Log User action Type
			public void AddLogUser(string userName, ROLE role, EVENT_ACTION_TYPE actionType)
			{
				try
				{
					int UserID = 0;
					// The user lookup uses its own short-lived DALUser. The log write uses the
					// DALLog field.
					using (DALUser _DAL = new DALUser())
					{
						UserID = _DAL.GetUserIDByUserName(userName);
					}
					if (UserID == 0)
					{
						throw new ArgumentException("User not found");
					}
					if (!_DAL.CreateLogUser(UserID, (short)role, (short)actionType))
					{
						throw new ArgumentException("Invalid Log event ID");
					}
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(string.Format("Add Log User Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
			}
			//Input:       string                 StartDate          Log User Start Date
			//             string                 EndDate            Log User End Date
			//Output:      ref ZBRFW.LOG_USER_REC[]     rec                Log User List
			//Return:      Int                  User Count
			public int GetLogUserHistory(string startDate, string endDate, ref LOG_USER_REC[] rec)
			{
				int iLogUsers = 0;
				try
				{
					iLogUsers = _DAL.GetLogUserHistory(startDate, endDate, ref rec);
				}
				catch (Exception ex)
				{
					iLogUsers = 0;
					Logger.WriteToLog(string.Format("Get Log User History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogUsers;
			}
			//Input:       string                 UserName           Affected User's login name
			//             string                 StartDate          Log User Start Date
			//             string                 EndDate            Log User End Date
			//Output:      ref ZBRFW.LOG_USER_REC[]     rec                Log User List
			//Return:      Int                    User Count
			public int GetLogUserHistory(string userName, string startDate, string endDate, ref LOG_USER_REC[] rec)
			{
				int iLogUsers = 0;
				try
				{
					iLogUsers = _DAL.GetLogUserHistory(userName, startDate, endDate, ref rec);
				}
				catch (Exception ex)
				{
					iLogUsers = 0;
					Logger.WriteToLog(string.Format("Get Log User History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogUsers;
			}

			/* IDisposable implementations */
			public void Dispose()
			{
				if (_DAL != null)
				{
					_DAL.Dispose();
					_DAL = null;
				}
				GC.SuppressFinalize(this);
			}
			/// <summary>
			/// The explicit interface member forwards to the public Dispose, so both paths release
			/// the same resources.
			/// </summary>
			void IDisposable.Dispose()
			{
				this.Dispose();
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// This class owns a DALCard for its lifetime. Each public method logs its failure and
		/// rethrows it.
		/// </summary>
		public class BLLCard : IDisposable
		{
			private DALCard _DAL;

			/* public functions */

			public BLLCard()
			{
				InitLogger.Init();
				_DAL = new DALCard();
			}
			~BLLCard()
			{
				Dispose();
			}

			//Description: Add card to DB
			//Input:       string               Description        Card description
			//             short                Thickness          Card thickness in microns
			//             bool                 Mag                Magnetic card?
			//             MAG_COERCIVITY       Coercivity         Magentic coercivity
			//             bool                 Contact            Contact card?
			//             bool                 NonContact         Non-contact card?
			//             short                TempTop            Top lam transfer temperature
			//             short                TempBot            Bottom lam transfer temperature
			//             double               SpeedInput         Input lam transfer speed
			//             double               SpeedOutput        Output lam transfer speed
			//             short                LamAdjTopTemp      User's temperature adjustment in Celcius for Top lam heater element
			//             short                LamAdjBotTemp      User's temperature adjustment in Celcius for Bottom lamination heater element
			//             double               LamAdjSpeed        User's speed adjustment in mm/Second for lamination transport motor
			public void Add(short cardType, string partNumber, string descr, short thickness, bool mag,
				MAG_COERCIVITY coercivity, bool contact, bool nonContact, short tempTopSingle, short tempBotSingle,
				short tempTopDouble, short tempBotDouble, double speedInputSingle, double speedOutputSingle,
				double speedInputDouble, double speedOutputDouble, short lamAdjTopTemp, short lamAdjBotTemp,
				double lamAdjSpeed, short calTable)
			{
				try
				{
					// The duplicate check runs before argument validation. Exists returns false on
					// any lookup error instead of throwing.
					if (Exists(descr))
					{
						throw new ArgumentException("Card [" + descr + "] already exists");
					}
					if (cardType < 0)
					{
						throw new ArgumentException("Invalid card type parameter");
					}
					if (descr == "")
					{
						throw new ArgumentException("No Card Description");
					}
					if (thickness <= 0)
					{
						throw new ArgumentException("Invalid thickness parameter");
					}
					// Coercivity is validated only for magnetic cards. Non-magnetic cards may pass
					// any value.
					if ((mag) && ((coercivity != MAG_COERCIVITY.HighCo) && (coercivity != MAG_COERCIVITY.LowCo)))
					{
						throw new ArgumentException("Invalid coercivity parameter");
					}

					// The flags are passed to the data layer as 0 or 1.
					int iMag = mag ? 1 : 0;
					int iCon = contact ? 1 : 0;
					int iNonCon = nonContact ? 1 : 0;

					_DAL.CreateCard(cardType, partNumber, descr, thickness, iMag, (short)coercivity, iCon, iNonCon, tempTopSingle,
                        tempBotSingle, tempTopDouble, tempBotDouble, speedInputSingle, speedOutputSingle, speedInputDouble,
                        speedOutputDouble, lamAdjTopTemp, lamAdjBotTemp, lamAdjSpeed, calTable);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(string.Format("Add Card Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
			}
			//Description: Delete Card from DB
			//Input:       string               Description        Card Description
			public void Delete(string descr)
			{
				try
				{
					int iCardID = _DAL.GetCardID(descr);
					if (iCardID == 0)
					{
						throw new ArgumentException("Card [" + descr + "] not found");
					}
					_DAL.DeleteCard(iCardID);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(string.Format("Delete Card Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
			}
			//Description: Chek if Card Exists 
			//Input:       string               Description        Card Description
			//Return:      bool                 True or False
			public bool Exists(string descr)
			{
				bool isExists = false;
				try
				{
					// A card ID of 0 means no card with this description exists.
					isExists = (_DAL.GetCardID(descr) == 0) ? false : true;
				}
				catch
				{
					// Any error during the lookup is reported as "does not exist" rather than
					// thrown.
					isExists = false;
				}
				return isExists;
			}
			//Description: Retrieve Card Details from DB
			//Input:       string               Description        Card Description
			//             ref ZBRFW.CARD_REC   Rec                Card Record
			public void GetRec(string descr, ref CARD_REC rec)
			{
				try
				{
					int iCardID = _DAL.GetCardID(descr);
					if (iCardID == 0)
					{
						throw new ArgumentException("Card [" + descr + "] not found");
					}
					_DAL.GetCardRec(iCardID, ref rec);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(string.Format("Get Card Record Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
			}
			//Description: Get Card List
			//Input:       ZBRFW.CARD_ORDER_BY orderBy        CardID/Type/PartNumber/Description/Thickness/Mag/Coercivity/Contact/NonContact
			//             ZBRFW.ORDER_TYPE   orderType       Ascending/Descending
			//Output:      ref ZBRFW.CARD_REC[]  CardList      Card Record Array
			//Return:      Int                  Card Count
			public int List(CARD_ORDER_BY orderBy, ORDER_TYPE orderType, ref CARD_REC[] cardList)
			{
				int cardCount = 0;
				try
				{
					using (DataSet ds = _DAL.dsCardList(orderBy, orderType))
					{
						// If the data layer returns no DataSet, the count stays 0 and the caller's
						// array is left unchanged.
						if (ds != null)
						{
							// Only the first table is read. The caller's array is replaced by a
							// new one sized to its row count.
							cardCount = ds.Tables[0].Rows.Count;
							cardList = new CARD_REC[cardCount];
							for (int i = 0; i < cardCount; i++)
							{
								cardList[i].cardID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["CardID"]);
								cardList[i].cardType = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["CardType"]);
								cardList[i].partNumber = ds.Tables[0].Rows[i]["PartNumber"].ToString();
								cardList[i].descr = ds.Tables[0].Rows[i]["Descr"].ToString();
								cardList[i].thickness = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["Thickness"]);
								cardList[i].mag = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[i]["Mag"]);
								short coercivity = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["Coercivity"]);
								// A stored coercivity of 1 maps to LowCo. Every other value,
								// including 0, maps to HighCo.
								if (coercivity == 1)
								{
									cardList[i].coercivity = MAG_COERCIVITY.LowCo;
								}
								else
								{
									cardList[i].coercivity = MAG_COERCIVITY.HighCo;
								}
								cardList[i].contact = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[i]["Contact"]);
								cardList[i].nonContact = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[i]["NonContact"]);
								cardList[i].xferTempTopSingle = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferTempTopSingle"]);
								cardList[i].xferTempBotSingle = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferTempBotSingle"]);
								cardList[i].xferTempTopDouble = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferTempTopDouble"]);
								cardList[i].xferTempBotDouble = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferTempBotDouble"]);
								cardList[i].xferSpeedInputSingle = Globals.ConvertDataType<double>(ds.Tables[0].Rows[i]["XferSpeedInputSingle"]);
								cardList[i].xferSpeedOutputSingle = Globals.ConvertDataType<double>(ds.Tables[0].Rows[i]["XferSpeedOutputSingle"]);
								cardList[i].xferSpeedInputDouble = Globals.ConvertDataType<double>(ds.Tables[0].Rows[i]["XferSpeedInputDouble"]);
								cardList[i].xferSpeedOutputDouble = Globals.ConvertDataType<double>(ds.Tables[0].Rows[i]["XferSpeedOutputDouble"]);
								
								cardList[i].lamAdjTopTemp = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["LamAdjTopTemp"]);
								cardList[i].lamAdjBotTemp = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["LamAdjBotTemp"]);
								cardList[i].lamAdjSpeed = Globals.ConvertDataType<double>(ds.Tables[0].Rows[i]["LamAdjSpeed"]);
								cardList[i].calTable = Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["CalTable"]);
							}
						}
					}
				}
				catch (Exception ex)
				{
					cardCount = 0;
					Logger.WriteToLog(string.Format("Card List Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return cardCount;
			}

			/* IDisposable implementations */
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
		}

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

		public partial class BLLMedia : IDisposable
		{
			private DALMedia _DAL = new DALMedia();

			/* public functions */

			public BLLMedia()
			{
				// The logger is initialised before any media data access takes place.
				InitLogger.Init();
				_DAL = new DALMedia();
			}
			~BLLMedia()
			{
				Dispose();
			}
		}
	}
}
