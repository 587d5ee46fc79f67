/*
 * Runs the archiving stored procedure, logs who ran it, and pages through the archive history.
 * SaveArchiving passes the whole parameter hash to UP_PD_ArchivingData, then reads OperCode,
 * OperName and OperateInfo from the same hash for a SysSetOperate_Log row. Exceptions are reported
 * through the returned result, not thrown. GetArchiving returns one page of UP_SS_Archiving,
 * newest ArchivingID first.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using D9.Interface.Model;
using D9.Model.SysSet;
using D9.Model;
using StructureMap;
using D9.Common;

namespace D9.DAL.SysSet
{
    /// <summary>
    /// 归档数据
    /// </summary>
    public class ArchivingDAL:DALParent
    {
        public IResultData SaveArchiving(IHashObject param)
        {
            
            D9.Interface.Model.IResultData rsd = new ResultData();
            try
            {
                Db.ExecuteReturnValueProcedure("UP_PD_ArchivingData", param);
                rsd.CustomData = "归档成功！";
                rsd.IsSuccess = true;
                // The log insert runs only if the procedure did not throw. If the insert itself
                // fails, the catch overwrites the success flag and message set above.
                string sql = "insert into SysSetOperate_Log(OperCode,OperName,OperateInfo,CreateTime) values (@OperCode,@OperName,@OperateInfo,@CreateTime) ";
                Db.AddParameter("@OperCode", param.GetValue<string>("OperCode", ""));
                Db.AddParameter("@OperName", param.GetValue<string>("OperName", ""));
                Db.AddParameter("@OperateInfo", param.GetValue<string>("OperateInfo", ""));
                Db.AddParameter("@CreateTime", DateTime.Now);
                Db.ExecuteNonQuerySQL(sql);
            }
            catch (Exception e) 
            {
                rsd.IsSuccess = false;
                rsd.CustomData = string.Format("归档失败,异常如下:{0}！",e.Message);
                
            }
            return rsd;
        }

        public DataTable GetArchiving(int pageNo, int pageSize)
        {
            // Every returned row also carries the table's total row count in the rowcount column.
            // With pageNo 2 and pageSize 10, rows numbered 11 to 20 are returned.
            string sql = @"	WITH T AS (
		        SELECT 
		        ROW_NUMBER() OVER (ORDER BY ArchivingID DESC) AS ROWID,
		        (SELECT COUNT(1) FROM UP_SS_Archiving) AS 'rowcount',* 
		        FROM UP_SS_Archiving
	        )
	        SELECT * FROM T WHERE ROWID > (@PageNo-1) * @PageSize 
	        AND ROWID <= @PageNo * @PageSize";
            Db.AddParameter("@PageNo", pageNo);
            Db.AddParameter("@PageSize", pageSize);
            return Db.ExecuteSQL(sql);
        }
        
       
    }
  }
