/*
 * Loads card and media capability records from an XML file and stores them through BLLCard and
 * BLLMedia. It also reads settings from the configuration data returned by
 * ObroRio.Globals.GetConfigData and writes changed settings back with
 * ObroRio.Globals.WriteConfigData. Capability and configuration reading both use a forward-only
 * XmlReader that walks nodes in document order and matches elements by name at any depth. Writing
 * instead loads the whole configuration into an XmlDocument, edits the first element of each named
 * kind and saves the full document. The static constructor runs ObroRio.InitLogger.Init before any
 * member of the class is used. Every public method here writes a caught exception to the log at
 * Error level and rethrows it with its stack trace kept.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace GallaVo
{
    public partial class ZBRFW
    {
        public static partial class BLLXML
        {
            internal static byte[] _b;

            /// <summary>
            /// The runtime runs this once, before the first access to any member of the class, so
            /// the logger is initialised before any catch block below can write to it.
            /// </summary>
            static BLLXML()
            {
                _b = new byte[] { 0x00, 0x00, 0x00, 0x00 };

                ObroRio.InitLogger.Init();
            }

            /// <summary>
            /// Streams the file named by filename, filling one card record or one media record per
            /// group element. When that group's end tag is reached, the record is handed to BLLCard
            /// or BLLMedia. Records stored before an exception stay stored, because the exception
            /// is only logged and rethrown and nothing is rolled back.
            /// </summary>
            public static void CapabilitiesUpdate(string filename)
            {
                // These flags track whether the reader is inside a card group or a media group. A
                // child element is applied only while its flag is set, so the same tag outside a
                // group is ignored.
                bool isCard = false;
                bool isMedia = false;
                ObroRio.CARD_REC card = new ObroRio.CARD_REC();
                ObroRio.MEDIA_REC media = new ObroRio.MEDIA_REC();
                // The media type that is passed to BLLMedia.Add is taken from media.mediaType when
                // the group's end tag is reached, so the value set here is replaced for every
                // stored media record.
                ObroRio.MEDIA_TYPE mediaType = ObroRio.MEDIA_TYPE.Unknown;
                ObroRio.MAG_COERCIVITY coer = ObroRio.MAG_COERCIVITY.HighCo;

                try
                {
                    // XmlReader.Create opens the file by path and reads it once from start to end.
                    // A missing file or malformed XML raises an exception that the catch below
                    // logs and rethrows.
                    using (XmlReader xmlReader = XmlReader.Create(filename))
                    {
                        while (xmlReader.Read())
                        {
                            switch (xmlReader.NodeType)
                            {
                                // For an opening tag, either a new group starts or a field of the
                                // current record is filled. Field tags are matched by name only,
                                // so the record they land in depends on which flag is set at that
                                // moment and not on where the tag sits in the tree.
                                case XmlNodeType.Element:
                                    switch (xmlReader.Name)
                                    {
                                        // Each group start clears its record, so fields left over
                                        // from the previous group of the same kind do not leak
                                        // into the next one.
                                        case "film":
                                            mediaRecClear(ref media);
                                            media.mediaType = ObroRio.MEDIA_TYPE.Film;
                                            isMedia = true;
                                            break;
                                        case "card":
                                            cardRecClear(ref card);
                                            isCard = true;
                                            break;
                                        // For a laminate group the record type stays whatever
                                        // clearing left it, until a description containing "top"
                                        // or "bot" sets LaminateTop or LaminateBottom.
                                        case "laminate":
                                            mediaRecClear(ref media);
                                            mediaType = ObroRio.MEDIA_TYPE.Unknown;
                                            isMedia = true;
                                            break;
                                        case "ribbon":
                                            mediaRecClear(ref media);
                                            media.mediaType = ObroRio.MEDIA_TYPE.Ribbon;
                                            isMedia = true;
                                            break;
                                        // Each card field below follows the same pattern: skip it
                                        // unless a card group is open, then convert the element
                                        // text to the field's type through
                                        // ObroRio.Globals.ConvertDataType.
                                        case "bot_double":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            // ReadInnerXml returns the element's content as markup
                                            // text and leaves the reader after the element's end
                                            // tag. The loop's next Read then moves on from there.
                                            card.xferTempBotDouble = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "bot_single":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.xferTempBotSingle = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "bot_temp":
                                            if (isMedia == false)
                                            {
                                                break;
                                            }

                                            media.lamBotTemp = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "bot_temp_adjust":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.lamAdjBotTemp = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "cal_table":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.calTable = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "coercivity":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            // The match is exact and case-sensitive. For example,
                                            // "low" gives LowCo, while "Low", "high" or an empty
                                            // element all give HighCo.
                                            switch (xmlReader.ReadInnerXml())
                                            {
                                                case "low":
                                                    card.coercivity = ObroRio.MAG_COERCIVITY.LowCo;
                                                    break;
                                                default:
                                                    card.coercivity = ObroRio.MAG_COERCIVITY.HighCo;
                                                    break;
                                            }
                                            break;
                                        case "contact_encode":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            // Only the exact text "yes" turns the feature on.
                                            // "Yes", "true" or "1" all store false. The mag_stripe
                                            // and non_contact_encode tags follow the same rule.
                                            card.contact = (xmlReader.ReadInnerXml() == "yes");
                                            break;
                                        // The card group takes priority. If a card is open the
                                        // text becomes the card description, and the media record
                                        // is not touched even if a media group is open as well.
                                        case "description":
                                            if (isCard == true)
                                            {
                                                card.descr = xmlReader.ReadInnerXml();
                                                break;
                                            }

                                            if (isMedia == false)
                                            {
                                                break;
                                            }

                                            media.descr = xmlReader.ReadInnerXml();
                                            if (isMedia == false)
                                            {
                                                break;
                                            }

                                            // The type is derived from the description by
                                            // substring, case-sensitive and checked in this order,
                                            // and it applies to any open media record, film and
                                            // ribbon included. For example, "Laminate top 1 mil"
                                            // gives LaminateTop, "bottom patch" gives
                                            // LaminateBottom, and "Top laminate" matches neither,
                                            // so the type is left unchanged.
                                            if (media.descr.Contains("top") == true)
                                            {
                                                media.mediaType = ObroRio.MEDIA_TYPE.LaminateTop;
                                                break;
                                            }

                                            if (media.descr.Contains("bot") == true)
                                            {
                                                media.mediaType = ObroRio.MEDIA_TYPE.LaminateBottom;
                                            }
                                            break;
                                        case "input_double":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            // Transfer speeds are converted to double, while the
                                            // transfer temperatures and lamination adjustments are
                                            // converted to Int16.
                                            card.xferSpeedInputDouble = ObroRio.Globals.ConvertDataType<double>(xmlReader.ReadInnerXml());
                                            break;
                                        case "input_single":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.xferSpeedInputSingle = ObroRio.Globals.ConvertDataType<double>(xmlReader.ReadInnerXml());
                                            break;
                                        case "lamination_speed":
                                            if (isMedia == false)
                                            {
                                                break;
                                            }

                                            media.lamSpeed = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "mag_stripe":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.mag = (xmlReader.ReadInnerXml() == "yes");
                                            break;
                                        case "non_contact_encode":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.nonContact = (xmlReader.ReadInnerXml() == "yes");
                                            break;
                                        case "output_double":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.xferSpeedOutputDouble = ObroRio.Globals.ConvertDataType<double>(xmlReader.ReadInnerXml());
                                            break;
                                        case "output_single":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.xferSpeedOutputSingle = ObroRio.Globals.ConvertDataType<double>(xmlReader.ReadInnerXml());
                                            break;
                                        case "registration":
                                            if (isMedia == false)
                                            {
                                                break;
                                            }

                                            media.registration = xmlReader.ReadInnerXml();
                                            break;
                                        case "speed_adjust":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.lamAdjSpeed = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        // The same tag fills different types. A card thickness is
                                        // converted to Int16, while a media thickness is converted
                                        // to double.
                                        case "thickness":
                                            // read the thickness value
                                            if (isCard == true)
                                            {
                                                card.thickness = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            }

                                            if (isMedia == true)
                                            {
                                                media.thickness = ObroRio.Globals.ConvertDataType<double>(xmlReader.ReadInnerXml());
                                            }
                                            break;
                                        case "top_double":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.xferTempTopDouble = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "top_single":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.xferTempTopSingle = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "top_temp":
                                            if (isMedia == false)
                                            {
                                                break;
                                            }

                                            media.lamTopTemp = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "top_temp_adjust":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.lamAdjTopTemp = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "type":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.cardType = ObroRio.Globals.ConvertDataType<Int16>(xmlReader.ReadInnerXml());
                                            break;
                                        case "width":
                                            if (isMedia == false)
                                            {
                                                break;
                                            }

                                            // Width and registration are stored as raw text with
                                            // no conversion.
                                            media.width = xmlReader.ReadInnerXml();
                                            break;
                                        case "zebra_part_number":
                                            if (isCard == false)
                                            {
                                                break;
                                            }

                                            card.partNumber = xmlReader.ReadInnerXml();
                                            break;
                                    }
                                    break;
                                // A closing group tag is where a record is finished and saved.
                                // Closing tags of field elements match no case and are ignored.
                                case XmlNodeType.EndElement:

                                    switch (xmlReader.Name)
                                    {
                                        case "card":
                                            isCard = false;
                                            // BLLCard is created for each card and disposed at the
                                            // end of this block.
                                            using (BLLCard bllCard = new BLLCard())
                                            {
                                                // Cards are keyed by description here. If a card
                                                // with the same description already exists, the new
                                                // record is neither added nor used to update the
                                                // existing one, so the first description in the file
                                                // or database wins.
                                                if (bllCard.Exists(card.descr) == false)
                                                {
                                                    // The stored coercivity is converted to
                                                    // ObroRio.MAG_COERCIVITY for the Add call, which
                                                    // takes the enumeration.
                                                    coer = (ObroRio.MAG_COERCIVITY)card.coercivity;
                                                    bllCard.Add(card.cardType, card.partNumber, card.descr, card.thickness, card.mag,
                                                        coer, card.contact,
                                                        card.nonContact, card.xferTempTopSingle, card.xferTempBotSingle,
                                                        card.xferTempTopDouble, card.xferTempBotDouble, card.xferSpeedInputSingle,
                                                        card.xferSpeedOutputSingle, card.xferSpeedInputDouble, card.xferSpeedOutputDouble,
                                                        card.lamAdjTopTemp, card.lamAdjBotTemp, card.lamAdjSpeed, card.calTable);
                                                }
                                            }
                                            break;
                                        // A media record is added at every film, ribbon or
                                        // laminate end tag with no existence check, unlike cards.
                                        case "film":
                                        case "ribbon":
                                        case "laminate":
                                            isMedia = false;
                                            mediaType = media.mediaType;

                                            using (BLLMedia bllMedia = new BLLMedia())
                                            {
                                                // oem and initialSize are never read from the file
                                                // here, so they carry whatever values the record has
                                                // after it was cleared.
                                                bllMedia.Add(mediaType, media.descr, media.oem, media.initialSize, media.thickness, media.width, media.registration,
                                                    media.lamTopTemp, media.lamBotTemp, media.lamSpeed);
                                            }
                                            break;
                                    }

                                    break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The full exception text, including the stack trace, goes to the log, and the
                    // bare throw keeps the original stack for the caller.
                    ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Returns the five basic settings by delegating to the seven-value overload and
            /// discarding the print manager address and HTTP port.
            /// </summary>
            public static void GetConfig(out string databaseType, out string connectionString, out string workingPath, out string displayGroup, out string msgLevel)
            {
                // Every out parameter is given a value up front, as C# requires before the method
                // can return.
                databaseType = connectionString = workingPath = displayGroup = msgLevel = string.Empty;
                try
                {
                    string printManagerAddr = string.Empty;
                    int httpPort = -1;
                    // The overload below logs its own failures before rethrowing, so one failure
                    // reached through this method is written to the log twice, once by each catch.
                    GetConfig(out databaseType, out connectionString, out workingPath, out displayGroup, out msgLevel, out printManagerAddr, out httpPort);
                }
                catch (Exception e)
                {
                    ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Parses the configuration text and returns each known setting. A setting whose
            /// element is missing stays an empty string, or -1 for the port. If an element appears
            /// more than once, the last one read wins, because each match overwrites the previous
            /// value.
            /// </summary>
            public static void GetConfig(out string databaseType, out string connectionString, out string workingPath, out string displayGroup, out string msgLevel, out string printManagerAddr, out int httpPort)
            {
                databaseType = connectionString = workingPath = displayGroup = msgLevel = printManagerAddr = string.Empty;
                httpPort = -1;
                try
                {
                    // Null or empty configuration text falls through to the throw in the else
                    // branch, which this method's own catch logs and rethrows.
                    string configData = ObroRio.Globals.GetConfigData();
                    if (string.IsNullOrEmpty(configData) == false)
                    {
                        using (StringReader stringReader = new StringReader(configData))
                        using (XmlReader xmlReader = XmlReader.Create(stringReader))
                        {
                            // ReadElementContentAsString already moves the reader past the end tag
                            // onto the next node. skipRead makes the loop examine that node
                            // instead of calling Read, which would step past it, and a sibling
                            // element written right after the end tag would then be missed.
                            bool skipRead = false;
                            while (skipRead || xmlReader.Read())
                            {
                                skipRead = false;
                                switch (xmlReader.NodeType)
                                {
                                    case XmlNodeType.Element:
                                        switch (xmlReader.Name)
                                        {
                                            // ReadElementContentAsString raises an XmlException if
                                            // the element holds child elements. That exception
                                            // ends the whole parse through the catch below.
                                            case "connection_string":
                                                connectionString = xmlReader.ReadElementContentAsString();
                                                skipRead = true;
                                                break;
                                            case "database_type":
                                                databaseType = xmlReader.ReadElementContentAsString();
                                                skipRead = true;
                                                break;
                                            case "display_group":
                                                displayGroup = xmlReader.ReadElementContentAsString();
                                                skipRead = true;
                                                break;
                                            case "msg_level":
                                                msgLevel = xmlReader.ReadElementContentAsString();
                                                skipRead = true;
                                                break;
                                            case "working_path":
                                                workingPath = xmlReader.ReadElementContentAsString();
                                                skipRead = true;
                                                break;
                                            case "print_manager_address":
                                                printManagerAddr = xmlReader.ReadElementContentAsString();
                                                skipRead = true;
                                                break;
                                            // The port is parsed with Int32.TryParse, so bad text
                                            // does not throw. For example, "8080" sets 8080, while
                                            // "80a" or an empty element leaves the port at -1.
                                            case "http_port":
                                                int port = 0;
                                                if (Int32.TryParse(xmlReader.ReadElementContentAsString(), out port))
                                                {
                                                    httpPort = port;
                                                }
                                                skipRead = true;
                                                break;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A generic Exception is used here, so callers cannot tell this case apart
                        // from other failures by exception type.
                        throw new Exception("Error reading configuration file.");
                    }
                }
                catch (Exception e)
                {
                    ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Parses the whole configuration and hands back only the port, which is -1 when the
            /// element is missing or not a number.
            /// </summary>
            public static void GetHttpPort(out int httpPort)
            {
                httpPort = -1;
                try
                {
                    string databaseType = string.Empty;
                    string connectionString = string.Empty;
                    string workingPath = string.Empty;
                    string displayGroup = string.Empty;
                    string msgLevel = string.Empty;
                    string printManagerAddr = string.Empty;
                    GetConfig(out databaseType, out connectionString, out workingPath, out displayGroup, out msgLevel, out printManagerAddr, out httpPort);
                }
                catch (Exception e)
                {
                    ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Calls the seven-value UpdateConfiguration overload, passing empty strings for every
            /// text setting and only the given port as a real value.
            /// </summary>
            public static void UpdateHttpPort(int httpPort)
            {
                try
                {
                    string databaseType = string.Empty;
                    string connectionString = string.Empty;
                    string workingPath = string.Empty;
                    string displayGroup = string.Empty;
                    string msgLevel = string.Empty;
                    string printManagerAddr = string.Empty;
                    UpdateConfiguration(databaseType, connectionString, workingPath, displayGroup, msgLevel, printManagerAddr, httpPort);
                }
                catch (Exception e)
                {
                    ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Parses the whole configuration and hands back only the print manager address, or an
            /// empty string when the element is absent.
            /// </summary>
            public static void GetPrinterManagerAddress(out string printManagerAddr)
            {
                printManagerAddr = string.Empty;
                try
                {
                    int httpPort = -1;
                    string databaseType = string.Empty;
                    string connectionString = string.Empty;
                    string workingPath = string.Empty;
                    string displayGroup = string.Empty;
                    string msgLevel = string.Empty;
                    GetConfig(out databaseType, out connectionString, out workingPath, out displayGroup, out msgLevel, out printManagerAddr, out httpPort);
                }
                catch (Exception e)
                {
                    ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Calls the seven-value UpdateConfiguration overload with the given address, empty
            /// strings for the other text settings and -1 as the port.
            /// </summary>
            public static void UpdatePrinterManagerAddress(string printManagerAddr)
            {
                try
                {
                    int httpPort = -1;
                    string databaseType = string.Empty;
                    string connectionString = string.Empty;
                    string workingPath = string.Empty;
                    string displayGroup = string.Empty;
                    string msgLevel = string.Empty;
                    UpdateConfiguration(databaseType, connectionString, workingPath, displayGroup, msgLevel, printManagerAddr, httpPort);
                }
                catch (Exception e)
                {
                    ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Rewrites the five basic settings in the stored configuration. An empty or null
            /// argument leaves its element as it is, and the data is written back only if at least
            /// one argument was given. If the configuration does not exist yet, a new one is built
            /// from the arguments instead.
            /// </summary>
            public static void UpdateConfiguration(string databaseType, string connectionString, string workingPath, string displayGroup, string msgLevel)
            {
                // This flag stays false when every argument is empty or null, and in that case
                // WriteConfigData is never called.
                bool isChanged = false;

                try
                {
                    try
                    {
                        // The inner try exists only to catch the ArgumentException for a missing
                        // configuration. Every other exception goes to the outer catch.
                        string configData = ObroRio.Globals.GetConfigData();
                        if (string.IsNullOrEmpty(configData) == false)
                        {
                            // The configuration text is encoded as UTF-8 bytes so that
                            // XmlDocument.Load can read it from a stream.
                            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(configData)))
                            {
                                XmlDocument doc = new XmlDocument();
                                // With no resolver, loading does not fetch external resources such
                                // as DTDs or external entities that the configuration text may
                                // reference.
                                doc.XmlResolver = null;
                                doc.Load(stream);

                                // Each setting below follows the same pattern: skip it if empty,
                                // otherwise replace the text of the first element with that tag
                                // name anywhere in the document.
                                if (string.IsNullOrEmpty(databaseType) == false)
                                {
                                    XmlNodeList x = doc.GetElementsByTagName("database_type");
                                    // Only the first matching element is changed, and the element
                                    // must already exist in the file. The value is set as text,
                                    // so markup characters in it are escaped.
                                    x[0].InnerText = databaseType;
                                    isChanged = true;
                                }

                                if (string.IsNullOrEmpty(connectionString) == false)
                                {
                                    XmlNodeList x = doc.GetElementsByTagName("connection_string");
                                    x[0].InnerText = connectionString;
                                    isChanged = true;
                                }

                                if (string.IsNullOrEmpty(workingPath) == false)
                                {
                                    XmlNodeList x = doc.GetElementsByTagName("working_path");
                                    x[0].InnerText = workingPath;
                                    isChanged = true;
                                }

                                if (string.IsNullOrEmpty(displayGroup) == false)
                                {
                                    XmlNodeList x = doc.GetElementsByTagName("display_group");
                                    // The display group is stored in lower case using the current
                                    // culture, so "Sales" is written as "sales". The message level
                                    // is treated the same way.
                                    x[0].InnerText = displayGroup.ToLower();
                                    isChanged = true;
                                }

                                if (string.IsNullOrEmpty(msgLevel) == false)
                                {
                                    XmlNodeList x = doc.GetElementsByTagName("msg_level");
                                    x[0].InnerText = msgLevel.ToLower();
                                    isChanged = true;
                                }

                                // Saving only when something changed avoids rewriting identical
                                // configuration data.
                                if (isChanged == true)
                                {
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        // The whole document, with all edits applied, is
                                        // serialised to memory and handed to WriteConfigData as a
                                        // byte array.
                                        doc.Save(ms);

                                        ObroRio.Globals.WriteConfigData(ms.ToArray());
                                    }
                                }
                            }
                        }
                        else
                        {
                            throw new Exception("Error reading configuration file.");
                        }
                    }
                    catch (ArgumentException ae)
                    {
                        // The test is a case-insensitive regex search in the exception message,
                        // and its "." matches any character. Any ArgumentException raised inside
                        // the inner try whose message contains this text leads to a new
                        // configuration being built from the same five arguments.
                        if (Regex.IsMatch(ae.Message, @"Configuration file does not exist.", RegexOptions.IgnoreCase) == true)
                        {
                            // create a configuration file
                            buildConfigurationFile(databaseType, connectionString, workingPath, displayGroup, msgLevel);
                        }
                        else
                        {
                            // Any other ArgumentException is rethrown unchanged, so the outer
                            // catch logs it.
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    // This catch also logs failures raised while the new configuration is built,
                    // and the generic "Error reading configuration file." exception, which is not
                    // an ArgumentException.
                    ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }
        }
    }
}
