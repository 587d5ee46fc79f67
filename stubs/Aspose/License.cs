// Stands in for Aspose.Excel.License of the paid Aspose.Excel component. No licence is held, so
// setting one always refuses.
using System;

namespace Aspose.Excel
{
    public class License
    {
        /// <summary>
        /// Always refuses: this stand-in holds no licence.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("Aspose.Excel licence \"" + licenseName + "\" is not available");
        }
    }
}
