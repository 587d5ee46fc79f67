/*
 * Declares what an online-session tracker must offer: current and peak user counts, setup, login
 * and logout against an ASP.NET session, activity refresh by session id, and timeout sweeps.
 */
using System.Web.SessionState;

namespace Galbenia.Web.Common
{
    public interface IOnlineUserManager
    {
        int OnlineUser { get; }
        int MaxOnlineUser { get; }
        void Init();
        void Login(HttpSessionState session, ulong profileId, ulong userId, string ipAddress);
        void Logout(HttpSessionState session);
        void UpdateActiveTime(string sessionId);
        void ClearTimeOut(int time);
    }
}
