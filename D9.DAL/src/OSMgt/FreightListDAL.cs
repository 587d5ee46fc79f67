using System;
using System.Collections;
using D9.Interface.Model;
using Galbenia.Web.Script;

namespace D9.DAL.OSMgt
{
    /// <summary>
    /// 运费单: the freight fee bills downloaded from the shop service (listed by UP_OS_QueryFreightList),
    /// kept by the UP_OS_*Freight* procedures with the caller's values.
    /// </summary>
    public class FreightListDAL : DALParent
    {
        /// <summary>
        /// 保存下载的运费单, one call of UP_OS_InsertFreightBill per bill with the service's fields
        /// (number, vchcode, eOuterid, inputOuterid, freightOuterid, freightfeeTotal, gathertotal,
        /// freightfeesettledate, summary), all in one transaction.
        /// </summary>
        public IResultData InsertFreightBill(IList data, int operatorID)
        {
            return EachRow(data, delegate(IHashObject bill)
            {
                Db.AddParameter("@Number", bill.GetValue<string>("number", string.Empty));
                Db.AddParameter("@VchCode", bill.GetValue<string>("vchcode", string.Empty));
                Db.AddParameter("@EOuterID", bill.GetValue<string>("eOuterid", string.Empty));
                Db.AddParameter("@InputOuterID", bill.GetValue<string>("inputOuterid", string.Empty));
                Db.AddParameter("@FreightOuterID", bill.GetValue<string>("freightOuterid", string.Empty));
                Db.AddParameter("@FreightFeeTotal", bill.GetValue<decimal>("freightfeeTotal", 0m));
                Db.AddParameter("@GatherTotal", bill.GetValue<decimal>("gathertotal", 0m));
                Db.AddParameter("@FreightFeeSettleDate", bill.GetValue<object>("freightfeesettledate", null));
                Db.AddParameter("@Summary", bill.GetValue<string>("summary", string.Empty));
                Db.AddParameter("@OperatorID", operatorID);
                Db.ExecuteNonQueryProcedure("UP_OS_InsertFreightBill");
            }, "运费单下载保存失败，请重试！");
        }

        /// <summary>
        /// 生成运费单: each chosen row of the list goes to UP_OS_SaveFreight with its own values
        /// (the procedure takes the ones it declares), in one transaction.
        /// </summary>
        public IResultData SaveFreight(IList data, int operatorID)
        {
            return EachRow(data, delegate(IHashObject row)
            {
                row["OperatorID"] = operatorID;
                Db.ExecuteProcedure("UP_OS_SaveFreight", row);
            }, "运费单生成失败，请重试！");
        }

        /// <summary>
        /// Runs save for each row of data (rows that are not hash objects are skipped), all in one
        /// transaction.
        /// </summary>
        private IResultData EachRow(IList data, Action<IHashObject> save, string failMessage)
        {
            return SaveTransaction.Run(Db, delegate
            {
                foreach (object item in data)
                {
                    IHashObject row = item as IHashObject;
                    if (row != null)
                    {
                        save(row);
                    }
                }
            }, failMessage);
        }
    }
}
