/*
 * Four IM operator kinds; QQ is the zero value.
 */
namespace Galbenia.Web.Script.UI
{
   public enum IMOperatorsType
    {
        QQ,
        EnterpriseQQ,
        AliIM,
        Others
    }

}
