namespace D9
{
	public class D9Version
	{ 
		/// <summary>
		/// 版本文件
		/// </summary>
		public const string VersionFile = "7.1.0";
		/// <summary>
		/// 本次发布的次数，也是内部版本号中的字符串
		/// 每天3次上限
		/// </summary>
		public const int ReleaseNumber = 710;
		/// <summary>
		/// 发布日期
		/// </summary>
		private const string ReleaseTime = "20210630";
		/// <summary>
		/// 发布日期
		/// </summary>
		public static string GetReleaseTime
		{
			get
			{
				// ReleaseTime must stay exactly eight digits in year, month, day order; a shorter
				// string makes Substring throw ArgumentOutOfRangeException.
				string year = ReleaseTime.Substring(0, 4); 
				string month=ReleaseTime.Substring(4,2);
				string day=ReleaseTime.Substring(6,2);

				return string.Format("{0}-{1}-{2}", year, month, day);
			}

		}

		/// <summary>
		/// 产品版本描述全称
		/// </summary>
		public static string ProductVersion
		{
			get
			{
				return string.Format("{0}_{1}", VersionFile, GetReleaseTime);
			}
		}

		/// <summary>
		/// 产品版本描述全称-V2013_2014-09-08
		/// </summary>
		public static string VProductVersion
		{
			get
			{
				return "V" + ProductVersion;
			}
		}
		/// <summary>
		/// 内部版本，保存最次发生此修改
		/// </summary>
		public static string InternalVersion
		{
			get
			{
				// Uses the raw eight-digit ReleaseTime rather than the dashed form, with no
				// separator after ReleaseNumber.
				return string.Format("V{0}{1}", ReleaseNumber, ReleaseTime);
			}
		}
	}
}
