/*
 * Serves bill and report pages with lookups and small writes, all through the base class's
 * BillParentDAL. Most methods go through Query, which wraps one DAL call. GetGoodsCustInfo,
 * FillGoodsRows and AddDefaulBatch loop over many rows and make all their DAL calls inside a
 * single CreateDbHelper callback. The exact-lookup methods differ only in the stored procedure
 * name they pass. The print-count methods instead open a Task on ConnectionString and use a
 * BillPrintSetDAL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Bill;
using D9.DAL.SysSet;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Model.SysSet;

namespace D9.BLL.Bill
{
    /// <summary>
    /// 单据页面、报表页面共用的业务：精确查找基本资料、单据编号、加载/删除单据、
    /// 商品与往来单位的辅助数据、微信支付记录、打印次数。每个方法在自己的连接上经 BillParentDAL 查询。
    /// </summary>
    public class BillParentBLL : BLLParent<BillParentDAL, IModel>
    {
        protected override BillParentDAL CreateDAL()
        {
            return new BillParentDAL();
        }

        /// <summary>
        /// Wraps a single DAL call in CreateDbHelper so each public lookup fits on one line; the
        /// lambda receives the base class's DAL.
        /// </summary>
        private T Query<T>(Func<BillParentDAL, T> query)
        {
            return CreateDbHelper(() => query(DAL));
        }

        #region 精确查找基本资料

        /// <summary>
        /// 精确查找商品
        /// </summary>
        public IHashObject ExactPtype(IHashObject pageParam)
        {
            return Exact("UP_BD_TCPtypeList", pageParam);
        }

        /// <summary>
        /// 精确查找往来单位
        /// </summary>
        public IHashObject ExactBtype(IHashObject pageParam)
        {
            return Exact("UP_BD_TCBtypeList", pageParam);
        }

        /// <summary>
        /// 精确查找仓库
        /// </summary>
        public IHashObject ExactKtype(IHashObject pageParam)
        {
            return Exact("UP_BD_TCKtypeList", pageParam);
        }

        /// <summary>
        /// 精确查找部门
        /// </summary>
        public IHashObject ExactDtype(IHashObject pageParam)
        {
            return Exact("UP_BD_TCDtypeList", pageParam);
        }

        /// <summary>
        /// 精确查找职员
        /// </summary>
        public IHashObject ExactEtype(IHashObject pageParam)
        {
            return Exact("UP_BD_TCEtypeList", pageParam);
        }

        /// <summary>
        /// 精确查找自定义项
        /// </summary>
        public IHashObject ExactCustom(IHashObject pageParam)
        {
            return Exact("UP_BD_TCCustomList", pageParam);
        }

        /// <summary>
        /// 精确查找地区
        /// </summary>
        public IHashObject ExactAreaType(IHashObject pageParam)
        {
            return Exact("UP_BD_TCAreaTypeList", pageParam);
        }

        /// <summary>
        /// 精确查找账户
        /// </summary>
        public IHashObject ExactAtype(IHashObject pageParam)
        {
            return Exact("UP_BD_TCAtypeList", pageParam);
        }

        /// <summary>
        /// 精确查找商品类别
        /// </summary>
        public IHashObject ExactPTtype(IHashObject pageParam)
        {
            return Exact("UP_BD_TCPTtypeList", pageParam);
        }

        /// <summary>
        /// 精确查找操作员
        /// </summary>
        public IHashObject ExactOperator(IHashObject pageParam)
        {
            return Exact("UP_BD_TCOperatorList", pageParam);
        }

        /// <summary>
        /// 精确查找单据类型
        /// </summary>
        public IHashObject ExactBillType(IHashObject pageParam)
        {
            return Exact("UP_BD_TCBillTypeList", pageParam);
        }

        /// <summary>
        /// 精确查找会员卡类型
        /// </summary>
        public IHashObject ExactVipCardType(IHashObject pageParam)
        {
            return Exact("UP_BD_TCVipCardTypeList", pageParam);
        }

        /// <summary>
        /// 精确查找套餐商品
        /// </summary>
        public IHashObject ExactSuite(IHashObject pageParam)
        {
            return Exact("UP_BD_TCPtypeSuiteList", pageParam);
        }

        private IHashObject Exact(string procedureName, IHashObject pageParam)
        {
            return Query(dal => dal.ExactQuery(procedureName, pageParam));
        }

        #endregion

        #region 单据编号、翻页、加载、删除

        /// <summary>
        /// 下一个单据编号（不含前缀）；condiction：BillType、BillDate、Type
        /// </summary>
        public string GetBillCode(IHashObject condiction)
        {
            return Query(dal => dal.GetBillCode(condiction));
        }

        /// <summary>
        /// 单据编号是否允许修改
        /// </summary>
        public bool GetBillCodeAllowModify(string billType)
        {
            // billType arrives as a string and Convert.ToInt32 turns it into the type ID; a
            // non-numeric string throws FormatException, and null becomes 0.
            return Query(dal => dal.GetBillCodeAllowModify(Convert.ToInt32(billType)));
        }

        /// <summary>
        /// 单据是否使用多仓库
        /// </summary>
        public bool GetBillUseMultiWhs(string billType)
        {
            return Query(dal => dal.GetBillUseMultiWhs(Convert.ToInt32(billType)));
        }

        /// <summary>
        /// 上一张/下一张单据的 BillNo
        /// </summary>
        public long GetPageBillNo(PageBillNoModel pbillnomodel)
        {
            return Query(dal => dal.GetPageBillNo(pbillnomodel));
        }

        /// <summary>
        /// 加载单据的各表（表头、明细 ...）
        /// </summary>
        public DataTable[] LoadBill(long BillNo, string procedureName)
        {
            return Query(dal => dal.LoadBill(BillNo, procedureName));
        }

        /// <summary>
        /// 删除草稿单据（BillNo、BillTypeID、OperatorID）
        /// </summary>
        public bool DeleteDraftBill(IHashObject param)
        {
            return Query(dal => dal.DeleteDraftBill(param));
        }

        #endregion

        #region 商品、往来单位

        /// <summary>
        /// 价格类型，格式为“价格ID=名称,...”
        /// </summary>
        public string GetPriceSource()
        {
            // Example: rows (PriceID 1, 零售价) and (2, 批发价) give 1=零售价,2=批发价, and an empty table
            // gives an empty string.
            DataTable names = Query(dal => dal.GetPriceNames());
            List<string> items = new List<string>();
            foreach (DataRow row in names.Rows)
            {
                items.Add(string.Format("{0}={1}", row["PriceID"], row["DisplayName"]));
            }
            return string.Join(",", items.ToArray());
        }

        /// <summary>
        /// 明细的往来单位商品编码（列 BtypeGoodsNo）按明细的 BTypeID、GoodsID 填写
        /// </summary>
        public void GetGoodsCustInfo(DataTable dt)
        {
            // Returns without change when the table is null or lacks either ID column, so callers
            // can pass any detail table.
            if (dt == null || !dt.Columns.Contains("GoodsID") || !dt.Columns.Contains("BTypeID"))
            {
                return;
            }
            if (!dt.Columns.Contains("BtypeGoodsNo"))
            {
                // The column is added when missing so the loop below can write into every row.
                dt.Columns.Add("BtypeGoodsNo", typeof(string));
            }
            CreateDbHelper(db =>
            {
                foreach (DataRow row in dt.Rows)
                {
                    // A row with a DBNull ID keeps its current BtypeGoodsNo, which is DBNull in a
                    // freshly added column.
                    if (row["GoodsID"] is DBNull || row["BTypeID"] is DBNull)
                    {
                        continue;
                    }
                    // One DAL lookup per row, all on the connection opened once for the whole
                    // loop.
                    row["BtypeGoodsNo"] = DAL.GetGoodsBtypeNo(Convert.ToInt32(row["BTypeID"]), Convert.ToInt32(row["GoodsID"]));
                }
            });
        }

        /// <summary>
        /// 操作员是否可用这个往来单位（管理员总是可以）
        /// </summary>
        public bool HasBtypeLimit(int userID, long btypeID)
        {
            // UserID 1 passes without a database query.
            if (userID == 1)
            {
                return true;
            }
            // Other users get the DAL's answer for this userID and btypeID.
            return Query(dal => dal.HasBtypeLimit(userID, btypeID));
        }

        /// <summary>
        /// 单据的收付款账户
        /// </summary>
        public IHashObjectList GetQueryAtype(int billNo, string billTypeID)
        {
            return Query(dal => dal.GetQueryAtype(billNo, Convert.ToInt32(billTypeID)));
        }

        /// <summary>
        /// 往来单位的商品编码（GoodsIDs 逗号分隔）
        /// </summary>
        public IHashObjectList GetGoodsBtypeNo(int BTypeID, string GoodsIDs)
        {
            return Query(dal => dal.GetGoodsBtypeNo(BTypeID, GoodsIDs));
        }

        /// <summary>
        /// 商品资料
        /// </summary>
        public DataTable getGoodsDataByID(int GoodsID)
        {
            return Query(dal => dal.GetGoodsDataByID(GoodsID));
        }

        /// <summary>
        /// 商品图片
        /// </summary>
        public DataTable getGoodsGraph(string GoodsID)
        {
            return Query(dal => dal.GetGoodsGraph(GoodsID));
        }

        /// <summary>
        /// 条码录入
        /// </summary>
        public IHashObject BarCodeInput(IHashObject pageParam)
        {
            return Query(dal => dal.BarCodeInput(pageParam));
        }

        /// <summary>
        /// 重新取商品价格
        /// </summary>
        public IHashObject GetPrice(IHashObject pageParam)
        {
            return Query(dal => dal.GetPrice(pageParam));
        }

        /// <summary>
        /// 商品行补上仓库 whsID 中的默认库位
        /// </summary>
        public IHashObjectList AddDefaultWhsPt(List<object> pData, int whsID)
        {
            // The warehouse ID becomes the common parameter added to every goods row before its
            // query.
            IHashObject param = new HashObject();
            param["WhsID"] = whsID;
            return FillGoodsRows("UP_BD_QueryGoodsDftWhsPt", pData, param);
        }

        /// <summary>
        /// 串号行补上商品的规格、单位
        /// </summary>
        public IHashObjectList AddSerialGoodsUnit(List<object> pData, IHashObject param)
        {
            return FillGoodsRows("UP_PD_QuerySerialGoodsUnit", pData, param);
        }

        /// <summary>
        /// 商品行的批次汇总明细
        /// </summary>
        public DataTable AddDefaulBatch(List<object> param, int billType)
        {
            // Starts empty, so an empty param list gives a table with no columns or rows.
            DataTable result = new DataTable();
            CreateDbHelper(db =>
            {
                foreach (object item in param)
                {
                    // Each item is copied and BillType added, so the caller's objects are not
                    // modified; an item that is not an IHashObject becomes a parameter set holding
                    // only BillType.
                    IHashObject values = Copy(item as IHashObject, null);
                    values["BillType"] = billType;
                    // MissingSchemaAction.Add lets the first merge build the schema of the empty
                    // result table, and later merges add any new columns; without a primary key
                    // the rows are appended in input order.
                    result.Merge(DAL.QueryGoodsTable("UP_PD_QueryDefaultBatch", values), false, MissingSchemaAction.Add);
                }
            });
            return result;
        }

        /// <summary>
        /// 每个商品行（IHashObject）加上公共条件后查询，查到的字段并进这一行
        /// </summary>
        private IHashObjectList FillGoodsRows(string procedureName, List<object> pData, IHashObject common)
        {
            // Collects new row objects; the pData entries themselves are not changed.
            IHashObjectList rows = new HashObjectList();
            CreateDbHelper(db =>
            {
                foreach (object item in pData)
                {
                    // The row copy holds only the item's own keys; common is merged only into the
                    // query parameters, so its keys reach the row only if the procedure returns
                    // them.
                    IHashObject row = Copy(item as IHashObject, null);
                    IHashObject found = DAL.QueryGoodsRow(procedureName, Copy(row, common));
                    // When the procedure finds nothing, the row is still returned with its
                    // original values, so the output has one row per input item, in the same
                    // order.
                    if (found != null)
                    {
                        foreach (KeyValuePair<string, object> pair in found)
                        {
                            // Returned fields overwrite same-named keys already in the row.
                            row[pair.Key] = pair.Value;
                        }
                    }
                    rows.Add(row);
                }
            });
            return rows;
        }

        private static IHashObject Copy(IHashObject source, IHashObject extra)
        {
            IHashObject values = new HashObject();
            // Parts are applied in order, so extra's values overwrite source's on equal keys, and
            // a null part is skipped. Example: source {GoodsID 5, WhsID 1} and extra {WhsID 2}
            // give {GoodsID 5, WhsID 2}.
            foreach (IHashObject part in new[] { source, extra })
            {
                if (part == null)
                {
                    continue;
                }
                foreach (KeyValuePair<string, object> pair in part)
                {
                    values[pair.Key] = pair.Value;
                }
            }
            return values;
        }

        /// <summary>
        /// 往来单位的应付余额
        /// </summary>
        public decimal GetBeforeAp(int BTypeID)
        {
            // The second argument picks the side: false gives the payable total, and true, used by
            // GetBeforeAr, the receivable total.
            return Query(dal => dal.GetArapTotal(BTypeID, false));
        }

        /// <summary>
        /// 往来单位的应收余额
        /// </summary>
        public decimal GetBeforeAr(int BTypeID)
        {
            return Query(dal => dal.GetArapTotal(BTypeID, true));
        }

        #endregion

        #region 价格权限

        /// <summary>
        /// 是否有修改商品价格的权限：超级管理员（UserID 1）总有；其他操作员要有单据商品档案明细修改权限
        /// </summary>
        public bool CheckPriceLimit()
        {
            // Reads the user from the session rather than a parameter, so the answer is for the
            // operator making the request.
            if (SessionManager.UserID == 1)
            {
                return true;
            }
            // For other operators the answer comes from the login permission check for the bill
            // goods detail edit right.
            return D9.BLL.Login.OperatorLimit.GetLimit((int)D9.Model.LimitID.商品参数.单据商品档案明细修改);
        }

        #endregion

        #region 最后选择的基本资料、默认仓库

        /// <summary>
        /// 记下当前操作员最后选择的基本资料
        /// </summary>
        /// <param name="baseID">基本资料ID</param>
        /// <param name="baseType">基本资料种类（SelectedProductSpe）</param>
        public void SaveLastSelectBaseInfo(int baseID, int baseType)
        {
            // The operator is always the session user; unlike GetDefaultStock, there is no userID
            // parameter.
            CreateDbHelper(db => DAL.SaveLastSelectBaseInfo(SessionManager.UserID, baseType, baseID));
        }

        /// <summary>
        /// 默认仓库（WhsID、WhsName）：操作员最后选择的仓库
        /// </summary>
        public IHashObject GetDefaultStock(int userID)
        {
            return Query(dal => dal.GetDefaultStock(userID));
        }

        #endregion

        #region 微信支付

        /// <summary>
        /// 单据的微信支付合计
        /// </summary>
        public IHashObject GetWXTotal(int billType, long billNo)
        {
            return Query(dal => dal.GetWXTotal(billType, billNo));
        }

        /// <summary>
        /// 单据的微信支付记录
        /// </summary>
        public IHashObjectList GetWXPayLog(int billType, long billNo)
        {
            return Query(dal => dal.GetWXPayLog(billType, billNo));
        }

        /// <summary>
        /// 设置单据的微信收款账户
        /// </summary>
        public void SetWXPayAccount(int billType, long billNo, int flag)
        {
            CreateDbHelper(db => DAL.SetWXPayAccount(billType, billNo, flag));
        }

        #endregion

        #region 打印

        /// <summary>
        /// 本单据是否还允许打印（打印次数设置）
        /// </summary>
        public IResultData CheckPrintCount(PrintLogModel pmodel)
        {
            // Opens its own Task instead of using CreateDbHelper and gives it to a new
            // BillPrintSetDAL; the result is produced before the using block disposes the
            // connection.
            using (Task db = new Task(ConnectionString))
            {
                return new BillPrintSetDAL { Db = db }.CheckPrintCount(pmodel);
            }
        }

        /// <summary>
        /// 记录打印日志
        /// </summary>
        public IResultData doSavePrintLog(PrintLogModel pmodel)
        {
            using (Task db = new Task(ConnectionString))
            {
                // Same pattern as CheckPrintCount: one Task per call, disposed once the log is
                // written.
                return new BillPrintSetDAL { Db = db }.SavePrintLog(pmodel);
            }
        }

        #endregion
    }
}
