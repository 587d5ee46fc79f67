using System.Runtime.CompilerServices;

// 服务器（ServerInfo）的数据库登录用 StringSecurity 解密：平台管理的服务器列表（D9 的 Master/ServerList）
// 和连接账套库所在服务器的 D9.BLL
[assembly: InternalsVisibleTo("D9")]
[assembly: InternalsVisibleTo("D9.BLL")]
