/*
 * Registers an assembly resolver that loads missing assemblies from resources embedded in the
 * executing assembly. Init uses double-checked locking on syncRoot, so repeated or concurrent
 * calls add the handler only once. The handler maps the requested name to a resource, and
 * streamToBytes reads that resource into bytes for Assembly.Load.
 */
using System;
using System.Linq;
using log4net.Config;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GallaVo.ObroRio
{
    public static class InitLogger
    {
        static object instance = null;
        static readonly object syncRoot = new object();
        public static void Init()
        {
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new object();

                        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    }
                }
            }
        }
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Takes the simple name before the first comma and adds ".dll", so "log4net,
            // Version=..." becomes "log4net.dll".
            string assemblyName = args.Name.Split(',')[0] + ".dll";

            Assembly assem = Assembly.GetExecutingAssembly();

            String[] names = assem.GetManifestResourceNames();
            foreach (String n in names)
            {
                // The name acts as a case-insensitive pattern, so the first resource containing it
                // wins. With no match the bare name is kept, the stream is null and null is
                // returned.
                if (Regex.IsMatch(n, assemblyName, RegexOptions.IgnoreCase))
                {
                    assemblyName = n;
                    break;
                }
            }

            try
            {
                using (Stream stream = assem.GetManifestResourceStream(assemblyName))
                {
                    return stream != null ? Assembly.Load(streamToBytes(stream)) : null;
                }
            }
            catch (Exception ex)
            {
                string.Format("ObroRio:InitLogger:CurrentDomain_AssemblyResolve - Error dynamically loading dll:{0}, Exception: {1}", args.Name, ex.ToString());
            }
            return null;
        }

        private static byte[] streamToBytes(Stream s)
        {
            byte[] assemblyData = null;
            // A seekable stream's length presizes the buffer; reading continues in 4096-byte
            // chunks until Read returns 0.
            int len = (s.CanSeek) ? (int)s.Length : 0;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(len))
            {
                int read = 0;
                byte[] buffer = new byte[4096];
                do
                {
                    read = s.Read(buffer, 0, buffer.Length);
                    ms.Write(buffer, 0, read);
                }
                while (read != 0);

                assemblyData = new byte[ms.Length];
                Array.Copy(ms.ToArray(), assemblyData, ms.Length);
            }

            return assemblyData;
        }

    }
}
