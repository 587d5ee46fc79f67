/*
 * Holds the agent system's base API addresses; GetUrl returns the sandbox address, not the
 * production one.
 */
namespace D9.Common
{
    public class ServersUrl
    {
        public const string AgentSystemUrl = "http://agent5.example/api/";
        public const string AgentSystemUrl_SandBox = "http://demo5.agent.example/api/";

        public static string GetUrl()
        {
            return AgentSystemUrl_SandBox;
        }
    }
}
