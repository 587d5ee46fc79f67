using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galbenia.Web.Script;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 商品选择. The picker's rows (UP_BD_TCPtypeList) are extended per goods with the unit, last
    /// trade, default position and stock columns that the UP_BD_TCPtype*List procedures return for
    /// the listed goods (GoodsIDs, a comma list as UF_OT_Split_Int reads it).
    /// </summary>
    public class TCPtypeDAL : DALParent
    {
        /// <summary>
        /// 商品所属的类别 (BD_Goods.GoodsTypeID); 0 when the goods does not exist.
        /// </summary>
        public int GetParID(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            IHashObject row = Db.SelectFirstRow("SELECT GoodsTypeID FROM BD_Goods WHERE GoodsID = @GoodsID");
            return row != null ? row.GetValue<int>("GoodsTypeID", 0) : 0;
        }

        /// <summary>
        /// 获取最后选择的商品所在的页数; null when nothing was recorded.
        /// </summary>
        public IHashObject GetLastSelectPage(int operatorID, int pageSize)
        {
            int lastSelectID = LastSelectedBaseInfo.GetLastSelectID(Db, operatorID, LastSelectedBaseInfo.Ptype);
            if (lastSelectID == 0)
            {
                return null;
            }
            Db.AddParameter("@ParID", GetParID(lastSelectID));
            DataTable siblings = Db.ExecuteSQL("SELECT GoodsID FROM BD_Goods WHERE GoodsTypeID = @ParID AND Stt = 1 ORDER BY GoodsNO ASC");
            return LastSelectedBaseInfo.PageOf(siblings, "GoodsID", lastSelectID, pageSize);
        }

        /// <summary>
        /// 获取最后选择的商品所属的类别
        /// </summary>
        public int GetLastSelectParID(int operatorID)
        {
            return GetParID(LastSelectedBaseInfo.GetLastSelectID(Db, operatorID, LastSelectedBaseInfo.Ptype));
        }

        /// <summary>
        /// 添加单位信息 (往来单位 btypeID, 价格/折扣跟踪, types: 1 sale, 2 purchase, 3 stock bills)
        /// </summary>
        public DataTable AddUnit(DataTable pData, int btypeID, bool priceTrack, bool disTrack, int operatorID, int types)
        {
            Db.AddParameter("@BTypeID", btypeID);
            Db.AddParameter("@PriceTrack", priceTrack);
            Db.AddParameter("@DisTrack", disTrack);
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@Types", types);
            return AddGoodsColumns(pData, "UP_BD_TCPtypeUnitList");
        }

        /// <summary>
        /// 添加最后进价/售价 of the unit's last bills of the kind billType (1 sale, 2 purchase)
        /// </summary>
        public DataTable AddlastInfo(DataTable pData, int btypeID, int billType, bool pchCarryUnit, bool saleCarryUnit)
        {
            Db.AddParameter("@BTypeID", btypeID);
            Db.AddParameter("@BillType", billType);
            Db.AddParameter("@PchCarryUnit", pchCarryUnit);
            Db.AddParameter("@SaleCarryUnit", saleCarryUnit);
            return AddGoodsColumns(pData, "UP_BD_TCPtypeLastInfoList");
        }

        /// <summary>
        /// 添加默认库位 of the goods in the warehouse (and in addWhsID, the other warehouse of a
        /// bill that uses two)
        /// </summary>
        public DataTable AddDefaultWhsPt(DataTable pData, int whsID, bool isBillUseMultiWhs, int addWhsID)
        {
            Db.AddParameter("@WhsID", whsID);
            Db.AddParameter("@IsBillUseMultiWhs", isBillUseMultiWhs);
            Db.AddParameter("@AddWhsID", addWhsID);
            return AddGoodsColumns(pData, "UP_BD_TCPtypeDftWhsPtList");
        }

        /// <summary>
        /// 添加库存信息 of the goods in the warehouse
        /// </summary>
        public DataTable AddStockInfo(DataTable pData, int whsID)
        {
            Db.AddParameter("@WhsID", whsID);
            return AddGoodsColumns(pData, "UP_BD_TCPtypeStockList");
        }

        /// <summary>
        /// Runs the procedure for the goods of pData (with the parameters already added) and adds
        /// the columns it returns to each row of the same GoodsID; rows it does not name keep
        /// empty values.
        /// </summary>
        private DataTable AddGoodsColumns(DataTable pData, string procedureName)
        {
            List<string> ids = new List<string>();
            foreach (DataRow row in pData.Rows)
            {
                ids.Add(Convert.ToString(row["GoodsID"]));
            }
            Db.AddParameter("@GoodsIDs", string.Join(",", ids));
            DataTable extra = Db.ExecuteProcedure(procedureName);

            Dictionary<string, DataRow> byGoods = new Dictionary<string, DataRow>();
            foreach (DataRow row in extra.Rows)
            {
                string goodsID = Convert.ToString(row["GoodsID"]);
                if (!byGoods.ContainsKey(goodsID))
                {
                    byGoods.Add(goodsID, row);
                }
            }
            foreach (DataColumn column in extra.Columns)
            {
                if (!pData.Columns.Contains(column.ColumnName))
                {
                    pData.Columns.Add(column.ColumnName, column.DataType);
                }
            }
            foreach (DataRow row in pData.Rows)
            {
                DataRow found;
                if (!byGoods.TryGetValue(Convert.ToString(row["GoodsID"]), out found))
                {
                    continue;
                }
                foreach (DataColumn column in extra.Columns)
                {
                    if (column.ColumnName != "GoodsID")
                    {
                        row[column.ColumnName] = found[column];
                    }
                }
            }
            return pData;
        }
    }
}
