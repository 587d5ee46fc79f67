using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using D9.Common;
using D9.DAL.Vip;
using D9.Interface.Model;
using D9.Model.Vip;
using Galbenia.Web.Script;

namespace D9.BLL.Vip
{
    public partial class VipCardTypeBLL
    {
        /// <summary>
        /// 保存: a type without ID is added, else updated.
        /// </summary>
        public IResultData Save(VipCardType data)
        {
            return data.VipCardTypeID == 0 ? Add(data) : Update(data);
        }

        /// <summary>
        /// 获取会员卡类型列表
        /// </summary>
        public List<VipCardType> GetListData()
        {
            List<VipCardType> types = new List<VipCardType>();
            CreateDbHelper((db) =>
            {
                DataTable table = new VipCardTypeDAL(db).GetListData(new HashObject());
                foreach (IHashObject row in DbHelper.DataTableToObjectList(table))
                {
                    types.Add(ToVipCardType(row));
                }
            });
            return types;
        }

        /// <summary>
        /// 获取会员卡类型; null when it does not exist.
        /// </summary>
        public VipCardType GetRowData(object id)
        {
            IHashObject row = GetFromData(Convert.ToInt32(id));
            return row == null ? null : ToVipCardType(row);
        }

        /// <summary>
        /// The type's columns onto VipCardType's properties by name; the goods score list, when
        /// read, is its GoodsList.
        /// </summary>
        private static VipCardType ToVipCardType(IHashObject row)
        {
            VipCardType type = new VipCardType();
            StringHelper.ConvertProperties<VipCardType>(row, type);
            type.GoodsList = row.GetValue<object>("GoodsDataSource", null) as IList;
            return type;
        }
    }
}
