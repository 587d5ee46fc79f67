/*
 * Maintains BD_Custom records, the user-defined base data that custom items with SourceType 3
 * point to. Lists are read through a stored procedure. Saving first rejects a duplicate code and
 * an unknown CustTypeID. It then builds the insert or update text from the public fields of
 * CustomBaseModel by reflection and binds every field as @FieldName. Deletion is refused while any
 * Goods or BType custom value column of a SourceType 3 item holds the record's CustID.
 */
namespace D9.DAL.BaseInfo
{
    using System.Data;
    using System.Linq;
    using System.Text;
    using Galbenia.Task;
    using Galbenia.Web.Script;
    using D9.Interface.Model;
    using D9.Model;
    using D9.Model.BaseInfo;
    using D9.Common;
    using StructureMap;
    /// <summary>
    /// 自定义基础资料Dal类
    /// </summary>
    public class CustomBaseDAL : DALParent
    {
        public CustomBaseDAL(Task db) : base(db)
        {

        }

        public CustomBaseDAL()
        {

        }
        /// <summary>
        /// 查找自定义基础资料
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable GetData(IHashObject param)
        {
            // A hash with exactly two entries is padded with defaults: QueryIndex -1, an empty
            // QueryData and ParId 1. Any other count is passed to the procedure as given.
            if (param.Count == 2)
            {
                param["QueryIndex"] = -1;
                param["QueryData"] = "";
                param["ParId"] = 1;
            }
            return Db.ExecuteProcedure("UP_BD_QueryCustomBaseList", param);
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="model"></param>
        public void SaveData(CustomBaseModel model, IResultData result)
        {
            StringBuilder insertColumns = new StringBuilder();
            StringBuilder insertValues = new StringBuilder();
            StringBuilder updateSets = new StringBuilder();
            // index counts every field, CustID included, so it can detect the last field in
            // reflection order.
            int index = 0;

            string type = this.CheckData("Code", model);
            if (type != "")
            {
                result.IsSuccess = false;
                result.CustomData = string.Format("与名称【{0}】的编号相同", type);
                return;
            }

            if (!CheckTypeExists(model))
            {
                result.IsSuccess = false;
                result.CustomData = "自定义基础资料类型不存在";
                return;
            }

            var fields = typeof(CustomBaseModel).GetFields();
            foreach (var fieldInfo in fields)
            {
                if (fieldInfo.Name != "CustID")
                {
                    // The closing text is attached to the last field, so the layout relies on
                    // CustID not being last. For the fields CustID, CustCode and CustName this
                    // gives "CustCode ,CustName) VALUES ( " and "@CustCode ,@CustName )".
                    if (index == fields.Length - 1)
                    {
                        insertColumns.Append(string.Format("{0}) VALUES ( ", fieldInfo.Name));
                        insertValues.Append(string.Format("@{0} )", fieldInfo.Name));
                        updateSets.Append(string.Format("{0} = @{0} ", fieldInfo.Name));
                    }
                    else
                    {
                        insertColumns.Append(string.Format("{0} ,", fieldInfo.Name));
                        insertValues.Append(string.Format("@{0} ,", fieldInfo.Name));
                        updateSets.Append(string.Format("{0} = @{0} ,", fieldInfo.Name));
                    }
                }
                // CustID is bound as well, even though it is left out of the column lists, because
                // the update's WHERE clause needs it.
                Db.AddParameter(string.Format("@{0}", fieldInfo.Name), fieldInfo.GetValue(model));
                index++;
            }
            StringBuilder insertString = new StringBuilder();
            insertString.Append("DECLARE @NewID INT");
            insertString.Append(string.Format(" INSERT INTO BD_Custom({0}{1} ", insertColumns, insertValues));
            insertString.Append(" SELECT @NewID = @@IDENTITY");
            string newString = insertString.ToString();

            //update
            string updateString = string.Format("UPDATE BD_Custom SET {0}  WHERE CustID=@CustID", updateSets.ToString());

            try
            {
                // CustID 0 means a new record and selects the insert. Any other value updates the
                // row with that CustID.
                Db.ExecuteNonQuerySQL(model.CustID == 0 ? newString : updateString);
                result.IsSuccess = true;
            }
            catch
            {
                // Any database error produces the same generic message on the caller's result
                // object.
                result.IsSuccess = false;
                result.CustomData = "保存失败，请重试";
            }

        }

        /// <summary>
        /// 判断自定义基础资料编号名称是否重复
        /// </summary>
        /// <param name="type"></param>
        /// <param name="bmodel"></param>
        /// <returns></returns>
        private string CheckData(string type, CustomBaseModel bmodel)
        {
            // type "Name" checks names and anything else checks codes. For example, "Code" builds
            // "select CustName from BD_Custom where CustCode=@CustCode".
            string otherType = type == "Name" ? "Code" : "Name";

            string sql = string.Format("select Cust{1} from BD_Custom where Cust{0}=@Cust{0} ", type, otherType);
            if (type == "Name")
            {
                Db.AddParameter("@CustName", bmodel.CustName);
            }
            else
            {
                Db.AddParameter("@CustCode", bmodel.CustCode);
            }

            if (bmodel.CustID != 0)
            {
                Db.AddParameter("@CustID", bmodel.CustID);
                // When editing, the record's own row is excluded so that keeping its code is not
                // flagged as a duplicate.
                sql = string.Format("{0} and CustID<>@CustID", sql);
            }

            DataRow dr = Db.ExecuteFirstRowSQL(sql);
            if (dr == null)
            {
                return "";
            }
            else
            {
                // An empty string means no duplicate. Otherwise the return is the other attribute
                // of the first conflicting row.
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// 判断自定义基础资料是否使用
        /// </summary>
        /// <param name="type">自定义基础资料类型</param>
        /// <param name="CustID">自定义基础资料标志</param>
        /// <returns></returns>
        private string CheckCustomDataUsed(string type, int CustID)
        {
            string squeryData = string.Empty;
            // type forms the table names, for example "Goods" gives BD_Goods_CustomItem and
            // BD_Goods_CustomVal. Only SourceType 3 items can hold BD_Custom IDs.
            string sql = string.Format("SELECT CustItemID FROM BD_{0}_CustomItem WHERE SourceType = 3", type);
            string queryDataStr = string.Empty;
            DataTable custItemDT = Db.ExecuteSQL(sql);
            if (custItemDT.Rows == null || custItemDT.Rows.Count == 0)
            {
                // With no such items the record cannot be referenced, so an empty string means not
                // used.
                return "";
            }
            foreach (DataRow row in custItemDT.Rows)
            {
                squeryData += " CustVal" + row[0].ToString() + " = " + CustID + " OR";
            }
            // The trailing " OR" (3 characters) is cut off. For example, items 2 and 5 with CustID
            // 7 give " CustVal2 = 7 OR CustVal5 = 7".
            squeryData = squeryData.Substring(0, squeryData.Length - 3);
            queryDataStr = string.Format("SELECT 1 FROM BD_{0}_CustomVal WHERE {1} ", type, squeryData);
            DataTable data = Db.ExecuteSQL(queryDataStr);
            if (data == null || data.Rows == null || data.Rows.Count == 0)
            {
                return "";
            }
            // DataRow.ToString returns the type name, so the value is only a non-empty marker
            // meaning the record is in use.
            return data.Rows[0].ToString();
        }
        
        /// <summary>
        /// 判断自定义基础资料类型存在
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private bool CheckTypeExists(CustomBaseModel model)
        {
            DataTable data = new DataTable();
            string sql = string.Format("SELECT 1 FROM BD_Custom_Type WHERE CustTypeID = {0}", model.CustTypeID);
            // Returns true only when BD_Custom_Type has a row with the model's CustTypeID.
            return Db.ExecuteSQL(sql).Rows.Count > 0;
        }

        /// <summary>
        /// 删除自定义项目
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData Delete(CustomBaseModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            try
            {
                //判断自定义基础资料是否被引用,如果有被引用的不可删除
                if (CheckCustomDataUsed("Goods", model.CustID) != "")
                {
                    result.IsSuccess = false;
                    result.CustomData = "自定义基础资料在商品信息中使用，不能删除";
                    return result;
                }
                //判断是否有往来单位使用自定义基础资料
                if (CheckCustomDataUsed("BType", model.CustID) != "")
                {
                    result.IsSuccess = false;
                    result.CustomData = "自定义基础资料在往来单位中使用，不能删除";
                    return result;
                }

                // Both reference checks have passed at this point, so the delete proceeds. The
                // existence guard turns the deletion of a missing record into a no-op that still
                // reports success.
                Db.AddParameter("@CustID", model.CustID);
                string sql = @"If not exists(select 1 from BD_Custom where CustID=@CustID) return
                                delete from BD_Custom where CustID=@CustID ";
                Db.ExecuteNonQuerySQL(sql);
                result.IsSuccess = true;
            }
            catch
            {
                result.IsSuccess = false;
                result.CustomData = "自定义基础资料删除失败";
            }
            return result;
        }
    }
}
