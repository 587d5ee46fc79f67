/*
 * Keeps the BD_Area region hierarchy in the database: it reads the region tree and the children of
 * a node, saves and deletes regions, and reads or changes a region's enabled state and path.
 * SaveData first checks CheckData for a duplicate AreaNO. It then binds every public field of
 * AreaTypeModel as a parameter named after the field. Finally it runs the insert or the update
 * inside a transaction. The insert raises the parent's SonNum and Delete lowers it, so the child
 * counter that the tree queries rely on stays in step with the rows. Delete refuses to remove a
 * region that is referenced from BD_Btype or still has child regions.
 */
namespace D9.DAL.BaseInfo
{    
    using System.Data;
    using System.Linq;
    using System.Text;
    using Galbenia.Web.Script;
    using D9.Model.BaseInfo;
    using D9.Interface.Model;
    using D9.Common;
    using StructureMap;
    using System.Reflection;
    public class AreaTypeDAL:DALParent
    {
        /// <summary>
        /// The parameters here are supplied by the reflection loop in SaveData, so the
        /// AreaTypeModel field names must match them. ParID, Lvl and Path are not set, so an update
        /// never moves a region within the tree.
        /// </summary>
        private string GetUpdateString = "UPDATE dbo.BD_Area SET AreaNO=@AreaNO,AreaName=@AreaName,AreaAbbName= @AreaAbbName,Spell=@Spell,Remark=@Remark WHERE AreaID=@AreaID";
        public DataTable GetData(IHashObject param)
        {
            // The caller's hash is passed unchanged to the stored procedure, which decides the
            // shape of the result.
            return Db.ExecuteProcedure("UP_BD_QueryAreatypeList", param);
        }
        /// <summary>
        /// 查询一级的树
        /// </summary>
        /// <returns></returns>
        public DataTable GetTree()
        {
            //只显示启用的地区
            string sql = @"select AreaID,AreaNO ,AreaName+'['+AreaNO+']' AS AreaName ,ParID ,Lvl,CASE WHEN SonNum>0 AND EXISTS(SELECT 1 FROM dbo.BD_Area WHERE SonNum>0 AND ParID=a.AreaID)  
                            THEN CAST(1 as bit)  else CAST(0 as bit) END as haschild from BD_Area a WHERE Stt=1 AND (SonNum>0 OR AreaID=1) AND lvl<=2";            
            // The query keeps enabled regions at level 2 or above that have children, plus AreaID
            // 1. haschild is 1 only when a child is itself a branch, because leaf children are
            // never listed. The display name becomes Name[No], for example "East[01]".
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 查询子地区
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IHashObjectList GetChildData(long id)
        {
            //只显示启用的地区
            string sql = @"select AreaID,AreaNO ,AreaName+'['+AreaNO+']' AS AreaName ,ParID ,Lvl,CASE WHEN SonNum>0 AND EXISTS(SELECT 1 FROM dbo.BD_Area WHERE SonNum>0 AND ParID=a.AreaID)  
                            THEN CAST(1 as bit)  else CAST(0 as bit) END as haschild from BD_Area a WHERE SonNum>0 AND Stt=1 AND ParID=@id";
            Db.AddParameter("@id", id);
            // Like GetTree, this returns only children that have their own children (SonNum>0), so
            // leaf regions never appear as tree nodes.
            return Db.Select(sql);
        }

        /// <summary>
        /// 新增地区
        /// </summary>
        /// <returns></returns>
        private string GetInsertString()
        {

            StringBuilder builder = new StringBuilder();
            // The path prefix comes first. The parent's SonNum is then raised in the same batch
            // before the insert, which keeps the counter that Delete lowers accurate.
            builder.Append(AppStringSql.GetBasePathSql("BD_Area", "AreaID"));
            builder.Append("UPDATE dbo.BD_Area SET SonNum+=1 WHERE AreaID=@ParID ");
            builder.Append(@"INSERT INTO dbo.BD_Area( AreaNO ,AreaName ,AreaAbbName ,Spell ,ParID ,Lvl ,Path,Remark) ");
            builder.Append(@"VALUES  ( @AreaNO ,  @AreaName , @AreaAbbName ,@Spell , @ParID , @lvl,@path,@Remark) ");

            return builder.ToString();
        }

        /// <summary>
        /// 保存地区信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData SaveData(AreaTypeModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();

            // Only the area number is checked for uniqueness. A non-empty return is the name of
            // the region that already uses the number, and it is shown in the message.
            string type = CheckData("no", model);
            if (type != "")
            {
                result.IsSuccess = false;
                result.CustomData = string.Format("与名称【{0}】的地区编号相同", type);
                return result;
            }

            foreach (var fieldInfo in typeof(AreaTypeModel).GetFields())
            {
                // Each public field becomes @FieldName. Renaming a field silently changes the
                // parameter name that the SQL strings expect.
                Db.AddParameter(string.Format("@{0}", fieldInfo.Name), fieldInfo.GetValue(model));
            }

            Db.BeginTransaction();
            try
            {
                // AreaID 0 marks a new region and selects the insert batch. Any other value
                // updates the existing row.
                Db.ExecuteNonQuerySQL(model.AreaID == 0 ? GetInsertString() : GetUpdateString);
                result.IsSuccess = true;
                Db.CommitTransaction(); 
            }
            catch
            {
                // Any exception rolls back the whole batch, including the SonNum increment. The
                // caller sees only a generic message.
                result.IsSuccess = false;
                result.CustomData = "保存失败，请重试";
                Db.RollbackTransaction();
            }

            return result;
        }

