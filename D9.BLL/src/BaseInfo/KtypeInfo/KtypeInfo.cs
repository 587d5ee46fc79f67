/*
 * Business layer for KtypeModel records through KtypeDAL. Add and Delete leave the outcome to the
 * DAL, while IsOperability builds the result itself. Both Add and the paging path stamp the
 * logged-in user's id from SessionManager: Add writes it into the model's ElyID, and
 * PageDataSource writes it into the filter's OperatorID. GetPath, the DealStatus overloads and
 * GetUpdateData each wrap one DAL call in CreateDbHelper and return what the delegate assigned.
 */
using System;
using StructureMap;
using D9.Model.BaseInfo;
using D9.BLL.BaseInfo;
using D9.DAL.BaseInfo;
using D9.DAL;
using D9.Interface.Model;
using D9.Common;
using Galbenia.Web.Script;
using Galbenia.Web;
using System.Data;
using D9.Model;

namespace D9.BLL.BaseInfo.KtypeInfo
{
    [Pluggable("KtypeInfo")]
    [AutoCreateDAL]
    public class KtypeInfo : BaseInfoParent<KtypeDAL, KtypeModel>
    {
        public override void Add(KtypeModel model, ref IResultData resultData)
        {
            // ElyID is overwritten with the logged-in user's id before saving, so any value the
            // caller set is lost.
            model.ElyID = SessionManager.GetLoginUser().UserId;
            // resultData is handed to SaveData as is; this method writes nothing to it itself.
            DAL.SaveData(model, resultData);
        }
        public override void Update(KtypeModel model, ref IResultData resultData)
        {
            throw new NotImplementedException();
        }

        public override void Print(IHashObject model, ref IResultData resultData)
        {
            throw new NotImplementedException();
        }

        public override void QueryData<T>(T queryFilter, ref IResultData resultData)
        {
            HashObject filer = queryFilter as HashObject;
            // Only Data is set here; IsSuccess keeps whatever value the caller's result already
            // held.
            resultData.Data = DAL.GetData(filer);
        }

        public override void IsOperability<T>(int isEnable, T OperaData, ref IResultData resultData)
        {
            // A non-numeric OperaData throws FormatException; null becomes 0.
            int ID = Convert.ToInt32(OperaData);

            resultData.IsSuccess = DAL.ChangeState(isEnable, ID);

            if (!resultData.IsSuccess)
            {
                resultData.CustomData = "操作失败，请重试";
            }
        }
        public override void Delete(KtypeModel model, ref IResultData resultData)
        {
            // The DAL's IResultData replaces the caller's object through the ref parameter, so its
            // IsSuccess and message are what the caller sees.
            resultData = DAL.Delete(model);
        }

        public string GetPath(int whsType)
        {
            string path = "";
            CreateDbHelper(delegate(Galbenia.Task.Task db) { path = DAL.GetPath(whsType); });
            return path;
        }
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // Anything that is not an IHashObject, including null, is replaced by an empty
            // HashObject, so OperatorID can always be written below.
            IHashObject model = _params as IHashObject;

            if (model == null)
            {
                model = new HashObject();
            }

            // OperatorID is always overwritten with the current user's id. When the caller passed
            // an IHashObject, this write lands on the caller's own object.
            model["OperatorID"] = SessionManager.GetLoginUser().UserId;
            return new TypeSpPagerSource(model, QueryData<IHashObject>);
        }

        /// <summary>
        /// 处理状态
        /// </summary>
        public void DealStatus()
        {
            base.CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                this.DAL.DealStatus();
            });
        }
        /// <summary>
        /// 处理状态
        /// </summary>
        public void DealStatus(int ElyID)
        {
            base.CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                this.DAL.DealStatus(ElyID);
            });
        }
        /// <summary>
        /// 获取出仓更新的数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetUpdateData()
        {
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Galbenia.Task.Task db) { dt = DAL.GetUpdateData(); });
            return dt;
        }
    }
}
