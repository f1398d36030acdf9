/*
 * Connects the game's purchase interface to Play Store billing through PlayStore. Init connects
 * with the app's public key, and the other calls reach the store only after that connection
 * succeeded. Every callback is invoked synchronously, before the method returns.
 */
using System.Collections.Generic;
using Billing;

namespace Alpha.Bindings.InAppPurchase
{
	public delegate void RequestProductCallback(bool succeeded, InAppProduct[] products);
	public delegate void PurchaseProductCallback(bool succeeded, InAppProduct product);

	// Binding to the Play Store's billing
	public class InAppPurchase_Android : InAppPurchase
	{
		private bool _inited;

		public override bool IsInited {
			get { return _inited; }
		}

		public override bool IsSupported {
			get { return true; }
		}

		public override bool CanMakePayments {
			get { return _inited; }
		}

		public override void Init()
		{
			// A failed connect leaves IsInited and CanMakePayments false. Later requests then
			// report failure without contacting the store, and Init can be called again.
			_inited = PlayStore.Connect(AndroidAppPublicKey);
		}

		// Fills the price of each product the store knows; the others keep a null price.
		public override void RequestProductInfo(InAppProduct[] products, RequestProductCallback callback)
		{
			string[] productIds = new string[products.Length];
			for (int i = 0; i < products.Length; i++) {
				productIds[i] = products[i].ProductId;
			}
			// Without a connection, an empty map is used: no price changes, and the callback
			// receives false.
			Dictionary<string, string> prices = _inited ? PlayStore.QueryPrices(productIds) : new Dictionary<string, string>();
			foreach (InAppProduct product in products) {
				string price;
				if (prices.TryGetValue(product.ProductId, out price)) {
					product.FormattedPrice = price;
				}
			}
			if (callback != null) {
				callback(_inited, products);
			}
		}

		public override void PurchaseProduct(InAppProduct product, PurchaseProductCallback callback)
		{
			// Thanks to && short-circuiting, no purchase is attempted unless Init succeeded.
			bool paid = _inited && PlayStore.Purchase(product.ProductId);
			if (callback != null) {
				callback(paid, product);
			}
		}

		protected override void OnCreateInstance()
		{
		}

		protected override void OnDestroyInstance()
		{
		}
	}
}
