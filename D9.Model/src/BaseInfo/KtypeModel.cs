/*
 * Holds one Ktype record as public fields: every id, AreaID and IsDefaultWhs start at zero, and
 * every string starts empty.
 */
namespace D9.Model.BaseInfo
{
    public class KtypeModel : Interface.Model.IModel 
    {
        /// <summary>
        /// Shares its name with KtypePtModel.WhsID and with the WhsID fields on the bill rows.
        /// </summary>
        public int WhsID = default(int);

        public int WhsTypeID = default(int);

        public string WhsName = string.Empty;

        public string WhsNO = string.Empty;
        public string Spell = string.Empty;

        public string WhsAbbName = string.Empty;

        public string Responsible = string.Empty;

        public int AreaID = default(int);

        public string LinkMan = string.Empty;

        public string Tel = string.Empty;

        public string Address = string.Empty;

        public string PostCode = string.Empty;

        public int ElyID = default(int);
        /// <summary>
        /// Is an int rather than a bool, and starts at 0 on a fresh object.
        /// </summary>
        public int IsDefaultWhs = default(int);

        public string Remark = string.Empty;
    }
}
