/*
 * Pushes a text message over the sockets cached under "allSockets" and records it in a send log.
 * SeedMsg targets either the one socket keyed by the current account code or, as a broadcast,
 * every socket whose key is a UserCode in the account list returned for the signed-in master user.
 * SeedMsg and InsertSendMessageLog both use the shared bll field.
 */
using Galbenia.Web.Script;
using D9.BLL.Login;
using D9.BLL.Master;
using System.Data;
using System.Web.UI.WebControls;
using System;
using D9.Model.D9Master;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using D9.Common;

namespace D9.Master
{
    /// <summary>
    /// 发送消息;
    /// </summary>
    public class SendMessage : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
           IHashObject data= (IHashObject) pageParams;
            this.Context["ztcode"] = data.GetValue<string>("ztcode");
        }
        /// <summary>
        /// 发送消息
        /// </summary>
        [WebMethod]
        public void SeedMsg(string msg,string currentztcode,bool ischeckall)
        {
            // With no socket cache, nothing is sent and nothing is logged.
            if (!D9.BLL.Master.ServiceCache.Exsits("allSockets"))
            {
                return;
            }
            List<SocketCacheModel> list= ServiceCache.Get<List<SocketCacheModel>>("allSockets");
            DataTable dt = bll.GetZTInfoByUserID(MasterSessionManager.GetMasterID, MasterSessionManager.GetMasterName);
            foreach (var item in list)
            {
                string cachekey = item.Key;
                // Keys match case-insensitively, so "ABC" and "abc" reach the same socket.
                if (!ischeckall&&cachekey.ToLower().Equals(currentztcode.ToLower()))
                {
                    item.Socket.Send(msg);
                    continue;
                }
                if(ischeckall)//公会主  允许收到此公会下的所有账套广播消息
                {
                    // Single quotes in the key are doubled so the key stays one literal inside the
                    // DataTable.Select filter.
                    if(dt.Select("UserCode='"+(cachekey ?? "").Replace("'", "''")+"'").Length>0)
                    {
                        item.Socket.Send(msg);
                    }
                }
            }
            SendMessageModel model=new SendMessageModel();
            model.MessageInfo = msg;
            model.SendDate = DateTime.Now;
            // A broadcast is logged as 所有账套 rather than as a single account code.
            model.ZTInfo = ischeckall?"所有账套":currentztcode;
            model.SenderID = MasterSessionManager.GetDealerID;
            InsertSendMessageLog(model);
        }

        /// <summary>
        /// 插入消息推送记录
        /// </summary>
        /// <param name="model"></param>
        private void InsertSendMessageLog(SendMessageModel model)
        {
            bll.InsertSendMessageLog(model);
        
        }

        SendMessageBLL bll = new SendMessageBLL();
    }
}
