/*
 * Holds two static, read-only string tables for lookup: IPv4 ranges written as "network,mask" text
 * pairs, and host patterns with a leading "*." wildcard.
 */
namespace IPLib
{
	//
	// データレポジトリ
	//  HALで必要となる各種データ
	//
	public partial class Data
	{
		/// <summary>
		/// The constructor does nothing, and both tables in this part are static, so reading them
		/// needs no instance.
		/// </summary>
		public Data( )
		{
		}

		//
		// 国内IP段（网段,掩码）
		//
		public static readonly string[] IP_CNS =
		{
			"1.2.4.0,255.255.255.0",
			"61.135.0.0,255.255.0.0",
			"114.114.0.0,255.255.0.0",
			"119.29.0.0,255.255.0.0",
			"123.125.0.0,255.255.0.0",
			"180.76.0.0,255.255.0.0",
			"202.108.0.0,255.255.0.0",
			"220.181.0.0,255.255.0.0",
			"223.4.0.0,255.252.0.0",
		};

		//
		// 墙外域名，不走加速
		//
		public static readonly string[] GFWS =
		{
			"*.google.com",
			"*.googleapis.com",
			"*.gstatic.com",
			"*.googlevideo.com",
			"*.youtube.com",
			"*.ytimg.com",
			"*.facebook.com",
			"*.fbcdn.net",
			"*.twitter.com",
			"*.twimg.com",
			"*.instagram.com",
			"*.wikipedia.org",
		};
	}
}
