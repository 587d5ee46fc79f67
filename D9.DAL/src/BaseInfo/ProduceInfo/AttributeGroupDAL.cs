/*
 * Data access for attribute groups, each a set of color-and-size combinations. SaveData and
 * UpDateData share one path: a stored procedure writes the group row, the group id is written back
 * to the model, and each combination in GroupList is then saved under that id. A group can be
 * deleted only while no goods row references it. GetFormData bundles the colors, sizes and
 * existing combinations an edit page needs, and the Find methods search colors and sizes by number
 * or value.
 */
namespace D9.DAL.BaseInfo.ProduceInfo
{
    using System.Data;
    using D9.Interface.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Web.Script;
    using StructureMap;

    /// <summary>
    /// 商品属性组：组合（颜色 Ppt1ID × 尺码 Ppt2ID）在 BD_Goods_PptGroup，商品用 BD_Goods.PptGroupID 引用
    /// </summary>
    public class AttributeGroupDAL : DALParent
    {
        /// <summary>
        /// 属性组列表
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryAttributeGroupList", param);
        }

        /// <summary>
        /// 新增属性组
        /// </summary>
        public IResultData SaveData(AttributeGroupModel model)
        {
            return Save(model, "UP_BD_SaveAttributeGroup");
        }

        /// <summary>
        /// 修改属性组
        /// </summary>
        public IResultData UpDateData(AttributeGroupModel model)
        {
            return Save(model, "UP_BD_UpdateAttributeGroup");
        }

        /// <summary>
        /// 组行由存储过程写入并返回 PptGroupID，组合（GroupList 的每项）随后逐条写入
        /// </summary>
        private IResultData Save(AttributeGroupModel model, string procedureName)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            DataTable dt = Db.ExecuteProcedure(procedureName, BaseInfoSql.ToParams(model));
            // ReturnedID receives the model's current id as its third argument. The id it yields
            // is stored on the model before the combinations are saved, because each combination
            // is written with this PptGroupID.
            model.PptGroupID = (int)BaseInfoSql.ReturnedID(dt, "PptGroupID", model.PptGroupID);
            // The combinations must be saved after the group row, since a new group has no id
            // until the procedure has run.
            BaseInfoSql.SaveItems(Db, model.GroupList, "PptGroupID", model.PptGroupID, "UP_BD_SaveAttributeGroupDetail");
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 删除属性组
        /// </summary>
        public bool DeleteData(AttributeGroupModel model)
        {
            // The usage check runs first; a group still used by goods is left in place and false
            // is returned.
            if (!CheckDeleteData(model))
            {
                return false;
            }
            Db.AddParameter("@PptGroupID", model.PptGroupID);
            // Returns true only when a row was actually removed, so an unknown id also yields
            // false.
            return Db.ExecuteNonQuerySQL("DELETE FROM dbo.BD_Goods_PptGroup WHERE PptGroupID=@PptGroupID") > 0;
        }

        /// <summary>
        /// 属性组编辑页的数据（type：S2K 新建，R 修改）：颜色、尺码和已有的组合
        /// </summary>
        public IHashObject GetFormData(int pptGroupID, string type)
        {
            Db.AddParameter("@PptGroupID", pptGroupID);
            Db.AddParameter("@Type", type);
            // The procedure returns up to three result sets in a fixed order: colors, sizes, then
            // combinations.
            DataTable[] tables = Db.ExecuteProcedureEx("UP_BD_QueryAttributeGroupData");
            IHashObject data = new HashObject();
            // A missing result set becomes an empty table, so callers can always read all three
            // keys.
            data["ColorData"] = tables.Length > 0 ? tables[0] : new DataTable();
            data["SizeData"] = tables.Length > 1 ? tables[1] : new DataTable();
            data["GroupData"] = tables.Length > 2 ? tables[2] : new DataTable();
            return data;
        }

        /// <summary>
        /// 编号或值含查询内容的颜色
        /// </summary>
        public DataTable FindColorData(string queryInfo)
        {
            // A null search becomes "" before being made a LIKE parameter, and the same parameter
            // is matched against both the number and the value.
            Db.AddLikeParameter("@QueryInfo", queryInfo ?? "");
            return Db.ExecuteSQL("SELECT Ppt1ID,Ppt1NO,Value FROM dbo.BD_Goods_Ppt1 WHERE Ppt1NO LIKE @QueryInfo OR Value LIKE @QueryInfo ORDER BY Ppt1ID");
        }

        /// <summary>
        /// 编号或值含查询内容的尺码
        /// </summary>
        public DataTable FindSizeData(string queryInfo)
        {
            Db.AddLikeParameter("@QueryInfo", queryInfo ?? "");
            return Db.ExecuteSQL("SELECT Ppt2ID,Ppt2NO,Value FROM dbo.BD_Goods_Ppt2 WHERE Ppt2NO LIKE @QueryInfo OR Value LIKE @QueryInfo ORDER BY Ppt2ID");
        }

        /// <summary>
        /// 没有商品用这个属性组时才能删除
        /// </summary>
        public bool CheckDeleteData(AttributeGroupModel model)
        {
            Db.AddParameter("@PptGroupID", model.PptGroupID);
            // Any goods row with this PptGroupID makes the count non-zero and blocks deletion.
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Goods WHERE PptGroupID=@PptGroupID") == 0;
        }

        /// <summary>
        /// 用这个属性组的商品（上传网店用）
        /// </summary>
        public DataTable getGoodsDetail(int pptGroupID)
        {
            Db.AddParameter("@PptGroupID", pptGroupID);
            return Db.ExecuteProcedure("UP_BD_QueryPptGroupGoods");
        }

        /// <summary>
        /// 保存属性组商品的组合关系
        /// </summary>
        public void SaveGoodsRelationship(int pptGroupID)
        {
            Db.AddParameter("@PptGroupID", pptGroupID);
            Db.ExecuteProcedure("UP_BD_SavePptGroupRelationship");
        }
    }
}
