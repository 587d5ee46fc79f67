/*
 * Wraps TCBillTypeDAL's bill-type query. GetBillData fills defaults for missing filter keys and
 * runs the query inside a CreateDbHelper delegate.
 */
using System;
using Galbenia.Web;
using D9.BLL;
using D9.DAL.BaseInfo.TCSelector;

using Galbenia.Web.Script;
using StructureMap;
using System.Data;

namespace D9.BLL.BaseInfo.TCSelector
{
    /// <summary>
    /// 单据类型
    /// </summary>
    [Pluggable("TCBillTypeBLL")]
    [AutoCreateDAL]
    public class TCBillTypeBLL : BLLParent<TCBillTypeDAL, Interface.Model.IModel>
    {
        public  DataTable GetBillData(IHashObject param)
        {
            DataTable dt = new DataTable();
            // SearchStr and ExactSearchStr default to empty strings only when absent. Type is also
            // replaced with All when present but null, and the caller's param is changed in place.
            if (!param.ContainsKey("SearchStr"))
                param["SearchStr"] = "";
            if (!param.ContainsKey("ExactSearchStr"))  //精确
                param["ExactSearchStr"] = "";
            if (!param.ContainsKey("Type") || param["Type"] == null)
                param["Type"] = "All";
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                dt = DAL.GetBillData(param);
            });
            return dt;
        }
    }
}
