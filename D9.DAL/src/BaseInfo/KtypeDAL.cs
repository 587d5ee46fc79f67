/*
 * Data access for warehouses. Saving first checks the warehouse number against other warehouses,
 * then hands the whole model to a stored procedure. Listing uses a procedure, while enable/disable
 * and path lookup go through the shared BaseInfoSql helpers. Deletion also removes the warehouse's
 * positions. Warehouses waiting to be uploaded are the rows with IsUpload 0: GetUpdateData reads
 * them and the DealStatus overloads mark them done, so a caller reads first and marks them after
 * the upload.
 */
namespace D9.DAL.BaseInfo
{
    using System.Data;
    using D9.Interface.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Web.Script;

    /// <summary>
    /// 仓库（BD_Whs，类别 BD_Whs_Type，仓位 BD_Whs_Position）；IsUpload 为 0 的仓库待上传网店
    /// </summary>
    public class KtypeDAL : DALParent
    {
        /// <summary>
        /// 保存仓库（WhsID 为 0 时新增）：编号不能与其它仓库相同
        /// </summary>
        public void SaveData(KtypeModel model, IResultData result)
        {
            // Both parameters feed the duplicate query below. Excluding the row's own WhsID lets
            // an edit keep its current number, while any other warehouse with the same number
            // blocks the save.
            Db.AddParameter("@WhsNO", model.WhsNO);
            Db.AddParameter("@WhsID", model.WhsID);
            if (BaseInfoSql.RefuseDuplicate(Db, "SELECT WhsName FROM dbo.BD_Whs WHERE WhsNO=@WhsNO AND WhsID<>@WhsID", "仓库", result))
            {
                return;
            }
            // Reached only after the duplicate check passes; every model field reaches the
            // procedure through ToParams.
            Db.ExecuteProcedure("UP_BD_SaveKtype", BaseInfoSql.ToParams(model));
            result.IsSuccess = true;
        }

        /// <summary>
        /// 仓库列表
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryKtypeList", param);
        }

        /// <summary>
        /// 启用(1)停用(0)
        /// </summary>
        public bool ChangeState(int isEnable, int WhsID)
        {
            return BaseInfoSql.ChangeState(Db, "BD_Whs", "WhsID", isEnable, WhsID);
        }

        /// <summary>
        /// 删除仓库和它的仓位：被使用的不能删除
        /// </summary>
        public IResultData Delete(KtypeModel model)
        {
            // Positions are deleted before the warehouse, so no BD_Whs_Position row is left
            // pointing at a WhsID that no longer exists.
            return BaseInfoSql.DeleteUnused(Db, model.WhsID, 'K', "仓库信息", @"DELETE FROM dbo.BD_Whs_Position WHERE WhsID=@ID
                                    DELETE FROM dbo.BD_Whs WHERE WhsID=@ID");
        }

        /// <summary>
        /// 仓库类别的路径
        /// </summary>
        public string GetPath(int whsType)
        {
            return BaseInfoSql.GetTreePath(Db, "BD_Whs_Type", "WhsTypeID", "TypeName", "TypeCode", whsType);
        }

        /// <summary>
        /// 待上传的仓库都标为已上传
        /// </summary>
        public void DealStatus()
        {
            BaseInfoSql.MarkUploaded(Db, "BD_Whs", "WhsID", null);
        }

        /// <summary>
        /// 一个仓库标为已上传
        /// </summary>
        public void DealStatus(int WhsID)
        {
            BaseInfoSql.MarkUploaded(Db, "BD_Whs", "WhsID", WhsID);
        }

        /// <summary>
        /// 待上传的仓库
        /// </summary>
        public DataTable GetUpdateData()
        {
            // Only the columns needed for the upload are read, and only for rows still flagged
            // IsUpload=0.
            return Db.ExecuteSQL("SELECT WhsID,WhsName,LinkMan,PostCode,Tel,Address FROM dbo.BD_Whs WHERE IsUpload=0");
        }
    }
}
