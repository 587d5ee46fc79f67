/*
 * Is the row type held in DismantleBillModel.DetailsTwo. It extends GoodsBillDetail with
 * placement, cost, a GroupID and an AssemblyCost. It also has fifteen text slots, ten number slots
 * and three date slots for user-defined data.
 */
namespace D9.Model.Bill.Stock
{
        /// <summary>
        /// 描述：部件拆分单子表
        /// 创建时间：2014-01-07
        /// </summary>
    public class DismantleInDetail : GoodsBillDetail
    {
        public int WhsID = default(int);

        public int WhsPtID = default(int);
        public string WhsPtName = "";

        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public decimal Price = default(decimal);

        public decimal GoodsCostPrice = default(decimal);

        public decimal GoodsCostTotal = default(decimal);

        /// <summary>
        /// GroupID also appears on DismantleOutDetail, so rows of both kinds can carry the same
        /// group number.
        /// </summary>
        public int GroupID = default(int);

        public decimal AssemblyCost = default(decimal);

        /// <summary>
        /// The Detail1 slots are auto-properties with no initializer, so the text and date slots
        /// start null, unlike the empty-string WhsPtName above.
        /// </summary>
        public string Detail1TaxtDefined1 { get; set; }

        public string Detail1TaxtDefined2 { get; set; }

        public string Detail1TaxtDefined3 { get; set; }

        public string Detail1TaxtDefined4 { get; set; }

        public string Detail1TaxtDefined5 { get; set; }

        public string Detail1TaxtDefined6 { get; set; }

        public string Detail1TaxtDefined7 { get; set; }

        public string Detail1TaxtDefined8 { get; set; }

        public string Detail1TaxtDefined9 { get; set; }

        public string Detail1TaxtDefined10 { get; set; }

        public string Detail1TaxtDefined11 { get; set; }

        public string Detail1TaxtDefined12 { get; set; }

        public string Detail1TaxtDefined13 { get; set; }

        public string Detail1TaxtDefined14 { get; set; }

        public string Detail1TaxtDefined15 { get; set; }

        /// <summary>
        /// These nullable decimals start null, so a number that was never set stays distinct from
        /// an entered zero.
        /// </summary>
        public decimal? Detail1NumberDefined1 { get; set; }

        public decimal? Detail1NumberDefined2 { get; set; }

        public decimal? Detail1NumberDefined3 { get; set; }

        public decimal? Detail1NumberDefined4 { get; set; }

        public decimal? Detail1NumberDefined5 { get; set; }

        public decimal? Detail1NumberDefined6 { get; set; }

        public decimal? Detail1NumberDefined7 { get; set; }

        public decimal? Detail1NumberDefined8 { get; set; }

        public decimal? Detail1NumberDefined9 { get; set; }

        public decimal? Detail1NumberDefined10 { get; set; }

        /// <summary>
        /// The date slots are plain strings; no parsing or format check happens in this class.
        /// </summary>
        public string Detail1DateDefined1 { get; set; }

        public string Detail1DateDefined2 { get; set; }

        public string Detail1DateDefined3 { get; set; }

        /// <summary>
        /// Starts at 1, while DismantleOutDetail.DetailType starts at 2, so fresh rows of the two
        /// types hold different values.
        /// </summary>
        public int DetailType = 1;

        public bool IsSelectBatch = false;
        public int InPutPrice = 1;
    }
}
