/*
 * Declares an identity string and a mapping of page config IDs.
 */
using System.Collections.Generic;
namespace D9.Bill
{
    public interface IPageIdentity
    {
        string IdentityID();
        IDictionary<int, int> GetPageConfigID(List<int> pageConfigID);
    }

}
