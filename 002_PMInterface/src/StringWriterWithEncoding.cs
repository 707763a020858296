/*
 * A StringWriter over a caller's StringBuilder that reports the encoding it was given. Writers
 * that read the Encoding property, such as XmlWriter for its declaration, therefore see that
 * encoding instead of StringWriter's default UTF-16.
 */
using System.Text;
using System.IO;

namespace PMInterface
{
    /// <summary>
    /// Stringwriter having encoding
    /// </summary>
    public class StringWriterWithEncoding : StringWriter
    {
        private readonly Encoding encoding;
        public StringWriterWithEncoding(StringBuilder builder, Encoding encoding)
            : base(builder)
        {
            this.encoding = encoding;
        }
        public override Encoding Encoding
        {
            get { return encoding; }
        }
    }
}
