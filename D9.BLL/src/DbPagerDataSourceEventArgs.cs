/*
 * Event arguments that carry query parameters and a DbHelper instance together in one serializable
 * object.
 */
using System;
using Galbenia.Web.Script;

namespace D9.BLL
{
    [Serializable]
    public class DbPagerDataSourceEventArgs : EventArgs
    {
        public IHashObject QueryParams { get; set; }
        public DbHelper Dbhelper { get; set; }

        ~DbPagerDataSourceEventArgs()
        {
        }
    }
}
