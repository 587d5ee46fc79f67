/*
 * Data access for goods and their child rows: prices, default warehouses and business-partner
 * codes. SaveData and UpDateData share Save. It refuses a duplicate goods number, writes the goods
 * row through a procedure, takes back its GoodsID, and then saves the three child lists under that
 * id. Delete removes the same child tables before the goods row. The remaining methods are single
 * lookups and flag updates used by the edit page and the online-store upload, such as the cost
 * method, the service and store flags, price column visibility, the default position and use in
 * in/out bills.
 */
namespace D9.DAL.BaseInfo.ProduceInfo
{
    using System;
    using System.Data;
    using D9.Interface.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Task;
    using Galbenia.Web.Script;
    using StructureMap;

    /// <summary>
    /// 商品资料DAL：BD_Goods 及其价格（BD_Goods_Price）、默认仓库（BD_Goods_DftWhs）、客户编码（BD_Goods_NO）
    /// </summary>
    public class ProduceInfoDAL : DALParent
    {
        public ProduceInfoDAL()
        {
        }

        public ProduceInfoDAL(Task db) : base(db)
        {
        }

        /// <summary>
        /// 查询商品列表
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryPtypeList", param);
        }

        /// <summary>
        /// 新增商品：编号不能重复；商品行由 UP_BD_SaveGoods 写入并返回新的 GoodsID，再写价格和默认仓库
        /// </summary>
        public IResultData SaveData(ProductModel model)
        {
            return Save(model, "UP_BD_SaveGoods");
        }

        /// <summary>
        /// 修改商品：编号不能与其它商品重复
        /// </summary>
        public IResultData UpDateData(ProductModel model)
        {
            return Save(model, "UP_BD_UpdateGoods");
        }

