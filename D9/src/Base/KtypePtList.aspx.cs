/*
 * Backs a warehouse-position list page: Initialize loads the tree, the first grid data and the
 * operator ID into Context. Its web methods enable, disable and delete positions or fetch child
 * tree nodes through the KtypePt business object. The sync methods push position data to an
 * external platform through MyGJP SDK calls, and act only when EShopZT's database matches the
 * session database and EShopZT.IsBindCompany returns true. DelKtypePt asks the platform whether a
 * position may be deleted before sending a deletion. UpdateImportKtypePt sends the rows from
 * GetUpdateData and marks them handled only after the platform answers with code 0.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using D9.Model.BaseInfo;
using D9.Interface.BLL;
using System.Data;
using Galbenia.Web.Script;
using D9.Common;
using D9.BLL.OSMgt;
using D9.BLL;
using D9.Interface.Model;
using D9.BLL.BaseInfo.KtypeInfo;
using D9.BLL.BaseInfo;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;

namespace D9.Base
{
    /// <summary>
    /// 仓位列表
    /// </summary>
    public class KtypePtList : BasePageParent
    {
        private IBaseInfo<KtypePtModel> ktypept = BaseManager.CreateInstall<KtypePtModel>(BaseInfoType.KtypePt);

        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultWidth"] = this.Context.GetClientWidth(1000);
            Context["DefaultHeight"] = this.Context.GetClientHeight(700);

            // The double cast goes through object so the interface-typed field can reach GetTree
            // on KtypePtBLL; it throws InvalidCastException if the factory returns another type.
            Context["dataTableTree"] = ((KtypePtBLL)(object)ktypept).GetTree().Data;
            Context["gridDataSource"] = ktypept.PageDataSource<Object>(null);
            Context["OperatorID"] = SessionManager.UserID;
        }

        #region 功能

        /// <summary>
        /// 启用
        /// </summary>
        /// <param name="WhsPtID"></param>
        [WebMethod]
        public IResultData Start(int WhsPtID)
        {
            // The first argument selects the state: 1 here enables, and Stop passes 0.
            return ktypept.IsOperability(1, WhsPtID);
        }

        /// <summary>
        /// 停用
        /// </summary>
        /// <param name="WhsPtID"></param>
        [WebMethod]
        public IResultData Stop(int WhsPtID)
        {
            return ktypept.IsOperability(0, WhsPtID);
        }


        #endregion
        /// <summary>
        /// 获取子类
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public IList<CustomNode> GetChildData(long typeid)
        {
            IHashObject context = new HashObject();
            context["typeid"] = typeid;
            // K fixes the tree to the warehouse type, while the GetChildData on the category page
            // takes the type from the caller instead.
            context["basetype"] = "K";
            return (IList<CustomNode>)((IResultData<object, object>)BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryTypeChildData(context)).Data;
        }

        [WebMethod]
        public IResultData Delete(IHashObject data)
        {
            var model = new KtypePtModel();
            StringHelper.ConvertFields(data, model);
            return ktypept.Delete(model);
        }
        protected override int GetMenuId()
        {
            // The menu ID comes from the caller's page parameters, not a constant.
            return pageParams.GetValue<int>("MenuID");
        }
        #region 同步的那些

        [WebMethod]
        public void DelKtypePt(string strWhsPtName, string strWhsPtNO, string iWhsID)
        {
            if (EShopZT.DBName == SessionManager.DBName && EShopZT.IsBindCompany())
            {
                // Nothing is sent unless the platform's check allows deletion.
                if (CheckPtDelete(strWhsPtNO, iWhsID))
            {
                List<PositionUpEntity> positionList = new List<PositionUpEntity>();

                // Setting isDelete to 1 marks the entry as a removal rather than an update.
                PositionUpEntity position = new PositionUpEntity()
                {
                    OuterId = strWhsPtNO,
                    Position = strWhsPtName,
                    KtypeOuterid = iWhsID,
                        isDelete = 1
                };
                positionList.Add(position);
                new MyGJP.SDK.InterfaceHandle.PositionUp().CallAPI(positionList);
                    }
            }
        }
        private bool CheckPtDelete(string strWhsPtNO, string iWhsID)
        {
            PtTypeDelectCheck ptDeleteCheck = new PtTypeDelectCheck();

            List<PtTypeDeleteCheckEntity> deletePt = new List<PtTypeDeleteCheckEntity>();

            PtTypeDeleteCheckEntity delectKtypePt = new PtTypeDeleteCheckEntity()
            {
                typeid = iWhsID,
                outerid = strWhsPtNO
            };

            deletePt.Add(delectKtypePt);
            // Reads checkflag from the first element of the checkresults array in the response; a
            // single position is checked, so only that entry is used.
            return Convert.ToBoolean(((IHashObject)ptDeleteCheck.CallAPI(deletePt).GetValue<System.Collections.ArrayList>("checkresults", null
            )[0])["checkflag"]);
        }

        /// <summary>
        /// 更新仓位到平台管理
        /// </summary>
        [WebMethod]
        public void UpdateImportKtypePt()
        {
            if (EShopZT.DBName == SessionManager.DBName && EShopZT.IsBindCompany())
            {
            var entity = new KtypePtBLL().GetUpdateData();

            PositionUp Position = new PositionUp();

            List<PositionUpEntity> PositionList = ConvertKtypePtEntity(entity);

            // Exceptions from the push or from the status change are discarded, so callers get no
            // error either way.
            try
            {
                // ChangeUpdateStatus runs only if the platform accepts the push (code 0). A failed
                // push leaves the status as it was, and the method still returns without error.
                if (Position.CallAPI(PositionList).GetValue<int>("code") == 0)
                {
                    ChangeUpdateStatus();
                }
            }
            catch
            {

            }
            }
        }


        private List<PositionUpEntity> ConvertKtypePtEntity(DataTable data)
        {
            List<PositionUpEntity> ktypeptEntityList = new List<PositionUpEntity>();

            // Each row maps WhsPtNO to OuterId, WhsPtName to Position and WhsID to KtypeOuterid;
            // an empty table gives an empty list.
            foreach (DataRow dr in data.Rows)
            {
                PositionUpEntity ktypeptEntity = new PositionUpEntity()
                {

                    OuterId = dr["WhsPtNO"].ToString(),
                    Position = dr["WhsPtName"].ToString(),
                    KtypeOuterid = dr["WhsID"].ToString()
                };

                ktypeptEntityList.Add(ktypeptEntity);
            }
            return ktypeptEntityList;
        }

        private void ChangeUpdateStatus()
        {
            new KtypePtBLL().DealStatus();
        }

        private void ChangeUpdateStatus(int WhsPtID)
        {
            new KtypePtBLL().DealStatus(WhsPtID);
        }

        #endregion


    }
}
