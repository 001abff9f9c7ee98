// Stand-in for the GameSparks SDK's store receipt requests: GooglePlayBuyGoodsRequest and
// IOSBuyGoodsRequest, answered as a BuyVirtualGoodResponse.
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
	{
		public GooglePlayBuyGoodsRequest() : base("GooglePlayBuyGoodsRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new BuyVirtualGoodResponse(response);
		}

		public GooglePlayBuyGoodsRequest SetSignature(string signature)
		{
			request.AddString("signature", signature);
			return this;
		}

		public GooglePlayBuyGoodsRequest SetSignedData(string signedData)
		{
			request.AddString("signedData", signedData);
			return this;
		}
	}

	public class IOSBuyGoodsRequest : GSTypedRequest<IOSBuyGoodsRequest, BuyVirtualGoodResponse>
	{
		public IOSBuyGoodsRequest() : base("IOSBuyGoodsRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new BuyVirtualGoodResponse(response);
		}

		public IOSBuyGoodsRequest SetReceipt(string receipt)
		{
			request.AddString("receipt", receipt);
			return this;
		}

		public IOSBuyGoodsRequest SetSandbox(bool sandbox)
		{
			request.AddBoolean("sandbox", sandbox);
			return this;
		}
	}
}
