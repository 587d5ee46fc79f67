/*
 * Fills empty CustomerCaption values in two column-definition tables from captions and labels
 * embedded in JSON text stored in customFieldData. ProcessData runs three steps, each on its own
 * connection built from the string given to the constructor. First it reads customFieldData into
 * the ht dictionary under bill-type keys. Then it updates CustomBillDetailColumnsDefines from keys
 * ending in _grid, and finally CustomBillColumnsDefines from keys ending in _form. The dictionary
 * is filled in the first step and read in the other two, so the steps must run in this order. Any
 * failure is logged with the password removed from the connection string and then rethrown.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Data;
using ElreRia.UpgradePackage.SecurityService;
using ElreRia.UpgradePackage.Helpers;
namespace ElreRia.UpgradePackage
{
    public class RepairData
    {
        private string sqlconnstr = string.Empty;
        public RepairData(string sqlconnstr)
        {
            this.sqlconnstr = sqlconnstr;
        }
        /// <summary>
        /// Creates #temp, mapping element-id prefixes to bill-type numbers, only if it doesn't
        /// already exist. It then returns one row per customFieldData record: content, a key, and
        /// configKind. The key is the bill type, plus _I or _O when elementid contains In or Out
        /// (In is checked first), then _ and configKind; for example 300 with In and grid gives
        /// 300_I_grid. Rows join on the text before the first underscore, because SUBSTRING from 0
        /// with the CHARINDEX as length yields exactly that prefix: b2948cb5_0 gives CHARINDEX 9
        /// and prefix b2948cb5. An unmatched row gets a null key, which reads back as an empty
        /// string.
        /// </summary>
        private readonly string constsql = @"
if not exists(select * from tempdb..sysobjects where id=object_id('tempdb..#temp'))
begin

create table #temp
(
elementid varchar(max),
billtype int
)

insert into #temp values
('b2948cb5_0',184),--  报价单
('a298cb82_0', 305 ),--零售单
('cfbae016_0', 300 ),--销售订单
('9ad635a4_0', 11 ),--销售出库单
('a228ed92_0', 45 ),--销售退货单
('92809677_0', 160 ),--销售换货单
('57adac8e_0', 139 ),--赠送单
('d0e9515a_0', 140 ),--委托代销发货
('10043f11_0', 142 ),--委托代销退货
('6922cd98_0', 141 ),--委托代销结算
('6d2d8d7b_0', 143 ),--委托代销调价

('d06ca2df_0',204  ),--请购单
('b395c8f7_0',185  ),--询价单
('4c8adf83_0',301  ),--采购订单
('418a2c94_0',34  ),--采购入库单
('31387693_0',6  ),--采购退货单
('10f6e5be_0',161  ),--采购换货单
('19640635_0',126  ),--获赠单
('d10361de_0',144  ),--受托代销收货
('fde6f8d_0',  146 ),--受托代销退货
('6921319c_0', 145 ),--受托代销结算
('867e4f27_0', 147 ),--受托代销调价

('33acb4b_0',17   ),--同价调拨
('a9a13fb1_0', 21 ),--变价调拨
('ca992cab_0', 187 ),--分支机构调拨出库
('2be24241_0', 188 ),--分支机构调拨入库
('8476cd62_0',201  ),--其他入库
('a7894dfe_0', 202 ),--其他出库
('af3d91af_0', 203 ),--序列号调整单
('a7f58d48_0', 9 ),--报损
('e77c9f75_0',14  ),--报益
('94e2effc_0',306  ),--库存盘点单 
('fc2dfedc_0',87  ),--借出
('a191824d_0', 71 ),--借进
('1c4acfaf_0', 88 ),--借出还回
('bf61b011_0', 72 ),--借进还出
('247772aa_0',16  ),--生产拆装

('f28cb96b_0',162  ),--销售发票
('bffdbc5d_0', 163 ),--采购发票
('5f3b215b_0',116  ),--应收增加
('5b066a_0', 115   ),--应收减少
('8ae3174a_0', 128 ),--应付增加
('36ae05a0_0', 129 ),--应付减少
('14a9d3d3_0',4  ),--收款单
('f80b7ff5_0', 189 ),--预收款单
('6dbdd196_0', 66 ),--付款单
('bb2489d2_0', 190 ),--预付款单
('8f943706_0', 148 ),--返利核算执行
('b4bffbed_0',150  ),--获利核算执行
('ebd1617d_0',149  ),--价保执行
('4eda04f_0', 151  ),--获得价保执行

('b5df9c2e_0',36  ),--费用单
('fc45a3e_0', 158  ),--现金费用
('665d3f8a_0',77  ),--转款单
('6b76ef3d_0',93  ),--其他收入
('ee5b06d1_0',5  ),--待摊费用发生
('5f3145c7_0',10  ),--待摊费用摊销
('4d98d578_0',206  ),--销售费用分摊单
('52912d4d_0',205  ),--采购费用分摊单
('8b6f1d93_0', 84 ),--固定资产购买
('2d5ed18f_0', 85 ),--固定资产变卖
('8608783_0', 78  ),--固定资产折旧
('aac9913a_0',159  ),--业务凭证
('5e371b7_0', 57  ),--成本调价

('a296b880_0',183  ),--会员积分兑换
('36c3e4b2_0',165  ),--维修接件单
('506fca8b_0',166  ),--维修单
('9e03b013_0',167  ),--维修取件
('7173613c_0',168  ),--整机更换
('386bb26c_0',169  ),--送修单
('be359833_0',170  ),--送修返还单
('6663dba_0',171   ),--报修单
('c854a50e_0',172  ),--上门维修单
('d5069d00_0', 173 ),--维修品调入单
('a09c71a0_0',174  ),--维修品调出单
('65bb2889_0',175  )--维修品调拨单

end


select cc.content,cc.billtype+'_'+configKind,configKind  from (
select content,
case when CHARINDEX('In',a.elementid)>0 then CONVERT(varchar(max),  b.billtype)+'_I' 
when CHARINDEX('Out',a.elementid)>0 then CONVERT(varchar(max),  b.billtype)+'_O'
else  CONVERT(varchar(max),  b.billtype) end   as billtype,
configKind
from customFieldData a 
left join #temp b 
on SUBSTRING(a.elementid,0,CHARINDEX('_',a.elementid)) =SUBSTRING(b.elementid,0,CHARINDEX('_',b.elementid)) 

) cc

";
        /// <summary>
        /// Maps each query key to a 50-slot array in which slot n-1 holds the matched text for
        /// custom column n. It is never cleared, so a later row with the same key replaces the
        /// earlier array, and entries persist across calls.
        /// </summary>
        private Dictionary<string, string[]> ht = new Dictionary<string, string[]>();
        public bool ProcessData()
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(sqlconnstr))
                {
                    DataTable dt = new DataTable();
                    SqlDataAdapter sda = new SqlDataAdapter(constsql, conn);
                    sda.Fill(dt);
                    //将sql表中的数据读出为字符串添加到数组之中（需要确保customfielddata表中数据齐全）
                    foreach (DataRow LrDr in dt.Rows)
                    {
                        string[] dgname = new string[50];
                        //json通用的取值表达式
                        string pattern = "\\\"costom[\\d]{1,10}[^\\}]*";
                        string gridpattern = "\\\"Name\\\":\\\"costom\\d{1,10}\\\",\\\"[^\\}]*";
                        // Grid rows are scanned with the costom-key pattern, whose matches look
                        // like "costom3":{"Caption":"Color" and run up to the next closing brace.
                        // Every other configKind uses the Name/Label pattern from the line above.
                        if (LrDr["configKind"].ToString() == "grid")
                        {
                            foreach (Match m in Regex.Matches(LrDr[0].ToString(), pattern))
                            {
                                object mstr = m;
                                // Cuts the text before ":{ and skips the 7 characters of "costom,
                                // so "costom3 yields 3 and fills slot 2. A number above 50 indexes
                                // past the array and throws, and 0 is ignored.
                                int pos = int.Parse(mstr.ToString().Substring(0, mstr.ToString().IndexOf("\":{")).Substring(7));
                                if (pos > 0) dgname[pos - 1] = mstr.ToString();
                            }
                        }
                        else
                        {
                            foreach (Match m in Regex.Matches(LrDr[0].ToString(), gridpattern))
                            {
                                object mstr = m;
                                // For a match like "Name":"costom5","Label":"Remark", the text
                                // before ","Label" is cut and its first 14 characters,
                                // "Name":"costom, are skipped, giving 5 and slot 4. The number
                                // must be followed directly by ","Label", otherwise IndexOf
                                // returns -1 and Substring throws.
                                int pos = int.Parse(mstr.ToString().Substring(0, mstr.ToString().IndexOf("\",\"Label\"")).Substring(14));
                                if (pos > 0) dgname[pos - 1] = mstr.ToString();
                            }
                        }

                        // Keys are trimmed so they compare equal to the keys rebuilt from the
                        // column tables below.
                        ht[LrDr[1].ToString().Trim()] = dgname;
                    }

                }
                using (SqlConnection conn = new SqlConnection(sqlconnstr))
                {
                    SqlDataAdapter sda = new SqlDataAdapter("select * from CustomBillDetailColumnsDefines ", conn);
                    DataSet ds = new DataSet();
                    sda.Fill(ds); //将表中的数据通过流传输到ds中

                    // The adapter writes each modified row through this command, binding every
                    // parameter to the DataRow column of the same name. InOrOut matches when the
                    // values are equal or both are null, so rows without InOrOut are still
                    // updated.
                    SqlCommand updateCommand = new SqlCommand(@"update  CustomBillDetailColumnsDefines set CustomerCaption=@CustomerCaption where BillType=@BillType and (InOrOut=@InOrOut or (InOrOut is null and @InOrOut is null)) and CustomerOrder=@CustomerOrder", conn);
                    updateCommand.Parameters.Add("@CustomerCaption", SqlDbType.NVarChar, 50, "CustomerCaption");
                    updateCommand.Parameters.Add("@BillType", SqlDbType.Int, 8, "BillType");
                    updateCommand.Parameters.Add("@InOrOut", SqlDbType.NVarChar, 50, "InOrOut");
                    updateCommand.Parameters.Add("@CustomerOrder", SqlDbType.NVarChar, 50, "CustomerOrder");
                    sda.UpdateCommand = updateCommand;//修改dataset的row行的时候 同时修改sdaupdate指定的命令

                    foreach (DataRow LrDr in ds.Tables[0].Rows)
                    {
                        // Rebuilds the query's key. BillType 11 with InOrOut O gives 11_O_grid,
                        // and BillType 11 with no InOrOut gives 11_grid; a DBNull InOrOut reads as
                        // empty and adds no part.
                        string billtype = LrDr["BillType"].ToString();
                        if (LrDr["InOrOut"] != null && !string.IsNullOrEmpty(LrDr["InOrOut"].ToString().Trim()))
                        {
                            billtype = billtype + "_" + LrDr["InOrOut"].ToString();
                        }
                        billtype += "_grid";
                        // CustomerOrder must hold an int. When the key exists it must also be
                        // between 1 and 50 to index the array.
                        int customorder = (int)LrDr["CustomerOrder"] - 1;
                        string caption = string.Empty;
                        // A null slot, where the key exists but that column was never parsed,
                        // leaves the caption empty.
                        if (ht.ContainsKey(billtype) && ht[billtype][customorder] != null && ht[billtype][customorder].ToString().IndexOf("Caption") >= 0)
                        {
                            // Skips "Caption" plus the three characters ":" to reach the value,
                            // then cuts at the next quote, so "Caption":"Color" yields Color.
                            caption = ht[billtype][customorder].ToString().Substring(ht[billtype][customorder].ToString().IndexOf("Caption") + 10);
                            caption = caption.Substring(0, caption.IndexOf("\""));
                        }

                        // Only empty captions are filled, so existing text is kept. A DBNull
                        // caption reads as an empty string and counts as empty.
                        if (LrDr["CustomerCaption"] == null || (LrDr["CustomerCaption"] != null && string.IsNullOrEmpty(LrDr["CustomerCaption"].ToString())))
                            LrDr["CustomerCaption"] = caption;
                    }
                    // Update sends only rows whose state changed, one UpdateCommand call per row.
                    sda.Update(ds);
                }

                using (SqlConnection conn = new SqlConnection(sqlconnstr))
                {
                    SqlDataAdapter sda = new SqlDataAdapter("select * from CustomBillColumnsDefines ", conn);
                    DataSet ds = new DataSet();
                    sda.Fill(ds); //将表中的数据通过流传输到ds中

                    SqlCommand updateCommand = new SqlCommand(@"update  CustomBillColumnsDefines set CustomerCaption=@CustomerCaption where BillType=@BillType  and CustomerOrder=@CustomerOrder ", conn);
                    updateCommand.Parameters.Add("@CustomerCaption", SqlDbType.NVarChar, 50, "CustomerCaption");
                    updateCommand.Parameters.Add("@BillType", SqlDbType.Int, 8, "BillType");
                    updateCommand.Parameters.Add("@CustomerOrder", SqlDbType.Int, 8, "CustomerOrder");
                    sda.UpdateCommand = updateCommand;//修改dataset的row行的时候 同时修改sdaupdate指定的命令

                    foreach (DataRow LrDr in ds.Tables[0].Rows)
                    {
                        string billtype = LrDr["BillType"].ToString();
                        // Header columns have no InOrOut, so the key is BillType plus _form, for
                        // example 184_form. Such keys exist only for customFieldData rows whose
                        // configKind is form, which were parsed with the Label pattern.
                        billtype += "_form";
                        int customorder = (int)LrDr["CustomerOrder"] - 1;
                        string caption = string.Empty;
                        if (ht.ContainsKey(billtype) && ht[billtype][customorder] != null && ht[billtype][customorder].ToString().IndexOf("Label") >= 0)
                        {
                            // Skips "Label" plus ":" (8 characters in all), so "Label":"Remark"
                            // yields Remark.
                            caption = ht[billtype][customorder].ToString().Substring(ht[billtype][customorder].ToString().IndexOf("Label") + 8);
                            caption = caption.Substring(0, caption.IndexOf("\""));
                        }

                        if (LrDr["CustomerCaption"] == null || (LrDr["CustomerCaption"] != null && string.IsNullOrEmpty(LrDr["CustomerCaption"].ToString())))
                            LrDr["CustomerCaption"] = caption;
                    }
                    sda.Update(ds);
                }
                return true;
            }
            catch (Exception ex)
            {
                Utils.WriteErrorLog("数据库连接:" + GetSafeConnectionString());
                Utils.WriteErrorLog("堆栈日志:" + ex.StackTrace);
                // The caller receives a new Exception carrying only the original message; the
                // stack trace survives only in the log line above.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Parses the stored connection string and removes its Password entry before logging. A
        /// null string is parsed as empty, and a string that can't be parsed is logged as empty.
        /// </summary>
        private string GetSafeConnectionString()
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(this.sqlconnstr ?? string.Empty);
                builder.Remove("Password");
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

    }
}
