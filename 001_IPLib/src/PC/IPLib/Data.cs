namespace IPLib
{
	//
	// データレポジトリ
	//  HALで必要となる各種データ
	//
	public partial class Data
	{
		public Data( )
		{
		}
	}
}
