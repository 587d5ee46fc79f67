/*
 * Holds one Btype record as public fields and inherits the five CustVal strings from
 * CustomDataModel. Every string starts empty and most ints start at zero, but PriceLvl and
 * PriceTrack start at 1.
 */
using System;

namespace D9.Model.BaseInfo
{
    public class BtypeModel : CustomDataModel
    {
        public int BTypeID = default(int);

        public int BtypeTypeID = default(int);

        public string BTypeName = string.Empty;

        public string BTypeCode = string.Empty;

        public string Spell = string.Empty;

        public string BTypeAbbName = string.Empty;

        public int AreaID = default(int);

        public int PriceLvl = 1;

        public string LinkMan = string.Empty;

        public string Tel = string.Empty;

        public string MTel = string.Empty;

        public string Email = string.Empty;

        public string Bank = string.Empty;

        public string BankAcntNo = string.Empty;

        public string TaxNo = string.Empty;

        public string Boss = string.Empty;

        public int PaidCircle = default(int);

        public int StatementPeriod = default(int);

        public int PaidDeadline = default(int);

        public string Remark = string.Empty;
        
        public string Adress = string.Empty;

        public int PriceTrack = 1;

        public int ElyID = default(int);

        /// <summary>
        /// The initializer reads the local clock when the object is constructed. The value is
        /// therefore this object's creation moment unless a caller overwrites it.
        /// </summary>
        public DateTime UpdateDate = DateTime.Now;
    }
}
