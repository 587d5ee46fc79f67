/*
 * Writes price-trail rows through stored procedures on a Task the caller passes in; this class
 * never opens or closes that connection. Update, save and bulk update go through Run, which
 * catches exceptions and reports them in the result instead of throwing. DeleteRowData and
 * GetGoodsUnit call Db directly, so their errors reach the caller.
 */
using System;
using D9.DAL;
using D9.Interface.Model;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.Report.Sale
{
    /// <summary>
    /// 价格跟踪（往来单位的商品跟踪价格）的新增、修改、删除和批量调整，
    /// 在调用者打开的连接上执行；列表由页面直接调用 UP_PD_PriceTrailList。
    /// </summary>
    public class PriceTrailDAL : DALParent
    {
        /// <summary>
        /// The caller owns the Task's lifetime and must keep it open while these methods run.
        /// </summary>
        public PriceTrailDAL(Task db)
            : base(db)
        {
        }

        /// <summary>
        /// 修改一行跟踪价格（参数取自行数据，TID 为行ID）
        /// </summary>
        public IResultData UpdateRowData(IHashObject data)
        {
            IResultData result = new ResultData();
            // Only the entries in data whose names match the procedure's parameters are passed, so
            // TID must be among them.
            Run("UP_PD_UpdatePriceTrail", data, "保存成功", ref result);
            return result;
        }

        /// <summary>
        /// 删除一行跟踪价格
        /// </summary>
        public void DeleteRowData(int tID)
        {
            // Nothing is returned here; a failure in the procedure propagates to the caller as an
            // exception.
            Db.AddParameter("@TID", tID);
            Db.ExecuteProcedure("UP_PD_DeletePriceTrail");
        }

        /// <summary>
        /// 新增一行跟踪价格
        /// </summary>
        public void SaveRowData(IHashObject rowData, ref IResultData result)
        {
            Run("UP_PD_SavePriceTrail", rowData, "保存成功", ref result);
        }

        /// <summary>
        /// 按条件批量调整跟踪价格（Opera 为运算符，OperaString 为其文字）
        /// </summary>
        public void UpdateAll(IHashObject param, ref IResultData result)
        {
            Run("UP_PD_UpdateAllPriceTrail", param, "更新成功", ref result);
        }

        /// <summary>
        /// 商品的各单位（BD_Goods_Price），按换算率排列
        /// </summary>
        public void GetGoodsUnit(int goodsID, ref IResultData result)
        {
            // The result passed by ref must already be an object, because its members are set
            // directly.
            Db.AddParameter("@GoodsID", goodsID);
            // Rows come back with the smallest Convfactor first.
            result.Data = Db.ExecuteSQL("SELECT UnitID, Unit, Convfactor FROM BD_Goods_Price WHERE GoodsID = @GoodsID ORDER BY Convfactor");
            result.IsSuccess = true;
        }

        /// <summary>
        /// 执行存储过程（参数取自 values 中与过程参数同名的项）；失败时给出原因
        /// </summary>
        private void Run(string procedureName, IHashObject values, string message, ref IResultData result)
        {
            // Data on the result is left untouched. On success CustomData gets the fixed message;
            // on failure it gets the exception's text.
            try
            {
                Db.ExecuteProcedure(procedureName, values);
                result.IsSuccess = true;
                result.CustomData = message;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.CustomData = ex.Message;
            }
        }
    }
}
