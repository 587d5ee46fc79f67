/*
 * Manages employees in BD_Employee. Saves and updates pass every simple member of the model to
 * stored procedures. DeleteData does not check usage itself, so CheckBefore is meant to run first.
 * The upload flow reads rows with IsUpload=0 through GetUpdateData and then marks them with
 * DealStatus. State changes, code checks and department paths go through BaseInfoSql.
 */
namespace D9.DAL.BaseInfo.Etype
{
    using System.Data;
    using D9.Model.BaseInfo;
    using Galbenia.Web.Script;

    /// <summary>
    /// 职员（经手人）资料：BD_Employee，部门在 BD_Dept；IsUpload 为 0 的职员待上传网店
    /// </summary>
    public class EtypeDAL : DALParent
    {
        /// <summary>
        /// 职员编号可用（没有其它职员用它）时为 true；elyID 是本职员，新增时为 0
        /// </summary>
        public bool CodeFree(string elyCode, int elyID)
        {
            // Example: if code E01 is held only by employee 9, it is free for elyID 9 and taken
            // for 0.
            return BaseInfoSql.CodeFree(Db, "BD_Employee", "ElyCode", "ElyID", elyCode, elyID);
        }

        /// <summary>
        /// 新增职员
        /// </summary>
        public bool SaveData(EtypeModel model)
        {
            // Returns true whenever the procedure does not throw; the code is not checked here.
            Db.ExecuteProcedure("UP_BD_SaveEtype", BaseInfoSql.ToParams(model));
            return true;
        }

        /// <summary>
        /// 修改职员
        /// </summary>
        public bool UpdateData(EtypeModel model)
        {
            Db.ExecuteProcedure("UP_BD_UpdateEtype", BaseInfoSql.ToParams(model));
            return true;
        }

        /// <summary>
        /// 职员列表
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryEtypeList", param);
        }

        /// <summary>
        /// 删除前检查：空表示未被使用，否则是使用它的地方
        /// </summary>
        public string CheckBefore(EtypeModel model)
        {
            // Type 'E' asks UP_BD_CheckUsed about employees; an empty answer means the employee is
            // not used.
            return BaseInfoSql.CheckUsed(Db, model.ElyID, 'E');
        }

        /// <summary>
        /// 删除职员
        /// </summary>
        public bool DeleteData(EtypeModel model)
        {
            Db.AddParameter("@ElyID", model.ElyID);
            // No usage check happens here; the result is false only when no row had that ElyID.
            return Db.ExecuteNonQuerySQL("DELETE FROM dbo.BD_Employee WHERE ElyID=@ElyID") > 0;
        }

        /// <summary>
        /// 启用(1)停用(0)
        /// </summary>
        public bool ChangeState(int isEnable, int elyID)
        {
            return BaseInfoSql.ChangeState(Db, "BD_Employee", "ElyID", isEnable, elyID);
        }

        /// <summary>
        /// 部门下有无职员
        /// </summary>
        public bool HasDeptData(int deptID)
        {
            Db.AddParameter("@DeptID", deptID);
            // Counts the department's employees directly, stopped ones included.
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Employee WHERE DeptID=@DeptID") > 0;
        }

        /// <summary>
        /// 部门的路径
        /// </summary>
        public string GetPath(int deptID)
        {
            // Builds the same department path as TreeManageDAL.GetPath.
            return BaseInfoSql.GetTreePath(Db, "BD_Dept", "DeptID", "DeptName", "DeptCode", deptID);
        }

        /// <summary>
        /// 待上传的职员都标为已上传
        /// </summary>
        public void DealStatus()
        {
            // Marks every row still at IsUpload=0 when called, including rows added after
            // GetUpdateData ran.
            BaseInfoSql.MarkUploaded(Db, "BD_Employee", "ElyID", null);
        }

        /// <summary>
        /// 一个职员标为已上传
        /// </summary>
        public void DealStatus(int ElyID)
        {
            BaseInfoSql.MarkUploaded(Db, "BD_Employee", "ElyID", ElyID);
        }

        /// <summary>
        /// 待上传的职员
        /// </summary>
        public DataTable GetUpdateData()
        {
            // Stt is included so the upload also carries each employee's enabled or stopped state.
            return Db.ExecuteSQL("SELECT ElyID,ElyCode,ElyName,Tel,Remark,Spell,Stt FROM dbo.BD_Employee WHERE IsUpload=0");
        }

        /// <summary>
        /// 职员的详细信息（带部门名称）
        /// </summary>
        public IHashObject GetDetailData(int ElyID)
        {
            Db.AddParameter("@ElyID", ElyID);
            // The LEFT JOIN keeps employees without a matching department, with DeptName NULL. An
            // unknown ElyID gives an empty HashObject.
            return BaseInfoSql.FirstRow(Db.ExecuteSQL("SELECT e.*,d.DeptName FROM dbo.BD_Employee e LEFT JOIN dbo.BD_Dept d ON d.DeptID=e.DeptID WHERE e.ElyID=@ElyID"));
        }
    }
}
