/*
 * Imports Excel rows as a bill of the given type and adds outcomes to the ref result list;
 * PluginFamily registers it with StructureMap.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using StructureMap;
using D9.Model.Bill;

namespace D9.ImportOCX.Bill
{
    [PluginFamily]
    public interface IImportBill
    {
        void DoImport(BillType billType,HashObjectList ExcelData, ref List<ImportResult> resultData, ConnectData connectData, ConfigInfo inConfigInfo);
    }
}
