/*
 * Three export modes; Aspose is the zero value.
 */
namespace Galbenia.Web.Script {
    public enum WebExportMode {
        Aspose,
        NPOI,
        NPOI2007
    }
}
