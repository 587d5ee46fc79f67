/*
 * Manages records in BD_Custom_Type (custom base-data types). Delete removes a type only when no
 * BD_Custom rows and no goods or business-partner custom items refer to it. SaveData checks that
 * no other type has the same TypeCode, then builds the INSERT or UPDATE from the public fields of
 * CustomBaseTypeModel. Every SQL statement runs through the inherited Db object, with values
 * passed as named parameters. Both methods report the outcome through IResultData rather than by
 * throwing.
 */
using System;
using System.Linq;
using System.Text;
using D9.Interface.Model;
using StructureMap;
using System.Data;
using D9.Model.BaseInfo;
using D9.Interface.DAL;
using Galbenia.Web;
using System.Reflection;

namespace D9.DAL.BaseInfo
{
    /// <summary>
    /// 自定义基础资料类型
    /// </summary>
    public class CustomBaseTypeDAL : DALParent 
    {
        public CustomBaseTypeDAL(Galbenia.Task.Task db) : base(db)
        { }

        public CustomBaseTypeDAL() : base()
        { }

        /// <summary>
        /// 删除自定义基础资料类型
        /// </summary>
        public IResultData Delete(CustomBaseTypeModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            try
            { 
                // The three checks run in a fixed order and the first one that finds a reference
                // decides the failure message. Each query gets its own @CustTypeID parameter.
                Db.AddParameter("@CustTypeID", model.CustTypeID);
                if (Db.ExecuteIntSQL("SELECT COUNT (1) FROM dbo.BD_Custom WHERE CustTypeID = @CustTypeID") != 0)
                {
                    result.IsSuccess = false;
                    result.CustomData = "自定义基础资料类型下已经包含基础资料，不能删除";
                    return result;
                }

                Db.AddParameter("@CustTypeID", model.CustTypeID);
                // Only rows with SourceType 3 whose Source equals this ID count as using the type.
                if (Db.ExecuteIntSQL("SELECT COUNT (1) FROM dbo.BD_Btype_CustomItem WHERE SourceType = 3 AND Source = @CustTypeID") != 0)
                {
                    result.IsSuccess = false;
                    result.CustomData = "自定义基础资料类型已被往来单位使用，不能删除";
                    return result;
                }

                Db.AddParameter("@CustTypeID", model.CustTypeID);
                if (Db.ExecuteIntSQL("SELECT COUNT (1) FROM dbo.BD_Goods_CustomItem WHERE SourceType = 3 AND Source = @CustTypeID") != 0)
                {
                    result.IsSuccess = false;
                    result.CustomData = "自定义基础资料类型已被商品使用，不能删除";
                    return result;
                }
                Db.AddParameter("@CustTypeID", model.CustTypeID);
                // If the row no longer exists, the batch returns before the delete and the method
                // still reports success.
                string sql = @"If not exists(select 1 from BD_Custom_Type where CustTypeID = @CustTypeID) Return
                                  delete from BD_Custom_Type where CustTypeID = @CustTypeID ";
                Db.ExecuteNonQuerySQL(sql);
                result.IsSuccess = true;
                return result;
                
            }
            catch
            {
                // Any exception from the checks or the delete becomes a plain failure with a
                // generic message, so the caller never sees the exception.
                result.IsSuccess =false;
                result.CustomData = "自定义基础资料类型删除失败";
                
                return result;
            }
          
        }


        /// <summary>
        /// 保存自定义基础资料类型（增加，修改）
        /// </summary>
        public void SaveData(CustomBaseTypeModel model, IResultData result)
        {
            StringBuilder sbSqlInsert = new StringBuilder();
            StringBuilder sbwhereInsert = new StringBuilder();
            StringBuilder sBsqlUpdate = new StringBuilder();
            int i = 0;
            // A non-empty result is the TypeName of another row that already has this TypeCode, so
            // the save stops before any field parameters are added.
            string newCode = CheckData("Code", model);
            if (newCode != "")
            {
                result.IsSuccess = false;
                result.CustomData = string.Format("与名称【{0}】的编号相同", newCode);
                return;
            }
            // Reflection sees public fields only. For fields CustTypeID, A, B in that order, the
            // result is "INSERT INTO BD_Custom_Type(A ,B) VALUES ( @A ,@B )" and "SET A = @A ,B =
            // @B ". CustTypeID is left out of both column lists because the last-position branch
            // closes the lists.
            FieldInfo[] objClassFields = typeof(CustomBaseTypeModel).GetFields();
            foreach (FieldInfo field in objClassFields)
            {
                if (field.Name != "CustTypeID")
                {

                    if (i == objClassFields.Length - 1)
                    {
                        sbSqlInsert.Append(string.Format("{0}) VALUES ( ", field.Name));
                        sbwhereInsert.Append(string.Format("@{0} )", field.Name));
                        sBsqlUpdate.Append(string.Format("{0} = @{0} ", field.Name));
                    }
                    else
                    {
                        sbSqlInsert.Append(string.Format("{0} ,", field.Name));
                        sbwhereInsert.Append(string.Format("@{0} ,", field.Name));
                        sBsqlUpdate.Append(string.Format("{0} = @{0} ,", field.Name));
                    }
                }

                // A parameter is added for every field, CustTypeID included, because the UPDATE's
                // WHERE clause needs it.
                Db.AddParameter(string.Format("@{0}", field.Name), field.GetValue(model));
                i += 1;
            }

            StringBuilder sbSqlUpdate = new StringBuilder();
            sbSqlUpdate.Append("DECLARE @NewID INT");
            sbSqlUpdate.Append(string.Format(" INSERT INTO BD_Custom_Type({0}{1} ", sbSqlInsert, sbwhereInsert));
            sbSqlUpdate.Append(" SELECT @NewID = @@IDENTITY");
            string SqlInsert = sbSqlUpdate.ToString();
            string sqlupdate = string.Format("UPDATE BD_Custom_Type SET {0}  WHERE CustTypeID=@CustTypeID", sBsqlUpdate.ToString());
            try
            {
                // A CustTypeID of 0 marks a new record and runs the INSERT. Any other value runs
                // the UPDATE against that ID.
                Db.ExecuteNonQuerySQL(model.CustTypeID == 0 ? SqlInsert : sqlupdate);
                result.IsSuccess = true;
            }
            catch
            {
                result.IsSuccess = false;
                result.CustomData = "保存失败，请重试";
            }
        }

        private string CheckData(string type, CustomBaseTypeModel bmodel) {
            // Any type other than "Name" is treated as Code, so CheckData("Code") selects TypeName
            // where TypeCode matches.
            string newtype = type == "Name" ? "Code" : "Name";
            string sql = string.Format("select Type{1} from BD_Custom_Type where Type{0}=@Type{0} ", type, newtype);
            if (type == "Name")
            {
                Db.AddParameter("@TypeName", bmodel.TypeName);
            }
            else {
                Db.AddParameter("@TypeCode", bmodel.TypeCode);
            }

            // When editing, the record's own row is excluded so that saving it with an unchanged
            // code is not a clash.
            if (bmodel.CustTypeID != 0)
            {
                Db.AddParameter("@CustTypeID", bmodel.CustTypeID);
                sql = string.Format("{0} and CustTypeID<>@CustTypeID",sql);
            }
            // Only the first matching row is read, so at most one clashing name is reported.
            DataRow row = Db.ExecuteFirstRowSQL(sql);
            if (row == null)
            {
                return "";
            }
            else
            {
                return row[0].ToString();
            }

        }
    }
}
