/*
 * Reads member cards for the list and for a single card inside CreateDbHelper, then maps each
 * returned row to a VipCard through ToVipCard. ToVipCard fills properties by matching column names
 * and then sets ID from the VipCardID column.
 */
using System;
using System.Collections.Generic;
using D9.Common;
using D9.Model.Vip;
using Galbenia.Web.Script;

namespace D9.BLL.Vip
{
    public partial class VipCardBLL
    {
        /// <summary>
        /// 获取会员卡列表
        /// </summary>
        public List<VipCard> GetListData()
        {
            List<VipCard> cards = new List<VipCard>();
            // The DAL calls run inside the CreateDbHelper callback, and the cards gathered there
            // are returned once it finishes.
            CreateDbHelper((db) =>
            {
                foreach (IHashObject row in base.DAL.GetVipCardList())
                {
                    cards.Add(ToVipCard(row));
                }
            });
            return cards;
        }

        /// <summary>
        /// 获取会员卡; the card must exist.
        /// </summary>
        public VipCard GetRowData(object id)
        {
            VipCard card = null;
            CreateDbHelper((db) =>
            {
                // Convert.ToInt32 throws for an id that is not a number, and it turns a null id
                // into 0.
                card = ToVipCard(base.DAL.GetVipCardData(Convert.ToInt32(id)));
            });
            return card;
        }

        /// <summary>
        /// The card's columns onto VipCard's properties by name; VipCardID is its ID.
        /// </summary>
        internal static VipCard ToVipCard(IHashObject row)
        {
            VipCard card = new VipCard();
            StringHelper.ConvertProperties<VipCard>(row, card);
            // ID comes from VipCardID, with 0 given to GetValue as the default.
            card.ID = row.GetValue<int>("VipCardID", 0);
            return card;
        }
    }
}
