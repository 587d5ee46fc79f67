/*
 * Data access for warehouse positions, each tied to a warehouse by WhsID. Saving checks that the
 * number is unique within its warehouse, builds parameters from the model, and then runs an INSERT
 * or an UPDATE depending on WhsPtID. An UPDATE also resets IsUpload to 0, so the edited position
 * is returned by GetUpdateData until DealStatus marks it uploaded again. GetTree lists the
 * warehouses an operator may use as the first level of the position tree.
 */
namespace D9.DAL.BaseInfo
{
    using System.Data;
    using D9.Interface.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Web.Script;

    /// <summary>
    /// 仓库分区（仓位，BD_Whs_Position）；IsUpload 为 0 的仓位待上传网店
    /// </summary>
    public class KtypePtDAL : DALParent
    {
        /// <summary>
        /// 保存仓位（WhsPtID 为 0 时新增）：同一仓库下编号不能重复
        /// </summary>
        public void SaveData(KtypePtModel model, IResultData result)
        {
            // The check is scoped by WhsID, so two warehouses may each have a position numbered
            // 01, but one warehouse cannot have two.
            Db.AddParameter("@WhsID", model.WhsID);
            Db.AddParameter("@WhsPtNO", model.WhsPtNO);
            Db.AddParameter("@WhsPtID", model.WhsPtID);
            if (BaseInfoSql.RefuseDuplicate(Db, "SELECT WhsPtName FROM dbo.BD_Whs_Position WHERE WhsID=@WhsID AND WhsPtNO=@WhsPtNO AND WhsPtID<>@WhsPtID", "仓位", result))
            {
                return;
            }
            // Each pair from ToParams becomes a parameter named "@" plus its key, so the keys must
            // match the names used in the SQL below, such as @WhsPtType and @Remark.
            foreach (var pair in BaseInfoSql.ToParams(model))
            {
                Db.AddParameter("@" + pair.Key, pair.Value);
            }
            // WhsPtID 0 means a new position. Any other value updates that row and sets IsUpload
            // back to 0, so the change is picked up for upload again.
            Db.ExecuteNonQuerySQL(model.WhsPtID == 0
                ? "INSERT INTO dbo.BD_Whs_Position(WhsID,WhsPtType,WhsPtNO,WhsPtName,Remark) VALUES(@WhsID,@WhsPtType,@WhsPtNO,@WhsPtName,@Remark)"
                : "UPDATE dbo.BD_Whs_Position SET WhsID=@WhsID,WhsPtType=@WhsPtType,WhsPtNO=@WhsPtNO,WhsPtName=@WhsPtName,Remark=@Remark,IsUpload=0 WHERE WhsPtID=@WhsPtID");
            result.IsSuccess = true;
        }

        /// <summary>
        /// 仓位列表
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryKtypePtList", param);
        }

        /// <summary>
        /// 启用(1)停用(0)
        /// </summary>
        public bool ChangeState(int isEnable, int WhsPtID)
        {
            return BaseInfoSql.ChangeState(Db, "BD_Whs_Position", "WhsPtID", isEnable, WhsPtID);
        }

        /// <summary>
        /// 删除仓位：被使用的不能删除
        /// </summary>
        public IResultData Delete(KtypePtModel model)
        {
            return BaseInfoSql.DeleteUnused(Db, model.WhsPtID, 'W', "仓位信息", "DELETE FROM dbo.BD_Whs_Position WHERE WhsPtID=@ID");
        }

        /// <summary>
        /// 操作员有权限的仓库（仓位树的第一级）
        /// </summary>
        public DataTable GetTree(int userID)
        {
            Db.AddParameter("@OperatorID", userID);
            // ParID is fixed at 0 so every row is a top-level node. Only enabled warehouses
            // (Stt=1) that UF_BD_KtypeLimit returns for this operator are listed.
            return Db.ExecuteSQL("SELECT w.WhsID,w.WhsName,0 AS ParID FROM dbo.BD_Whs w INNER JOIN dbo.UF_BD_KtypeLimit(@OperatorID) l ON w.WhsID=l.WhsID WHERE w.Stt=1");
        }

        /// <summary>
        /// 待上传的仓位都标为已上传
        /// </summary>
        public void DealStatus()
        {
            BaseInfoSql.MarkUploaded(Db, "BD_Whs_Position", "WhsPtID", null);
        }

        /// <summary>
        /// 一个仓位标为已上传
        /// </summary>
        public void DealStatus(int WhsPtID)
        {
            BaseInfoSql.MarkUploaded(Db, "BD_Whs_Position", "WhsPtID", WhsPtID);
        }

        /// <summary>
        /// 待上传的仓位
        /// </summary>
        public DataTable GetUpdateData()
        {
            // WhsID is included so each position can be matched to its warehouse.
            return Db.ExecuteSQL("SELECT WhsID,WhsPtNO,WhsPtName FROM dbo.BD_Whs_Position WHERE IsUpload=0");
        }
    }
}
