/*
 * Exception for XML serialization failures whose Message appends the position of the failure.
 * Position comes from an inner XmlException (its LineNumber, LinePosition and SourceUri) when
 * there is one, otherwise from the fields set by the position constructor or the internal setters.
 * Line and position are appended only when the line number is positive, and the file name only
 * when it is non-empty.
 */
using System;
using System.Xml;

namespace Galbenia.Serialization.Xml {
    public class XmlSerializerException : Exception {

        internal XmlSerializerException(string message)
            : base(message) {
        }

        internal XmlSerializerException(string message, int lineNumber, int linePosition, string filename)
            : base(message) {
            this.lineNumber = lineNumber;
            this.linePosition = linePosition;
            this.filename = filename;
        }

        /// <summary>
        /// innerException must not be null, since its Message is read to become this exception's
        /// message.
        /// </summary>
        internal XmlSerializerException(Exception innerException)
            : base(innerException.Message, innerException) {
        }

        internal XmlSerializerException(string message, Exception innerException)
            : base(message, innerException) {
        }

        public override string Message {
            get {
                XmlException ex = InnerException as XmlException;
                if (ex != null) {
                    // An inner XmlException takes precedence, so any position stored in this
                    // exception's own fields is ignored in that case.
                    return base.Message + FormatLineInfo(ex.LineNumber, ex.LinePosition, ex.SourceUri);
                }

                return base.Message + FormatLineInfo(lineNumber, linePosition, filename);
            }
        }

        private static string FormatLineInfo(int lineNumber, int linePosition, string filename) {
            // With lineNumber 0 this returns null, and concatenating null leaves base.Message
            // unchanged.
            if (lineNumber > 0) {
                string answer = string.Format("，在行 {0}，位置 {1}", lineNumber, linePosition);
                if (!string.IsNullOrEmpty(filename)) {
                    answer = string.Format("{0}, 文件“{1}”", answer, filename);
                }

                return answer;
            }
            return null;
        }

        private int lineNumber;

        public int LineNumber {
            get { return lineNumber; }
            internal set { lineNumber = value; }
        }

        private int linePosition;

        public int LinePosition {
            get { return linePosition; }
            internal set { linePosition = value; }
        }

        private string filename;

        public string Filename {
            get { return filename; }
            internal set { filename = value; }
        }
    }
}
