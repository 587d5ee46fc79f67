/*
 * Decides whether a trading partner has unsettled sales or sales-return bills dated on or before
 * the end of its last closed reconciliation period, and reads the partner and custom-item settings
 * that feed such checks. BTypeHasDeal loads the partner's period code, statement day and
 * payment-deadline days through GetBTypeDealData, turns them into a cut-off date, then runs one
 * EXISTS query over both bill tables. Each query opens its own DbHelper, using the passed
 * connection string when it is not blank and the session connection otherwise; the custom-item
 * readers always use the session connection.
 */
using System;
using Galbenia.Web.Script;
using System.Data.SqlClient;
using System.Data;
using Galbenia.Task;

namespace D9.BLL
{
    /// <summary>
    /// 单据应用函数的类
    /// </summary>
    public class BillUtils
    {
        /// <summary>
        /// 判断往来户是否超过收款周期并且没有进行相关操作
        /// </summary>
        public bool BTypeHasDeal(int BTypeID, Galbenia.Task.Task OSDb = null, string ConnectStr = null)
        {
            // GetBTypeDealData overwrites these with PaidCircle, StatementPeriod and PaidDeadline
            // of BD_BType, in that order.
            int DealPeriod = 0;
            int RecPeriod = 0;
            int PaidDeadline = 0;
            //获取往来户付款周期、对账周期、付款截止日
            GetBTypeDealData(BTypeID, ref DealPeriod, ref RecPeriod, ref PaidDeadline, ConnectStr);

            //不在逾期控制范围内
            if (DealPeriod == 0 || DealPeriod == 1)
            {
                // Codes 0 and 1 skip both the date logic and the bill query, so the partner
                // passes.
                return true;
            }
            DateTime t2;
            DateTime t1 = DateTime.Today;
            DateTime RecEndTime = DateTime.Today;
            // Every branch starts from today minus the deadline days, giving bills that many days
            // of grace; baseDay is that date's day of month, and RecEndTime stays today for period
            // codes no branch handles.
            DateTime RecBaseTime = t1.AddDays(-PaidDeadline);
            int baseDay = RecBaseTime.Day;
            t1 = DateTime.Today;
            int monthMod2 = t1.Month % 2;
            t1 = DateTime.Today;
            int monthMod3 = t1.Month % 3;
            t2 = DateTime.Today;
            // Code 2 cuts at half months: a base day up to 15 goes back to the last day of the
            // previous month, a later one to the 15th of the same month. Example: today the 20th
            // with deadline 10 gives base the 10th and a cut-off on last month's final day; with
            // deadline 0 base day 20 gives the 15th.
            if (DealPeriod == 2)//按周
            {
                if (baseDay <= 15)//结束时间在15号之前
                {
                    RecEndTime = RecBaseTime.AddDays(-baseDay);
                }
                else//结束时间超过15号
                {
                    RecEndTime = RecBaseTime.AddDays(15 - baseDay);
                }
            }
            else if (RecPeriod == 0)//按月对单
            {
                // Statement day 0 ends periods at month ends. Code 3 is monthly, 4 two-monthly, 5
                // three-monthly; parity and remainder come from today's month, not the base date.
                // Each case subtracts whole months, then baseDay days, landing on a month's last
                // day. Example, code 5, today 20 June, deadline 5: base 15 June, remainder 0, back
                // two months to 15 April, minus 15 days gives 31 March; a base in April or May
                // also reaches 31 March.
                switch (DealPeriod)
                {
                    case 3:
                        //去掉天,并加上相应的月
                        t1 = RecBaseTime.AddMonths(-(DealPeriod - 3));
                        RecEndTime = t1.AddDays(-baseDay);
                        break;
                    // An odd current month cuts at the end of the previous month and an even one
                    // goes back one more month, so cut-offs fall on the ends of even months.
                    case 4:
                        if (monthMod2 == 1)
                        {
                            t1 = RecBaseTime.AddMonths(-(DealPeriod - 4));
                            RecEndTime = t1.AddDays(-baseDay);
                        }
                        else
                        {
                            t1 = RecBaseTime.AddMonths(-(DealPeriod - 3));
                            RecEndTime = t1.AddDays(-baseDay);
                        }
                        break;
                    case 5:
                        if (monthMod3 == 1)
                        {
                            t1 = RecBaseTime.AddMonths(-(DealPeriod - 5));
                            RecEndTime = t1.AddDays(-baseDay);
                        }
                        else if (monthMod3 == 2)
                        {
                            t1 = RecBaseTime.AddMonths(-(DealPeriod - 4));
                            RecEndTime = t1.AddDays(-baseDay);
                        }
                        else
                        {
                            t1 = RecBaseTime.AddMonths(-(DealPeriod - 3));
                            RecEndTime = t1.AddDays(-baseDay);
                        }
                        break;
                }
            }
            else//按月-半月对单
            {
                // A nonzero statement day ends periods on that day, clamped by Math.Min to the
                // month's length; t1 is that day in the closing month and t2 adds the deadline
                // days.
                switch (DealPeriod)
                {
                    case 3:
                        t1 = DateTime.Today;
                        int nian2 = t1.Year;
                        t1 = DateTime.Today;
                        t1 = new DateTime(nian2, t1.Month - (DealPeriod - 3), Math.Min(RecPeriod, DateTime.DaysInMonth(nian2, t1.Month - (DealPeriod - 3))));
                        t2 = t1.AddDays(PaidDeadline);
                        // While this month's deadline is still ahead, the closed period is last
                        // month's statement day; otherwise it is this month's. Example: statement
                        // day 5, deadline 10, today the 20th: t2 is the 15th, already past, so the
                        // cut-off is the 5th of this month.
                        if (t2 >= DateTime.Today)
                        {
                            t1 = DateTime.Today;
                            int nian3 = t1.Year;
                            t1 = DateTime.Today;
                            t1 = new DateTime(nian3, t1.Month, 1).AddMonths(-(DealPeriod - 3) - 1);
                            RecEndTime = new DateTime(t1.Year, t1.Month, Math.Min(RecPeriod, DateTime.DaysInMonth(t1.Year, t1.Month)));
                        }
                        else
                        {
                            t1 = DateTime.Today;
                            int nian3 = t1.Year;
                            t1 = DateTime.Today;
                            RecEndTime = new DateTime(nian3, t1.Month - (DealPeriod - 3), RecPeriod);
                        }
                        break;
                    case 4:
                        // The closing month is the current month when it is even and the next
                        // month when it is odd.
                        switch (monthMod2)
                        {
                            case 0:
                                t1 = DateTime.Today;
                                int nians2 = t1.Year;
                                t1 = DateTime.Today;
                                t1 = new DateTime(nians2, t1.Month, Math.Min(RecPeriod, DateTime.DaysInMonth(nians2, t1.Month)));
                                t2 = t1.AddDays(PaidDeadline);
                                break;
                            case 1:
                                t1 = DateTime.Today;
                                int nian = t1.Year;
                                t1 = DateTime.Today;
                                t1 = new DateTime(nian, t1.Month + 1, Math.Min(RecPeriod, DateTime.DaysInMonth(nian, t1.Month + 1)));
                                t2 = t1.AddDays(PaidDeadline);
                                break;
                        }
                        // Going back two months and the deadline days from t2 gives the earlier
                        // statement day. Example: statement day 10, deadline 5, today 12 April: t2
                        // is 15 April, not past, so 15 February minus 5 days gives 10 February; on
                        // 20 April t2 is past and the cut-off is 10 April.
                        if (t2 >= DateTime.Today)//截止日在今天之后，且在下期对账日相差两月以内
                        {
                            t1 = t2.AddMonths(-2);
                            RecEndTime = t1.AddDays(-PaidDeadline);
                        }
                        else//截至日小于当前日期
                        {
                            RecEndTime = t2.AddDays(-PaidDeadline);
                        }
                        break;
                    case 5:
                        // The closing month is the next month whose number is a multiple of three:
                        // remainder 0 keeps this month, 1 adds two months, 2 adds one.
                        switch (monthMod3)
                        {
                            case 0:
                                t1 = DateTime.Today;
                                int nians3 = t1.Year;
                                t1 = DateTime.Today;
                                t1 = new DateTime(nians3, t1.Month, Math.Min(RecPeriod, DateTime.DaysInMonth(nians3, t1.Month)));
                                t2 = t1.AddDays(PaidDeadline);
                                break;
                            case 1:
                                t1 = DateTime.Today;
                                int nian1 = t1.Year;
                                t1 = DateTime.Today;
                                t1 = new DateTime(nian1, t1.Month + 2, Math.Min(RecPeriod, DateTime.DaysInMonth(nian1, t1.Month + 2)));
                                t2 = t1.AddDays(PaidDeadline);
                                break;
                            case 2:
                                t1 = DateTime.Today;
                                int nian = t1.Year;
                                t1 = DateTime.Today;
                                t1 = new DateTime(nian, t1.Month + 1, Math.Min(RecPeriod, DateTime.DaysInMonth(nian, t1.Month + 1)));
                                t2 = t1.AddDays(PaidDeadline);
                                break;
                        }
                        if (t2 >= DateTime.Today)
                        {
                            t1 = t2.AddMonths(-3);
                            RecEndTime = t1.AddDays(-PaidDeadline);
                        }
                        else
                        {
                            RecEndTime = t2.AddDays(-PaidDeadline);
                        }
                        break;
                }
            }

            // The query yields 1 when any non-draft, non-red sales or sales-return bill of this
            // partner with StlTag other than 2 is dated on or before the cut-off, so from here the
            // method returns true only when none exists.
            using (DbHelper helper = new DbHelper(!string.IsNullOrWhiteSpace(ConnectStr) ? ConnectStr : SessionManager.ConnectionString))
            {
                string sSql = "IF EXISTS(SELECT 1 FROM dbo.PD_SellBill WHERE StlTag<>2  AND BTypeID=@BTypeID AND IsDraft=0 AND Red=0 AND BillDate<= @BillEndDate) \r\n                                OR EXISTS(SELECT 1 FROM dbo.PD_SellRetBill WHERE StlTag<>2  AND BTypeID=@BTypeID AND IsDraft=0 AND Red=0 AND BillDate<= @BillEndDate)\r\n                                SELECT 1 ELSE SELECT 0";
                helper.AddParameter("@BillEndDate", RecEndTime);
                helper.AddParameter("@BTypeID", BTypeID);
                return (helper.ExecuteIntSQL(sSql) == 0);
            }
        }

