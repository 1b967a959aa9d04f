/*
 * One cost of a virtual good in a named currency, and the units it buys.
 */
using UnityEngine;

namespace VirtualGoodsFramework
{
	[System.Serializable]
	public class Price
	{	
		public string currency;
		public int cost;
		public int quanity = 1;
	}
}
