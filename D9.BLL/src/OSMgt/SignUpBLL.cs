/*
 * Business layer for the OSG record, built on BLLParent with a SignUpDAL that runs the queries.
 * Methods tied to the session database run their DAL calls inside CreateDbHelper, while
 * GetOSGDataWithoutLogin opens its own Task from a profile's connection string and attaches it to
 * the DAL.
 */
namespace D9.BLL.OSMgt
{
    using Galbenia.Web.Script;
    using D9.DAL.OSMgt;
    using D9.Interface.Model;

    [AutoCreateDALAttribute()]
    public class SignUpBLL : BLLParent<SignUpDAL, IModel>
    {
        public SignUpBLL() : base() { }
        public bool BindOSG(IHashObject _params)
        {
            bool isbind = false;
            CreateDbHelper(db => {
                // The stored OSG data is deleted before the new binding is written, so the new
                // binding replaces it; isbind becomes true only if the callback reaches its end.
                if (DAL.GetOSGData().Count >= 0) {
                    DAL.DeleteOSG();
                }
                DAL.BindOSG(_params);
                isbind = true; } );
            return isbind;
        }

        public bool GetOSG(IHashObject _params)
        {
            //缴前等 府胶呈胶客 endto府胶呈胶 柳青登菌阑厚啊 乐促搁 Limit 惫
            bool result = false;
            IHashObject row = GetOSGData();
            // True only when both company names are present and differ; with no stored data or a
            // blank name on either side, the result is false.
            if (row.Count > 0)
            {
                if (string.IsNullOrWhiteSpace(row.GetValue<string>("companyname", string.Empty))) return result;
                if (string.IsNullOrWhiteSpace(_params.GetValue<string>("bcompanyname", string.Empty))) return result;
                result = row.GetValue<string>("companyname", string.Empty) != _params.GetValue<string>("bcompanyname", string.Empty);
            }
            return result;
        }

        public IHashObject GetOSGData()
        {
            IHashObject row = new HashObject();
            CreateDbHelper(db => { row = DAL.GetOSGData(); });
            return row;
        }

        public IHashObject GetOSGDataWithoutLogin(string profile)
        {
            IHashObject row = new HashObject();

            string connString = D9.Common.LoadDataAccess.GetConnection(profile);

            using (var db = new Galbenia.Task.Task(connString))
            {
                // Points the DAL at this Task so GetOSGData runs on the profile's connection; the
                // Task is disposed when the block ends.
                this.DAL.Db = db;

                row = DAL.GetOSGData();
            }

            return row;
        }
    }
}
