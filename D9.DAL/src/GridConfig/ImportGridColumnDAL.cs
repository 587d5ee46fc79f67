/*
 * Returns one configuration data set as a DataTable, chosen by an import type code and read
 * through the DbHelper the caller passes in.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using D9.Common;
using System.Data;
using System.Linq;

namespace D9.DAL.GridConfig
{
  public  class ImportGridColumnDAL:DALParent
    {
        public  ImportGridColumnDAL(string conString, string cacheName):base(conString, cacheName)
        {
        }

        public ImportGridColumnDAL()
        {
        }
        /// <summary>
        /// 获取需要导入的数据
        /// </summary>
        /// <param name="importtype">0：界面样式 1：公式设置 2：查询方案 </param>
        public DataTable GetGridColumnTable(int importtype, DbHelper db)
        {
            string strSql = "";
            if (importtype == 0)
            {
                // Both halves of the UNION ALL need the same column list, so rename rows pad
                // Order, LockedCount, ColumnVisible and ColumnsWidth with 0, config rows pad
                // NewName with '', and DataType marks the source: 1 for column config rows, 2 for
                // rename rows.
                strSql = @"select GridID,ColumnField,[Order],LockedCount,ColumnVisible,ColumnsWidth,'' as [NewName],1 as DataType from OT_GridColumnConfig
                        where ElyID = 1 union all 
                        select GridID,ColumnField,0,0,0,0,[NewName],2 from OT_GridColumnNewName where ElyID = 1 ";
            }
            else if (importtype == 1)
            {
                strSql = "select BillType,ColumnDataField,ColumnName,Formula,DisplayFormula,Remark,[Order] from SS_BillFormula";
            }
            else if (importtype == 2)
            {
                strSql = "select MenuID,PlanName,IsDefault,b.DataField,b.DataValue from OT_QueryPlan a left join OT_QueryPlanDetail b on a.PlanID = b.PlanID where a.ElyID = 1";
            }
            else
            {
                // Any code other than 0, 1 or 2, for example 3 or -1, falls through to this
                // defined-set query.
                strSql = "select BillType,DefinedType,DataType,DefinedName,DefinedID,DefinedDataField,DisplayName,IsShow,IsRequired,DropDownItems from SS_BillDefinedSet order by id";
            }
            return db.ExecuteSQL(strSql);
        }

        
    }
}
