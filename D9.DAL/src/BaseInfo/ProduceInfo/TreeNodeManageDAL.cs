/*
 * Data access for the category trees of the basic records, where baseType selects the kind of
 * record, and for the per-role permission trees. Saving, updating and deleting a category each go
 * through a stored procedure. Its first result cell is empty on success and otherwise holds the
 * reason. Category trees are read through UP_BD_QueryTypeTree, which can be limited to the
 * operator's rights. The warehouse, partner and account permission trees are read through
 * UP_BD_QueryRoleLimitTree and differ only in the base-type code passed in.
 */
namespace D9.DAL.BaseInfo.ProduceInfo
{
    using System.Data;
    using D9.Interface.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Task;
    using Galbenia.Web.Script;

    /// <summary>
    /// 基础资料分类树（商品、往来单位、仓库等的类别，baseType 区分）和角色权限树（BI_KT 仓库、BI_BT 往来单位、BI_F 账户）
    /// </summary>
    public class TreeNodeManageDAL : DALParent
    {
        public TreeNodeManageDAL()
        {
        }

        public TreeNodeManageDAL(Task db) : base(db)
        {
        }

        /// <summary>
        /// 新增分类：存储过程返回的第一格不为空时是拒绝的原因（如编号重复），同一行的 typeid 是新分类的ID，
        /// 放在结果的 Data 里（页面按它记操作日志）
        /// </summary>
        public void SaveData(TreeNodeManageModel model, IResultData re)
        {
            DataTable answer = Db.ExecuteProcedure("UP_BD_SaveTypeNode", BaseInfoSql.ToParams(model));
            string message = BaseInfoSql.FirstCell(answer);
            // An empty first cell means success; any text is both the failure flag and the message
            // shown.
            re.IsSuccess = message == "";
            re.CustomData = message;
            HashObject node = new HashObject();
            // Falls back to 0 when the procedure returned no row or no typeid column, so Data is
            // set even on a refused save.
            node["typeid"] = answer.Rows.Count > 0 && answer.Columns.Contains("typeid") ? answer.Rows[0]["typeid"] : 0;
            re.Data = node;
        }

        /// <summary>
        /// 修改分类
        /// </summary>
        public bool UpdateData(TreeNodeManageModel model)
        {
            // Only success or failure is returned; the reason text from the procedure is not
            // passed on.
            return BaseInfoSql.FirstCell(Db.ExecuteProcedure("UP_BD_UpdateTypeNode", BaseInfoSql.ToParams(model))) == "";
        }

        /// <summary>
        /// 删除分类：有下级或已被使用时存储过程返回原因
        /// </summary>
        public void DelNode(TreeNodeManageModel model, IResultData result)
        {
            string message = BaseInfoSql.FirstCell(Db.ExecuteProcedure("UP_BD_DeleteTypeNode", BaseInfoSql.ToParams(model)));
            result.IsSuccess = message == "";
            // On success the empty text is replaced by a fixed confirmation message.
            result.CustomData = message == "" ? "删除成功" : message;
        }

        /// <summary>
        /// 权限树首次打开时的空表（列与权限树相同）
        /// </summary>
        public DataTable GetData_BI_NUll()
        {
            // The table has no rows; only the column names and types of the permission tree are
            // defined.
            DataTable dt = new DataTable();
            dt.Columns.Add("typeid", typeof(long));
            dt.Columns.Add("parid", typeof(long));
            dt.Columns.Add("typename", typeof(string));
            dt.Columns.Add("haschild", typeof(bool));
            dt.Columns.Add("checkState", typeof(short));
            return dt;
        }

        /// <summary>
        /// 角色的仓库权限树
        /// </summary>
        public DataTable GetData_BI_KT(long parID, int roleID, int userID)
        {
            return LimitTree("KT", parID, roleID, userID);
        }

        /// <summary>
        /// 角色的往来单位权限树
        /// </summary>
        public DataTable GetData_BI_BT(long parID, int roleID, int userID)
        {
            return LimitTree("BT", parID, roleID, userID);
        }

        /// <summary>
        /// 角色的账户权限树
        /// </summary>
        public DataTable GetData_BI_F(long parID, int roleID, int userID)
        {
            return LimitTree("F", parID, roleID, userID);
        }

        private DataTable LimitTree(string baseType, long parID, int roleID, int userID)
        {
            // The base-type code is the only thing that differs between the three permission
            // trees, and parID picks the level to read.
            Db.AddParameter("@BaseType", baseType);
            Db.AddParameter("@ParID", parID);
            Db.AddParameter("@RoleID", roleID);
            Db.AddParameter("@OperatorID", userID);
            return Db.ExecuteProcedure("UP_BD_QueryRoleLimitTree");
        }

        /// <summary>
        /// 分类树（isLimit：只列操作员有权限的分类）
        /// </summary>
        public DataTable GetData(string baseType, int userID, bool isLimit)
        {
            // Passing -1 asks GetChildData for the whole tree.
            return GetChildData(-1, baseType, userID, isLimit);
        }

        /// <summary>
        /// 分类的下级（typeID 为 -1 时取整棵树）
        /// </summary>
        public DataTable GetChildData(long typeID, string baseType, int userID, bool isLimit)
        {
            Db.AddParameter("@TypeID", typeID);
            Db.AddParameter("@BaseType", baseType);
            Db.AddParameter("@OperatorID", userID);
            Db.AddParameter("@IsLimit", isLimit);
            return Db.ExecuteProcedure("UP_BD_QueryTypeTree");
        }

        /// <summary>
        /// 分类有无下级
        /// </summary>
        public bool CheckSon(string typeID, string baseType)
        {
            // long.Parse throws on a non-numeric typeID. Operator 0 with isLimit false looks for
            // children without limiting them by permissions.
            DataTable dt = GetChildData(long.Parse(typeID), baseType, 0, false);
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// 商品类别编号对应的类别ID，没有时为0
        /// </summary>
        public int GetGoodsTypeID(string typecode)
        {
            Db.AddParameter("@TypeCode", typecode);
            return Db.ExecuteIntSQL("SELECT GoodsTypeID FROM dbo.BD_Goods_Type WHERE TypeCode=@TypeCode");
        }
    }
}
