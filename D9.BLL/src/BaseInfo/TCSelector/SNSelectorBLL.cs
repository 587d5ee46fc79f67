using System;
using Galbenia.Web;
using D9.DAL.BaseInfo.TCSelector;
using Galbenia.Web.Script;
using StructureMap;
using System.Data;

namespace D9.BLL.BaseInfo.TCSelector
{
    /// <summary>
    /// 序列号选择
    /// </summary>
    [Pluggable("SNSelectorBLL")]
    [AutoCreateDAL]
    public class SNSelectorBLL : BLLParent<SNSelectorDAL, Interface.Model.IModel>
    {
        /// <summary>
        /// 库存中的序列号
        /// </summary>
        /// <param name="param">页面参数（商品、仓库、仓位、属性、批次）</param>
        public DataTable GetStockSnData(IHashObject param) => CreateDbHelper(() => DAL.GetStockSnData(param));

        /// <summary>
        /// 序列号信息
        /// </summary>
        public IHashObject QuerySerialData(string snNumber) => CreateDbHelper(() => DAL.QuerySerialData(snNumber));

        /// <summary>
        /// 序列号是否在途
        /// </summary>
        public bool CheckIsOnWay(string snNumber, int flag) => CreateDbHelper(() => DAL.CheckIsOnWay(snNumber, flag));

        /// <summary>
        /// 删除的序列号是否已被再次使用
        /// </summary>
        public bool CheckAgain(int dId, int billType, string snNumber, int flag) => CreateDbHelper(() => DAL.CheckAgain(dId, billType, snNumber, flag));

        /// <summary>
        /// 序列号的销售记录
        /// </summary>
        public DataTable QuerySerialSaleData(string snNumber, int btypeID) => CreateDbHelper(() => DAL.QuerySerialSaleData(snNumber, btypeID));

        /// <summary>
        /// 序列号的采购记录
        /// </summary>
        public DataTable QuerySerialBuyData(string snNumber, int btypeID) => CreateDbHelper(() => DAL.QuerySerialBuyData(snNumber, btypeID));
    }
}
