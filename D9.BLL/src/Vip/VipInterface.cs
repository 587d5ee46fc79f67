using System.Collections.Generic;
using D9.Interface.Model;
using D9.Model.Vip;

namespace D9.BLL.Vip
{
    /// <summary>
    /// 会员卡类型接口
    /// </summary>
    public interface IVipCardType
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="data">会员卡类型</param>
        /// <returns></returns>
        IResultData Save(VipCardType data);
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        List<VipCardType> GetListData();
        /// <summary>
        /// 获取行数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        VipCardType GetRowData(object id);
    }

    /// <summary>
    /// 会员卡接口
    /// </summary>
    public interface IVipCard
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="data">会员卡</param>
        /// <returns></returns>
        IResultData Save(VipCard data);
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        List<VipCard> GetListData();
        /// <summary>
        /// 获取行数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        VipCard GetRowData(object id);
    }
}
