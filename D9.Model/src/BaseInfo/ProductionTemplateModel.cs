/*
 * Holds a template header whose ids are long rather than int. CreateDate is read from the local
 * clock when the object is constructed, and Creator starts at zero.
 */
using System;
using System.Collections.Generic;

namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 描述：生产模板主表
    /// 创建时间：2014-04-06
    /// </summary>
    public class ProductionTemplateModel : Interface.Model.IModel
    {
        public long BillNo = default(long);

        public string ModelName = "";

        public long GoodsID = default(long);

        public long OutWhsID = default(long);

        public long InWhsID = default(long);

        public long Ppt1ID = default(long);

        public long Ppt2ID = default(long);

        public decimal AssemblyCost = default (decimal);

        public decimal Qty = default(decimal);

        public DateTime CreateDate = DateTime.Now;

        public int Creator = default(int);

        /// <summary>
        /// Is null until assigned. No element type is fixed, so rows must be cast when they are
        /// read.
        /// </summary>
        public System.Collections.IList DetailList;
    }
}
