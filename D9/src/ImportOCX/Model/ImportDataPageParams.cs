/*
 * Serializable parameters for an import page: spreadsheet rows, import type, bill settings, price
 * tracking type and cache id.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.BLL;

namespace D9.ImportOCX.Model
{
    [Serializable()]
    public class ImportDataPageParams
    {
        /// <summary>
        /// The default is read from the session when the object is constructed.
        /// </summary>
        public int OperatorId { get; set; } = SessionManager.UserID;

        /// <summary>
        /// Starts as an empty list, so it is never null unless it is set to null.
        /// </summary>
        public IList<HashObject> ExcelData { get; set; } = new List<HashObject>();

        public int ImportType { get; set; }
        
        public string BillName { get; set; }

        public bool IsBill { get; set; }

        public string PriceTrackType { get; set; }

        public string ImportCacheId { get; set; } = "";
    }
}
