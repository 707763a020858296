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
	}
}
