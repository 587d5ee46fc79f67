/*
 * Provides card-level operations for members: save, delete, status change, usage and card-type
 * checks, and lookups. Every method follows one pattern. A local starts at a default, the callback
 * passed to CreateDbHelper overwrites it with the result of one call on the inherited DAL, and the
 * local is returned. If the callback does not run, callers get the default: a new ResultData, an
 * empty HashObject or false. IDs and status codes go to the DAL unchanged.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Vip;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.Vip;

namespace D9.BLL.Vip
{
    [StructureMap.Pluggable("VipCardBLL")]
    [AutoCreateDAL]
    public partial class VipCardBLL : BLLParent<VipCardDAL, VipCard>, IVipCard
    {
        /// <summary>
        /// Requires a card ID, which is kept in CardID.
        /// </summary>
        public VipCardBLL(int id)
        {
            this.CardID = id;
        }

        /// <summary>
        /// 会员卡ID
        /// </summary>
        public int CardID
        {
            get;
            set;
        }

        /// <summary>
        /// The DAL's result object replaces the new ResultData, which is returned only if the
        /// callback never assigns.
        /// </summary>
        public IResultData Save(VipCard data)
        {
            IResultData reData = new ResultData();
            CreateDbHelper((db) =>
            {
                reData = base.DAL.SaveVipCard(data);
            });
            return reData;
        }

        /// <summary>
        /// 获取会员卡类型
        /// </summary>
        public IHashObject GetDefaultVipCardType()
        {
            IHashObject data = new HashObject();
            CreateDbHelper((db) =>
            {
                data = base.DAL.GetDefaultVipCardType();
            });
            return data;
        }

        /// <summary>
        /// 根据ID,删除会员卡
        /// </summary>
        public IResultData DeleteVipCard(int vipCardID)
        {
            IResultData reData = new ResultData();
            CreateDbHelper((db) =>
            {
                reData = base.DAL.DeleteVipCard(vipCardID);
            });
            return reData;
        }

        /// <summary>
        /// 更换会员卡状态，挂失、注销、解挂会员卡
        /// </summary>
        /// <param name="vipCardId">会员卡ID</param>
        /// <param name="status">挂失、注销、解挂的状态：VipCardStatus.Loss,VipCardStatus.Cancel,VipCardStatus.Normal</param>
        public IResultData UpdateVipCardStatus(int vipCardID, int status)
        {
            // The status arrives as a plain int and is passed to the DAL as is.
            IResultData reData = new ResultData();
            CreateDbHelper((db) =>
            {
                reData = base.DAL.UpdateVipCardStatus(vipCardID, status);
            });
            return reData;
        }

        /// <summary>
        /// 根据ID,判断会员卡是否已消费使用
        /// </summary>
        public bool CheckVipCardIsUsed(int vipCardID)
        {
            // Defaults to false; only the DAL's answer can make it true.
            bool isusing = false;

            CreateDbHelper((db) =>
            {
                isusing = base.DAL.CheckVipCardIsUsed(vipCardID);
            });
            return isusing;
        }

        /// <summary>
        /// 根据ID,判断会员卡类型是否为积分卡
        /// </summary>
        public bool CheckIsScoreCard(int vipCardTypeID)
        {
            bool isScoreCard = false;

            CreateDbHelper((db) =>
            {
                // Takes a card type ID, not a card ID.
                isScoreCard = base.DAL.CheckIsScoreCard(vipCardTypeID);
            });
            return isScoreCard;
        }

        /// <summary>
        /// 根据ID,判断会员卡类型是否为储值卡
        /// </summary>
        public bool CheckIsMoneyCard(int vipCardTypeID)
        {
            bool isMoneyCard = false;

            CreateDbHelper((db) =>
            {
                isMoneyCard = base.DAL.CheckIsMoneyCard(vipCardTypeID);
            });
            return isMoneyCard;
        }
        /// <summary>
        /// 检测会员卡类型中是否有 开启状态
        /// </summary>
        public bool CheckIsOpened()
        {
            bool isOpened = false;

            CreateDbHelper((db) =>
            {
                // Needs no ID, because the DAL answers for the card types as a whole.
                isOpened = base.DAL.CheckIsOpened();
            });
            return isOpened;
        }
        /// <summary>
        /// 根据Id获取会员卡信息
        /// </summary>
        /// <param name="vipCardID"></param>
        /// <returns></returns>
        public IHashObject GetVipCardData(int vipCardID)
        {
            IHashObject data = new HashObject();
            CreateDbHelper((db) =>
            {
                // The empty hash is replaced by whatever the DAL returns for this ID.
                data = base.DAL.GetVipCardData(vipCardID);
            });
            return data;
        }
    }
}
