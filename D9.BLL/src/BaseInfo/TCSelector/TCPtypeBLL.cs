/*
 * Selector support for products (ProductModel) through TCPtypeDAL. The Add* methods take the
 * caller's DataTable of rows plus ids and flags, and return the table TCPtypeDAL produces from
 * them. The remaining methods provide a parent lookup and the operator's last selected page and
 * parent id. Every method runs one DAL call inside CreateDbHelper and returns the local it
 * assigned, which starts as an empty table, an empty HashObject or 0.
 */
using D9.Model.BaseInfo;
using System.Data;
using Galbenia.Web.Script;
using StructureMap;
using Galbenia.Task;
using Galbenia.Web;
using D9.Common;


namespace D9.BLL.BaseInfo.TCSelector
{
    [Pluggable("TCPtypeBLL")]
    [AutoCreateDAL]
    public class TCPtypeBLL : BLLParent<DAL.BaseInfo.TCSelector.TCPtypeDAL, ProductModel>
    {
        /// <summary>
        /// addWhsID is optional and is 0 when omitted; all four arguments go to the DAL unchanged.
        /// </summary>
        public DataTable AddDefaultWhsPt(DataTable pData, int whsID, bool isBillUseMultiWhs, int addWhsID = 0)
        {
            // The method returns the DAL's table; a new empty table comes back if the delegate
            // assigns nothing.
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Task db)
            {
                dt = DAL.AddDefaultWhsPt(pData, whsID, isBillUseMultiWhs, addWhsID);
            });
            return dt;
        }
        public DataTable AddStockInfo(DataTable pData, int whsID)
        {
            // pData and whsID are forwarded unchanged; the empty table is the fallback.
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Task db)
            {
                dt = DAL.AddStockInfo(pData, whsID);
            });
            return dt;
        }

        /// <summary>
        /// 添加单位信息
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="btypeID"></param>
        /// <returns></returns>
        public DataTable AddUnit(DataTable pData, int btypeID, bool priceTrack, bool disTrack, int operatorID, int types)
        {
            // priceTrack, disTrack, operatorID and types pass straight to the DAL; nothing is
            // checked here.
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Task db)
            {
                dt = DAL.AddUnit(pData, btypeID, priceTrack, disTrack, operatorID, types);
            });
            return dt;
        }

        /// <summary>
        /// 获取最后进价/售价
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="btypeID"></param>
        /// <returns></returns>
        public DataTable AddlastInfo(DataTable pData, int btypeID, int BillType, bool PchCarryUnit, bool SaleCarryUnit)
        {
            // BillType and the two carry-unit flags are forwarded as given.
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Task db)
            {
                dt = DAL.AddlastInfo(pData, btypeID, BillType, PchCarryUnit, SaleCarryUnit);
            });
            return dt;
        }

        /// <summary>
        /// 获取最后一次选择记录的那页
        /// </summary>
        /// <returns></returns>
        public IHashObject GetLastSelectPage(int operatorID, int pageSize)
        {
            // Falls back to an empty HashObject.
            IHashObject result = new HashObject();
            CreateDbHelper(delegate(Task db)
            {
                result = DAL.GetLastSelectPage(operatorID, pageSize);
            });
            return result;
        }

        /// <summary>
        /// 获取最后一次选择的父ID
        /// </summary>
        /// <returns></returns>
        public int GetLastSelectParID(int operatorID)
        {
            // Defaults to 0 if the delegate assigns nothing.
            int parID = 0;
            CreateDbHelper(delegate(Task db)
            {
                parID = DAL.GetLastSelectParID(operatorID);
            });
            return parID;
        }

        /// <summary>
        /// 获取当前商品的父级ID
        /// </summary>
        /// <param name="goodsID"></param>
        /// <returns></returns>
        public int GetParID(int goodsID)
        {
            // 0 if the delegate assigns nothing.
            int retParID = 0;
            CreateDbHelper(delegate(Task db)
            {
                retParID = DAL.GetParID(goodsID);
            });
            return retParID;
        }

    }
}
