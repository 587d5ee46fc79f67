/*
 * Renders a day, week or month schedule view as a div backed by a client script, with its data
 * from an ISchedulerDatasource. InitScript works out the date range from Mode and SelectedDate,
 * pulls the schedules for that range and embeds them along with the field names and event
 * handlers. BeginRender stores the data source in the session under the client ID, so that
 * SchedulerController can serve later requests from the browser. CalculateBeginEndDateTime and
 * GetScheduleData are shared with that controller, so both produce the same ranges and the same
 * data shape.
 */
using System;
using System.Web;
using System.Collections.Generic;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 简易日程表
    /// </summary>
    public class Scheduler : WebControlEx
    {
        /// <summary>
        /// Defaults to the current moment, time of day included, and the range boundaries keep that
        /// time.
        /// </summary>
        private System.DateTime selectedDate = System.DateTime.Now;
        private SchedulerMode schedulerMode;
        private System.DateTime beginDateTime;
        private System.DateTime endDateTime;
        /// <summary>
        /// Default key names the script reads from each schedule dictionary; set them to match the
        /// data source.
        /// </summary>
        private string dataFieldId = "id";
        private string dataFieldTitle = "title";
        private string dataFieldScheduleTime = "scheduletime";
        private string dataFieldCssClass = "cssclass";
        private string dataFieldHint = "hint";
        private string dataFieldReadOnly = "readonly";
        private string onScheduleDblClick;
        private string onScheduleClick;
        private string onDayLabelClick;
        private string onScheduleItemClick;
        private ISchedulerDatasource dataSource;
        private string onAddButtonClick;
        private string onDeleteButtonClick;

        /// <summary>
        /// Ranges are counted in whole days from the selected date, and the time of day passes
        /// through unchanged.
        /// </summary>
        internal static void CalculateBeginEndDateTime(SchedulerMode schedulerMode, System.DateTime selectedDate, out System.DateTime beginDate, out System.DateTime endDate)
        {
            switch (schedulerMode)
            {
                case SchedulerMode.Day:
                    beginDate = selectedDate;
                    endDate = selectedDate.AddDays(1);
                    break;
                case SchedulerMode.Week:
                    // Weeks start on Sunday because DayOfWeek counts Sunday as 0; e.g. a Wednesday
                    // (3) moves back 3 days, and the range covers 7 days.
                    beginDate = selectedDate.AddDays(-((int)selectedDate.DayOfWeek));
                    endDate = beginDate.AddDays(7);
                    break;
                // Steps back to day 1 of the month, then back to the Sunday on or before it; e.g.
                // a month starting on a Thursday (4) begins 4 days earlier.
                case SchedulerMode.Month:
                    // first week
                    System.DateTime b = selectedDate.AddDays(1 - selectedDate.Day);
                    beginDate = b.AddDays(-((int)b.DayOfWeek));
                    // b becomes the last day of the month, and the end moves to the Sunday after
                    // it. A Saturday (6) adds 1, but a Sunday (0) adds a full 7.
                    b = b.AddMonths(1).AddDays(-1);
                    // last week
                    endDate = b.AddDays(7 - (int)b.DayOfWeek);
                    break;
                default:
                    // Any other mode throws with the message that the schedule type is not
                    // supported.
                    throw new Exception("不支持的日程类型！");
            }
        }

        protected override string GetScriptTypeName()
        {
            return "Scheduler";
        }

        internal static ScheduleList GetScheduleData(ISchedulerDatasource dataSource, System.DateTime beginDate, System.DateTime endDate)
        {
            // The result may be an IHashObjectList or an IList of dictionaries; its type is
            // checked, and each non-null entry is added.
            object scheduleList = dataSource.GetScheduleList(beginDate, endDate);
            ScheduleList runResult = new ScheduleList();
            runResult.BeginDateTime = beginDate;
            runResult.EndDateTime = endDate;
            // Today's date comes from the server clock.
            runResult.TodayDate = System.DateTime.Today;
            /*如果是Hashobjectlist*/
            if (scheduleList is IHashObjectList)
            {
                foreach (IHashObject schedule in scheduleList as IHashObjectList)
                {
                    if (null == schedule)
                    {
                        continue;
                    }
                    // Each hash object is copied into a plain Dictionary.
                    runResult.Schedules.Add(new Dictionary<string, object>(schedule));
                }
            }
            else/*如果不是Hashobjectlist而是List<IDictionary<string,object>>*/
            {
                // Any other list is handled as an IList of dictionaries, and its entries are added
                // as they are.
                foreach (IDictionary<string, object> schedule in scheduleList as IList<IDictionary<string, object>>)
                {
                    if (null == schedule)
                    {
                        continue;
                    }
                    runResult.Schedules.Add(schedule);
                }
            }
            return runResult;
        }

        protected override void InitScript()
        {
            base.InitScript();
            // Registers the client proxy for SchedulerController, which later fetches and edits
            // schedules through the session-stored data source.
            Page.RegiserWebServiceScriptInclude("Galbenia.Web", "Galbenia.Web.Script.UI.SchedulerController");
            AddScriptProperty("width", Width);
            AddScriptProperty("height", Height);
            AddScriptProperty("dataFieldId", dataFieldId);
            AddScriptProperty("dataFieldScheduleTime", dataFieldScheduleTime);
            AddScriptProperty("dataFieldTitle", dataFieldTitle);
            AddScriptProperty("dataFieldCssClass", dataFieldCssClass);
            AddScriptProperty("dataFieldHint", dataFieldHint);
            AddScriptProperty("dataFieldReadOnly", dataFieldReadOnly);
            // The first range is computed here and its data embedded in the page; without a data
            // source, rendering throws with a message that the data source was not found.
            if (dataSource != null)
            {
                // Also stores the range in beginDateTime and endDateTime.
                CalculateBeginEndDateTime(schedulerMode, selectedDate, out beginDateTime, out endDateTime);
                AddScriptProperty("dataSource", GetScheduleData(dataSource, beginDateTime, endDateTime));
            }
            else
            {
                throw new Exception("找不到数据源");
            }
            AddScriptProperty("selectedDate", SelectedDate);
            AddScriptProperty("mode", Mode);
            AddScriptEvent("scheduleDblClick", OnScheduleDblClick);
            AddScriptEvent("scheduleClick", OnScheduleClick);
            AddScriptEvent("dayLabelClick", OnDayLabelClick);
            AddScriptEvent("scheduleItemClick", onScheduleItemClick);
            AddScriptEvent("addButtonClick", onAddButtonClick);
            AddScriptEvent("deleteButtonClick", onDeleteButtonClick);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            // Stored before base rendering under the same ClientID the controller receives, so
            // callbacks find this data source; it replaces any earlier entry for that ID.
            context.Session[this.ClientID] = dataSource;
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndTag();
        }

        internal ScheduleList GetScheduleList()
        {
            // Same computation as in InitScript, using the current mode and selected date.
            CalculateBeginEndDateTime(schedulerMode, selectedDate, out beginDateTime, out endDateTime);
            return GetScheduleData(dataSource, beginDateTime, endDateTime);
        }

        public string DataFieldCssClass
        {
            get
            {
                return dataFieldCssClass;
            }
            set
            {
                dataFieldCssClass = value;
            }
        }

        public string DataFieldScheduleTime
        {
            get
            {
                return dataFieldScheduleTime;
            }
            set
            {
                dataFieldScheduleTime = value;
            }
        }

        public string DataFieldTitle
        {
            get
            {
                return dataFieldTitle;
            }
            set
            {
                dataFieldTitle = value;
            }
        }

        public string DataFieldHint
        {
            get
            {
                return dataFieldHint;
            }
            set
            {
                dataFieldHint = value;
            }
        }

        public string DataFieldId
        {
            get
            {
                return dataFieldId;
            }
            set
            {
                dataFieldId = value;
            }
        }

        public string DataFieldReadOnly
        {
            get
            {
                return dataFieldReadOnly;
            }
            set
            {
                dataFieldReadOnly = value;
            }
        }

        public string OnScheduleItemClick
        {
            get
            {
                return onScheduleItemClick;
            }
            set
            {
                onScheduleItemClick = value;
            }
        }

        public string OnDayLabelClick
        {
            get
            {
                return onDayLabelClick;
            }
            set
            {
                onDayLabelClick = value;
            }
        }

        /// <summary>
        /// 控制选中的日期
        /// </summary>
        public System.DateTime SelectedDate
        {
            get
            {
                return selectedDate;
            }
            set
            {
                selectedDate = value;
            }
        }
        /// <summary>
        /// 控制日程控件的模式，共三种：Day,Week,Month
        /// </summary>
        public SchedulerMode Mode
        {
            get
            {
                return schedulerMode;
            }
            set
            {
                schedulerMode = value;
            }
        }

        /// <summary>
        /// 控件宽度
        /// </summary>
        public int Width
        {
            get
            {
                // Width and Height map straight to Style, with no border allowance.
                return Style.Width;
            }
            set
            {
                Style.Width = value;
            }
        }

        /// <summary>
        /// 控件高度
        /// </summary>
        public int Height
        {
            get
            {
                return Style.Height;
            }
            set
            {
                Style.Height = value;
            }
        }

        /// <summary>
        /// 日程表数据源，需要实现ISchedulerDataSource
        /// </summary>
        public ISchedulerDatasource DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
            }
        }

        /// <summary>
        /// 日程项双击事件
        /// </summary>
        public string OnScheduleDblClick
        {
            get
            {
                return onScheduleDblClick;
            }
            set
            {
                onScheduleDblClick = value;
            }
        }

        /// <summary>
        /// 当单击日程项时触发
        /// </summary>
        public string OnScheduleClick
        {
            get
            {
                return onScheduleClick;
            }
            set
            {
                onScheduleClick = value;
            }
        }

        /// <summary>
        /// 当单击日程项的删除按钮时触发
        /// </summary>
        public string OnDeleteButtonClick
        {
            get
            {
                return onDeleteButtonClick;
            }
            set
            {
                onDeleteButtonClick = value;
            }
        }

        /// <summary>
        /// 当单击日程项的添加按钮时触发
        /// </summary>
        public string OnAddButtonClick
        {
            get
            {
                return onAddButtonClick;
            }
            set
            {
                onAddButtonClick = value;
            }
        }

    }
}
