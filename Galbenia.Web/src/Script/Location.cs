namespace Galbenia.Web.Script {
	/// <summary>
	/// Describes the location of a token in an XML document.
	/// </summary>
	public class Location {
		string filename;
		string elementName;
	    /// <summary>
	    /// -1 is only the field default, because the constructor always assigns both values.
	    /// </summary>
	    int lineNumber = -1;
		int linePosition = -1;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="filename">文件名，可以为 null</param>
		/// <param name="elementName">标签名，可以为 null</param>
		/// <param name="lineNumber">行号</param>
		/// <param name="linePosition">行中位置</param>
		public Location(string filename, string elementName, int lineNumber, int linePosition) {
			this.filename = filename;
			this.elementName = elementName;
			this.lineNumber = lineNumber;
			this.linePosition = linePosition;
		}

		/// <summary>
		/// The name of the file which contains the token. This maybe null.
		/// </summary>
		public string Filename {
			get { return filename; }
		}

		/// <summary>
		/// The name of the element which contains the token. This maybe null.
		/// </summary>
		public string ElementName {
			get { return elementName; }
		}

		/// <summary>
		/// The line number of the token, this is the 1 based index.
		/// </summary>
		public int LineNumber {
			get { return lineNumber; }
		}

		/// <summary>
		/// The character position in the line of the token, this is the 1 based index.
		/// </summary>
		public int LinePosition {
			get { return linePosition; }
		}

        /// <summary>
        /// For example, line 3 at position 7 gives "行 3，位置 7".
        /// </summary>
        public string LineInfo {
            get { return "行 " + lineNumber + "，位置 " + linePosition; }
        }

        public string ElementInfo {
            // A null elementName renders as "<>", because string concatenation treats null as
            // empty.
            get { return LineInfo + "，标签<" + elementName + ">"; }
        }

		public string FileInfo {
			get { return "在“" + filename + "”"; }
		}

		/// <summary>
		///  Returns a string similar to "In 'file name', near/at ..." reporting on where
		///  this location is.
		/// </summary>
		public override string ToString() {
            return FileInfo + "，" + ElementInfo;
		}
	}
}
