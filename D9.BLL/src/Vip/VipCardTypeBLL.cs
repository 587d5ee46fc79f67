/*
 * Handles card-type maintenance: add, update, delete, list, paging, default selection and single
 * lookup. Instead of an inherited DAL property, each method builds its own VipCardTypeDAL on the
 * db handed to the CreateDbHelper callback. The Add, Update and Delete overrides replace the
 * caller's result reference with the DAL's result. QueryData instead writes into Data of the
 * result the caller passed, so that result must already exist.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Vip;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.Vip;
using System.Data;

namespace D9.BLL.Vip
{
    public partial class VipCardTypeBLL : BLL.BaseInfo.BaseInfoParent<VipCardTypeDAL, VipCardType>, IVipCardType
    {
        public override void Add(VipCardType model, ref IResultData result)
        {
            IResultData re = new ResultData();
            CreateDbHelper((db) =>
            {

                VipCardTypeDAL dal = new VipCardTypeDAL(db);
                re = dal.SaveData(model);

            });

            // Assigned after the callback, so the ref argument is always set, to a new ResultData
            // if the DAL call never happens.
            result = re;

        }

        public override void Update(VipCardType model, ref IResultData reslut)
        {
            IResultData re = new ResultData();
            CreateDbHelper((db) =>
            {

                VipCardTypeDAL dal = new VipCardTypeDAL(db);
                re = dal.UpDateData(model);

            });

            reslut = re;

        }

        public override void QueryData<T>(T queryFilter, ref D9.Interface.Model.IResultData reslut)
        {
            // A filter that is not a HashObject becomes null and is passed to GetListData as null.
            HashObject param = queryFilter as HashObject;
            DataTable dt = new DataTable();
            CreateDbHelper((db) =>
            {
                VipCardTypeDAL dal = new VipCardTypeDAL(db);
                dt = dal.GetListData(param);

            });

            // The caller gets an empty DataTable if the callback does not assign.
            reslut.Data = dt;
        }

        public override SpPagerDataSource PageDataSource<T>(T _params)
        {

            // Only a query delegate is given, with no summary delegate, and the parameters are not
            // stamped with UserID.
            return new TypeSpPagerSource(_params as IHashObject, new QueryTypeFun<IResultData>(QueryData<IHashObject>));
        }

        public override void Delete(VipCardType model, ref IResultData reslut)
        {
            IResultData re = new ResultData();
            CreateDbHelper((db) =>
            {
                VipCardTypeDAL dal = new VipCardTypeDAL(db);
                re = dal.Delete(model);
            });

            reslut = re;

        }

        /// <summary>
        /// 设置默认会员卡类型
        /// </summary>
        public bool SetDefult(int VipCardTypeID)
        {
            // Defaults to true, so the method reports success when the callback does not assign.
            bool re = true;
            CreateDbHelper((db) =>
            {
                VipCardTypeDAL dal = new VipCardTypeDAL(db);
                re = dal.SetDefult(VipCardTypeID);
            });

            return re;
        }

        /// <summary>
        ///  根据id获取数据
        /// </summary>
        public IHashObject GetFromData(int VipCardTypeID)
        {
            // Returned empty if the callback leaves it unassigned.
            IHashObject obj = new HashObject();
            CreateDbHelper((db) =>
            {
                VipCardTypeDAL dal = new VipCardTypeDAL(db);
                obj = dal.GetFromData(VipCardTypeID);
            });
            return obj;

        }
    }
}
