/*
 * Reads the data that the order-reference page needs: the detail rows of one or several bills
 * through UP_PD_QueryOrderDetail, a warehouse's default position, and one member card. Each public
 * method opens its own Task on ConnString and disposes it before returning. GetDetailDataList runs
 * every bill on a single Task. Both detail methods go through the private QueryDetail overload,
 * which hands the param keys straight to the procedure.
 */
using System.Collections;
using System.Data;
using D9.DAL;
using D9.Interface.Model;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.Report.Buy
{
    /// <summary>
    /// 引用订单/单据（SelectOrder 页）的明细、仓库默认货位和会员卡信息。
    /// 打开自己的连接（页面对象构造时取得连接字符串）。
    /// </summary>
    public class SelectOrderDAL : DALParent
    {
        /// <param name="connString">连接字符串</param>
        /// <param name="cacheName">缓存配置名；空时取连接的数据库名</param>
        public SelectOrderDAL(string connString, string cacheName)
            : base(connString, cacheName)
        {
        }

        /// <summary>
        /// 一张单据的明细（UP_PD_QueryOrderDetail，参数取自 param：BillNo、BillType、SerialNoMgt、IsHistory ...）
        /// </summary>
        public IResultData QueryDetail(IHashObject param)
        {
            IResultData result = new ResultData();
            using (Task db = new Task(ConnString))
            {
                // IsSuccess is set only after the using block ends. If the procedure throws, the
                // exception propagates and no result is returned.
                result.Data = QueryDetail(db, param);
            }
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 多张单据的明细，一行一项，未选中（Ckb = false）；序列号管理取第一张单据的设置
        /// </summary>
        public IHashObjectList GetDetailDataList(IList listParam)
        {
            IHashObjectList list = new HashObjectList();
            if (listParam == null || listParam.Count == 0)
            {
                return list;
            }
            // Every element must be an IHashObject or the cast throws. The first bill's
            // SerialNoMgt is written into each param, including the caller's own objects. For
            // example, if the first bill has 1 and the second has 0, the second is still queried
            // with 1.
            object serialNoMgt = ((IHashObject)listParam[0])["SerialNoMgt"];
            using (Task db = new Task(ConnString))
            {
                foreach (IHashObject param in listParam)
                {
                    param["SerialNoMgt"] = serialNoMgt;
                    // Rows are appended bill by bill in the order the procedure returns them, so
                    // the list keeps the order of listParam.
                    foreach (IHashObject row in DbHelper.DataTableToObjectList(QueryDetail(db, param)))
                    {
                        // Every row starts unchecked; the page sets Ckb itself when the user
                        // selects a row.
                        row["Ckb"] = false;
                        list.Add(row);
                    }
                }
            }
            return list;
        }

        private static DataTable QueryDetail(Task db, IHashObject param)
        {
            return db.ExecuteProcedure("UP_PD_QueryOrderDetail", param);
        }

        /// <summary>
        /// 仓库的默认货位（BD_Whs_Position 中 WhsPtType = 1 的一个）；没有时 Data 为 null
        /// </summary>
        public IResultData QueryWhsPt(int whsID)
        {
            IResultData result = new ResultData();
            using (Task db = new Task(ConnString))
            {
                db.AddParameter("@WhsID", whsID);
                // Only the first matching row is returned. The query has no ORDER BY, so if a
                // warehouse has several type-1 positions, which one comes back is up to the
                // server.
                result.Data = db.SelectFirstRow("SELECT WhsPtID, WhsPtName FROM dbo.BD_Whs_Position WHERE WhsID = @WhsID AND WhsPtType = 1");
            }
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 会员卡信息（VS_VipCard 及其卡类型的名称和折扣）；没有这张卡时为 null
        /// </summary>
        public IHashObject QueryVipCardInfo(int vipCardID)
        {
            using (Task db = new Task(ConnString))
            {
                db.AddParameter("@VipCardID", vipCardID);
                // The LEFT JOIN keeps the card even when its type row is missing. In that case
                // TypeName and Discount come back as null.
                return db.SelectFirstRow(@"SELECT C.VipCardID, C.VipCardTypeID, T.TypeName, T.Discount, C.VipCardNO, C.VipName, C.CardHolder,
                    C.Tel, C.EndDate, C.BTypeID, C.[Status], C.CentBalance, C.MoneyBalance
                    FROM VS_VipCard C LEFT JOIN VS_VipCardType T ON C.VipCardTypeID = T.VipCardTypeID WHERE C.VipCardID = @VipCardID");
            }
        }
    }
}
