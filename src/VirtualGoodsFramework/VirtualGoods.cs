using System;

using UnityEngine;

namespace VirtualGoodsFramework
{
	/// <summary>
	/// A consumable product - VirtualGood 
	/// </summary>
	[Serializable]
	public class ConsumableProduct
	{
		/// <summary>
		/// The product identifier
		/// </summary>
		public string productId;
		
		/// <summary>
		/// The good's identifier
		/// </summary>
		public string goodId;
		/// <summary>
		/// The end user facing name of the item we are selling.
		/// </summary>
		public string displayName;
		
		/// <summary>
		/// The description of what this item is - should describe why a client
		/// would want that item, what it does, etc. 
		/// </summary>
		public string description;
				
		/// <summary>
		/// The real life purchase price, as displayed to the user.
		/// </summary>
		public string realLifePrice;
		
		/// <summary>
		/// The quantity of the good that this product provides.
		/// </summary>
		public string quantity;
		
		/// <summary>
		/// Whether this product can be purchased more than once.
		/// </summary>
		public bool isMulti;
		
		/// <summary>
		/// this controls whether this product is available for purchase or not
		/// </summary>
		public bool clearedForSale;
	}
	
	
	/// <summary>
	/// A non consumable product.
	/// </summary>
	[Serializable]
	public class NonConsumableProduct
	{
		/// <summary>
		/// The product identifier.
		/// </summary>
		public string productId;
		
		/// <summary>
		/// The good's identifier.
		/// </summary>
		public string goodId;
		
		/// <summary>
		/// The end user description
		/// </summary>
		public string displayName;
		
		/// <summary>
		/// The marketing description.
		/// </summary>
		public string description;
		
		/// <summary>
		/// The real life purchase price, as displayed to the user.
		/// </summary>
		public string realLifePrice;
	
		/// <summary>
		/// can indicate that this product is available for sale
		/// </summary>
		public bool clearedForSale;
	}
}
