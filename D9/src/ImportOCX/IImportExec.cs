/*
 * Imports Excel rows through the named ExecProcName and reports outcomes through the ref result
 * list.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;

namespace D9.ImportOCX
{
    public interface IImportExec
    {
        void ImportData(string ExecProcName,ConnectData connectData, HashObject OperData, HashObjectList ExcelData, ref List<ImportResult> resultData, ConfigInfo inConfigInfo);

    }
}