        ///单据应用函数-获取往来户对账周期
        public int GetDealPeriod(int BTypeID, string ConnectStr = null)
        {
            // Reads only PaidCircle, the period code BTypeHasDeal branches on.
            string sSql = @"SELECT PaidCircle FROM BD_BType where BTypeID=@BTypeID";
            using (DbHelper helper = new DbHelper(!string.IsNullOrWhiteSpace(ConnectStr) ? ConnectStr : SessionManager.ConnectionString))
            {
                helper.AddParameter("@BTypeID", BTypeID);
                return helper.ExecuteIntSQL(sSql);
            }
        }

        ///单据应用函数-获取往来户对账日、付款周期、付款截止日
        private void GetBTypeDealData(int BTypeID, ref int DealPeriod, ref int RecPeriod, ref int PaidDeadline, string ConnectStr = null)
        {
            // Columns are read by position below, so this select order must stay as it is.
            string sSql = @"SELECT PaidCircle,StatementPeriod,PaidDeadline FROM BD_BType where BTypeID=@BTypeID";
            using (DbHelper helper = new DbHelper(!string.IsNullOrWhiteSpace(ConnectStr) ? ConnectStr : SessionManager.ConnectionString))
            {
                helper.AddParameter("@BTypeID", BTypeID);
                DataRow dr = helper.ExecuteFirstRowSQL(sSql);
                DealPeriod = Convert.ToInt32(dr[0]);
                RecPeriod = Convert.ToInt32(dr[1]);
                PaidDeadline = Convert.ToInt32(dr[2]);
            }
        }

