/*
 * Dispatches an import by name. ExecProcName is parsed into a BillType, one type is refused, and
 * every other name resolves a named IImportBill from the StructureMap container, which then runs
 * the import.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.Interface.BLL;
using D9.BLL;
using D9.Model.Bill;
using D9.Model;
using D9.DAL;
using D9.DAL.Bill;
using D9.BLL.Bill;
using D9.Common;
using D9.Model.BaseInfo;
using D9.Interface;
using StructureMap;
using D9.ApiUtils.Utils;

namespace D9.ImportOCX.Bill
{
    /// <summary>
    /// 单据
    /// </summary>
    public class ImportBill : IImportExec
    {
        /// <summary>
        /// 类型的名称，决定了执行导入的具体业务方法
        /// </summary>
        /// <param name="ExecProcName"></param>
        /// <param name="connectData"></param>
        /// <param name="OperData"></param>
        /// <param name="ExcelData"></param>
        /// <returns></returns>
        public void ImportData(string ExecProcName, ConnectData connectData, HashObject OperData, HashObjectList ExcelData, ref List<ImportResult> resultData, ConfigInfo inConfigInfo)
        {
            ApiLogs.Debug("ImportData");
            // Enum.Parse throws when the name is not a BillType member, so the name must match
            // both an enum member and a registered instance.
            BillType type = ((BillType)Enum.Parse(typeof(BillType), ExecProcName));
            if (type == BillType.销售预估毛利ByERP)
            {
                throw new Exception("未实现");
            }
            else
            {
                // resultData is passed by reference, so the importer's per-row results reach the
                // caller.
                ObjectFactory.GetNamedInstance<IImportBill>(ExecProcName).DoImport(type, ExcelData, ref resultData, connectData, inConfigInfo);
            }
        }
    }
}
