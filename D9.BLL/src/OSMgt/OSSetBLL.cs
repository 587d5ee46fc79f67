/*
 * Business layer for order settings. Each method gets a result object from the StructureMap
 * container and hands the work to an OSSetDAL bound to the session's connection string and
 * database name. QueryOSSet returns the settings row with an added IsHasUpload flag, while
 * QueryShopPostCfg and SaveCfg pass the result object to the DAL by reference so the DAL can fill
 * it in. SetTimer restarts or stops a registered timer according to flags in a settings hash.
 */
using D9.DAL.OSMgt;
using System;
using Galbenia.Web.Script;
using Galbenia.Task;
using StructureMap;
using Galbenia.Logging;
using D9.Model.OSMgt;
using D9.Model;
using D9.Interface.Model;
using D9.Common;
using D9.Cache;

namespace D9.BLL.OSMgt
{
    public class OSSetBLL
    {
        /// <summary>
        /// Created with the instance, so it keeps the session values current when the OSSetBLL was
        /// constructed.
        /// </summary>
        OSSetDAL m_OSSetDAL = new OSSetDAL(SessionManager.ConnectionString, SessionManager.DBName);

        #region OSSetFun

        public IResultData QueryOSSet()
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            IHashObject row = m_OSSetDAL.QueryOSSet();

            // A missing settings row is replaced by an empty hash so IsHasUpload can still be set
            // and returned.
            if (row == null)
            {
                row = new HashObject();
            }

            row["IsHasUpload"] = m_OSSetDAL.QueryIsHasUploadGoods();
            result.Data = row;

            return result;
        }

        public IResultData QueryShopPostCfg(long ShopID)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            result.Data = m_OSSetDAL.QueryShopPostCfg(ShopID, ref result);
            return result;
        }

        public IResultData SaveCfg(IHashObject data)
        {
            IResultData rlt = ObjectFactory.GetInstance<IResultData>();

            m_OSSetDAL.SaveCfg(data, ref rlt);
            return rlt;
        }

       

        /// <summary>
        /// 汒付斛哪揹
        /// </summary>
        /// <param name="data"></param>
        /// <param name="timerKey">汒付珿璽忁</param>
        /// <param name="timerInterval">汒付僅羲</param>
        /// <param name="timerType">汒付濠濠薊</param>
        /// <param name="timername">汒付ID濠ぎ繡</param>
        private void SetTimer(IHashObject data, OSConfigKey timerKey, OSConfigKey timerInterval, TimerType timerType, string timername)
        {
            // 汒付斛哪
            bool isIntelligentOrder = Convert.ToBoolean(data[timerKey.ToString()]);
            // Does nothing when no timer is registered under this type and name.
            AutoTimerExt autoTimer = TimerRecord.GetSSTimer(timerType, timername);
            if (autoTimer != null)
            {
                if (isIntelligentOrder)
                {
                    // 傚梑價挫斛哪 價挫湛楷 迵暱砍
                    int timeInterval = Convert.ToInt32(data[timerInterval.ToString()]);
                    // Restarts with 0 and the interval read from the hash under the timerInterval
                    // key's name.
                    autoTimer.ReStart(0, timeInterval);
                }
                else
                {
                    autoTimer.Stop();
                }
            }
        }

        #endregion
    }
}
