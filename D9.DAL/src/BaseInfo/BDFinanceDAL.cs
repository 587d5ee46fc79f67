/*
 * Maintains the finance-item tree in BD_Finance. A new item is inserted under ParID in one
 * transaction that also raises the parent's SonNum. An edit changes only the number, name and
 * remark. A delete is refused while the item has children or is in use, and a completed delete
 * lowers the parent's SonNum. Save and UpdateData first run CheckNo through
 * BaseInfoSql.RefuseDuplicate, and the usage, class and state methods hand off to BaseInfoSql or
 * stored procedures.
 */
namespace D9.DAL.BaseInfo
{
    using System.Data;
    using System.Text;
    using D9.Interface.Model;
    using D9.Model;
    using Galbenia.Web.Script;
    using StructureMap;

    /// <summary>
    /// 财务项目（BD_Finance）：每行有下级数（SonNum）、层级（Lvl）和路径（Path），前五位是大类
    /// </summary>
    public class BDFinanceDAL : DALParent
    {
        /// <summary>
        /// 在 ParID 下新增财务项目：编号不能重复，上级的 SonNum 同批加一
        /// </summary>
        public IResultData Save(BDFinanceModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            // CheckNo has already filled result with the clashing item's name, so the early return
            // hands that message back.
            if (!CheckNo(model, result))
            {
                return result;
            }
            AddValues(model);
            StringBuilder builder = new StringBuilder();
            // The INSERT reads @lvl and @path, which are not added as parameters here; the batch
            // relies on the SQL that GetBasePathSql puts in front.
            builder.Append(AppStringSql.GetBasePathSql("BD_Finance", "FinanceID"));
            // The parent's SonNum is raised in the same batch as the insert, so it keeps counting
            // the children.
            builder.Append("UPDATE dbo.BD_Finance SET SonNum+=1 WHERE FinanceID=@ParID ");
            builder.Append("INSERT INTO dbo.BD_Finance(FinanceNO,FinanceName,ParID,Lvl,Path,Remark) VALUES(@FinanceNO,@FinanceName,@ParID,@lvl,@path,@Remark)");
            Db.BeginTransaction();
            try
            {
                Db.ExecuteNonQuerySQL(builder.ToString());
                Db.CommitTransaction();
                result.IsSuccess = true;
            }
            catch
            {
                // Any error undoes both the SonNum increment and the insert; the exception itself
                // is swallowed and becomes a failure message.
                Db.RollbackTransaction();
                result.IsSuccess = false;
                result.CustomData = "保存失败，请重试";
            }
            return result;
        }

        /// <summary>
        /// 修改财务项目的编号、名称、备注
        /// </summary>
        public void UpdateData(BDFinanceModel model, IResultData result)
        {
            if (!CheckNo(model, result))
            {
                return;
            }
            AddValues(model);
            Db.AddParameter("@FinanceID", model.FinanceID);
            // A FinanceID of 0 or an unknown id matches no row and gives the failure message.
            // ParID, Lvl and Path stay as they are.
            result.IsSuccess = Db.ExecuteNonQuerySQL("UPDATE dbo.BD_Finance SET FinanceNO=@FinanceNO,FinanceName=@FinanceName,Remark=@Remark WHERE FinanceID=@FinanceID") > 0;
            if (!result.IsSuccess)
            {
                result.CustomData = "保存失败，请重试";
            }
        }

        private void AddValues(BDFinanceModel model)
        {
            Db.AddParameter("@FinanceNO", model.FinanceNO ?? "");
            Db.AddParameter("@FinanceName", model.FinanceName ?? "");
            Db.AddParameter("@Remark", model.Remark ?? "");
            Db.AddParameter("@ParID", model.ParID);
        }

        /// <summary>
        /// 编号与其它项目相同时结果为失败，带上那个项目的名称
        /// </summary>
        private bool CheckNo(BDFinanceModel model, IResultData result)
        {
            Db.AddParameter("@FinanceNO", model.FinanceNO ?? "");
            Db.AddParameter("@FinanceID", model.FinanceID);
            // FinanceID<>@FinanceID leaves the item itself out, so an edit that keeps its own
            // number passes.
            return !BaseInfoSql.RefuseDuplicate(Db, "SELECT FinanceName FROM dbo.BD_Finance WHERE FinanceNO=@FinanceNO AND FinanceID<>@FinanceID", "财务项目", result);
        }

