/*
 * Data access for the codes a business partner uses for each product, with one code per partner
 * and product. SetData refuses a code that the same partner already uses for another product, then
 * updates the existing code or inserts a new one in a single statement. ClearData removes one
 * code. CopyCode copies one partner's codes to another partner without touching products or codes
 * the target already has.
 */
namespace D9.DAL.BaseInfo.ProduceInfo
{
    using System.Data;
    using D9.Interface.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Web.Script;
    using StructureMap;

    /// <summary>
    /// 客户商品对应编码（BD_Goods_NO：BTypeID、GoodsID、GoodsNO）
    /// </summary>
    public class MultPtypeCodeDAL : DALParent
    {
        /// <summary>
        /// 查询往来单位的商品编码
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryMultPtypeCodeList", param);
        }

        /// <summary>
        /// 设置编码：同一往来单位下编码不能重复，每个往来单位和商品只有一个编码
        /// </summary>
        public IResultData SetData(MultPtypeCodeModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            Db.AddParameter("@GoodsID", model.GoodsID);
            Db.AddParameter("@BTypeID", model.BTypeID);
            Db.AddParameter("@GoodsNO", model.GoodsNO);
            // A row here means the same partner already uses this GoodsNO for a different GoodsID.
            // Re-saving a product's own code does not match, because of the GoodsID<> condition.
            if (Db.ExecuteFirstRowSQL("select 1 from BD_Goods_NO where BTypeID =@BTypeID and GoodsNO = @GoodsNO and GoodsID<>@GoodsID") != null)
            {
                result.IsSuccess = false;
                result.CustomData = "该往来单位下已经有相同的商品编码";
                return result;
            }
            // The parameters are added again so the upsert statement has them, whatever the check
            // query left in Db.
            Db.AddParameter("@GoodsID", model.GoodsID);
            Db.AddParameter("@BTypeID", model.BTypeID);
            Db.AddParameter("@GoodsNO", model.GoodsNO);
            // IF EXISTS keeps one row per partner and product: an existing row only has its
            // GoodsNO changed, and otherwise a new row is inserted.
            Db.ExecuteNonQuerySQL(@"if exists(select 1 from BD_Goods_NO where GoodsID = @GoodsID and BTypeID = @BTypeID) UPDate BD_Goods_NO set GoodsNO = @GoodsNO where GoodsID = @GoodsID and BTypeID = @BTypeID else Insert Into BD_Goods_NO(BTypeID,GoodsID,GoodsNO) values(@BTypeID,@GoodsID,@GoodsNO)");
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 清除往来单位的商品编码
        /// </summary>
        public IResultData ClearData(MultPtypeCodeModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            Db.AddParameter("@GoodsID", model.GoodsID);
            Db.AddParameter("@BTypeID", model.BTypeID);
            // When the pair has no code, nothing is deleted and success is still reported.
            Db.ExecuteNonQuerySQL("DELETE FROM BD_Goods_NO WHERE GoodsID = @GoodsID AND BTypeID = @BTypeID");
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 把往来单位 mBtypeID 的商品编码复制给 btypeID（目标已有编码的商品不变）
        /// </summary>
        public IResultData CopyCode(int btypeID, string mBtypeID)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            int source;
            // A non-numeric source such as "abc", or a source equal to the target, is refused
            // before any SQL runs.
            if (!int.TryParse(mBtypeID, out source) || source == btypeID)
            {
                result.IsSuccess = false;
                result.CustomData = "请选择另一个往来单位复制编码";
                return result;
            }
            Db.AddParameter("@BTypeID", btypeID);
            Db.AddParameter("@MBTypeID", source);
            // A source row is skipped when the target already has a row for the same product or
            // the same code. For example, if the source has (G1,"A01") and (G2,"A02") and the
            // target has (G3,"A01"), only (G2,"A02") is copied, because "A01" is already taken.
            Db.ExecuteNonQuerySQL(@"Insert Into BD_Goods_NO(BTypeID,GoodsID,GoodsNO) SELECT @BTypeID,m.GoodsID,m.GoodsNO FROM BD_Goods_NO m
                                    WHERE m.BTypeID=@MBTypeID AND NOT EXISTS(SELECT 1 FROM BD_Goods_NO t WHERE t.BTypeID=@BTypeID AND (t.GoodsID=m.GoodsID OR t.GoodsNO=m.GoodsNO))");
            result.IsSuccess = true;
            return result;
        }
    }
}
