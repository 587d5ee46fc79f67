using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using D9.Interface.DAL;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Model.OpeningData;
using Galbenia.Web.Script;

namespace D9.DAL.OpeningData
{
    /// <summary>
    /// 期初库存: a goods' opening stock per warehouse, its details (batch, attributes, position)
    /// and the details' serial numbers (BD_OpeningSerial).
    /// </summary>
    public class OpeningStockDAL : OpeningDALParent, IOpeningDAL<OpeningStockModel>
    {
        /// <summary>
        /// 期初库存列表; the pager's values (WhsID, PageNo, PageSize, ParID, UserID ...) are the
        /// parameters.
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryOpeningGoodsStock", param);
        }

        /// <summary>
        /// 期初库存合计 of the same list.
        /// </summary>
        public IHashObject GetSum(IHashObject param)
        {
            return DbHelper.DataTableFirstRowToObject(Db.ExecuteProcedure("UP_BD_QueryOpeningGoodsStockSum", param)) ?? new HashObject();
        }

        /// <summary>
        /// 商品在仓库的期初库存 (StockID, Qty, Price, Total, DeputyUnitQty); null when there is none.
        /// </summary>
        public DataRow GetStockData(IHashObject param)
        {
            Db.AddParameter("@GoodsID", param.GetValue<int>("GoodsID", 0));
            Db.AddParameter("@WhsID", param.GetValue<int>("WhsID", 0));
            DataTable table = Db.ExecuteProcedure("UP_BD_GetOpeningGoodsStock");
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        /// <summary>
        /// 期初库存明细 of data's StockID, each with its serial numbers under "Serials".
        /// </summary>
        public IHashObjectList GetDetailData(IHashObject data)
        {
            Db.AddParameter("@StockID", data.GetValue<int>("StockID", 0));
            IHashObjectList details = DbHelper.DataTableToObjectList(Db.ExecuteProcedure("UP_BD_QueryOpeningGoodsStockDetail"));
            foreach (IHashObject detail in details)
            {
                Db.AddParameter("@StockDetailID", detail.GetValue<int>("StockDetailID", 0));
                detail["Serials"] = Db.Select("SELECT Serial FROM BD_OpeningSerial WHERE StockDetailID = @StockDetailID");
            }
            return details;
        }

        /// <summary>
        /// 商品在仓库的默认库位 (WhsPtID, WhsPtName): the goods' default position of the warehouse
        /// while it is in use, else the warehouse's first position of type 1 in use; an empty hash
        /// when the warehouse has none.
        /// </summary>
        public IHashObject GetWhsPt(int goodsID, int whsID)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT gd.WhsPtID, wp.WhsPtName FROM BD_Goods_DftWhs gd");
            sql.Append(" LEFT JOIN BD_Whs_Position wp ON gd.WhsPtID = wp.WhsPtID");
            sql.Append(" WHERE gd.GoodsID = @GoodsID AND gd.WhsID = @WhsID AND wp.Stt = 1");
            Db.AddParameter("@GoodsID", goodsID);
            Db.AddParameter("@WhsID", whsID);
            IHashObject row = Db.SelectFirstRow(sql.ToString());
            if (row == null)
            {
                Db.AddParameter("@WhsID", whsID);
                row = Db.SelectFirstRow("SELECT WhsPtID, WhsPtName FROM BD_Whs_Position WHERE WhsID = @WhsID AND WhsPtType = 1 AND Stt = 1");
            }
            return row ?? new HashObject();
        }

        /// <summary>
        /// 商品是否启用序列号 (1) or not (0).
        /// </summary>
        public int GetIsSerial(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            IHashObject row = Db.SelectFirstRow("SELECT IsSerial FROM BD_Goods WHERE GoodsID = @GoodsID");
            return row != null ? row.GetValue<int>("IsSerial", 0) : 0;
        }

        /// <summary>
        /// 保存商品在仓库的期初库存, its details and their serial numbers in one transaction.
        /// Without details (no batch, attribute or position kept) the stock is one detail holding
        /// the model's quantity, amount and serial numbers. Refused once the account has started.
        /// </summary>
        public IResultData SaveData(OpeningStockModel model)
        {
            IResultData refused = RefuseWhenOpen();
            if (refused != null)
            {
                return refused;
            }
            return SaveTransaction.Run(Db, delegate
            {
                // The stock row is saved first (its old details and their serials go with it);
                // the procedure hands back the row's StockID.
                IHashObject output;
                Db.AddParameter("@GoodsID", model.GoodsID);
                Db.AddParameter("@WhsID", model.WhsID);
                Db.AddParameter("@Qty", model.Qty);
                Db.AddParameter("@Price", model.Price);
                Db.AddParameter("@Total", model.Total);
                Db.AddOutputParameter("@StockID", model.StockID);
                Db.ExecuteProcedureAndOutputParameter("UP_BD_SaveOpeningGoodsStock", out output);
                int stockID = Convert.ToInt32(output["@StockID"]);

                List<OpeningStockDetail> details = model.details;
                if (details.Count == 0)
                {
                    details = new List<OpeningStockDetail>
                    {
                        new OpeningStockDetail { Qty = model.Qty, CostPrice = model.Price, CostTotal = model.Total, Serials = model.Serials }
                    };
                }
                foreach (OpeningStockDetail detail in details)
                {
                    Db.AddParameter("@StockID", stockID);
                    Db.AddParameter("@WhsPtID", detail.WhsPtID);
                    Db.AddParameter("@Ppt1ID", detail.Ppt1ID);
                    Db.AddParameter("@Ppt2ID", detail.Ppt2ID);
                    Db.AddParameter("@BatchNumber", detail.BatchNumber);
                    Db.AddParameter("@ProductDate", detail.ProductDate);
                    Db.AddParameter("@EndDate", detail.EndDate);
                    Db.AddParameter("@Qty", detail.Qty);
                    Db.AddParameter("@CostPrice", detail.CostPrice);
                    Db.AddParameter("@CostTotal", detail.CostTotal);
                    Db.AddOutputParameter("@StockDetailID", 0);
                    Db.ExecuteProcedureAndOutputParameter("UP_BD_SaveOpeningGoodsStockDetail", out output);
                    SaveSerials(output["@StockDetailID"], detail.Serials);
                }
            }, "期初库存保存失败，请稍后重试");
        }

        private void SaveSerials(object stockDetailID, List<BillSerial> serials)
        {
            if (serials.Count == 0)
            {
                return;
            }
            StringBuilder sql = new StringBuilder("INSERT INTO BD_OpeningSerial (Serial, StockDetailID) VALUES");
            for (int i = 0; i < serials.Count; i++)
            {
                sql.AppendFormat("{0}(@Serial{1}, @StockDetailID)", i == 0 ? " " : ",", i);
                Db.AddParameter("@Serial" + i, serials[i].Serial);
            }
            Db.AddParameter("@StockDetailID", stockDetailID);
            Db.ExecuteNonQuerySQL(sql.ToString());
        }
    }
}
