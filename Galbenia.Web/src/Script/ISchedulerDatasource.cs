/*
 * Schedule store that lists schedules between two DateTimes, and adds, updates or deletes one
 * schedule given as a string-keyed dictionary, reporting success.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script {
    public interface ISchedulerDatasource {
        object GetScheduleList(DateTime beginDateTime, DateTime endDateTime);
        bool AddSchedule(IDictionary<string, object> schedule);
        bool UpdateSchedule(IDictionary<string, object> schedule);
        bool DeleteSchedule(IDictionary<string, object> schedule);
    }
}
