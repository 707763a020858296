/*
 * Keeps the printer framework's files under a working path taken from GetWorkingPath. The
 * constructor derives the templates, data and xml folders and creates only the templates folder if
 * it is absent. Job data is kept as one file per action ID and reference, and the extension
 * chooses between the two kinds. The public write, read and delete pairs pass their extension to
 * private helpers. Those helpers build the name with jobDataFile, then do the file work. Each
 * helper logs a failure with the action ID and reference and rethrows, so callers still receive
 * the original exception.
 */
using System;
using System.IO;
using GallaVo.ObroRio;

namespace GallaVo
{
    public partial class ZBRFW
    {
        public partial class ZBRFile
        {
            // Folders under the configured working path: templates (.xml, .zpl), data (images and
            // job data), xml.
            private string _tmplPath;
            private string _dataPath;
            private string _xmlPath;

            public ZBRFile()
            {
                try
                {
                    string workingPath = GetWorkingPath();
                    // The data and xml paths are only set here. Nothing in the constructor creates
                    // those folders.
                    _tmplPath = Path.Combine(workingPath, "templates");
                    _dataPath = Path.Combine(workingPath, "data");
                    _xmlPath = Path.Combine(workingPath, "xml");

                    if (!templateDirectoryExists())
                    {
                        createTemplateDirectory();
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    // A bare throw rethrows the exception with its original stack trace after
                    // logging, so a failed setup still stops construction.
                    throw;
                }
            }

            // Job data is stored one file per action ID and reference in the data folder:
            // "<zpsActionID>_<reference>.dat" for the BLOB data of the printer models,
            // "<zpsActionID>_<reference>.zpl" for ZPL jobs.
            public void WriteData(int zpsActionID, short reference, byte[] data)
            {
                writeJobData(zpsActionID, reference, ".dat", data);
            }

            public void WriteZplData(int zpsActionID, short reference, byte[] data)
            {
                writeJobData(zpsActionID, reference, ".zpl", data);
            }

            /// <summary>
            /// Returns null with bytesRead 0 when no data was stored for this reference.
            /// </summary>
            public byte[] ReadData(int zpsActionID, short reference, out int bytesRead)
            {
                return readJobData(zpsActionID, reference, ".dat", out bytesRead);
            }

            public byte[] ReadZplData(int zpsActionID, short reference, out int bytesRead)
            {
                return readJobData(zpsActionID, reference, ".zpl", out bytesRead);
            }

            public void DeleteData(int zpsActionID, short reference)
            {
                deleteJobData(zpsActionID, reference, ".dat");
            }

            public void DeleteZPLData(int zpsActionID, short reference)
            {
                deleteJobData(zpsActionID, reference, ".zpl");
            }

            private string jobDataFile(int zpsActionID, short reference, string extension)
            {
                // For action 42, reference 3 and ".zpl", the base name passed to fileInFolder is
                // "42_3", placed in the data folder.
                return fileInFolder(_dataPath, String.Format("{0}_{1}", zpsActionID, reference), extension);
            }

            private void writeJobData(int zpsActionID, short reference, string extension, byte[] data)
            {
                try
                {
                    fileWriteBinary(jobDataFile(zpsActionID, reference, extension), data);
                }
                catch (System.Exception ex)
                {
                    string msg = String.Format("ZPXPFile:WriteData - zpsActionID:{0}, reference:{1}, Exception: {2}", zpsActionID, reference, ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }
            }

            private byte[] readJobData(int zpsActionID, short reference, string extension, out int bytesRead)
            {
                try
                {
                    // An exception propagates without a value, so callers see either the read
                    // result or the rethrown exception.
                    return fileReadBinary(jobDataFile(zpsActionID, reference, extension), out bytesRead);
                }
                catch (System.Exception ex)
                {
                    string msg = String.Format("ZPXPFile:ReadData - zpsActionID:{0}, reference:{1}, Exception: {2}", zpsActionID, reference, ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }
            }

            private void deleteJobData(int zpsActionID, short reference, string extension)
            {
                try
                {
                    string filename = jobDataFile(zpsActionID, reference, extension);
                    // Deleting data that was never stored is treated as an error. The
                    // FileNotFoundException is caught below, logged and rethrown to the caller.
                    if (!File.Exists(filename))
                    {
                        throw new FileNotFoundException();
                    }

                    File.Delete(filename);
                    // When the file still exists after Delete returns, this is only logged. The
                    // method returns normally and the caller is not told.
                    if (File.Exists(filename))
                    {
                        string msg = String.Format("ZPXPFile:DeleteData - Failed to delete file: {0}", filename);
                        Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    }
                }
                catch (Exception ex)
                {
                    string msg = String.Format("ZPXPFile:DeleteData - zpsActionID:{0}, reference:{1}, Exception: {2}", zpsActionID, reference, ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }
            }
        }
    }
}
