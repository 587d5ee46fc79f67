using System.Runtime.CompilerServices;

// 升级程序通过 GSecurityLib 访问加密锁
[assembly: InternalsVisibleTo("UpgradePackage")]
