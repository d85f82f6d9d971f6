// Stand-in for Prime31's GooglePurchase and GoogleSkuInfo (Google Play billing plugin): plain data.
namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public string orderId;
		public string purchaseToken;
		public string originalJson;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
	}
}