        ///单据应用函数-获取商品自定义项目
        public IHashObjectList GetGoodsCustomItem()
        {
            using (DbHelper helper = new DbHelper(SessionManager.ConnectionString))
            {
                // Returns every goods custom item, unfiltered.
                return helper.Select("SELECT CustItemID,CustItemName,IsShow FROM dbo.BD_Goods_CustomItem");
            }
        }

        ///单据应用函数-获取单据自定义项（SS_BillDefinedSet），isShow 为 1 时只取显示的项
        public DataTable GetBillCustomItem(int billType, int definedType, int isShow)
        {
            using (DbHelper helper = new DbHelper(SessionManager.ConnectionString))
            {
                helper.AddParameter("@BillType", billType);
                helper.AddParameter("@DefinedType", definedType);
                helper.AddParameter("@IsShow", isShow);
                // @IsShow=0 returns all items of the bill and defined type; any other value keeps
                // only rows with IsShow=1.
                return helper.ExecuteSQL("SELECT BillType,DefinedType,DefinedName,DisplayName,IsShow,IsRequired,DataType FROM dbo.SS_BillDefinedSet WHERE BillType=@BillType AND DefinedType=@DefinedType AND (@IsShow=0 OR IsShow=1)");
            }
        }

        ///单据应用函数-获取往来户自定义项目
        public IHashObjectList GetBTypeCustomItem()
        {
            using (DbHelper helper = new DbHelper(SessionManager.ConnectionString))
            {
                // Returns every partner custom item, unfiltered.
                return helper.Select("SELECT CustItemID,CustItemName,IsShow FROM dbo.BD_BType_CustomItem");
            }
        }

    }
}
