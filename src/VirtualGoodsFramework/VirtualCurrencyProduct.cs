using System;

using UnityEngine;

namespace VirtualGoodsFramework
{
	/// <summary>
	/// A VirtualCurrencyProduct defines a VirtualCurrency that is available
	/// for purchase with real life currency.
	/// </summary>
	[Serializable]
	public class VirtualCurrencyProduct
	{
		/// <summary>
		/// The app store product/item id
		/// </summary>
		public string productId;
		/// <summary>
		/// The currency name - since we map the currency
		/// instances to programming names currently
		/// </summary>
		public string currencyName;
		
		/// <summary>
		/// Describe what the user will get with this product if they purchase
		/// it.
		/// </summary>
		public string description;
		/// <summary>
		/// This is the amount of the VirtualCurrency that this product provides.
		/// </summary>
		public int quantity;
		/// <summary>
		/// This is the real life price of the VirtualCurrency, i.e. what the user
		/// would be parting with to obtain the referenced VirtualCurrency.
		/// </summary>
		public string realLifePrice;
		/// <summary>
		/// Is this product actually ready to be on sale to end users, i.e. have you
		/// cleared it for that purpose? 
		/// </summary>
		public bool clearedForSale;
	}
}
