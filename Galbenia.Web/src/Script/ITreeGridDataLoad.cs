/*
 * Internal tree grid loader that prepares top-level data from a SQL string and child rows under a
 * given root HashObject.
 */
using Galbenia.Web.Script;
using System;

namespace Galbenia.Web.Script {
    internal interface ITreeGridDataLoad {
        object DoPrepareData(DbHelper dbHelper, SqlPagerParams pagerParams, String sql);
        IHashObjectList DoPrepareChildData(DbHelper dbHelper, SqlPagerParams pagerParams, HashObject rootHash);
    }
}
