/*
 * Stores print limits for each bill type, logs each print, and checks a bill's prints against its
 * limit. SavePrintSetInfo replaces all of SS_BillPrintSet with the given list. SavePrintLog adds
 * one SS_BillPrintLog row. CheckPrintCount counts the SS_BillPrintLog rows for a bill type and
 * bill number and compares that count with the PrintCount saved for the type. The check therefore
 * relies on rows written by the other two methods.
 */
namespace D9.DAL.SysSet {
    using Galbenia.Web.Script;
    using StructureMap;
    using D9.Interface.Model;
    using D9.Model.SysSet;
    using D9.DAL;
    using D9.Model;
    using System.Collections.Generic;
    using System;
    using System.Data.SqlClient;
    using D9.Common;
    /// <summary>
    /// 单据打印相关
    /// </summary>
    public class BillPrintSetDAL: DALParent
    {
        /// <summary>
        /// 保存单据打印设置
        /// </summary>
        /// <param name="ExportRecordPrintCount">单据导出记录次数</param>
        /// <param name="data">各单据打印次数设置</param>
        public IResultData SavePrintSetInfo(int ExportRecordPrintCount,List<BillPrintSetModel> data)
        {
            IResultData ds = ObjectFactory.GetInstance<IResultData>();
            // TRUNCATE and INSERT run as one batch, so existing settings are removed and only the
            // rows built from data remain.
            string sql = @"TRUNCATE TABLE SS_BillPrintSet
                           INSERT INTO dbo.SS_BillPrintSet
            ( BillTypeID ,
              NewStatusPrint ,
              SaveStatusPrint ,
              PostStatusPrint ,
              AfterSavePrint ,
              AfterPostPrint ,
              PrintCount ,
              ExportRecordPrintCount,
              SaveDirectPrint,
              PostDirectPrint
            )
            VALUES";
            for (int i = 0; i < data.Count; i++)
            {
                BillPrintSetModel model = data[i];
                // Each row's parameters take the row index as a suffix, so row 0 uses @BillTypeID0
                // and row 2 uses @BillTypeID2. ExportRecordPrintCount is written into the SQL text
                // as a quoted literal, with the same value on every row.
                sql += string.Format("(@BillTypeID{0},@NewStatusPrint{0},@SaveStatusPrint{0},@PostStatusPrint{0},@AfterSavePrint{0},@AfterPostPrint{0},@PrintCount{0},'{1}',@SaveDirectPrint{0},@PostDirectPrint{0})",
                    i,
                    ExportRecordPrintCount);
                Db.AddParameter("@BillTypeID" + i, model.BillTypeID);
                Db.AddParameter("@NewStatusPrint" + i, model.NewStatusPrint);
                Db.AddParameter("@SaveStatusPrint" + i, model.SaveStatusPrint);
                Db.AddParameter("@PostStatusPrint" + i, model.PostStatusPrint);
                Db.AddParameter("@AfterSavePrint" + i, model.AfterSavePrint);
                Db.AddParameter("@AfterPostPrint" + i, model.AfterPostPrint);
                Db.AddParameter("@PrintCount" + i, model.PrintCount);
                Db.AddParameter("@SaveDirectPrint" + i, model.SaveDirectPrint);
                Db.AddParameter("@PostDirectPrint" + i, model.PostDirectPrint);
                // A comma goes between rows but not after the last one, so three models give
                // (...),(...),(...).
                if (i<data.Count-1)
                {
                    sql += " ,";
                }
            }
            // A failing batch is reported by setting IsSuccess to false and putting the exception
            // message in Msg, rather than by throwing.
            try
            {                
                Db.ExecuteNonQuerySQL(sql);
                ds.IsSuccess = true;
            }catch(Exception ex) 
            {
                ds.IsSuccess = false;
                ds.Msg = ex.Message;
                return ds;
            }

            return ds;
        }

        /// <summary>
        /// 记录单据打印日志
        /// </summary>
        /// <param name="pmodel">打印日志数据</param>
        public IResultData SavePrintLog(PrintLogModel pmodel)
        {
            IResultData ds = ObjectFactory.GetInstance<IResultData>();
            string insert = @"INSERT INTO dbo.SS_BillPrintLog
        (  
          BillTypeID ,
          BillNo ,
          PrintEID ,
          PrintTime ,
          PrintCount ,
          PrintIP
        )
VALUES  ( 
          @BillTypeID ,
          @BillNo ,
          @PrintEID ,
          @PrintTime ,
          @PrintCount ,
          @PrintIP  
        )";
            Db.AddParameter("@BillTypeID", pmodel.BillTypeID);
            Db.AddParameter("@BillNo", pmodel.BillNo);
            Db.AddParameter("@PrintEID", pmodel.PrintEID);
            Db.AddParameter("@PrintTime", pmodel.PrintTime);
            Db.AddParameter("@PrintCount", pmodel.PrintCount);
            Db.AddParameter("@PrintIP", pmodel.PrintIP);

            // No exception is caught here, so a failing insert reaches the caller, and IsSuccess
            // is set only after the row is written.
            Db.ExecuteNonQuerySQL(insert);
            ds.IsSuccess = true;
            return ds;
        }

        /// <summary>
        /// 检查本单据是否允许打印
        /// </summary>
        public IResultData CheckPrintCount(PrintLogModel pmodel)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();            
            // The query yields 0 when the log already holds at least PrintCount rows for this
            // bill, and 1 otherwise. A PrintCount of 0 always yields 1. For example, a limit of 2
            // with 2 logged prints gives 0, and with 1 logged print gives 1. If the bill type has
            // no setting row, @printsetcount stays NULL, the comparison is not true, and the
            // result stays 1.
            string sql = @"DECLARE @printcount INT ,@printsetcount INT,@result INT=1
            SELECT @printsetcount=PrintCount FROM SS_BillPrintSet WHERE BillTypeID=@BillTypeID
            SELECT @printcount=COUNT(*) FROM SS_BillPrintLog WHERE BillTypeID=@BillTypeID AND BillNo=@BillNo
            if @printcount>=@printsetcount
            set @result=0
            if(@printsetcount=0)
            set @result=1
            select @result";
            Db.AddParameter("@BillTypeID", pmodel.BillTypeID);
            Db.AddParameter("@BillNo", pmodel.BillNo);

            int count = Db.ExecuteIntSQL(sql);
            // A PrintEID of 1 passes even when the limit is reached. Any other PrintEID gets the
            // refusal message.
            if (pmodel.PrintEID != 1 && count == 0)
            {
                result.IsSuccess = false;
                result.Msg = "超过单据打印次数，不能再打印，如需打印请联系管理员处理！";                
                return result;
            }
            else
            {
                result.IsSuccess = true;
            }
            return result;
        }
    }
}
