/*
 * Stores trading partners in BD_Btype. Saving first checks the code against other partners. It
 * then hands every simple member of the model, plus the operator, to UP_BD_SaveBtype and takes
 * back the partner's ID. Deleting checks usage through BaseInfoSql under type 'B' and removes the
 * partner's BD_Goods_NO rows along with it.
 */
namespace D9.DAL.BaseInfo
{
    using System.Data;
    using D9.Interface.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Web.Script;
    using StructureMap;

    /// <summary>
    /// 往来单位（BD_Btype，类别 BD_Btype_Type，地区 BD_Area）
    /// </summary>
    public class BtypeDAL : DALParent
    {
        /// <summary>
        /// 保存往来单位（BTypeID 为 0 时新增）：编号不能与其它单位相同；存储过程返回单位的 BTypeID
        /// </summary>
        public IResultData SaveData(BtypeModel model, int userID)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            Db.AddParameter("@BTypeCode", model.BTypeCode);
            Db.AddParameter("@BTypeID", model.BTypeID);
            // BTypeID<>@BTypeID skips the partner itself, so an edit that keeps its code passes.
            // On a clash, result already holds the failure text.
            if (BaseInfoSql.RefuseDuplicate(Db, "SELECT BTypeName FROM dbo.BD_Btype WHERE BTypeCode=@BTypeCode AND BTypeID<>@BTypeID", "往来单位", result))
            {
                return result;
            }
            IHashObject param = BaseInfoSql.ToParams(model);
            // OperatorID is added on top of the model's own members.
            param["OperatorID"] = userID;
            DataTable dt = Db.ExecuteProcedure("UP_BD_SaveBtype", param);
            // A new partner gets the ID the procedure returns. If the procedure returns none, the
            // old value is kept; for example, 0 stays 0.
            model.BTypeID = (int)BaseInfoSql.ReturnedID(dt, "BTypeID", model.BTypeID);
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 单个往来单位
        /// </summary>
        public IHashObject GetData(int BTypeID)
        {
            Db.AddParameter("@BTypeID", BTypeID);
            // An unknown id gives an empty HashObject rather than null.
            return BaseInfoSql.FirstRow(Db.ExecuteSQL("SELECT * FROM dbo.BD_Btype WHERE BTypeID=@BTypeID"));
        }

        /// <summary>
        /// 往来单位列表
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryBtypeList", param);
        }

        /// <summary>
        /// 启用(1)停用(0)
        /// </summary>
        public bool ChangeState(int isEnable, int BTypeID)
        {
            return BaseInfoSql.ChangeState(Db, "BD_Btype", "BTypeID", isEnable, BTypeID);
        }

        /// <summary>
        /// 删除往来单位：被使用的不能删除
        /// </summary>
        public IResultData Delete(BtypeModel model)
        {
            // This partner's rows in BD_Goods_NO are deleted first, then the partner itself; both
            // statements use @ID.
            return BaseInfoSql.DeleteUnused(Db, model.BTypeID, 'B', "往来单位", @"DELETE FROM dbo.BD_Goods_NO WHERE BTypeID=@ID
                                    DELETE FROM dbo.BD_Btype WHERE BTypeID=@ID");
        }

        /// <summary>
        /// 物流承运商、商家（接口返回的数据）写入往来单位
        /// </summary>
        public bool InsertBType(IHashObject Data)
        {
            // Returns true whenever the procedure does not throw.
            Db.ExecuteProcedure("UP_BD_InsertLogistBtype", Data);
            return true;
        }
    }
}
