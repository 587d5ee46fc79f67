/*
 * Carries an uploaded Excel file with its cache id and type number; the file must not be empty.
 */
using System.Web;
using Galbenia.Serialization.Xml;
using Galbenia.Web.Validation.Validators;

namespace D9.ImportOCX.Model
{
    public class ExcelFileInfo
    {
        public string ImportCacheId { get; set; }

        public int ExcelType { get; set; }

        [NotEmpty]
        public HttpPostedFile ExcelFile { get; set; }
    }
}
