/*
 * Records column-level change history for bills by comparing the values a caller is about to save
 * with the values stored in the database, and collecting one change entry per column that differs.
 * WriteOperationLog fills the shared header record (IndexData) and compares the bill header and
 * each detail row. WriteSerialOperationLog and WriteMulAccountOperationLog add serial-number and
 * multi-account changes to the same DetailData list. InsertOperationLog then writes the header to
 * SS_OperationLog, reads back its new identity, and bulk-inserts every collected entry under that
 * id, so it has to run after the Write methods. Every difference decision goes through IsEqual,
 * which normalises numbers, dates and booleans before comparing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Task;
using D9.Common;
using D9.Model.Bill;

namespace D9.DAL.OperationLog
{
    /// <summary>
    /// 操作日志DAL类
    /// </summary>
    public class OperationLogDAL
    {
        /// <summary>
        /// Shared data access object; each query adds its parameters to it immediately before
        /// running.
        /// </summary>
        protected Task Db;
        /// <summary>
        /// Stored as CreateUser on the header record and on every change entry.
        /// </summary>
        protected string UserName;
        /// <summary>
        /// Header record for the log, filled by WriteOperationLog and read by InsertOperationLog.
        /// </summary>
        D9.Model.OperationLog.OperationLogIndexModel IndexData = new Model.OperationLog.OperationLogIndexModel();
        /// <summary>
        /// Change entries added by all three Write methods. Nothing here clears this list or
        /// IndexData, so calling InsertOperationLog twice on one instance writes the same entries
        /// again.
        /// </summary>
        List<Model.OperationLog.OperationLogDetailModel> DetailData = new List<Model.OperationLog.OperationLogDetailModel>();

        public OperationLogDAL(Task db, string username)
        {
            this.Db = db;
            this.UserName = username;
        }

        /// <summary>
        /// 保存日志 传入参数 billModel currentclass 尽量原对象
        /// </summary>
        public void WriteOperationLog<TModel, TDetail>(TModel billmodel, int operationtype)
            where TModel : Model.Bill.BillModel<TDetail>, new()
            where TDetail : Model.Bill.BillDetail, new()
        {
            // A null bill returns before IndexData is touched, so a later InsertOperationLog
            // writes the header with its default values.
            if (billmodel == null) { return; }
            // A bill with BillNo 0 has no saved row and always logs type 0. Otherwise a passed 0
            // becomes 1 and any other value is kept. Examples: BillNo 15 with type 0 gives 1,
            // BillNo 15 with type 2 gives 2, and BillNo 0 with type 3 gives 0.
            operationtype = billmodel.BillNo == 0 ? 0 : (operationtype == 0 ? 1 : operationtype);
            IndexData.BusinessIndexID = billmodel.BillNo;
            // The business name is the caption that EnumDescription gives for the BillType enum
            // value. The numeric type goes to BusinessTypeID below.
            IndexData.BusinessName = Model.EnumDescription.GetFieldCaption((D9.Model.Bill.BillType)billmodel.BillType);
            // Times are stored as text with milliseconds after a colon, e.g. 2024-01-02
            // 03:04:05:678. InsertOperationLog passes this string on unchanged.
            IndexData.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
            IndexData.CreateUser = UserName;
            IndexData.OperationType = operationtype;
            IndexData.BillCode = billmodel.BillCode;
            IndexData.BillDate = billmodel.BillDate.ToString("yyyy-MM-dd HH:mm:ss:fff");
            // IsDraft of 1 stores the draft label; any other value stores the posted label.
            IndexData.BillState = billmodel.IsDraft == 1 ? "草稿" : "过账";
            IndexData.BusinessTypeID = billmodel.BillType;

            // Holds the declared type of the member being compared. It is reassigned for each
            // property or field and passed to IsEqual.
            Type Datatype = typeof(String);
            // Two result sets. First: the saved header row from the table named in
            // PD_BillType.BillTable, left-joined to SS_BillIndexDefined. For each of BTypeID,
            // DeptID, ElyID, WhsID, FinanceID, VipCardID and LogistBTypeID that sys.columns shows
            // on that table, it also joins the matching lookup so display names appear in the row.
            // Second: at most one row whose column names are name, the
            // IndexTaxt/Number/DateDefined placeholders, every header-table column, and BtypeName,
            // ElyName, DeptName and WhsName. Only those column names matter; they decide which
            // members get compared.
            string sql = @"DECLARE @sql NVARCHAR(MAX)
                           SELECT @sql ='
 WITH Deptdata AS (SELECT DeptName,DeptID,DeptCode FROM dbo.BD_Dept),
 Btypedata AS (SELECT BTypeID,BTypeName,BTypeCode FROM  dbo.BD_Btype),
 LogistBTypedata AS (SELECT BTypeID as LogistBTypeID,BTypeName as LogistBTypeName,BTypeCode as LogistBTypeCode FROM  dbo.BD_Btype), 
 Employeedata AS (SELECT ElyID,ElyCode,ElyName FROM BD_Employee) ,
 Whsdata AS (SELECT WhsID,WhsName,WhsNO FROM BD_Whs) ,
 Financedata AS ( SELECT FinanceID,FinanceName,FinanceNO FROM dbo.BD_Finance),
 Vipdata AS (SELECT VipCardID,VipCardNO,VipName FROM dbo.VS_VipCard)'
 
 SELECT @sql +=' 
                           select * from '+BillTable+' bill LEFT JOIN dbo.SS_BillIndexDefined de ON de.BillNo = bill.BillNo AND de.BillType =@BillTypeID ' FROM dbo.PD_BillType WHERE BillTypeID=@BillTypeID
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillTable AND c.BillTypeID=@BillTypeID
WHERE  a.Name='BTypeID')
  SELECT @sql+=' LEFT JOIN BD_Btype btype on bill.BTypeID = btype.BTypeID     '    
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillTable AND c.BillTypeID=@BillTypeID
WHERE  a.Name='DeptID')
  SELECT @sql+=' LEFT JOIN deptdata dept on bill.DeptID = dept.DeptID ' 
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillTable AND c.BillTypeID=@BillTypeID
WHERE  a.Name='ElyID')
  SELECT @sql+=' LEFT JOIN BD_Employee em on bill.ElyID = em.ElyID  ' 
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillTable AND c.BillTypeID=@BillTypeID
WHERE  a.Name='WhsID')
  SELECT @sql+=' LEFT JOIN BD_Whs whs on bill.WhsID = whs.WhsID  '                              
  
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillTable AND c.BillTypeID=@BillTypeID
WHERE  a.Name='FinanceID')
  SELECT @sql+=' LEFT JOIN Financedata fin on bill.FinanceID = fin.FinanceID   ' 
  
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillTable AND c.BillTypeID=@BillTypeID
WHERE  a.Name='VipCardID')
  SELECT @sql+=' LEFT JOIN Vipdata vip on vip.VipCardID = bill.VipCardID  ' 
  
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillTable AND c.BillTypeID=@BillTypeID
WHERE  a.Name='LogistBTypeID')
  SELECT @sql+=' LEFT JOIN LogistBTypedata lbtype on bill.LogistBTypeID = lbtype.LogistBTypeID   '       
                           
 SELECT @sql+=' where  bill.billno=@billno ' 
 EXEC sp_executesql @sql, N'@billno int,@BillTypeID int',@billno,@BillTypeID
set @sql = 'select top 1 a.name
,'''' IndexTaxtDefined1
,'''' IndexTaxtDefined2
,'''' IndexTaxtDefined3
,'''' IndexTaxtDefined4
,'''' IndexTaxtDefined5
,'''' IndexTaxtDefined6
,'''' IndexTaxtDefined7
,'''' IndexTaxtDefined8
,'''' IndexTaxtDefined9
,'''' IndexTaxtDefined10
,'''' IndexTaxtDefined11
,'''' IndexTaxtDefined12
,'''' IndexTaxtDefined13
,'''' IndexTaxtDefined14
,'''' IndexTaxtDefined15
,'''' IndexNumberDefined1
,'''' IndexNumberDefined2
,'''' IndexNumberDefined3
,'''' IndexNumberDefined4
,'''' IndexNumberDefined5
,'''' IndexNumberDefined6
,'''' IndexNumberDefined7 
,'''' IndexNumberDefined8
,'''' IndexNumberDefined9
,'''' IndexNumberDefined10
,'''' IndexDateDefined1
,'''' IndexDateDefined2
,'''' IndexDateDefined3
'  


select @sql = @sql + ',case a.name when '''+a.name+''' then '''+a.name+''' end as  '''+a.name+''''  
from (select distinct a.name,a.column_id FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillTable AND c.BillTypeID=@BillTypeID) as a  
select @sql = @sql+',''''  BtypeName,''''  ElyName,''''  DeptName,''''  WhsName FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillDetail AND c.BillTypeID=@BillTypeID order by a.name'  
 
 EXEC sp_executesql @sql, N'@BillTypeID int',@BillTypeID 
 ";
            // Both names are declared parameters of every sp_executesql call inside the batch.
            Db.AddParameter("@billno", billmodel.BillNo);
            Db.AddParameter("@BillTypeID", billmodel.BillType);
            // Index 0 is the saved header, index 1 is the column-name row. The code depends on
            // this order.
            DataTable[] dds = Db.ExecuteSQLEx(sql);
            // No saved row (a new bill) leaves dr null. Every old value is then taken as empty, so
            // each non-empty new value is logged.
            DataRow dr = dds[0].Rows.Count > 0 ? dds[0].Rows[0] : null;
            DataTable dtnumberdefind = dds[1];
            Galbenia.Web.Script.IHashObject dic = StringHelper.ConvertIHashObject(dr);
            // Detail version of the header query. It reads the saved rows of
            // PD_BillType.BillDetail for @billno and joins SS_BillDetailDefined on BillNo,
            // BillType, DetailID = DID and DetailType 1. Goods, warehouse and position lookups are
            // joined depending on sys.columns. The second set again supplies only column names:
            // the DetailTaxt/Number/DateDefined placeholders plus every detail-table column.
            string detailsql = @"DECLARE @sql NVARCHAR(MAX)
SELECT @sql ='

with  goodsdata AS (SELECT GoodsID,GoodsNo,GoodsName FROM  dbo.BD_Goods),
Whsdata AS (SELECT WhsID,WhsName,WhsNO FROM BD_Whs) ,
Whsptdata AS (SELECT WhsPtID,WhsPtNO,WhsPtName FROM dbo.BD_Whs_Position)
select * from '+BillDetail+' detail LEFT JOIN dbo.SS_BillDetailDefined de ON de.BillNo = detail.BillNo AND de.BillType=@BillTypeID AND de.DetailID=detail.DID  AND de.DetailType=1 ' FROM dbo.PD_BillType WHERE BillTypeID=@BillTypeID 
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillDetail AND c.BillTypeID=@BillTypeID
WHERE  a.Name='GoodsID')
  SELECT @sql+=' LEFT JOIN goodsdata goods on detail.GoodsID = goods.GoodsID     '  
    
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillDetail AND c.BillTypeID=@BillTypeID
WHERE  a.Name='WhsPtID')
  SELECT @sql+=' LEFT JOIN Whsdata whs on detail.WhsID = whs.WhsID ' 
 IF EXISTS(SELECT a.Name FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillDetail AND c.BillTypeID=@BillTypeID
WHERE  a.Name='WhsPtID')
  SELECT @sql+=' LEFT JOIN Whsptdata whspt on detail.WhsPtID = whspt.WhsPtID ' 


SELECT @sql+=' where detail.billno=@billno' 
                             EXEC sp_executesql @sql, N'@billno int,@BillTypeID int',@billno,@BillTypeID
 
set @sql = 'select top 1 a.name
,'''' DetailTaxtDefined1
,'''' DetailTaxtDefined2
,'''' DetailTaxtDefined3
,'''' DetailTaxtDefined4
,'''' DetailTaxtDefined5
,'''' DetailTaxtDefined6
,'''' DetailTaxtDefined7
,'''' DetailTaxtDefined8
,'''' DetailTaxtDefined9
,'''' DetailTaxtDefined10
,'''' DetailTaxtDefined11
,'''' DetailTaxtDefined12
,'''' DetailTaxtDefined13
,'''' DetailTaxtDefined14
,'''' DetailTaxtDefined15
,'''' DetailNumberDefined1
,'''' DetailNumberDefined2
,'''' DetailNumberDefined3
,'''' DetailNumberDefined4
,'''' DetailNumberDefined5
,'''' DetailNumberDefined6
,'''' DetailNumberDefined7 
,'''' DetailNumberDefined8
,'''' DetailNumberDefined9
,'''' DetailNumberDefined10
,'''' DetailDateDefined1
,'''' DetailDateDefined2
,'''' DetailDateDefined3
'  
select @sql = @sql + ',case a.name when '''+a.name+''' then '''+a.name+''' end as  '''+a.name+''''   
from (select distinct a.name,a.column_id FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillDetail AND c.BillTypeID=@BillTypeID) as a  
select @sql = @sql+' FROM sys.columns a INNER JOIN sys.objects	b ON a.object_id = b.object_id
INNER JOIN dbo.PD_BillType c ON b.name=c.BillDetail AND c.BillTypeID=@BillTypeID order by a.name'  
EXEC sp_executesql @sql, N'@BillTypeID int',@BillTypeID 

";
            Db.AddParameter("@billno", billmodel.BillNo);
            Db.AddParameter("@BillTypeID", billmodel.BillType);
            DataTable[] ddst = Db.ExecuteSQLEx(detailsql);
            DataTable dtdetail = ddst[0];
            DataTable dtdetailnumberdefind = ddst[1];
            // Saved detail rows in query order. They are paired with billmodel.Details by
            // position, not by id.
            List<Galbenia.Web.Script.IHashObject> diclist = (List<Galbenia.Web.Script.IHashObject>)StringHelper.ConvertIHashObjectList(dtdetail);
            TModel bill = new TModel();
            // The first row of the name set works as a whitelist: a member is compared only if a
            // column with its exact name exists there.
            Galbenia.Web.Script.IHashObject dicnumberdefind = ((List<Galbenia.Web.Script.IHashObject>)StringHelper.ConvertIHashObjectList(dtnumberdefind))[0];
            //--Begin 单据头
            Type billmodelType = billmodel.GetType();
            // This instance is used only to list the members of the runtime type; values are read
            // from billmodel.
            Object currentClassModel = Activator.CreateInstance(billmodelType);
            foreach (System.Reflection.MemberInfo field in currentClassModel.GetType().GetMembers())
            {
                Model.OperationLog.OperationLogDetailModel detaillog = new Model.OperationLog.OperationLogDetailModel();
                {
                    // Methods, constructors and names missing from the whitelist are skipped.
                    // Properties and fields both pass and are handled by the two branches below.
                    if (field.MemberType != System.Reflection.MemberTypes.Method && field.MemberType != System.Reflection.MemberTypes.Constructor && dicnumberdefind.ContainsKey(field.Name))
                    {
                        if (field.MemberType == System.Reflection.MemberTypes.Property)
                        {
                            // The new value comes from the object being saved; the old value comes
                            // from the saved row in dic under the same name.
                            object fieldvalue = billmodelType.GetProperty(field.Name).GetValue(billmodel, null);
                            Datatype = billmodelType.GetProperty(field.Name).PropertyType;
                            detaillog.ColumnDataType = billmodelType.GetProperty(field.Name).PropertyType.Name;
                            detaillog.ColumnName = field.Name;
                            // A null dic, or a column absent from it, gives an empty old value
                            // rather than an error.
                            detaillog.ColumnOldValue = dic == null ? "" : dic.ContainsKey(field.Name) ? dic.GetValue<string>(field.Name, "") : "";
                            detaillog.ColumnNewValue = fieldvalue == null ? "" : fieldvalue.ToString();
                            detaillog.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                            detaillog.CreateUser = UserName;
                            // Header entries use BusinessDetailID 0 and ColumnType 0, which sets
                            // them apart from detail (1), account (3) and serial (4) entries.
                            detaillog.BusinessDetailID = 0;
                            detaillog.ColumnType = 0;
                        }
                        else if (field.MemberType == System.Reflection.MemberTypes.Field)
                        {
                            object fieldvalue = billmodelType.GetField(field.Name).GetValue(billmodel);
                            Datatype = billmodelType.GetField(field.Name).FieldType;
                            detaillog.ColumnDataType = billmodelType.GetField(field.Name).FieldType.Name;
                            detaillog.ColumnName = field.Name;
                            detaillog.ColumnOldValue = dic == null ? "" : dic.ContainsKey(field.Name) ? dic.GetValue<string>(field.Name, "") : "";
                            detaillog.ColumnNewValue = fieldvalue == null ? "" : fieldvalue.ToString();
                            detaillog.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                            detaillog.CreateUser = UserName;
                            detaillog.BusinessDetailID = 0;
                            detaillog.ColumnType = 0;
                        }
                        // typeof(List<>).Name is "List`1", so any member declared as a generic
                        // List<T> is skipped whatever its element type.
                        if (Datatype.Name == typeof(List<>).Name) { continue; }
                        // Applies to names containing NumberDefined anywhere after the first
                        // character. Both sides are compared as text with empty mapped to -9999,
                        // so identical strings, or both empty, skip the entry before IsEqual runs.
                        if (field.Name.IndexOf("NumberDefined") > 0)
                        {
                            if ((string.IsNullOrEmpty(detaillog.ColumnOldValue) ? "-9999" : detaillog.ColumnOldValue)
                                == (string.IsNullOrEmpty(detaillog.ColumnNewValue) ? "-9999" : detaillog.ColumnNewValue)) continue;
                        }
                        // An entry is kept only when IsEqual reports a change, so unchanged
                        // columns never reach DetailData.
                        if (!IsEqual(Datatype, detaillog.ColumnOldValue, detaillog.ColumnNewValue))
                            DetailData.Add(detaillog);
                    }
                }
            }
            //--End 单据头
            //--Begin 单据行 当前保存过的旧数据 diclist  单据页面传入的新数据 billmodel.Details
            Model.Bill.BillDetail billdetail=new TDetail();
            // Whitelist of detail member names, taken from the first row of the second detail
            // result set.
            Galbenia.Web.Script.IHashObject dicdetailnumberdefind = ((List<Galbenia.Web.Script.IHashObject>)StringHelper.ConvertIHashObjectList(dtdetailnumberdefind))[0];
            // Loops over the longer of the two lists. Example: 3 new rows and 2 saved rows give
            // rows 0 to 2, and row 2 logs its non-empty values against empty old values. With 1
            // new and 2 saved rows, row 1 logs its saved values against empty new values.
            int maxrowcount = billmodel.Details.Count > diclist.Count ? billmodel.Details.Count : diclist.Count;
            // Members are listed from TDetail's own type, so properties added only on subclasses
            // of the items in Details are not compared.
            Type currentclass = billdetail.GetType();
            Object currentmodel = Activator.CreateInstance(currentclass);
            for (int row = 0; row < maxrowcount; row++)
            {
                foreach (System.Reflection.MemberInfo field in currentmodel.GetType().GetMembers())
                {
                    Model.OperationLog.OperationLogDetailModel detaillog = new Model.OperationLog.OperationLogDetailModel();
                    if (field.MemberType != System.Reflection.MemberTypes.Method && field.MemberType != System.Reflection.MemberTypes.Constructor && dicdetailnumberdefind.ContainsKey(field.Name))
                    {
                        if (field.MemberType == System.Reflection.MemberTypes.Property)
                        {

                            // A row beyond the new list's length gives an empty new value, which
                            // marks a removed row.
                            object fieldvalue = billmodel.Details.Count > row ? currentclass.GetProperty(field.Name).GetValue(billmodel.Details[row], null) : "";
                            Datatype = currentclass.GetProperty(field.Name).PropertyType;
                            detaillog.ColumnDataType = currentclass.GetProperty(field.Name).PropertyType.Name;
                            detaillog.ColumnName = field.Name;
                            // The IHashObject row is read through IDictionary<string, Object> to
                            // index by column name. The stored value's ToString supplies the old
                            // text.
                            detaillog.ColumnOldValue = diclist.Count <= row ? "" : ((IDictionary<string, Object>)diclist[row]).ContainsKey(field.Name) ? ((IDictionary<string, Object>)diclist[row])[field.Name].ToString() : "";
                            detaillog.ColumnNewValue = fieldvalue == null ? "" : fieldvalue.ToString();
                            detaillog.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                            detaillog.CreateUser = UserName;
                            // Row numbers in the log are 1-based positions: the first detail row
                            // is 1, not its DID.
                            detaillog.BusinessDetailID = row + 1;
                            detaillog.ColumnType = 1;
                        }
                        else if (field.MemberType == System.Reflection.MemberTypes.Field)
                        {
                            object fieldvalue = billmodel.Details.Count > row ? currentclass.GetField(field.Name).GetValue(billmodel.Details[row]) : "";
                            Datatype = currentclass.GetField(field.Name).FieldType;
                            detaillog.ColumnDataType = currentclass.GetField(field.Name).FieldType.Name;
                            detaillog.ColumnName = field.Name;
                            detaillog.ColumnOldValue = diclist.Count <= row ? "" : ((IDictionary<string, Object>)diclist[row]).ContainsKey(field.Name) ? ((IDictionary<string, Object>)diclist[row])[field.Name].ToString() : "";
                            detaillog.ColumnNewValue = fieldvalue == null ? "" : fieldvalue.ToString();
                            detaillog.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                            detaillog.CreateUser = UserName;
                            detaillog.BusinessDetailID = row + 1;
                            detaillog.ColumnType = 1;
                        }
                        if (Datatype.Name == typeof(List<>).Name) { continue; }
                        if (field.Name.IndexOf("NumberDefined") > 0)
                        {
                            if ((string.IsNullOrEmpty(detaillog.ColumnOldValue) ? "-9999" : detaillog.ColumnOldValue)
                                == (string.IsNullOrEmpty(detaillog.ColumnNewValue) ? "-9999" : detaillog.ColumnNewValue)) continue;
                        }
                        // Same filtering as the header. Each surviving detail entry records row +
                        // 1 and ColumnType 1.
                        if (!IsEqual(Datatype, detaillog.ColumnOldValue, detaillog.ColumnNewValue))
                            DetailData.Add(detaillog);
                    }
                }
            }
        }
        /// <summary>
        /// 保存 行页面的查询SERIAl
        /// </summary>
        public void WriteSerialOperationLog(List<Model.Bill.BillSerial> SerialList,int BillType,long DID,int RowIndex)
        {
            // A null list is treated as empty, so every saved serial of the row is logged as
            // removed.
            SerialList = SerialList == null ? new List<Model.Bill.BillSerial>() : SerialList;
            Type serialType = typeof(Model.Bill.BillSerial);
            Type serialDatatype = typeof(String);
            Object SerialModel = Activator.CreateInstance(serialType);
            // Reads Serial and Remark for one detail row from the serial table named in
            // PD_BillType.BillSerial, filtered by BillDID.
            string serialSQL = @"DECLARE @sql NVARCHAR(MAX)
                           SELECT @sql ='select Serial,Remark from '+BillSerial+' where BillDID=@BillDID' FROM dbo.PD_BillType WHERE BillTypeID=@BillTypeID 
                            EXEC sp_executesql @sql, N'@BillDID int',@BillDID ";
            // The bill types listed use a query that also filters the serial table by BillTypeID.
            // All other types filter by BillDID alone.
            if ("305,306,600,303,304,301,309".IndexOf(BillType.ToString()) >= 0)
            {
                 serialSQL = @"DECLARE @sql NVARCHAR(MAX)
                           SELECT @sql ='select Serial,Remark from '+BillSerial+' where BillDID=@BillDID and BillTypeID=@BillTypeID ' FROM dbo.PD_BillType WHERE BillTypeID=@BillTypeID 
                            EXEC sp_executesql @sql, N'@BillDID int,@BillTypeID int',@BillDID,@BillTypeID ";
            }
            // Both parameters are added whichever query form was chosen; the first form simply
            // ignores @BillTypeID inside sp_executesql.
            Db.AddParameter("@BillDID", DID);
            Db.AddParameter("@BillTypeID", BillType);
            List<Galbenia.Web.Script.IHashObject> diclistforserial = (List<Galbenia.Web.Script.IHashObject>)StringHelper.ConvertIHashObjectList(Db.ExecuteSQL(serialSQL));
            // Serials are paired by position, as detail rows are. The larger count sets the loop
            // length, and a missing side gives an empty value.
            int maxrowcount = SerialList.Count > diclistforserial.Count ? SerialList.Count : diclistforserial.Count;
            for (int row = 0; row < maxrowcount; row++)
            {
                // Only public fields of BillSerial are compared; properties are not listed by
                // GetFields. Each field name must match a column of the query to get a non-empty
                // old value.
                foreach (System.Reflection.FieldInfo field in SerialModel.GetType().GetFields())
                {
                    Model.OperationLog.OperationLogDetailModel detailconfiglog = new Model.OperationLog.OperationLogDetailModel();
                    serialDatatype = serialType.GetField(field.Name).FieldType;
                    detailconfiglog.ColumnDataType = serialType.GetField(field.Name).FieldType.Name;
                    detailconfiglog.ColumnName = field.Name;
                    detailconfiglog.ColumnOldValue = diclistforserial.Count <= row ? "" : ((IDictionary<string, Object>)diclistforserial[row]).ContainsKey(field.Name) ? ((IDictionary<string, Object>)diclistforserial[row])[field.Name].ToString() : "";
                    // An index past SerialList's end, or a null field value, gives empty text.
                    detailconfiglog.ColumnNewValue = SerialList.Count <= row ? "" : serialType.GetField(field.Name).GetValue(SerialList[row]) == null ? "" : serialType.GetField(field.Name).GetValue(SerialList[row]).ToString();
                    detailconfiglog.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                    detailconfiglog.CreateUser = UserName;
                    // Every serial entry carries the caller's row index and ColumnType 4, linking
                    // it to its detail row in the log.
                    detailconfiglog.BusinessDetailID = RowIndex;
                    detailconfiglog.ColumnType = 4;
                    if (!IsEqual(serialDatatype, detailconfiglog.ColumnOldValue, detailconfiglog.ColumnNewValue))
                        DetailData.Add(detailconfiglog);
                }
            }
        }

        /// <summary>
        /// 保存批量收付款
        /// </summary>
        public void WriteMulAccountOperationLog(List<Model.Bill.Accounts.BillAccount> AccountList, int BillType, long BillNo)
        {
            Type Datatype = typeof(String);
            Type mulPayatype = typeof(Model.Bill.Accounts.BillAccount);
            Object mulPayModel = Activator.CreateInstance(mulPayatype);
            // Saved multi-account lines for the bill, with the finance name joined from BD_Finance
            // so a FinanceName field can be compared too.
            string sql = @"  
            SELECT BillTypeID,BillNo,m.FinanceID,Total,f.FinanceName FROM dbo.PD_MulAccounts  m
            left join BD_Finance f ON f.FinanceID = m.FinanceID
            WHERE BillTypeID=@BillTypeID AND BillNo=@BillNo ";
            Db.AddParameter("@BillNo", BillNo);
            Db.AddParameter("@BillTypeID", BillType);
            List<Galbenia.Web.Script.IHashObject> diclist = (List<Galbenia.Web.Script.IHashObject>)StringHelper.ConvertIHashObjectList(Db.ExecuteSQL(sql));
            // Accounts are matched by position. For example, 2 new against 3 saved logs the third
            // saved line against empty new values.
            int maxrowcount = AccountList.Count > diclist.Count ? AccountList.Count : diclist.Count;
            for (int row = 0; row < maxrowcount; row++)
            {
                // Only public fields of BillAccount are compared, and any field named like a query
                // column gets its old value from that column.
                foreach (System.Reflection.FieldInfo field in mulPayModel.GetType().GetFields())
                {
                    Model.OperationLog.OperationLogDetailModel detailconfiglog = new Model.OperationLog.OperationLogDetailModel();
                    // A row past the new list's end gives an empty new value, which logs the saved
                    // line as removed.
                    object fieldvalue = AccountList.Count <= row ? "" : mulPayatype.GetField(field.Name).GetValue(AccountList[row]);
                    Datatype = mulPayatype.GetField(field.Name).FieldType;
                    detailconfiglog.ColumnDataType = mulPayatype.GetField(field.Name).FieldType.Name;
                    detailconfiglog.ColumnName = field.Name;
                    detailconfiglog.ColumnOldValue = diclist.Count <= row ? "" : ((IDictionary<string, Object>)diclist[row]).ContainsKey(field.Name) ? ((IDictionary<string, Object>)diclist[row])[field.Name].ToString() : "";
                    detailconfiglog.ColumnNewValue = fieldvalue == null ? "" : fieldvalue.ToString();
                    detailconfiglog.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                    detailconfiglog.CreateUser = UserName;
                    detailconfiglog.BusinessDetailID = 0;
                    // Account entries are not tied to a detail row: BusinessDetailID 0, ColumnType
                    // 3.
                    detailconfiglog.ColumnType = 3;
                    if (!IsEqual(Datatype, detailconfiglog.ColumnOldValue, detailconfiglog.ColumnNewValue))
                        DetailData.Add(detailconfiglog);
                }
            }
        }
        /// <summary>
        /// 保存日志
        /// </summary>
        public void InsertOperationLog()
        {
          // SCOPE_IDENTITY returns the id generated by this insert, which becomes LogID for every
          // detail entry below.
          string sql = @"INSERT INTO dbo.SS_OperationLog
        ( BusinessName, BusinessTypeID, BusinessIndexID, OperationType, CreateUser, CreateTime,BillCode,BillDate,BillState )
VALUES( @BusinessName, @BusinessTypeID,@BusinessIndexID, @OperationType, @CreateUser, @CreateTime,@BillCode,@BillDate,@BillState) 
  SELECT SCOPE_IDENTITY()
";
            Db.AddParameter("@BusinessName", IndexData.BusinessName);
            Db.AddParameter("@BusinessTypeID", IndexData.BusinessTypeID);
            Db.AddParameter("@BusinessIndexID", IndexData.BusinessIndexID);
            Db.AddParameter("@OperationType", IndexData.OperationType);
            Db.AddParameter("@CreateUser", IndexData.CreateUser);
            Db.AddParameter("@CreateTime", IndexData.CreateTime);
            Db.AddParameter("@BillCode", IndexData.BillCode);
            Db.AddParameter("@BillDate", IndexData.BillDate);
            Db.AddParameter("@BillState", IndexData.BillState);

            // The header is written even when no column changed; only the detail insert is
            // skipped.
            int logid = Db.ExecuteIntSQL(sql);
            if (DetailData.Count == 0)
                return;
            StringBuilder sb = new StringBuilder();
            sb.Append(@"INSERT INTO dbo.SS_OperationLogDetail
        (LogID,BusinessDetailID, ColumnName, ColumnOldValue, ColumnNewValue, ColumnDataType, CreateUser, CreateTime,ColumnType)
VALUES  ");
            // Counts the value tuples in the current statement. SQL Server allows at most 1000 row
            // tuples in one INSERT ... VALUES.
            int count = 0;
            for (int i = 0; i < DetailData.Count; i++)
            {
                // When 999 tuples are pending, they are flushed before the next one is added.
                // Example: 2000 entries run as statements of 999, 999 and 2 rows.
                if (count >= 999)
                {
                    // Each tuple ends with a comma, so the last character is cut off before
                    // running the statement.
                    Db.ExecuteNonQuerySQL(sb.ToString().Substring(0, sb.ToString().Length - 1));
                    sb.Clear();
                    sb.Append(@"INSERT INTO dbo.SS_OperationLogDetail
        (LogID,BusinessDetailID, ColumnName, ColumnOldValue, ColumnNewValue, ColumnDataType, CreateUser, CreateTime,ColumnType)
VALUES  ");
                    count = 0;
                }
                string sqldetails = "";
                 // Values are written into the SQL text, not bound as parameters. Every text value
                 // goes through EscapeSql. LogID and ColumnType are written unquoted, and
                 // BusinessDetailID is quoted and left for SQL Server to convert.
                 sqldetails += string.Format("({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}',{8}),", logid,
                            DetailData[i].BusinessDetailID, EscapeSql(DetailData[i].ColumnName), EscapeSql(DetailData[i].ColumnOldValue),
                            EscapeSql(DetailData[i].ColumnNewValue), EscapeSql(DetailData[i].ColumnDataType), EscapeSql(DetailData[i].CreateUser), EscapeSql(DetailData[i].CreateTime), DetailData[i].ColumnType);
                 sb.Append(sqldetails);
                count++;
            }
          // Runs the last batch, which holds at least one tuple because DetailData was checked as
          // non-empty above.
          Db.ExecuteNonQuerySQL(sb.ToString().Substring(0,sb.ToString().Length-1));
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        static string EscapeSql(string value)
        {
            // Doubling each single quote keeps it inside a SQL string literal, e.g. it's becomes
            // it''s. Null gives empty text.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 判断是否更改
        /// </summary>
        bool IsEqual(Type dataType, string oldObj, string newObj)
        {
            // Two empty values always count as equal, whatever the type.
            if (string.IsNullOrEmpty(oldObj) && string.IsNullOrEmpty(newObj))
            {
                return true;
            }
            if (dataType == typeof(int))
            {


                // A bit column read from the database may give True or False while the model holds
                // 1 or 0. Mapping both to 1 and 0 makes True against 1 equal.
                oldObj = oldObj.ToLower()=="true"?"1": oldObj.ToLower()=="false"?"0":oldObj;
                newObj = newObj.ToLower() == "true" ? "1" : newObj.ToLower() == "false" ? "0" : newObj;

                // Empty counts as 0, so an empty old value against a new 0 is not logged. Text
                // that is not an integer makes int.Parse throw. Only exact int matches this
                // branch; int? falls through to the string comparison.
                int oldValue = string.IsNullOrEmpty(oldObj) ? 0 : int.Parse(oldObj);
                int newValue = string.IsNullOrEmpty(newObj) ? 0 : int.Parse(newObj);
                return oldValue == newValue;
            }
            if (dataType == typeof(decimal))
            {
                // Numeric comparison ignores formatting: 1.50 against 1.5, or an empty value
                // against 0.00, counts as unchanged. Parsing uses the current culture.
                decimal oldValue = string.IsNullOrEmpty(oldObj) ? 0 : decimal.Parse(oldObj);
                decimal newValue = string.IsNullOrEmpty(newObj) ? 0 : decimal.Parse(newObj);
                return oldValue == newValue;
            }
            if (dataType == typeof(double))
            {
                double oldValue = string.IsNullOrEmpty(oldObj) ? 0 : double.Parse(oldObj);
                double newValue = string.IsNullOrEmpty(newObj) ? 0 : double.Parse(newObj);
                return oldValue == newValue;
            }
            if (dataType == typeof(DateTime))
            {
                // Empty becomes DateTime.MinValue, so one empty side against a real date always
                // counts as changed.
                DateTime oldValue = string.IsNullOrEmpty(oldObj) ? DateTime.MinValue : DateTime.Parse(oldObj);
                DateTime newValue = string.IsNullOrEmpty(newObj) ? DateTime.MinValue : DateTime.Parse(newObj);
                return oldValue == newValue;
            }
            if (dataType == typeof(bool))
            {
                // The reverse mapping for bool members: 1 and 0 become true and false before
                // bool.Parse, so a stored 1 equals a model value of True.
                oldObj = oldObj.ToLower() == "1" ? "true" : oldObj.ToLower() == "0" ? "false" : oldObj;
                newObj = newObj.ToLower() == "1" ? "true" : newObj.ToLower() == "0" ? "false" : newObj;
                // Empty counts as false, so an empty old value against False is not logged.
                bool oldValue = !string.IsNullOrEmpty(oldObj) && bool.Parse(oldObj);
                bool newValue = !string.IsNullOrEmpty(newObj) && bool.Parse(newObj);
                return oldValue == newValue;
            }
            // Any other type, including nullable value types, is compared as exact, case-sensitive
            // text.
            return oldObj.Equals(newObj);
        }
    }
}
