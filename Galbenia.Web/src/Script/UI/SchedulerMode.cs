/*
 * Three scheduler views; Day is the zero value.
 */
namespace Galbenia.Web.Script.UI
{
    public enum SchedulerMode
    {
        Day, Week, Month
    }

}
