/*
 * Data access for goods attributes, with colors in BD_Goods_Ppt1 and sizes in BD_Goods_Ppt2. Each
 * statement is built by inserting the index 1 or 2 into the table and column names. Saving and
 * updating first refuse a number or value already used by another attribute of the same kind.
 * Deleting is refused while an attribute group references the attribute. GetUpdateData lists every
 * value of one kind for the online-store upload.
 */
namespace D9.DAL.BaseInfo.ProduceInfo
{
    using System.Data;
    using D9.Interface.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Task;
    using StructureMap;

    /// <summary>
    /// 商品属性：颜色（type 为 color）在 BD_Goods_Ppt1，尺码在 BD_Goods_Ppt2；属性组 BD_Goods_PptGroup 用它们
    /// </summary>
    public class PtypeAttributeDAL : DALParent
    {
        public PtypeAttributeDAL()
        {
        }

        public PtypeAttributeDAL(Task db) : base(db)
        {
        }

        /// <summary>
        /// 属性的序号：颜色1，尺码2
        /// </summary>
        private static int PptIndex(string type)
        {
            // A null type counts as color. Any other string, including "size" or "Color" with a
            // capital letter, selects the size table.
            return (type ?? "color") == "color" ? 1 : 2;
        }

        /// <summary>
        /// 新增属性：编号或值已有时不保存
        /// </summary>
        public bool SaveData(PtypeAttributeModel model)
        {
            // The index is only ever 1 or 2, so the formatted names can only refer to the two
            // attribute tables.
            int n = PptIndex(model.Type);
            if (Exists(model, n))
            {
                return false;
            }
            AddValues(model);
            // Code goes into the number column and Name into Value, the same columns Exists
            // compares.
            Db.ExecuteNonQuerySQL(string.Format("INSERT INTO dbo.BD_Goods_Ppt{0}(Ppt{0}NO,Value,Remark) VALUES(@Code,@Name,@Remark)", n));
            return true;
        }

        /// <summary>
        /// 修改属性：编号或值不能与其它属性相同
        /// </summary>
        public bool UpDateData(PtypeAttributeModel model)
        {
            int n = PptIndex(model.Type);
            if (Exists(model, n))
            {
                return false;
            }
            AddValues(model);
            Db.AddParameter("@PptID", model.PptID);
            // Returns true only when a row with this PptID exists in the chosen table and was
            // updated.
            return Db.ExecuteNonQuerySQL(string.Format("UPDATE dbo.BD_Goods_Ppt{0} SET Ppt{0}NO=@Code,Value=@Name,Remark=@Remark WHERE Ppt{0}ID=@PptID", n)) > 0;
        }

        private void AddValues(PtypeAttributeModel model)
        {
            // Nulls become "", so each parameter always carries a string.
            Db.AddParameter("@Code", model.Code ?? "");
            Db.AddParameter("@Name", model.Name ?? "");
            Db.AddParameter("@Remark", model.Remark ?? "");
        }

        private bool Exists(PtypeAttributeModel model, int n)
        {
            AddValues(model);
            Db.AddParameter("@PptID", model.PptID);
            // A clash on either the number or the value counts. Excluding the attribute's own
            // PptID lets an update keep its current values.
            return Db.ExecuteIntSQL(string.Format("SELECT COUNT(1) FROM dbo.BD_Goods_Ppt{0} WHERE (Ppt{0}NO=@Code OR Value=@Name) AND Ppt{0}ID<>@PptID", n)) > 0;
        }

        /// <summary>
        /// 删除属性：属性组用到的不删除
        /// </summary>
        public bool DeleteData(PtypeAttributeModel model)
        {
            if (IsUsed(model))
            {
                return false;
            }
            Db.AddParameter("@PptID", model.PptID);
            return Db.ExecuteNonQuerySQL(string.Format("DELETE FROM dbo.BD_Goods_Ppt{0} WHERE Ppt{0}ID=@PptID", PptIndex(model.Type))) > 0;
        }

        private bool IsUsed(PtypeAttributeModel model)
        {
            Db.AddParameter("@PptID", model.PptID);
            // The group table has one column per kind (Ppt1ID and Ppt2ID), so the same index picks
            // which column to search.
            return Db.ExecuteIntSQL(string.Format("SELECT COUNT(1) FROM dbo.BD_Goods_PptGroup WHERE Ppt{0}ID=@PptID", PptIndex(model.Type))) > 0;
        }

        /// <summary>
        /// 属性是否已被使用：IsSuccess 为 true 表示已使用
        /// </summary>
        public IResultData CheckDeleteData(PtypeAttributeModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            // IsSuccess is true when the attribute is in use, which is the opposite of a normal
            // success flag; CustomData then holds the message.
            result.IsSuccess = IsUsed(model);
            result.CustomData = result.IsSuccess ? "该属性已被属性组使用" : "";
            return result;
        }

        /// <summary>
        /// 上传网店的属性值（Type：1颜色，2尺码）：PptID、PptNo、Value、Remark
        /// </summary>
        public DataTable GetUpdateData(int Type)
        {
            // Any Type other than 1, such as 0 or 3, reads sizes.
            int n = Type == 1 ? 1 : 2;
            return Db.ExecuteSQL(string.Format("SELECT Ppt{0}ID AS PptID,Ppt{0}NO AS PptNo,Value,Remark FROM dbo.BD_Goods_Ppt{0} ORDER BY Ppt{0}ID", n));
        }
    }
}