        /// <summary>
        /// 财务项目树：typeid、parid、typename
        /// </summary>
        public DataTable GetTreeData()
        {
            // Ordering by Path lists each parent before its descendants, because a child's Path
            // starts with its parent's Path (the prefix rule GetTreePath joins on).
            return Db.ExecuteSQL("SELECT FinanceID AS typeid,ParID AS parid,FinanceName AS typename,Path,Lvl,SonNum FROM dbo.BD_Finance ORDER BY Path");
        }

        /// <summary>
        /// 删除财务项目：有下级或已被使用时不删除
        /// </summary>
        public void DeleteRowData(BDFinanceModel model, IResultData result)
        {
            Db.AddParameter("@FinanceID", model.FinanceID);
            // Children are counted directly rather than read from SonNum.
            if (Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Finance WHERE ParID=@FinanceID") > 0)
            {
                result.IsSuccess = false;
                result.CustomData = "当前财务项目有下级，不能删除";
                return;
            }
            // Type 'A' asks UP_BD_CheckUsed about finance items; any non-empty answer means the
            // item is in use.
            if (CheckUseData(Db, model.FinanceID))
            {
                result.IsSuccess = false;
                result.CustomData = "当前财务项目已被使用，不能删除";
                return;
            }
            Db.AddParameter("@FinanceID", model.FinanceID);
            Db.AddParameter("@ParID", model.ParID);
            // @@ROWCOUNT guards the decrement, so deleting an already missing item leaves the
            // parent's SonNum unchanged. The parent is the model's ParID as supplied.
            Db.ExecuteNonQuerySQL(@"DELETE FROM dbo.BD_Finance WHERE FinanceID=@FinanceID
                                    IF @@ROWCOUNT>0 UPDATE dbo.BD_Finance SET SonNum-=1 WHERE FinanceID=@ParID");
            // Success is reported even when no row was deleted.
            result.IsSuccess = true;
        }

        /// <summary>
        /// 财务项目列表
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryFinanceList", param);
        }

        /// <summary>
        /// 财务项目是否已被使用
        /// </summary>
        public bool CheckUseData(DbHelper db, int financeID)
        {
            return BaseInfoSql.CheckUsed(db, financeID, 'A') != "";
        }

        /// <summary>
        /// 财务项目分类：在本项目下加一个下级，本项目变成分类；存储过程返回的第一格不为空时是拒绝的原因
        /// </summary>
        public void AddClassData(BDFinanceModel model, IResultData result)
        {
            // Every simple member of the model goes to the procedure as a parameter via ToParams.
            DataTable dt = Db.ExecuteProcedure("UP_BD_AddFinanceClass", BaseInfoSql.ToParams(model));
            // An empty result table, or a NULL first cell, counts as success. Otherwise the first
            // cell is the refusal reason and is kept in CustomData.
            string message = dt.Rows.Count > 0 && dt.Columns.Count > 0 ? System.Convert.ToString(dt.Rows[0][0]) : "";
            result.IsSuccess = message == "";
            result.CustomData = message;
        }

        /// <summary>
        /// 项目不是已经处于要改成的状态时为 true
        /// </summary>
        public bool FindState(int isEnable, BDFinanceModel model)
        {
            if (model == null)
            {
                return false;
            }
            Db.AddParameter("@FinanceID", model.FinanceID);
            Db.AddParameter("@isEnable", isEnable);
            // Example: for item 7 with Stt=1, isEnable 1 gives a count of 1 and returns false. An
            // id with no row at all returns true.
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Finance WHERE FinanceID=@FinanceID AND Stt=@isEnable") == 0;
        }

        /// <summary>
        /// 启用(1)停用(0)
        /// </summary>
        public bool ChangeState(int isEnable, BDFinanceModel model)
        {
            // A null model gives false without touching the database.
            return model != null && BaseInfoSql.ChangeState(Db, "BD_Finance", "FinanceID", isEnable, model.FinanceID);
        }
    }
}
