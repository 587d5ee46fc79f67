/*
 * Provides shared helpers for base-data maintenance. It logs an operation record, including the
 * BaseInfoID, type and operation, with a timestamp. It also reads the current maximum of a column
 * in a named table.
 */
namespace D9.DAL.BaseInfo
{
    using System;
    using D9.Common;
    using D9.Interface.Model;
    using D9.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Task;
    using Galbenia.Web.Script;
    using StructureMap;
    using System.Text;
    using System.Text.RegularExpressions;
    public class BaseInfoParentDAL:DALParent
    {
        public BaseInfoParentDAL():base()
        {
        }

        /// <summary>
        /// 保存基础资料修改或删除时的上级节点ID
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData SaveData(BaseOperatedRecordModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            StringBuilder builder = new StringBuilder();
            
            string insertString = @" insert into BD_BaseOperatedRecord(IfParentClass,BaseInfoID,BaseType,OperateType,LastUpdateTime) values(@IfParentClass,@BaseInfoID,@BaseType,@OperateType,@LastUpdateTime)";
            Db.AddParameter("@IfParentClass", model.IfParentClass);
            Db.AddParameter("@BaseInfoID", model.BaseInfoID);
            Db.AddParameter("@BaseType", model.BaseType);
            Db.AddParameter("@OperateType", model.OperateType);
            // The timestamp comes from the application server's local clock, not from the
            // database.
            Db.AddParameter("@LastUpdateTime", DateTime.Now);
            Db.BeginTransaction();
            try
            {
                Db.ExecuteNonQuerySQL(insertString);
                result.IsSuccess = true;
                Db.CommitTransaction();
            }
            catch (Exception)
            {
                result.IsSuccess = false;
                result.CustomData = "操作日志保存失败，请重试";
                // A failed insert is rolled back and reported with a generic message. The
                // exception itself is discarded.
                Db.RollbackTransaction();
            }

            return result;
        }
        /// <summary>
        ///  获取新的TypeId插入
        /// </summary>
        /// <returns></returns>
        public int GetNewTypeID(string filed,string tabName)
        {
            // Both names are concatenated into dynamic SQL, so only letters, digits, underscore,
            // dot and square brackets are accepted. For example, "dbo.[BD_Area]" passes but
            // "BD_Area;" or an empty string throws.
            if (!IsSafeIdentifier(filed) || !IsSafeIdentifier(tabName))
            {
                throw new ArgumentException("Invalid field or table name");
            }
            // Returns the current maximum of the column. No increment is applied here.
            return Db.ExecuteIntSQL(" declare @sql varchar(500)"
                  + "set @sql='SELECT max(" + filed + ") as TypeId FROM " + tabName + " ' "
                  + "exec(@sql)");
        }

        private static bool IsSafeIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, @"^[A-Za-z0-9_\.\[\]]+$");
        }
    }
}
