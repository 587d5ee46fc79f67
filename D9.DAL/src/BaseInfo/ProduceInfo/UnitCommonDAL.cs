/*
 * Maintains the BD_Goods_UnitCommon table of units, each with a code, a name and a remark. Saving
 * and updating first check that no other row already uses the code or the name, throw an exception
 * with a prompt if one does, and then write the row. Deleting works by Id, and listing returns all
 * rows ordered by Id.
 */
using System;
using System.Linq;
using D9.Model;
using System.Data;
using D9.Model.Bill;
using D9.Model.BaseInfo;
using System.Data.SqlClient;
using Galbenia.Web.Script;
using Galbenia.Task;
using Galbenia;

namespace D9.DAL.BaseInfo.ProduceInfo
{
    /// <summary>
    ///DescriptionofUnitCommonDAL
    /// </summary>
    public class UnitCommonDAL : DALParent
    {
        /// <summary>
        /// Passes the caller's Task to the base, so this object's statements run on it.
        /// </summary>
        public UnitCommonDAL(Task db)
            : base(db)
        {
        }
        public UnitCommonDAL()
            : base()
        { 

        }

        public bool SaveData(UnitCommonModel model)
        {
            string sql = "select 1 as flag from BD_Goods_UnitCommon where UnitCode = @UnitCode";
            // A null code or name is compared, and later stored, as an empty string, so two units
            // with null codes count as duplicates.
            Db.AddParameter("@UnitCode", model.UnitCode ?? "");
            System.Data.DataRow dr = Db.ExecuteFirstRowSQL(sql);
            if (dr != null)
                throw new Exception("【系统提示】编码重复，请重新录入");
            string sqlName = "select 1 as flag from BD_Goods_UnitCommon where UnitName = @UnitName";
            Db.AddParameter("@UnitName", model.UnitName ?? "");
            System.Data.DataRow drName = Db.ExecuteFirstRowSQL(sqlName);
            if (drName != null)
                throw new Exception("【系统提示】名称重复，请重新录入");
            // SCOPE_IDENTITY() returns the Id just inserted, which is written back to model.Id;
            // the method either returns true or throws.
            string _sql = "insert into BD_Goods_UnitCommon(UnitCode,UnitName,Remark) values(@UnitCode,@UnitName,@Remark) SELECT SCOPE_IDENTITY()";
            Db.AddParameter("@UnitCode", model.UnitCode ?? "");
            Db.AddParameter("@UnitName", model.UnitName ?? "");
            Db.AddParameter("@Remark", model.Remark ?? "");
            model.Id = Db.ExecuteIntSQL(_sql);
            return true;
        }

        public bool UpDateData(UnitCommonModel model)
        {
            // Excludes the row being edited, so a unit that keeps its own code or name is not
            // reported as a duplicate.
            string sql = string.Format("select 1 as flag from BD_Goods_UnitCommon where UnitCode = @UnitCode AND Id != {0}", model.Id);
            Db.AddParameter("@UnitCode", model.UnitCode ?? "");
            System.Data.DataRow dr = Db.ExecuteFirstRowSQL(sql);
            if (dr != null)
                throw new Exception("【系统提示】编码重复，请重新录入");
            string sqlName = string.Format("select 1 as flag from BD_Goods_UnitCommon where UnitName = @UnitName AND Id != {0}", model.Id);
            Db.AddParameter("@UnitName", model.UnitName ?? "");
            System.Data.DataRow drName = Db.ExecuteFirstRowSQL(sqlName);
            if (drName != null)
                throw new Exception("【系统提示】名称重复，请重新录入");
            string _sql = string.Format("update BD_Goods_UnitCommon set UnitCode = @UnitCode,UnitName = @UnitName,Remark = @Remark where Id = {0}", model.Id);
            Db.AddParameter("@UnitCode", model.UnitCode ?? "");
            Db.AddParameter("@UnitName", model.UnitName ?? "");
            Db.AddParameter("@Remark", model.Remark ?? "");
            Db.ExecuteNonQuerySQL(_sql);
            return true;
        }

        public bool DeleteData(UnitCommonModel model)
        {
            string _sql = string.Format("delete BD_Goods_UnitCommon where Id = {0} ", model.Id);
            // Returns false when no row has that Id.
            return(Db .ExecuteNonQuerySQL(_sql) !=0);
        }

        public DataTable GetData()
        {
            string sql = string.Format(@"SELECT Id,UnitCode,UnitName,Remark FROM BD_Goods_UnitCommon ORDER BY Id ");
            return Db.ExecuteSQL(sql);

        }

    }
}
