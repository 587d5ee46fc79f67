using Galbenia.Web.Script;
using System.Data;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 序列号选择
    /// </summary>
    public class SNSelectorDAL : DALParent
    {
        /// <summary>
        /// 商品在仓库中的库存序列号 (GoodsID, WhsID, WhsPtID, Ppt1ID, Ppt2ID, BatchNumber ... of the page),
        /// handed to the procedure as its parameter set like the other selector lists.
        /// </summary>
        public DataTable GetStockSnData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_TCSerialList", param);
        }

        /// <summary>
        /// 序列号的库存信息；没有该序列号时为 null
        /// </summary>
        public IHashObject QuerySerialData(string snNumber)
        {
            IHashObject param = new HashObject();
            param["Serial"] = snNumber;
            return DbHelper.DataTableFirstRowToObject(Db.ExecuteProcedure("UP_BD_QuerySerial", param));
        }

        /// <summary>
        /// 序列号是否在途（flag 为检查方式：1 选择时，2 录入时），过程的返回值非0为是
        /// </summary>
        public bool CheckIsOnWay(string snNumber, int flag)
        {
            IHashObject param = new HashObject();
            param["Serial"] = snNumber;
            param["Flag"] = flag;
            return Db.ExecuteReturnValueProcedure("UP_BD_CheckSerialOnWay", param) != 0;
        }

        /// <summary>
        /// 单据明细 dId 删除序列号后，该序列号是否已被其他单据再次使用，过程的返回值非0为是
        /// </summary>
        public bool CheckAgain(int dId, int billType, string snNumber, int flag)
        {
            IHashObject param = new HashObject();
            param["DID"] = dId;
            param["BillTypeID"] = billType;
            param["Serial"] = snNumber;
            param["Flag"] = flag;
            return Db.ExecuteReturnValueProcedure("UP_BD_CheckSerialAgain", param) != 0;
        }

        /// <summary>
        /// 序列号卖给往来单位 btypeID 的销售记录
        /// </summary>
        public DataTable QuerySerialSaleData(string snNumber, int btypeID)
        {
            return QuerySerialBills("UP_BD_QuerySerialSale", snNumber, btypeID);
        }

        /// <summary>
        /// 序列号从往来单位 btypeID 购进的采购记录
        /// </summary>
        public DataTable QuerySerialBuyData(string snNumber, int btypeID)
        {
            return QuerySerialBills("UP_BD_QuerySerialBuy", snNumber, btypeID);
        }

        private DataTable QuerySerialBills(string procedureName, string snNumber, int btypeID)
        {
            IHashObject param = new HashObject();
            param["Serial"] = snNumber;
            param["BTypeID"] = btypeID;
            return Db.ExecuteProcedure(procedureName, param);
        }
    }
}
