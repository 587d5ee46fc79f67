/*
 * Binds and reads server domain names. Each method opens a CreateDB connection, calls one
 * BindDomainNamesDAL instance method and returns what it gives.
 */
using D9.DAL.Master;
using D9.Model.D9Master;
using D9.Common;
using D9.Interface.Model;
using Galbenia.Web.Script;

namespace D9.BLL.Master
{
   public class BindDomainNamesBLL:BaseBLLParent
    {
       private BindDomainNamesDAL dal;

       public BindDomainNamesBLL()
       {
           this.dal = new BindDomainNamesDAL();
       }

       /// <summary>
       /// 绑定域名
       /// </summary>
       /// <param name="dnmodel"></param>
       /// <returns></returns>
       public IResultData DoBind(DomainNameModel dnmodel)
       {
           IResultData model = new ResultData();
           using (var db = CreateDB())
           {
               model = dal.DoBind(db, dnmodel);
           }
           return model;
       }



       /// <summary>
       /// 获取绑定域名
       /// </summary>
       /// <param name="serverid"></param>
       /// <returns></returns>
       public DomainNameModel GetDomainName(string serverid)
       {
           DomainNameModel model = new DomainNameModel();
           using(var db = CreateDB())
           {
               // serverid is passed through as a string, without parsing or validation.
               model = dal.GetDomainNames(db, serverid);
           }
           return model;
       }
    }
}
