using UnityEngine;

namespace Alpha.Bindings.InAppPurchase
{
	// Container for a product in App Store/Play
	public class InAppProduct
	{
		// Product id in AppStore/Play
		public readonly string ProductId;
		// Formatted price for using in shop. Can be null
		public string FormattedPrice;

		public InAppProduct(string productId)
		{
			ProductId = productId;
			// The field is assigned first, then checked, so a null id throws and no product is
			// made.
			if (ProductId == null) {
				throw new UnityException("Product with null Id");
			}
		}

		public override string ToString()
		{
			// A null FormattedPrice prints as an empty price.
			return string.Format("ProductId='{0}' Price='{1}'", ProductId, FormattedPrice);
		}
	}
}
