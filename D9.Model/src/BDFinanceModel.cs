/*
 * Holds one finance account row as fields behind get/set properties, with no logic beyond
 * defaults: a new instance has ID, parent, level, child count and LoanStt at 0, Path empty and Stt
 * at 1.
 */
using System;
using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.Model
{
    [Serializable]
    public class BDFinanceModel : IModel
    {
        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        public BDFinanceModel()
        { }
        #endregion
        private int _financeid = 0;
        //是否为追加贷款（0：无追加贷款、1：追加贷款）
        private int _LoanStt = 0;
        public int LoanStt
        {
            get { return _LoanStt; }
            set { _LoanStt = value; }
        }
        private string _financeno;
        private string _financename;
        /// <summary>
        /// Path starts as an empty string rather than null, so string calls on a fresh instance
        /// need no null check, unlike FinanceNO, FinanceName and Remark.
        /// </summary>
        private string _path = "";
        private int _parid = 0;
        private int _lvl = 0;
        private int _sonnum = 0;
        private string _remark;
        /// <summary>
        /// Stt starts at 1, so a record counts as in use until a caller sets another value.
        /// </summary>
        private int _stt = 1;
        private bool _sysrow = false;

        public int FinanceID { get { return _financeid; } set { _financeid = value; } }

        public string FinanceNO { get { return _financeno; } set { _financeno = value; } }

        public string FinanceName { get { return _financename; } set { _financename = value; } }

        public string Path { get { return _path; } set { _path = value; } }

        public int ParID { get { return _parid; } set { _parid = value; } }

        public int Lvl { get { return _lvl; } set { _lvl = value; } }

        public int SonNum { get { return _sonnum; } set { _sonnum = value; } }

        public string Remark { get { return _remark; } set { _remark = value; } }

        /// <summary>
        /// 使用标志（1：使用
        /// </summary>
        public int Stt { get { return _stt; } set { _stt = value; } }

        public bool SysRow { get { return _sysrow; } set { _sysrow = value; } }

        public bool isClsss { get; set; }

        public HashObject Tag { get; set; }
    }
}
