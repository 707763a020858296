/*
 * Shared helpers for checking input, converting values and keeping the encrypted configuration
 * store. IsAlphaNumeric, IsNumeric, IsInteger and IsIPAddr check strings. ConvertDataType maps a
 * raw value to a requested type through _dataTypeDict and falls back to a per-type value when
 * conversion fails. GetConfigData and WriteConfigData work on one file under the common
 * application data folder, stored either as plain XML or as AES-CBC ciphertext; reading the plain
 * form replaces it with the encrypted form, and ED and DD supply the cipher. S1 and S1_Old fill a
 * shared 32-byte buffer and produce 24 bytes from it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace GallaVo.ObroRio
{
    internal static class Globals
    {
        /// <summary>
        /// String to indentify if the printer is Series 3
        /// </summary>
        public const string ZXP_SERIES_3 = "ZXP_SERIES_3";
        /// <summary>
        /// String to indentify if the printer is Series 7
        /// </summary>
        public const string ZXP_SERIES_7 = "ZXP_SERIES_7";
        /// <summary>
        /// String to indentify if the printer is Series 8
        /// </summary>
        public const string ZXP_SERIES_8 = "ZXP_SERIES_8";
        /// <summary>
        /// String to indentify if the printer is used in ZPL mode.
        /// </summary>
        public const string ZPL = "ZPL";
        /// <summary>
        /// check if the string is a combination of the alphabets or digits in both cases and there should not no spaces in the string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsAlphaNumeric(string str)
        {
            // Stays false for null or empty input and for any exception, so only a non-empty
            // string made entirely of Latin letters or digits returns true.
            bool flag = false;
            try
            {
                if (!string.IsNullOrEmpty(str))
                {
                    // Upper-casing first lets the single pattern [^A-Z0-9] also cover lower-case
                    // letters: "ab12" passes, while "ab 12" or "ab-12" fails because the space or
                    // hyphen matches.
                    str = str.ToUpper();
                    Regex objAlphaNumericPattern = new Regex("[^A-Z0-9]");
                    // The pattern looks for any disallowed character, so the result is the
                    // negation of a match.
                    flag = !objAlphaNumericPattern.IsMatch(str);
                }
            }
            catch
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// check if the string contains only digits
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNumeric(string str)
        {
            // Null or empty input gives false, so an empty string is never treated as a number.
            bool flag = false;
            try
            {
                if (!string.IsNullOrEmpty(str))
                {
                    Regex objNumericPattern = new Regex("[^0-9]");
                    // Only the characters 0-9 are allowed: "0123" is true, and "-1", "1.5" and "
                    // 7" are false. A twenty-digit string is still true because nothing is parsed.
                    flag = !objNumericPattern.IsMatch(str);
                }
            }
            catch
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// check if it is a integer
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsInteger(this object value)
        {
            bool result;

            // Takes the same _locker used by ConvertDataType, both ED overloads and DD, so calls
            // into these methods run one at a time.
            lock (_locker)
            {
                result = false;
                try
                {
                    // A database null gives false; a null reference throws in GetType, and the
                    // catch turns that into false.
                    if (value.GetType().Name != "DBNull")
                    {
                        int count;
                        // The value's text must parse as an Int32: 42 and "42" give true, while
                        // 12.5 and "3000000000" give false.
                        result = int.TryParse(value.ToString(), out count);
                    }
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Determines whether the string passed holds a valid IP Address.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static bool IsIPAddr(string arg)
        {
            if (Regex.IsMatch(arg, @"^\b((25[0-5]|2[0-4]\d|[01]\d\d|\d?\d)\.){3}(25[0-5]|2[0-4]\d|[01]\d\d|\d?\d)\b$"))
                return true;
            
            return false;
        }
        /// <summary>
        /// Converts a value to the given type, falling back to a default value for that type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="v"></param>
        /// <returns></returns>
        public static T ConvertDataType<T>(this object v)
        {
            // r holds the fallback returned when the value is a database null, fails to convert or
            // is an undefined enum value.
            object r;
            T result;
            lock (_locker)
            {
                r = null;

                // Only types listed in _dataTypeDict are handled; any other T throws
                // ArgumentException, which is outside the try and reaches the caller.
                if (_dataTypeDict.ContainsKey(typeof(T)))
                {
                    // Fallbacks are false for bool, an empty string for string, null for
                    // DateTime?, 99 for JOB_PROCESS_STATE, 1 for JOB_SOURCE and ORIENTATION, and
                    // default(T) otherwise, such as 0 for numbers or the zero value of the other
                    // enums.
                    switch (_dataTypeDict[typeof(T)])
                    {
                        //bool
                        case (int)DataType.BOOL: //bool
                            r = false;
                            break;
                        //string
                        case (int)DataType.STRING: //string
                            r = "";
                            break;
                        //DateTime
                        case (int)DataType.DATETIME: //DateTime
                            r = null;
                            break;
                        case (int)DataType.JOB_PROCESS_STATE:
                            r = 99;
                            break;
                        case (int)DataType.JOB_SOURCE:
                        case (int)DataType.ORIENTATION:
                            r = 1;
                            break;
                        default:
                            r = default(T);
                            break;
                    }

                    try
                    {
                        // A null v throws here and lands in the catch, so null also yields the
                        // fallback.
                        if (v.GetType().Name != "DBNull")
                        {
                            // Each numeric, bool, string and date case uses the matching Convert
                            // method. A failure such as "abc" to int or 70000 to short throws, and
                            // the catch returns the fallback, so ConvertDataType<int>("abc") gives
                            // 0.
                            switch (_dataTypeDict[typeof(T)])
                            {
                                case (int)DataType.INT16: //short
                                    v = Convert.ToInt16(v);
                                    break;
                                case (int)DataType.INT32: //int
                                    v = Convert.ToInt32(v);
                                    break;
                                case (int)DataType.INT64: //long
                                    v = Convert.ToInt64(v);
                                    break;
                                case (int)DataType.DOUBLE: //double
                                    v = Convert.ToDouble(v);
                                    break;
                                case (int)DataType.BOOL: //bool
                                    v = Convert.ToBoolean(v);
                                    break;
                                case (int)DataType.STRING: //string
                                    v = Convert.ToString(v);
                                    break;
                                case (int)DataType.DATETIME: //DateTime
                                    v = (DateTime?)Convert.ToDateTime(v);
                                    break;
                                case (int)DataType.UINT16: //ushort
                                    v = Convert.ToUInt16(v);
                                    break;
                                // Every enum type reaches this branch. The value is read as an
                                // Int32 and checked against the enum's defined values; an
                                // undefined number gets the fallback (99 for JOB_PROCESS_STATE),
                                // and text that is not numeric throws in Convert.ToInt32 and also
                                // ends in the fallback.
                                default:
                                    if (Enum.IsDefined(typeof(T), Convert.ToInt32(v)) == true)
                                    {
                                        // Parsing the text form case-insensitively turns the
                                        // number into the enum member, so 2 becomes the member
                                        // whose value is 2.
                                        v = Enum.Parse(typeof(T), v.ToString(), true);
                                    }
                                    else
                                    {
                                        v = r;
                                    }
                                    break;
                            }

                            result = (T)v;
                        }
                        else
                        {
                            result = (T)r;
                        }
                    }
                    catch (Exception)
                    {
                        result = (T)r;
                    }
                }
                else
                {
                    throw new ArgumentException("Unsupported data type");
                }
            }
            return result;
        }

        // configuration file is under program data, file name is
        // "configuration.xml" (plain) or "configuration.bin" (encrypted)
        private static readonly string _fname = string.Format(@"{0}\Fabrikam Labs\Enterprise\ZXP\Common\configuration", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString());
        /// <summary>
        /// Static initializers run in text order, so _fname must stay above _fn and _ef, which add
        /// the .xml and .bin extensions to it.
        /// </summary>
        private static readonly string _fn = string.Format(@"{0}.xml", _fname);
        private static readonly string _ef = string.Format(@"{0}.bin", _fname);

        /// <summary>
        /// One lock shared by IsInteger, ConvertDataType, both ED overloads and DD.
        /// </summary>
        static readonly object _locker = new object();

        /// <summary>
        /// The kinds of value ConvertDataType handles, one per type in _dataTypeDict.
        /// </summary>
        private enum DataType
        {
            INT16, INT32, INT64, DOUBLE, BOOL, STRING, DATETIME, JOB_DESTINATION, JOB_PROCESS_STATE, JOB_SOURCE,
            KMODE, EVENT_ACTION_TYPE, EVENT_CATEGORY, MAG_COERCIVITY, MAG_DATA_FORMAT, MAG_ENCODING_TYPE, MEDIA_TYPE,
            OPACITY, ORIENTATION, PRINT_TYPE, ROTATION, SHARPNESS, SIDE, QUEUE_SEQUENCE, ROLE, UINT16
        }

        /// <summary>
        /// Maps each supported T to its DataType value, which the switches in ConvertDataType
        /// branch on. Adding a type needs an entry here and a DataType member; if its fallback
        /// differs from default(T), it also needs a case in the first switch.
        /// </summary>
        private static readonly Dictionary<Type, int> _dataTypeDict = new Dictionary<Type, int>()
        {
            { typeof(Int16), (int) DataType.INT16 },
            { typeof(Int32), (int) DataType.INT32 },
            { typeof(Int64), (int) DataType.INT64 },
            { typeof(Double), (int) DataType.DOUBLE },
            { typeof(Boolean), (int) DataType.BOOL },
            { typeof(String), (int) DataType.STRING },
            { typeof(DateTime?), (int) DataType.DATETIME },
            { typeof(JOB_DESTINATION), (int) DataType.JOB_DESTINATION },
            { typeof(JOB_PROCESS_STATE), (int) DataType.JOB_PROCESS_STATE },
            { typeof(JOB_SOURCE), (int) DataType.JOB_SOURCE },
            { typeof(KMODE), (int) DataType.KMODE },
            { typeof(EVENT_ACTION_TYPE), (int) DataType.EVENT_ACTION_TYPE },
            { typeof(EVENT_CATEGORY), (int) DataType.EVENT_CATEGORY },
            { typeof(MAG_COERCIVITY), (int) DataType.MAG_COERCIVITY },
            { typeof(MAG_DATA_FORMAT), (int) DataType.MAG_DATA_FORMAT },
            { typeof(MAG_ENCODING_TYPE), (int) DataType.MAG_ENCODING_TYPE },
            { typeof(MEDIA_TYPE), (int) DataType.MEDIA_TYPE },
            { typeof(OPACITY), (int) DataType.OPACITY },
            { typeof(ORIENTATION), (int) DataType.ORIENTATION },
            { typeof(PRINT_TYPE), (int) DataType.PRINT_TYPE },
            { typeof(ROTATION), (int) DataType.ROTATION },
            { typeof(SHARPNESS), (int) DataType.SHARPNESS },
            { typeof(SIDE), (int) DataType.SIDE },
            { typeof(QUEUE_SEQUENCE), (int) DataType.QUEUE_SEQUENCE },
            { typeof(ROLE), (int) DataType.ROLE},
            { typeof(UInt16), (int) DataType.UINT16 }
        };

        /// <summary>
        /// Reads the configuration, converting a plain file to the encrypted one first.
        /// </summary>
        /// <returns></returns>
        public static string GetConfigData()
        {
            // The 32-byte key is built from static arrays in other classes, copied at offsets 0,
            // 12, 4 and 8. The rest is added only in the .bin branch below, giving the same layout
            // ED builds.
            byte[] key = new byte[32];
            Array.Copy(DRAVIREX.DALCard._a, key, DRAVIREX.DALCard._a.Length);
            Array.Copy(ZBRFW.BLLXML._b, 0, key, 12, ZBRFW.BLLXML._b.Length);
            Array.Copy(EVVIFEN.MELVARIO.Z8SDK._c, 0, key, 4, EVVIFEN.MELVARIO.Z8SDK._c.Length);
            Array.Copy(EVVIFEN.MELVARIO._d, 0, key, 8, EVVIFEN.MELVARIO._d.Length);
            byte[] data = null;

            // Having neither file is an error; when both exist, the .bin file is the one read.
            if (!File.Exists(_fn) && !File.Exists(_ef))
            {
                //file containing last configuration used by client
                //does not exist so we throw an exception.
                throw new ArgumentException("Configuration file does not exist.");
            }

            string decryptedData = String.Empty;

            // When only plain XML exists, it is read as text, encrypted with ED into the .bin file
            // and then deleted, so later reads and WriteConfigData use the encrypted form; the
            // text already read is returned.
            if (File.Exists(_fn) && !File.Exists(_ef)) //.xml exists but not .bin
            {
                //file we may need to convert...
                using (TextReader tr = new StreamReader(_fn))
                {
                    decryptedData = tr.ReadToEnd();
                }
                byte[] ui8 = Encoding.UTF8.GetBytes(decryptedData);
                byte[] e = null;
                Globals.ED(ui8, ref e);
                File.WriteAllBytes(_ef, e);
                File.Delete(_fn);
            }
            else if (File.Exists(_ef)) //.bin file exists so we decrypt
            {
                data = File.ReadAllBytes(_ef);
                // These copies at offsets 20, 28, 24 and 16 complete the same key ED uses, which
                // DD needs in order to reverse it.
                Array.Copy(DRAVIREX.DALCard._a, 0, key, 20, DRAVIREX.DALCard._a.Length);
                Array.Copy(ZBRFW.BLLXML._b, 0, key, 28, ZBRFW.BLLXML._b.Length);
                Array.Copy(EVVIFEN.MELVARIO.Z8SDK._c, 0, key, 24, EVVIFEN.MELVARIO.Z8SDK._c.Length);
                Array.Copy(EVVIFEN.MELVARIO._d, 0, key, 16, EVVIFEN.MELVARIO._d.Length);
                // DD returns an empty string if decryption fails, and that empty string passes
                // through the trimming below unchanged.
                decryptedData = DD(key, data);
            }

            int i = 0;
            // Anything before the first '<' is dropped so the result starts at the XML content:
            // "ab<cfg/>" gives i = 2 and becomes "<cfg/>". With no '<' (i = -1) or with '<' at
            // index 0, the text is kept as is.
            if ((i = decryptedData.IndexOf("<", 0)) > 0)
            {
                decryptedData = decryptedData.Remove(0, i);
            }

            return decryptedData;
        }
        /// <summary>
        /// Writes the configuration to the existing configuration file.
        /// </summary>
        /// <param name="data"></param>
        public static void WriteConfigData(byte[] data)
        {
            // This method never creates the file; one of the two forms must already exist.
            if (!File.Exists(_fn) && !File.Exists(_ef))
            {
                //file containing last configuration used by client
                //does not exist so we throw an exception.
                throw new ArgumentException("Configuration file does not exist.");
            }

            // The format follows what is on disk: plain bytes go to the .xml file only when no
            // .bin file exists. Otherwise the data is encrypted with the built-in key and
            // overwrites the .bin file.
            if (File.Exists(_fn) && !File.Exists(_ef))
            {
                File.WriteAllBytes(_fn, data);
            }
            else
            {
                byte[] encryptedData = null;
                Globals.ED(data, ref encryptedData);
                File.WriteAllBytes(_ef, encryptedData);
            }
        }
        /// <summary>
        /// encrypt data
        /// </summary>
        /// <param name="dataIn"></param>
        /// <param name="e"></param>
        private static void ED(byte[] dataIn, ref byte[] e)
        {
            try
            {
                lock (_locker)
                {
                    // Builds the same 32-byte key as GetConfigData from the same arrays and
                    // offsets, so the .bin file written here can be read back there.
                    byte[] key = new byte[32];
                    Array.Copy(DRAVIREX.DALCard._a, key, DRAVIREX.DALCard._a.Length);
                    Array.Copy(ZBRFW.BLLXML._b, 0, key, 12, ZBRFW.BLLXML._b.Length);
                    Array.Copy(EVVIFEN.MELVARIO.Z8SDK._c, 0, key, 4, EVVIFEN.MELVARIO.Z8SDK._c.Length);
                    Array.Copy(EVVIFEN.MELVARIO._d, 0, key, 8, EVVIFEN.MELVARIO._d.Length);

                    // Uses AES in CBC mode with the padded buffered cipher's default PKCS7
                    // padding. The ciphertext length is the input rounded up to the next multiple
                    // of 16, plus a full extra block when the input is already a multiple of 16.
                    var t = new Org.BouncyCastle.Crypto.Paddings.PaddedBufferedBlockCipher(new Org.BouncyCastle.Crypto.Modes.CbcBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine()));
                    // A fresh random IV of one block (16 bytes for AES) on each call means
                    // encrypting the same data twice gives different output.
                    byte[] iv = new byte[t.GetBlockSize()];
                    var rnd = new Org.BouncyCastle.Security.SecureRandom();
                    rnd.NextBytes(iv);
                    Array.Copy(DRAVIREX.DALCard._a, 0, key, 20, DRAVIREX.DALCard._a.Length);
                    Array.Copy(ZBRFW.BLLXML._b, 0, key, 28, ZBRFW.BLLXML._b.Length);
                    Array.Copy(EVVIFEN.MELVARIO.Z8SDK._c, 0, key, 24, EVVIFEN.MELVARIO.Z8SDK._c.Length);
                    Array.Copy(EVVIFEN.MELVARIO._d, 0, key, 16, EVVIFEN.MELVARIO._d.Length);
                    t.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), iv));
                    byte[] ct = t.DoFinal(dataIn);
                    // The output is the IV followed by the ciphertext, a layout DD relies on: 20
                    // bytes of input give 32 bytes of ciphertext and a 48-byte result.
                    e = new byte[ct.Length + iv.Length];
                    Array.Copy(iv, e, iv.Length);
                    Array.Copy(ct, 0, e, 16, ct.Length);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; e keeps the value it had on entry.
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
            }
        }
        /// <summary>
        /// encrypt data
        /// </summary>
        /// <param name="key"></param>
        /// <param name="dataIn"></param>
        /// <param name="e"></param>
        public static void ED(byte[] key, byte[] dataIn, ref byte[] e)
        {
            using (ICryptoTransform ctRijndaelEncryptor = null)
            {
                try
                {
                    lock (_locker)
                    {
                        // Same cipher, IV and output layout as the key-building ED, but with the
                        // caller's key, which must be 16, 24 or 32 bytes for AES; other lengths
                        // fail in Init and are only logged.
                        var t = new Org.BouncyCastle.Crypto.Paddings.PaddedBufferedBlockCipher(new Org.BouncyCastle.Crypto.Modes.CbcBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine()));
                        byte[] iv = new byte[t.GetBlockSize()];
                        var rnd = new Org.BouncyCastle.Security.SecureRandom();
                        rnd.NextBytes(iv);
                        t.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), iv));
                        byte[] ct = t.DoFinal(dataIn);
                        e = new byte[ct.Length + iv.Length];
                        Array.Copy(iv, e, iv.Length);
                        Array.Copy(ct, 0, e, 16, ct.Length);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
            }
        }
        /// <summary>
        /// decrypt data
        /// </summary>
        /// <param name="key"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string DD(byte[] key, byte[] id)
        {
            // Empty is returned when anything fails, so a caller cannot tell an empty plaintext
            // from an error without the log.
            string data = String.Empty;
            try
            {
                lock (_locker)
                {
                    var t = new Org.BouncyCastle.Crypto.Paddings.PaddedBufferedBlockCipher(new Org.BouncyCastle.Crypto.Modes.CbcBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine()));
                    byte[] iv = new byte[t.GetBlockSize()];
                    // The first 16 bytes of the input are the IV written by ED, and the remainder
                    // is the ciphertext; input shorter than 16 bytes throws and yields an empty
                    // string.
                    Array.Copy(id, iv, iv.Length);
                    t.Init(false, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), iv));
                    byte[] ct = new byte[id.Length - 16];
                    Array.Copy(id, 16, ct, 0, ct.Length);
                    // DoFinal strips the padding. A wrong key or damaged data usually fails the
                    // padding check, which is logged and leaves the empty string.
                    data = Encoding.UTF8.GetString(t.DoFinal(ct));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
            }
            return data;
        }

        /// <summary>
        /// Produces a derived byte sequence using the framework's SHA1 implementation.
        /// </summary>
        public static byte[] S1_Old()
        {
            // Replaces the shared static buffer on each call: bytes 0-7 come from q, 8-15 from g
            // starting at its index 1, 16-23 from l starting at index 3, and 24-29 from t starting
            // at index 2, with 30-31 left zero. The buffer keeps this content after return.
            EVVIFEN.MELVARIO.ZPLSDK._ = new byte[32];
            Array.Copy(EVVIFEN.MELVARIO.q, EVVIFEN.MELVARIO.ZPLSDK._, 8);
            Array.Copy(DRAVIREX.DALMedia.t, 2, EVVIFEN.MELVARIO.ZPLSDK._, 24, 6);
            Array.Copy(EVVIFEN.MELVARIO.Z8SDK.g, 1, EVVIFEN.MELVARIO.ZPLSDK._, 8, 8);
            Array.Copy(DRAVIREX.DALCard.l, 3, EVVIFEN.MELVARIO.ZPLSDK._, 16, 8);
            // The result is 24 bytes, and only bytes 2-21 are written below, so bytes 0, 1, 22 and
            // 23 stay zero.
            byte[] output = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            var _s1 = System.Security.Cryptography.SHA1.Create();
            _s1.TransformBlock(EVVIFEN.MELVARIO.ZPLSDK._, 3, 20, output, 2);
            _s1.Clear();
            return output;
        }

        /// <summary>
        /// Builds the same buffer as S1_Old, then hashes its 20 bytes at indices 3-22 with SHA-1
        /// and writes the 20-byte digest into output at offset 2, leaving bytes 0, 1, 22 and 23
        /// zero.
        /// </summary>
        public static byte[] S1()
        {
            EVVIFEN.MELVARIO.ZPLSDK._ = new byte[32];
            Array.Copy(EVVIFEN.MELVARIO.q, EVVIFEN.MELVARIO.ZPLSDK._, 8);
            Array.Copy(DRAVIREX.DALMedia.t, 2, EVVIFEN.MELVARIO.ZPLSDK._, 24, 6);
            Array.Copy(EVVIFEN.MELVARIO.Z8SDK.g, 1, EVVIFEN.MELVARIO.ZPLSDK._, 8, 8);
            Array.Copy(DRAVIREX.DALCard.l, 3, EVVIFEN.MELVARIO.ZPLSDK._, 16, 8);
            byte[] output = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            Org.BouncyCastle.Crypto.Digests.Sha1Digest _s1 = new Org.BouncyCastle.Crypto.Digests.Sha1Digest();
            _s1.BlockUpdate(EVVIFEN.MELVARIO.ZPLSDK._, 3, 20);
            _s1.DoFinal(output, 2);

            return output;
        }
    }
}
