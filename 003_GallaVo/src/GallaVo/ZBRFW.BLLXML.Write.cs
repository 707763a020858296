/*
 * Writes the program's XML configuration. UpdateConfiguration loads the current configuration text
 * through Globals.GetConfigData. It replaces the text of each element for which a non-empty value
 * or a positive port was passed, and saves through Globals.WriteConfigData only when something
 * changed. If loading fails with an ArgumentException saying the configuration file does not
 * exist, it writes a fresh file with buildConfigurationFile from the same arguments instead. Every
 * exception is logged and rethrown. cardRecClear and mediaRecClear reset card and media records to
 * fixed default values.
 */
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
			/// <summary>
			/// A null or empty string, or a port of 0 or less, means keep the current value.
			/// Elements are edited in an in-memory XmlDocument, and nothing is written until all
			/// arguments have been applied. An invalid printManagerAddr therefore throws before any
			/// change reaches the file.
			/// </summary>
			public static void UpdateConfiguration(string databaseType, string connectionString, string workingPath,
												   string displayGroup, string msgLevel, string printManagerAddr, int httpPort)
			{
				// Every edit sets this flag, so a call with all arguments empty leaves the stored
				// configuration untouched.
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
								// Malformed text throws XmlException here. That is not an
								// ArgumentException, so it skips the inner catch and is logged and
								// rethrown by the outer one.
								cfgXmlDoc.Load(cfgStream_);
								/* modify the user supplied parameters, if supplied */
								if (!string.IsNullOrEmpty(databaseType))
								{
									// Only the first element with this tag is changed, and the
									// element must already be in the document. Only
									// print_manager_address and http_port are added when missing.
									XmlNodeList node = cfgXmlDoc.GetElementsByTagName("database_type");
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
										// This ArgumentException reaches the inner catch below.
										// Its message does not match the missing-file text, so it
										// is rethrown there, then logged by the outer catch and
										// rethrown again.
										throw new ArgumentException(string.Format("Invalid printManagerAddr value - {0}", printManagerAddr));
									}

									XmlNodeList node = cfgXmlDoc.GetElementsByTagName("print_manager_address");
									//in case it doesn't exist yet
									if (node.Count == 0)
									{
										XmlElement newEle = cfgXmlDoc.CreateElement("print_manager_address");
										XmlText newText = cfgXmlDoc.CreateTextNode(printManagerAddr);

										// The new element is appended as the root's last child.
										// LastChild on the next line is therefore that element,
										// and the text node lands inside it.
										cfgXmlDoc.DocumentElement.AppendChild(newEle);
										cfgXmlDoc.DocumentElement.LastChild.AppendChild(newText);
										isChanged = true;
									}
									else
									{
										node[0].InnerText = printManagerAddr;
										isChanged = true;
									}
								}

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
										// Setting InnerXml to the digit string gives the same
										// result as the text node created above; for example, 8080
										// becomes <http_port>8080</http_port>.
										node[0].InnerXml = Convert.ToString(httpPort);
										isChanged = true;
									}
								}

								if (isChanged)
								{
									//write the changes into a memory stream and overwrite the configuration file
									using (MemoryStream outStream = new MemoryStream())
									{
										// The whole document is serialized to memory first, and
										// the bytes are handed to WriteConfigData in one call.
										cfgXmlDoc.Save(outStream);
										Globals.WriteConfigData(outStream.ToArray());
									}
								}
							}
						}
						else
						{
							// Empty configuration text is reported with a plain Exception, which
							// the inner catch does not take, so no new file is built in that case.
							throw new Exception("Error reading configuration file.");
						}
					}
					//If there is no configuration file yet, try to create it with the parameters passed
					catch (ArgumentException e)
					{
						// The pattern is matched against the exception message without regard to
						// case, and its dots match any character. Any other ArgumentException is
						// rethrown.
						if (Regex.IsMatch(e.Message, "Configuration file does not exist.", RegexOptions.IgnoreCase))
						{
							// The new file is built from the arguments exactly as given.
							// Parameters left empty produce empty elements, and the lowercasing,
							// address check and port filter above do not apply.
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
			/// Writes a new configuration file under the common application data folder, with root
			/// zxp_config and five child elements in fixed order. This overload writes no
			/// print_manager_address or http_port element.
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
					// XmlWriter.Create with a file path creates or overwrites the file. Disposing
					// the writer at the end of the using block flushes and closes it.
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
			/// Uses the same layout as the five-argument overload, plus print_manager_address and
			/// http_port written last in that order. This is the overload UpdateConfiguration
			/// calls.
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
						// WriteValue(int) writes the port as its decimal text.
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
				// Most fields go to 0, false or an empty string. The exceptions are coercivity,
				// which is reset to HighCo, and thickness, which is reset to 30 rather than 0.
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
				// Strings go to empty, numbers to 0 and the media type to MEDIA_TYPE.Unknown.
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
	}
}
