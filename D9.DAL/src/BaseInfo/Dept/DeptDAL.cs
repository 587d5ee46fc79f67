/*
 * Keeps the department tree in BD_Dept. Callers check a code with CodeFree and a planned delete
 * with CheckBefore. SaveData inserts under ParID and raises the parent's SonNum, and UpdateData
 * changes only the descriptive columns. DeleteData removes a row and lowers the parent's SonNum.
 * AddValues supplies the parameters that insert and update share.
 */
namespace D9.DAL.BaseInfo.Dept
{
    using System.Data;
    using System.Text;
    using D9.Model.BaseInfo;
    using Galbenia.Web.Script;

    /// <summary>
    /// 部门（BD_Dept）：每行有下级数（SonNum）、层级（Lvl）和路径（Path），新增时路径由 AppStringSql 生成
    /// </summary>
    public class DeptDAL : DALParent
    {
        /// <summary>
        /// 部门编号可用（没有其它部门用它）时为 true；deptID 是本部门，新增时为 0
        /// </summary>
        public bool CodeFree(string deptCode, int deptID)
        {
            // Example: if code D01 is held only by department 4, it is free for deptID 4 and taken
            // for 0.
            return BaseInfoSql.CodeFree(Db, "BD_Dept", "DeptCode", "DeptID", deptCode, deptID);
        }

        /// <summary>
        /// 新增部门：同一批语句里上级的 SonNum 加一
        /// </summary>
        public bool SaveData(DeptModel model)
        {
            // SaveData does not check the code itself; CodeFree is a separate call.
            AddValues(model);
            StringBuilder builder = new StringBuilder();
            // @lvl and @path in the INSERT are not added as parameters here; the batch relies on
            // the SQL that GetBasePathSql puts in front.
            builder.Append(AppStringSql.GetBasePathSql("BD_Dept", "DeptID"));
            // The parent's SonNum rises in the same batch, so it keeps counting the children.
            builder.Append("UPDATE dbo.BD_Dept SET SonNum+=1 WHERE DeptID=@ParID ");
            builder.Append("INSERT INTO dbo.BD_Dept(DeptCode,DeptName,DeptAbbName,Spell,ParID,Lvl,Path,Remark) ");
            builder.Append("VALUES(@DeptCode,@DeptName,@DeptAbbName,@Spell,@ParID,@lvl,@path,@Remark)");
            return Db.ExecuteNonQuerySQL(builder.ToString()) > 0;
        }

        /// <summary>
        /// 修改部门（上级、层级、路径不变）
        /// </summary>
        public bool UpdateData(DeptModel model)
        {
            AddValues(model);
            Db.AddParameter("@DeptID", model.DeptID);
            // Returns false when no row has that DeptID.
            return Db.ExecuteNonQuerySQL("UPDATE dbo.BD_Dept SET DeptCode=@DeptCode,DeptName=@DeptName,DeptAbbName=@DeptAbbName,Spell=@Spell,Remark=@Remark WHERE DeptID=@DeptID") > 0;
        }

        private void AddValues(DeptModel model)
        {
            // Nulls become empty strings, so these columns are written as '' rather than NULL.
            Db.AddParameter("@DeptCode", model.DeptCode ?? "");
            Db.AddParameter("@DeptName", model.DeptName ?? "");
            Db.AddParameter("@DeptAbbName", model.DeptAbbName ?? "");
            Db.AddParameter("@Spell", model.Spell ?? "");
            Db.AddParameter("@Remark", model.Remark ?? "");
            Db.AddParameter("@ParID", model.ParID);
        }

        /// <summary>
        /// 部门列表
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryDeptList", param);
        }

        /// <summary>
        /// 删除前检查：有下级部门或被使用时返回使用它的地方，否则为空
        /// </summary>
        public string CheckBefore(int deptID)
        {
            Db.AddParameter("@DeptID", deptID);
            // A child department blocks deletion before the usage check runs, and the returned
            // text then names the child level.
            if (Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Dept WHERE ParID=@DeptID") > 0)
            {
                return "下级部门";
            }
            // Type 'D' asks UP_BD_CheckUsed about departments; an empty answer means the
            // department is not used.
            return BaseInfoSql.CheckUsed(Db, deptID, 'D');
        }

        /// <summary>
        /// 删除部门，上级的 SonNum 减一
        /// </summary>
        public bool DeleteData(DeptModel model)
        {
            Db.AddParameter("@DeptID", model.DeptID);
            Db.AddParameter("@ParID", model.ParID);
            // @@ROWCOUNT keeps the parent's SonNum unchanged when nothing was deleted. The parent
            // is the ParID the model carries.
            return Db.ExecuteNonQuerySQL(@"DELETE FROM dbo.BD_Dept WHERE DeptID=@DeptID
                                          IF @@ROWCOUNT>0 UPDATE dbo.BD_Dept SET SonNum-=1 WHERE DeptID=@ParID") > 0;
        }

        /// <summary>
        /// 启用(1)停用(0)
        /// </summary>
        public bool ChangeState(int isEnable, int deptID)
        {
            return BaseInfoSql.ChangeState(Db, "BD_Dept", "DeptID", isEnable, deptID);
        }
    }
}
