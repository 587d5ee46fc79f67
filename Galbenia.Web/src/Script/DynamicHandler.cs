/*
 * Variant of ScriptHandler that attaches one router, registered through the static RegisterRouter,
 * to the page info of every script context it creates.
 */
namespace Galbenia.Web.Script
{
#pragma warning disable 0436
    public class DynamicHandler : ScriptHandler
    {
        private static ScriptRouter srouter;

        protected override ScriptContext ScriptContext
        {
            get
            {
                ScriptContext context = base.ScriptContext;
                context.PageInfo.Router=srouter;
                return context;
            }
        }

        /// <summary>
        /// The router is static and shared by all handler instances; until this is called, contexts
        /// get a null router.
        /// </summary>
        public static void RegisterRouter(ScriptRouter router)
        {
            srouter = router;
        }
    }
}