        /// <summary>
        /// 检查地区编号或名称的有效性
        /// </summary>
        /// <param name="type">检查类型</param>
        /// <param name="model">检查实体</param>
        /// <returns></returns>
        private string CheckData(string type, AreaTypeModel model)
        {
            // type "name" selects the name column and any other value selects the number column.
            // For example, "no" builds "select areaname from BD_Area where areano=@areano", which
            // returns the name of the conflicting row.
            string otherType = type == "name" ? "no" : "name";

            string sql = string.Format("select area{1} from BD_Area where area{0}=@area{0} ", type, otherType);
            if (type == "name")
            {
                Db.AddParameter("@AreaName", model.AreaName);
            }
            else
            {
                Db.AddParameter("@AreaNO", model.AreaNO);
            }

            if (model.AreaID != 0)
            {
                Db.AddParameter("@AreaID", model.AreaID);
                // When a region is being edited, its own row is excluded so that keeping the same
                // number is not reported as a duplicate.
                sql = string.Format("{0} and AreaID<>@AreaID", sql);
            }
            DataRow dr = Db.ExecuteFirstRowSQL(sql);
            if (dr == null)
            {
                return "";
            }
            else
            {
                // An empty string means no conflict. Otherwise the first column holds the other
                // attribute of the first matching row.
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// 删除地区
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData Delete(AreaTypeModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            try
            {
                Db.AddParameter("@TypeID", model.AreaID);
                // The sum of the BD_Btype references and the child regions must be 0 before
                // deletion. For example, 2 references and 0 children block it.
                if (Db.ExecuteIntSQL("SELECT (SELECT COUNT (1) FROM dbo.BD_Btype WHERE AreaID=@TypeID)+(SELECT COUNT (1) FROM dbo.BD_Area WHERE ParID=@TypeID)") == 0)
                {
                    Db.AddParameter("@AreaID", model.AreaID);
                    Db.AddParameter("@ParID", model.ParID);
                    // The existence guard returns early, so the parent's SonNum is not lowered for
                    // a row that is already gone. The parent is taken from model.ParID, not read
                    // from the row. Both statements run as one batch with no transaction opened
                    // here.
                    string sql = @"If not exists(select 1 from BD_Area where AreaID=@AreaID) return
                                  delete from BD_Area where AreaID=@AreaID UPDATE dbo.BD_Area SET SonNum-=1 WHERE AreaID=@ParID";
                    Db.ExecuteNonQuerySQL(sql);
                    result.IsSuccess = true;
                }
                else
                {
                    result.IsSuccess = false;
                    result.CustomData = "地区信息在往来单位中被使用或存在下级地区，不能删除";
                }
            }
            catch
            {

                result.IsSuccess = false;
                result.CustomData = "地区信息删除失败";
            }

            return result;
        }

        /// <summary>
        /// 查询地区可否操作，1为操作
        /// </summary>
        /// <param name="isEnable"></param>
        /// <param name="AreaID"></param>
        /// <returns></returns>
        internal bool FindState(int isEnable, int AreaID)
        {

            Db.AddParameter("@AreaID", AreaID);
            Db.AddParameter("@isEnable", isEnable);
            // Returns true when the region is not already in the requested state, which is also
            // the case when AreaID does not exist.
            return Db.ExecuteIntSQL("select count(1) from BD_Area where AreaID=@AreaID and Stt=@isEnable ") == 0;

        }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="isEnable"></param>
        /// <param name="AreaID"></param>
        /// <returns></returns>
        internal bool ChangeState(int isEnable, int AreaID)
        {

            Db.AddParameter("@AreaID", AreaID);
            Db.AddParameter("@isEnable", isEnable);

            try
            {
                // Any database exception is reduced to false.
                Db.ExecuteNonQuerySQL("update BD_Area set stt=@isEnable where AreaID=@AreaID");
                return true;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// 获取路径,ID、Name、Code用~  分隔
        /// </summary>
        /// <param name="AreaID"></param>
        /// <returns></returns>
        internal string GetPath(int AreaID)
        {
            Db.AddParameter("@AreaID", AreaID);
            IHashObject data = Db.SelectFirstRow(@"SELECT dbo.UF_OT_GetPath(@AreaID,0) as Path");
            // The scalar function always yields one row, and a NULL path becomes an empty string
            // through DBNull.ToString.
            return data["Path"].ToString();
        }

        /// <summary>
        /// 检查状态
        /// </summary>
        /// <param name="AreaID"></param>
        /// <returns>0:无影响，1表示无下级机构，2表示有下级机构</returns>
        internal int CheckState(int AreaID)
        {
            Db.AddParameter("@TypeID", AreaID);
            // Stt is cast to int, and a disabled region (0) returns 0 at once.
            int stt = Db.ExecuteIntSQL("SELECT Cast(Stt as INT)Stt FROM dbo.BD_Area WHERE AreaID=@TypeID");
            if (stt == 0)
            {
                return stt;
            }
           Db.AddParameter("@TypeID", AreaID);
            // Despite the summary wording, this counts BD_Btype rows that reference the region,
            // not child regions. The result is 2 when it is referenced and 1 when it is not.
            if (Db.ExecuteIntSQL("SELECT COUNT (1) FROM dbo.BD_Btype WHERE AreaID=@TypeID") != 0)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }

    }
}
