using System.IO;
using System.Collections;

namespace InterfaceManager {

    /// <summary>
    /// Compares two FileInfo objects
    /// </summary>
    /// <remarks>Implements the IComparer interface</remarks>
    public class FileComparer : IComparer {
        /// <summary>
        /// Available Enumerations to determine how to sort the files.  
        /// </summary>
        public enum COMPARE_BY {Name, LastWriteTime, CreationTime, LastAccessTime, FileSize};
        /// <summary>
        /// Defaults to zero, which is COMPARE_BY.Name, when the default constructor is used.
        /// </summary>
        private int _compareBy;

        /// <summary>
        /// Default Constructor 
        /// </summary>
        public FileComparer()
        {}

        /// <summary>
        /// Provide the method to determine how to compare the files
        /// </summary>
        /// <param name="compareBy">A valid COMPARE_BY enumeration</param>
        public FileComparer(COMPARE_BY compareBy)
        { _compareBy = (int)compareBy; }

        /// <summary>
        /// Implements the IComparer.Compare function.  Compares x to y.
        /// </summary>
        /// <param name="x">First object</param>
        /// <param name="y">Second object</param>
        /// <returns>A negative value if x is less than y, 0 if x and y are equal and a positive value if x is greater than y.</returns>
        int IComparer.Compare(object x, object y) {
            // Each object is turned into a path with ToString, so the list must hold path strings
            // or objects whose text is a path.
            int result = 0;
            // Get the FileInfo's for the objects
            FileInfo xInfo = new FileInfo(x.ToString()); 
            FileInfo yInfo = new FileInfo(y.ToString());

            // Determine how to compare the files based on the _compareBy value
            switch(_compareBy) {
                case (int)FileComparer.COMPARE_BY.LastWriteTime:
                    result = System.DateTime.Compare(xInfo.LastWriteTime, yInfo.LastWriteTime);
                    break;
                case (int)FileComparer.COMPARE_BY.CreationTime:
                    result = System.DateTime.Compare(xInfo.CreationTime, yInfo.CreationTime);
                    break;
                case (int)FileComparer.COMPARE_BY.LastAccessTime:
                    result = System.DateTime.Compare(xInfo.LastAccessTime, yInfo.LastAccessTime);
                    break;
                case (int)FileComparer.COMPARE_BY.FileSize:
                    result = xInfo.Length.CompareTo(yInfo.Length);
                    break;
                default:
                    // Name sort is shorter names first, then case-insensitive text only for equal
                    // lengths, so "b.txt" sorts before "aa.txt".
                    if(xInfo.Name.Length == yInfo.Name.Length) {
                        result = (new CaseInsensitiveComparer()).Compare(xInfo.Name, yInfo.Name);
                    } else {
                        // Length difference gives the sign; for lengths 5 and 6 the result is -1.
                        result = System.Convert.ToInt32(xInfo.Name.Length - yInfo.Name.Length);
                    }
                    break;
            }
            return result;
        }
    }
}
