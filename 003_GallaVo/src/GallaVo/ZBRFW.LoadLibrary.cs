/*
 * Resolves assemblies the runtime cannot find by loading them from resources embedded in the
 * executing assembly. Constructing a loadLibrary subscribes the static handler to the current
 * AppDomain's AssemblyResolve event. Each time the event fires, the handler takes the simple name
 * from the requested name and picks the first manifest resource whose name matches it. It then
 * reads that resource stream into a byte array with streamToBytes and loads the assembly from
 * those bytes. It returns null when no stream is found or loading throws, and the runtime then
 * treats the assembly as unresolved.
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
        internal class loadLibrary
        {
            /// <summary>
            /// Each construction adds another subscription of the same static handler, so creating
            /// several instances makes it run several times per failed load.
            /// </summary>
            public loadLibrary()
            {
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            }

            private static Assembly CurrentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
            {
                string dllName = args.Name.Split(',')[0] + ".dll";
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                string[] dlls = executingAssembly.GetManifestResourceNames();
                foreach (string dll in dlls)
                {
                    // The name is used as a pattern, not a literal. The match is unanchored and
                    // ignores case, so a resource named with a namespace prefix such as
                    // "GallaVo.Foo.dll" is found. The dot also matches any character.
                    if (Regex.IsMatch(dll, dllName, RegexOptions.IgnoreCase))
                    {
                        // If no resource matches, dllName stays as "Foo.dll" and is then looked up
                        // as an exact resource name.
                        dllName = dll;
                        break;
                    }
                }

                Assembly embeddedAssembly = null;
                try
                {
                    using (Stream stream = executingAssembly.GetManifestResourceStream(dllName))
                        embeddedAssembly = (stream != null) ? Assembly.Load(streamToBytes(stream)) : null;
                }
                catch (Exception e)
                {
                    string msg = string.Format("CurrentDomain_AssemblyResolve - Error dynamically loading dll:{0}, Exception: {1}", dllName, e.ToString());
                }

                return embeddedAssembly;
            }

            private static byte[] streamToBytes(Stream s)
            {
                byte[] bytes = null;
                // A seekable stream's length presizes the MemoryStream so it does not have to
                // grow. Otherwise the capacity starts at 0.
                int chunkSize = (s.CanSeek == true) ? (int)s.Length : 0;
                using (MemoryStream memStream = new MemoryStream(chunkSize))
                {
                    int bytesRead = 0;
                    byte[] buffer = new byte[4096];
                    do
                    {
                        // Read returns 0 only at end of stream. The final zero-length Write adds
                        // nothing.
                        bytesRead = s.Read(buffer, 0, buffer.Length);
                        memStream.Write(buffer, 0, bytesRead);
                    } while (bytesRead != 0);

                    // The copy is exactly Length bytes, which excludes any unused capacity.
                    bytes = new byte[memStream.Length];
                    Array.Copy(memStream.ToArray(), bytes, memStream.Length);
                }

                return bytes;
            }
        }
    }
}
