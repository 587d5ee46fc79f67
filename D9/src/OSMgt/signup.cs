/*
 * Binds this system to an online-store account through the SDK, or registers a new account.
 * Initialize reports the current binding state from SignUpBLL. When store data already exists, it
 * prefills the bound company name and sets texts that block a second registration. RegUser
 * registers a company and reports whether another account is already bound. BindUser, unless
 * newreged is set, first exchanges the company name and password for an app key and secret. It
 * then stores the binding through BindOSG, unless an existing binding still needs confirmation.
 * ResetPassword passes the name and password to the reset API and returns its raw response.
 */
using System;
using System.Web;

using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using MyGJP.SDK;
using MyGJP.SDK.Utils;
using MyGJP.SDK.InterfaceHandle;
using MyGJP.SDK.InterfaceEntity;
using StructureMap;
using D9.Model.OSMgt;
using Galbenia.Task;
using D9.Cache;
using D9.BLL;
using D9.BLL.OSMgt;
using D9.BLL.BaseInfo;
using D9.Interface.Model;

namespace D9.OSMgt
{
    [NeedLogin]
    public class SignUp : OSMgtParent
    {
        /// <summary>
        /// One SignUpBLL instance serves every method of the page.
        /// </summary>
        SignUpBLL bill = new SignUpBLL();

        #region 页面初始化
        public override void Initialize()
        {
            base.Initialize();
            Context["BindSource"] = BindSource();
        }
        #endregion
        #region 获取绑定或注册信息
        /// <summary>
        /// 获取绑定或注册信息
        /// </summary>
        /// <returns></returns>
        private IHashObject BindSource()
        {
            IHashObject data = bill.GetOSGData();
            IHashObject regData = new HashObject();

            Context["bindText"] = "马上绑定";
            Context["bindReg"] = "立即开通";
            Context["isReg"] = true;

            // A non-empty result from GetOSGData means an account is already bound; registration
            // is turned off and the company name is prefilled.
            if (data.Count > 0)
            {
                regData["bcompanyname"] = data["companyname"];
                // The password is always left empty, even when an account is bound.
                regData["bpassword"] = "";
                Context["bindText"] = "重新绑定";
                Context["bindReg"] = "已绑定网店账号，不能重复开通！";
                Context["isReg"] = false;
            }

            regData["trade"] = 17;

            return regData;
        }
        #endregion
        #region 注册网店账号
        [WebMethod]
        public IHashObject RegUser(IHashObject _params)
        {
            CompanyReg cr = new CompanyReg();
            CompanyRegEntity regInfo = new CompanyRegEntity();
            // Fills the entity from the posted parameters, then sets the product tag and an empty
            // title.
            APIUtils.ConvertProperties<CompanyRegEntity>(_params, regInfo);
            regInfo.ProductName = APISettings.ProductInfo.Tag;
            regInfo.Customfield_Title = "";
            IHashObject back = cr.CallAPI(regInfo);
            // A missing code reads as -9999, so only an explicit 0 counts as success. Only on
            // success are the new credentials echoed back and isbind set, along with any old
            // company name.
            if (back.GetValue<int>("code", -9999) == 0)
            {
                back["bcompanyname"] = _params.GetValue<string>("companyname", "");
                back["bpassword"] = _params.GetValue<string>("password", "");
                back["isbind"] = false;
                IHashObject data = bill.GetOSGData();
                if (data.Count > 0)
                {
                    back["isbind"] = true;
                    back["oldname"] = data.GetValue<string>("companyname");
                }
            }

            return back;
        }
        #endregion
        #region 绑定网店账号
        [WebMethod]
        public IResultHash BindUser(IHashObject _params)
        {
            IResultHash result = ObjectFactory.GetInstance<IResultHash>();
            // Unless the account was just registered, the name and password are exchanged for
            // appkey and appsecret, which are written into _params for BindOSG.
            if (!_params.GetValue<bool>("newreged", false))
            {
                ProductRegEntity entity = new ProductRegEntity();
                entity.Customfield_Title = "";
                entity.ProductName = APISettings.ProductInfo.Tag;
                entity.CompanyName = _params.GetValue<string>("bcompanyname", "");
                entity.Password = _params.GetValue<string>("bpassword", "");
                IHashObject product = new ProductReg().CallAPI(entity);
                if (product.GetValue<int>("code", -9999) == 0)
                {
                    _params["appkey"] = product["appkey"];
                    _params["appsecret"] = product["appsecret"];
                }
                else
                {
                    // On failure the API's msg becomes the exception and nothing is bound.
                    result.IsSuccess = false;
                    result.ExResult = new Exception(product.GetValue<string>("msg", ""));
                    result.Data = _params;
                    return result;
                }
            }

            // When GetOSG reports an existing binding and isbind is not set, ErrorCode -1 is
            // returned without binding; sending isbind true skips this check.
            if (bill.GetOSG(_params) && !_params.GetValue<bool>("isbind", false))
            {
                result.IsSuccess = false;
                result.ExResult = new Exception("当前已经绑定其他账号,是否进行重新绑定？");
                result.ErrorCode = -1;
                result.Data = _params;
            }
            else
            {
                bill.BindOSG(_params);
                result.IsSuccess = true;
                result.Data = _params;
            }

            // A refused bind keeps the secret: on the rebind confirmation the page sends it back.
            if (result.IsSuccess && !_params.GetValue<bool>("newreged", false))
            {
                _params.Remove("appsecret");
            }

            // Every path past the key request reaches this call; the early return above skips it.
            SDKSecurity.ClearAppInfo();
            return result;
        }
        #endregion
        #region 重置网店账户密码
        [WebMethod]
        public IResultHash ResetPassword(IHashObject _params)
        {
            // No fallbacks are given for the name and password, and the API response is returned
            // as Data without checking its code.
            IResultHash data = ObjectFactory.GetInstance<IResultHash>();
            MyGJP.SDK.InterfaceHandle.PasswordReSet psw = new MyGJP.SDK.InterfaceHandle.PasswordReSet();
            PasswordReSetEntity psinfo = new PasswordReSetEntity();
            psinfo.CompanyName = _params.GetValue<string>("bcompanyname");
            psinfo.Password = _params.GetValue<string>("bpassword");
            data.Data = psw.CallAPI(psinfo);
            return data;
        }
        #endregion
    }
}
