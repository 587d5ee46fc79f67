/*
 * Plain carrier of a dealer's ID, code, name, user name and password, with no logic.
 */
namespace D9.Model
{
    public class DealerRegister
    {
        public int DealerID { get; set; }

        public string DealerCode { get; set; }

        public string DealerName { get; set; }

        public string UserName { get; set; }

        public string DealerPassword { get; set; }
    }
}
