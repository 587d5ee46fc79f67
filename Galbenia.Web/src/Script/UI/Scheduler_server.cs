/*
 * Serves the scheduler's client-side callbacks. Each web method looks up the data source that
 * Scheduler.BeginRender stored in the session under the control's client ID, so the page must have
 * rendered that scheduler in the same session first. ScheduleList carries the date range, today's
 * date and the schedule dictionaries back to the client.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 服务器端数据源形式
    /// </summary>
    [Serializable]
    public class ScheduleList
    {
        private DateTime beginDateTime;
        private DateTime endDateTime;
        private DateTime todayDate;
        private IList<IDictionary<string, object>> schedules = new List<IDictionary<string,object>>();

        /// <summary>
        /// 指定日程数据的起始日期
        /// </summary>
        public DateTime BeginDateTime
        {
            get
            {
                return beginDateTime;
            }
            set
            {
                beginDateTime = value;
            }
        }

        /// <summary>
        /// 指定日程表数据的结束日期
        /// </summary>
        public DateTime EndDateTime
        {
            get
            {
                return endDateTime;
            }
            set
            {
                endDateTime = value;
            }
        }

        /// <summary>
        /// 今天的日期
        /// </summary>
        public DateTime TodayDate
        {
            get
            {
                return todayDate;
            }
            set
            {
                todayDate = value;
            }
        }

        /// <summary> 
        /// 日程数据
        /// </summary>
        public IList<IDictionary<string, object>> Schedules
        {
            get
            {
                return schedules;
            }
        }
    }

    /// <summary>
    /// 日程管理控件的数据管理类
    /// </summary>
    public class SchedulerController : WebService
    {
        private ISchedulerDatasource getDataSource(string controlClientID)
        {
            return (ISchedulerDatasource)Session[controlClientID];
        }

        [WebMethod]
        public ScheduleList GetDataSource(string controlClientID, DateTime dateTime, SchedulerMode mode)
        {
            DateTime beginDateTime;
            DateTime endDateTime;
            // The range is recomputed from the mode and date just as on the first render; e.g.
            // Week mode fetches from a Sunday to the following Sunday.
            Scheduler.CalculateBeginEndDateTime(mode, dateTime, out beginDateTime, out endDateTime);
            return Scheduler.GetScheduleData(getDataSource(controlClientID), beginDateTime, endDateTime);
        }

        [WebMethod]
        public IDictionary<string, object> AddSchedule(string controlClientID, IDictionary<string, object> schedule)
        {
            // The data source reports success; on success the same dictionary is sent back,
            // otherwise null.
            return getDataSource(controlClientID).AddSchedule(schedule) ? schedule : null;
        }

        [WebMethod]
        public IDictionary<string, object> UpdateSchedule(string controlClientID, IDictionary<string, object> schedule)
        {
            return getDataSource(controlClientID).UpdateSchedule(schedule) ? schedule : null;
        }

        [WebMethod]
        public bool DeleteSchedule(string controlClientID, IHashObject schedule)
        {
            // Unlike add and update, this returns the data source's flag directly.
            return getDataSource(controlClientID).DeleteSchedule(schedule);
        }

    }
}