        private IResultData Save(ProductModel model, string procedureName)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            // The goods' own GoodsID is excluded from the check. An edit may therefore keep its
            // number, while another goods with the same number refuses the save.
            Db.AddParameter("@GoodsNo", model.GoodsNo);
            Db.AddParameter("@GoodsID", model.GoodsID);
            if (BaseInfoSql.RefuseDuplicate(Db, "SELECT GoodsName FROM dbo.BD_Goods WHERE GoodsNo=@GoodsNo AND GoodsID<>@GoodsID", "商品", result))
            {
                return result;
            }
            DataTable dt = Db.ExecuteProcedure(procedureName, BaseInfoSql.ToParams(model));
            // ReturnedID receives the current GoodsID as its third argument. The resulting id is
            // kept on the model because the three child lists below are saved under it.
            model.GoodsID = (int)BaseInfoSql.ReturnedID(dt, "GoodsID", model.GoodsID);
            // Child lists are saved only after the goods row exists, in this order: prices,
            // default warehouses, then partner codes, each through its own procedure.
            BaseInfoSql.SaveItems(Db, model.PriceList, "GoodsID", model.GoodsID, "UP_BD_SaveGoodsPrice");
            BaseInfoSql.SaveItems(Db, model.WhsList, "GoodsID", model.GoodsID, "UP_BD_SaveGoodsDftWhs");
            BaseInfoSql.SaveItems(Db, model.BtypeList, "GoodsID", model.GoodsID, "UP_BD_SaveGoodsBtype");
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 删除商品：被使用的商品不能删除
        /// </summary>
        public IResultData Delete(int goodsID)
        {
            // Child rows are deleted before BD_Goods, so no price, default-warehouse or code row
            // is left for a removed GoodsID.
            return BaseInfoSql.DeleteUnused(Db, goodsID, 'P', "商品信息", @"DELETE FROM dbo.BD_Goods_Price WHERE GoodsID=@ID
                                    DELETE FROM dbo.BD_Goods_DftWhs WHERE GoodsID=@ID
                                    DELETE FROM dbo.BD_Goods_NO WHERE GoodsID=@ID
                                    DELETE FROM dbo.BD_Goods WHERE GoodsID=@ID");
        }

        /// <summary>
        /// 启用(1)停用(0)
        /// </summary>
        public bool ChangeState(int isEnable, int goodsID)
        {
            return BaseInfoSql.ChangeState(Db, "BD_Goods", "GoodsID", isEnable, goodsID);
        }

        /// <summary>
        /// 编辑页的商品数据（type：Modify/Copy）：第一个结果是商品行，其后是价格、库存、往来单位编码
        /// </summary>
        public IHashObject GetFromData(int GoodsID, string type)
        {
            Db.AddParameter("@GoodsID", GoodsID);
            Db.AddParameter("@Type", type);
            // Result sets are read by position: the goods row, prices, stock, then partner codes.
            DataTable[] tables = Db.ExecuteProcedureEx("UP_BD_QueryGoodsData");
            // FirstRow receives null when the procedure returned no set, and missing later sets
            // become empty tables, so the page always finds its three grid keys.
            IHashObject data = BaseInfoSql.FirstRow(tables.Length > 0 ? tables[0] : null);
            data["GoodsPrice"] = tables.Length > 1 ? tables[1] : new DataTable();
            data["StockGridDataSource"] = tables.Length > 2 ? tables[2] : new DataTable();
            data["BtypeGridDataSource"] = tables.Length > 3 ? tables[3] : new DataTable();
            return data;
        }

        /// <summary>
        /// 商品是否按批次核算（成本核算方式不是移动加权平均）
        /// </summary>
        public bool CheckCostMethod(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            // Any CostMethod other than 1 returns true. An unknown GoodsID returns false, because
            // the count is 0.
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Goods WHERE GoodsID=@GoodsID AND CostMethod<>1") > 0;
        }

        /// <summary>
        /// 是否服务类商品
        /// </summary>
        public bool CheckServiceGoods(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            // Returns true only when the row exists with IsService=1; a missing goods gives false.
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Goods WHERE GoodsID=@GoodsID AND IsService=1") > 0;
        }

        /// <summary>
        /// 价格名称
        /// </summary>
        public DataTable GetPriceInfo()
        {
            return Db.ExecuteSQL("SELECT PriceID,PriceName,DisplayName,ColName FROM dbo.BD_PriceName ORDER BY PriceID");
        }

        /// <summary>
        /// 各价格列（ColName，如 Price6）是否显示：设了显示名称的显示
        /// </summary>
        public IHashObject GetPriceHasDisplay()
        {
            IHashObject data = new HashObject();
            // Adds one entry per price column, keyed by ColName.
            foreach (DataRow row in Db.ExecuteSQL("SELECT ColName,DisplayName FROM dbo.BD_PriceName").Rows)
            {
                // Convert.ToString turns a NULL DisplayName into "", and whitespace counts as
                // empty, so a DisplayName of "  " maps to false. For example, Price6 with
                // DisplayName "VIP" maps to true.
                data[row["ColName"].ToString()] = !string.IsNullOrWhiteSpace(Convert.ToString(row["DisplayName"]));
            }
            return data;
        }

        /// <summary>
        /// 商品图片
        /// </summary>
        public IHashObject GetGraph(int GraphID)
        {
            Db.AddParameter("@GraphID", GraphID);
            return BaseInfoSql.FirstRow(Db.ExecuteProcedure("UP_BD_QueryGoodsGraph"));
        }

        /// <summary>
        /// 仓库的默认仓位
        /// </summary>
        public IHashObject GetDefaultWhsPt(int WhsID)
        {
            Db.AddParameter("@WhsID", WhsID);
            // Only this warehouse's positions with WhsPtType 1 are considered, and the first row
            // found is returned.
            return BaseInfoSql.FirstRow(Db.ExecuteSQL("SELECT WhsPtID, WhsPtName FROM dbo.BD_Whs_Position WHERE WhsID = @WhsID AND WhsPtType = 1"));
        }

        /// <summary>
        /// 商品编号对应的商品ID，没有时为0
        /// </summary>
        public int GetGoodsID(string GoodsNo)
        {
            Db.AddParameter("@GoodsNo", GoodsNo);
            return Db.ExecuteIntSQL("SELECT GoodsID FROM dbo.BD_Goods WHERE GoodsNo=@GoodsNo");
        }

        /// <summary>
        /// 更新商品是否上传网购
        /// </summary>
        public void UpDateGoods(int goodsID, int isUplaod)
        {
            Db.AddParameter("@GoodsID", goodsID);
            Db.AddParameter("@IsUpload", isUplaod);
            Db.ExecuteNonQuerySQL("UPDATE dbo.BD_Goods SET IsUpload=@IsUpload WHERE GoodsID=@GoodsID");
        }

        /// <summary>
        /// 是否网店（e店宝）商品
        /// </summary>
        public bool CheckGoodsIsOS(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            // Returns true only when the row exists with IsOS=1; a missing goods gives false.
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Goods WHERE GoodsID=@GoodsID AND IsOS=1") > 0;
        }

        /// <summary>
        /// 商品行
        /// </summary>
        public IHashObject GetGoodsDetail(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            return BaseInfoSql.FirstRow(Db.ExecuteSQL("SELECT * FROM dbo.BD_Goods WHERE GoodsID=@GoodsID"));
        }

        /// <summary>
        /// 服务类商品上报的对应关系
        /// </summary>
        public void SaveGoodsRelationship(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            Db.ExecuteProcedure("UP_BD_SaveGoodsRelationship");
        }

        /// <summary>
        /// 取消服务类商品上报的对应关系
        /// </summary>
        public void DeleteGoodsRelationship(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            Db.ExecuteProcedure("UP_BD_DeleteGoodsRelationship");
        }

        /// <summary>
        /// 出入库单是否用到本商品：true 已使用
        /// </summary>
        public bool CheckInOutBillUsed(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            // The answer comes from the procedure's return value, not from a result set. Any
            // positive value means the goods appears in an in/out bill.
            return Db.ExecuteReturnValueProcedure("UP_BD_CheckInOutBillUsed") > 0;
        }
    }
}
