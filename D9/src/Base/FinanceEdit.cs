/*
 * Backs the edit form for one finance item. Initialize puts the page parameters, a caption looked
 * up from the request path, and a modify flag into Context. Save is called over Ajax. It either
 * hands class data to the business layer with a success result prepared in advance, or it adds a
 * new record when FinanceID is 0 and updates an existing one otherwise.
 */
using System;
using D9.BLL.BaseInfo;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model;
using Galbenia.Web.Script;
using D9.Common;
using StructureMap;

namespace D9.Base
{
    [NeedLogin]
    public class FinanceEdit : BasePageParent<BDFinanceModel>
    {
        public override void Initialize()
        {
            base.Initialize();

            BindDataSource();
            Context["ClassName"] = className();
            Context["isModify"] = GetModify();
        }
        /// <summary>
        /// Modification is allowed by default. Only a Tag whose action is exactly "doModify" and
        /// which has a limit key lets limit decide. So {action:"doModify", limit:false} gives
        /// false, while {action:"view", limit:false} gives true.
        /// </summary>
        private bool GetModify()
        {
            if (pageParams.Tag == null)
                return true;
            if (string.IsNullOrWhiteSpace(pageParams.Tag.GetValue<string>("action", "")))
                return true;
            if (!pageParams.Tag.ContainsKey("limit"))
                return true;
            if (pageParams.Tag.GetValue<string>("action", "") != "doModify")
                return true;
            //限制参数
            return pageParams.Tag.GetValue<bool>("limit", true);

        }
        private string className()
        {
            if (pageParams.Path == null)
                throw new ArgumentNullException("path");
            string str = pageParams.Path;
            string txt = null;
            if (string.IsNullOrWhiteSpace(str)) 
                throw new ArgumentNullException("path");
            // Only the first five characters are looked up as a FinanceItem field. A path shorter
            // than five throws the same exception as a null or blank one.
            if (str.Length >= 5)
                txt = EnumDescription.GetField(str.Substring(0,5), typeof(FinanceItem)).EnumCaption;
            else
                throw new ArgumentNullException("path");
            return txt;
        }

        private void BindDataSource()
        {
            Context["DataSource"] = pageParams;
        }
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Save(BDFinanceModel data)
        {
            var task = BaseManager.CreateInstall<BDFinanceModel>(BaseInfoType.BDFinanceBLL);
            if (data.isClsss)
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                result.IsSuccess = true;
                result.CustomData = "基本信息保存成功";
                (task as BDFinanceBLL).AddClassData(data,result);
                return result;
            }
            if (data.FinanceID == 0)
                return task.Add(data);
            else
                return task.Update(data);
        }
    }
}
