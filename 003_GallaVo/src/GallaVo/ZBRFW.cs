/*
 * Manages files on disk: XML and ZPL templates under the template folder, and BMP images under the
 * data folder. Every file name goes through fileInFolder, which joins folder, name and extension
 * and rejects any name whose resolved path falls outside that folder. Delete methods throw when
 * the file is missing but only log when the file survives deletion. Image reads return null for a
 * missing file, while image writes refuse to replace an existing one. Directory helpers create or
 * probe the data, XML and template folders, and GetWorkingPath reads the working path from the
 * configuration XML.
 */
using System;
using System.IO;
using System.Xml;
using GallaVo.ObroRio;




namespace GallaVo
{
    public partial class ZBRFW 
    {
        public partial class ZBRFile
        {
            /// <summary>
            /// Deletes name + ".xml" from the template folder. A missing file raises
            /// FileNotFoundException, which the catch below logs with the name and rethrows.
            /// </summary>
            public void DeleteTemplate(string name)
            {
                try
                {
                    string filename = fileInFolder(_tmplPath, name, ".xml");
                    if (File.Exists(filename))
                    {
                        // Delete the file.
                        File.Delete(filename);

                        // If the file still exists, log an error.
                        if (File.Exists(filename))
                        {
                            // This is only logged, not thrown, so the caller sees a normal return
                            // even though the file is still present.
                            string msg = String.Format("ZPXPFile:DeleteTemplate - Failed to delete file: {0}",filename);
                            Logger.WriteToLog(msg, Logger.LogLevel.Error);
                        }
                    }
                    else
                    {
                        // Thrown inside the try so that it passes through the same log-and-rethrow
                        // path as I/O failures.
                        throw new FileNotFoundException();
                    }
                }
                catch (Exception ex)
                {
                    // The message uses the name rather than the resolved path, because the path is
                    // never computed when fileInFolder itself throws.
                    string msg = String.Format("ZPXPFile:DeleteTemplate - name:{0}, Exception: {1}", name, ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Same flow as DeleteTemplate, but for name + ".zpl" in the same template folder. The
            /// two extensions are separate files, so deleting one leaves the other in place.
            /// </summary>
            public void DeleteZplTemplate(string name)
            { 
                try
                {
                    string filename = fileInFolder(_tmplPath, name, ".zpl");
                    if (File.Exists(filename))
                    {
                        // Delete the file.
                        File.Delete(filename);

                        // If the file still exists, log an error.
                        if (File.Exists(filename))
                        {
                            string msg = String.Format("ZPXPFile:DeleteZPLTemplate - Failed to delete file: {0}", filename);
                            Logger.WriteToLog(msg, Logger.LogLevel.Error);
                        }
                    }
                    else
                    {
                        throw new FileNotFoundException();
                    }
                }
                catch (Exception ex)
                {
                    string msg = String.Format("ZPXPFile:DeleteZPLTemplate - name:{0}, Exception: {1}", name, ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// The existence check is what keeps an image from being replaced. Without it,
            /// fileWriteBinary would truncate the existing file, because it opens with
            /// FileMode.Create.
            /// </summary>
            public void WriteImage(string name, byte[] data)
            {
                try
                {
                    // Get the target file.
                    string filename = fileInFolder(_dataPath, name, ".bmp");

                    // If the file already exists, raise an exception.
                    if (File.Exists(filename))
                    {
                        string msg = String.Format("Image {0} already exists.", name);
                        throw new IOException(msg);
                    }

                    // Write the file.
                    fileWriteBinary(filename, data);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Returns null rather than throwing when name + ".bmp" does not exist, because
            /// fileReadBinary returns null for a missing file. The byte count it reports is
            /// discarded.
            /// </summary>
            public byte[] ReadImage(string name)
            {
                byte[] data = null;

                try
                {
                    // Get the target file.
                    string filename = fileInFolder(_dataPath, name, ".bmp");

                    // Read the file.
                    int bytesRead = 0;
                    data = fileReadBinary(filename, out bytesRead);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return data;
            }

            public void DeleteImage(string name)
            {
                try
                {
                    string filename = fileInFolder(_dataPath, name, ".bmp");
                    if (File.Exists(filename))
                    {
                        // Delete the file.
                        File.Delete(filename);

                        // If the file still exists, log an error.
                        if (File.Exists(filename))
                        {
                            string msg = String.Format("ZPXPFile:DeleteImage - Failed to delete image: {0}", filename);
                            Logger.WriteToLog(msg, Logger.LogLevel.Error);
                        }
                    }
                    else
                    {
                        throw new FileNotFoundException();
                    }
                }
                catch (Exception ex)
                {
                    string msg = String.Format("ZPXPFile:DeleteImage - name:{0}, Exception: {1}", name, ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Collects the names, with their .bmp extension, of every bitmap in the data folder
            /// that isTemplateImage accepts. It returns an empty array when none match.
            /// </summary>
            public string[] GetAllTemplateImageNames()
            {
                string[] names = null;

                try
                {
                    DirectoryInfo dataDir = new DirectoryInfo(_dataPath);
                    FileInfo[] bmpFiles = dataDir.GetFiles("*.bmp");
                    // The array is sized for the case where every bitmap matches, then trimmed to
                    // the number actually stored, so no null slots remain. For example, 5 bitmaps
                    // with 3 accepted gives an array of length 3.
                    names = new string[bmpFiles.Length];
                    int index = 0;

                    foreach (FileInfo file in bmpFiles)
                    {
                        if (isTemplateImage(file.Name))
                        {
                            names[index++] = file.Name;
                        }
                    }
                    Array.Resize(ref names, index);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                return names;
            }

            /// <summary>
            /// Rejects only empty names and names of the form img_&lt;int&gt;_&lt;int&gt;. Any
            /// other name counts as a template image.
            /// </summary>
            private bool isTemplateImage(string imageName)
            {
                bool isImage = false;
                if (!string.IsNullOrEmpty(imageName))
                {
                    // Remove file extension
                    imageName = Path.ChangeExtension(imageName, null);
                    // Traced examples: "logo.bmp" becomes "logo", does not start with img_, and is
                    // accepted. "img_2_5.bmp" splits into img, 2 and 5, both numeric, so it is
                    // rejected. "img_logo.bmp" has two parts and is accepted. "img_2_x" fails the
                    // second parse and is accepted.
                    if (imageName.StartsWith("img_"))
                    {
                        // Check if image name conforms to those created from stock image on a page (queueName_page#_stockImg#)
                        int dummy = 0;
                        string[] nameParts = imageName.Split('_');
                        if ((nameParts.Length != 3) || !int.TryParse(nameParts[1], out dummy) || !int.TryParse(nameParts[2], out dummy))
                            isImage = true;
                    }
                    else
                        isImage = true;
                }
                return isImage;
            }

            /// <summary>
            /// Builds folder + separator + name + extension, resolves both that path and the folder
            /// to full paths, and requires the file's full path to begin with the folder's. A name
            /// containing ".." that climbs out of the folder therefore throws ArgumentException.
            /// </summary>
            private static string fileInFolder(string folder, string name, string extension)
            {
                string filename = String.Format("{0}{3}{1}{2}", folder, name, extension, Path.DirectorySeparatorChar);
                // A trailing separator is forced onto the folder path. Without it, a sibling
                // folder sharing the prefix, such as "data2" beside "data", would pass the
                // StartsWith check.
                string baseFull = Path.GetFullPath(folder + Path.DirectorySeparatorChar);
                if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    baseFull += Path.DirectorySeparatorChar;
                string fullName = Path.GetFullPath(filename);
                // Case is ignored, so a folder path that differs only in letter case still
                // matches.
                if (!fullName.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException(String.Format("Invalid name: {0}", name));
                // The unresolved path is returned rather than fullName. It still refers to the
                // location that was checked, because file calls and GetFullPath resolve relative
                // paths against the same current directory.
                return filename;
            }

            /// <summary>
            /// For a missing file, sets bytesRead to 0 and returns null. Otherwise it sizes the
            /// buffer from the file's length and reads that many bytes.
            /// </summary>
            private byte[] fileReadBinary(string filename, out int bytesRead)
            {
                bytesRead = 0;
                if (!File.Exists(filename))
                {
                    return null;
                }

                FileInfo fi = new FileInfo(filename);

                bytesRead = (int)fi.Length;
                byte[] buffer = new byte[bytesRead];

                try
                {
                    using (BinaryReader r = new BinaryReader(File.OpenRead(filename)))
                    {
                        // ReadBytes returns its own array, which replaces the preallocated buffer.
                        // That array can be shorter than bytesRead if the file shrank after its
                        // length was taken.
                        buffer = r.ReadBytes(bytesRead);
                    }
                }
                catch (System.Exception ex)
                {
                    bytesRead = 0;
                    buffer = null;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                return buffer;
            }

            private void fileWriteBinary(string filename, byte[] data) 
            { 
                try
                {
                    // FileMode.Create truncates an existing file or creates a new one, so any
                    // caller that must not overwrite has to check first, as WriteImage does.
                    using (BinaryWriter w = new BinaryWriter(File.Open(filename, FileMode.Create, FileAccess.Write)))
                    {
                        w.Write(data);
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Directory.CreateDirectory also creates any missing parent folders, and does nothing
            /// if the folder already exists.
            /// </summary>
            public void CreateDataDirectory()
            { 
                try
                {
                    Directory.CreateDirectory(this._dataPath);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Any exception while probing, such as one from an invalid path, is swallowed and
            /// reported as false.
            /// </summary>
            public bool DataDirectoryExists()
            {
                bool exists = false;
                try
                {
                     exists = Directory.Exists(this._dataPath);
                }
                catch               
                {
                    exists = false;
                }
                return exists;
            }
            public void CreateXMLDirectory()
            { 
                try
                {
                    Directory.CreateDirectory(this._xmlPath);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            public bool XMLDirectoryExists()
            {
                bool exists = false;
                try
                {
                    exists = Directory.Exists(this._xmlPath);
                }
                catch
                {
                    exists = false;
                }
                return exists;
            }

            /// <summary>
            /// Private counterpart of the public data and XML folder checks, for the template
            /// folder. Failures while probing yield false.
            /// </summary>
            private bool templateDirectoryExists()
            {
                bool exists = false;
                try
                {
                    exists = Directory.Exists(_tmplPath);
                }
                catch
                {
                    exists = false;
                }
                return exists;
            }

            private void createTemplateDirectory()
            {
                try
                {
                    Directory.CreateDirectory(_tmplPath);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Returns the text of a working_path element from the configuration XML, or an empty
            /// string if no such element exists. An empty or null configuration is treated as an
            /// error, logged and thrown.
            /// </summary>
            public string GetWorkingPath()
            {
                string workingPath = "";
                try
                {
                    string strXML = Globals.GetConfigData();

                    if (!string.IsNullOrEmpty(strXML))
                    {
                        using (StringReader sr = new StringReader(strXML))
                        {
                            using (XmlReader xr = XmlReader.Create(sr))
                            {
                                // Parse the configuration and get the working path.
                                while (xr.Read())
                                {
                                    if (xr.NodeType == XmlNodeType.Element)
                                    {
                                        // Element names are matched exactly, including case. If
                                        // working_path appears more than once, a later value
                                        // overwrites an earlier one.
                                        switch (xr.Name)
                                        {
                                            case "working_path":
                                                workingPath = xr.ReadElementContentAsString();
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Error reading configuration file.");
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return workingPath;
            }

            /// <summary>
            /// Read-only property exposing the data folder where image files are written, read and
            /// deleted.
            /// </summary>
            public string GetDataDirectory
            {
                get { return _dataPath; }
            }
        }
    }
}
