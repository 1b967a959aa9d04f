/*
 * Exchanges one currency for another, looking both up by name through VirtualGoodsManager.instance
 * on every call. Fixed mode trades exactly fixedFrom for fixedTo. Variable mode multiplies the
 * offered amount by variableRate, keeps only whole target units and spends just the source needed
 * for them. Both go through Spend and Award, so the two currencies' events, analytics and saves
 * all run, and neither runs when the target would reach its absoluteMax.
 */
using System;

namespace VirtualGoodsFramework
{
	/// <summary>
	/// A VirtualCurrencyConversion defines a VirtualCurrency to VirtualCurrency conversion.
	/// Many games will require ways to convert VirtualCurrency from one form to another,
	/// e.g. you might want to allow users to exchange their silver coins for gold coins.
	///
	/// Conversions can be fixed or variable. A fixed conversion uses a fixed exchange
	/// rate and will only be available if the user has the full amount needed to
	/// make the exchange. A variable conversion doesn't require a set amount of
	/// the source VirtualCurrency to perform the conversion; for example, a conversion of
	/// silver coins into gold coins at a rate of 100 silver coins to 1 gold coin
	/// would mean the user could convert any number of their silver coins into gold
	/// coins. Clearly the number of silver coins the user has must be at least 100 to
	/// get any gold, but they could convert 1050 silver coins and would get 10 gold
	/// coins. Only the 1000 coins actually needed are spent; the left over 50 are kept.
	/// </summary>
	[Serializable]
	public class VirtualCurrencyConversion
	{
		public enum Mode {
			Variable, Fixed
		}
		/// <summary>
		/// The unique name for this VirtualCurrencyConversion. Must be unique since we use 
		/// this for serialization keys.
		/// </summary>
		public string name;
		/// <summary>
		/// How to display this VirtualCurrencyConversion to players, i.e. an end-user friendly
		/// name.
		/// </summary>
		public string displayName;
		/// <summary>
		/// The description of a VirtualCurrencyConversion, for spelling out to the user
		/// what the conversion does.
		/// </summary>
		public string description;
		/// <summary>
		/// The name of the VirtualCurrency we are converting *from*.
		/// </summary>
		public string fromCurrency;
		/// <summary>
		/// The name of the VirtualCurrency we are converting *to*
		/// </summary>
		public string toCurrency;
		/// <summary>
		/// Which type of conversion we are dealing with - a constant amount, or
		/// a dynamic amount
		/// </summary>
		public Mode mode;
		/// <summary>
		/// For Fixed conversions, amount of *from* currency required to
		/// participate in this conversion; it is exchanged for the fixedTo amount.
		/// </summary>
		public int fixedFrom;
		/// <summary>
		/// For Fixed conversions, amount of *to* currency that the
		/// fixed amount in fixedFrom will be exchanged for.
		/// </summary>
		public int fixedTo;
		/// <summary>
		/// For Variable conversions, conversion rate used to
		/// calculate how much *to* currency to award in exchange for
		/// the specified amount of *from* currency.
		/// </summary>
		public float variableRate = 1.0f;
			
		/// <summary>
		/// Performs this conversion for the given amount.
		/// For fixed conversions, the amount is ignored. Amount must be specified in terms
		/// of the currency you are converting from.
		/// </summary>
		/// <returns>
		/// Whether the conversion was performed.
		/// </returns>
		/// <param name='amount'>
		/// Amount.
		/// </param>
		public bool Convert(int amount)
		{
			// A currency name that matches nothing logs an error and returns false before any
			// balance changes.
			VirtualCurrency vcFrom = VirtualGoodsManager.instance.FindCurrencyByName(fromCurrency);
			VirtualCurrency vcTo = VirtualGoodsManager.instance.FindCurrencyByName(toCurrency);
			
			if(vcFrom == null){
				UnityEngine.Debug.LogError("unknown FROM currency: " + fromCurrency);
				return false;
			}
			if(vcTo == null){
				UnityEngine.Debug.LogError("unknown TO currency: " + toCurrency);
				return false;
			}
			switch(mode)
			{
			case Mode.Fixed:
				if(vcFrom.Amount >= fixedFrom)
				{
					// The exchange only runs when the target ends strictly below a positive
					// absoluteMax: with max 100 and 90 held, fixedTo 10 is refused.
					if(vcTo.absoluteMax <= 0 || (vcTo.Amount + fixedTo) < vcTo.absoluteMax){
						vcFrom.Spend(fixedFrom);
						vcTo.Award(fixedTo);	
						return true;
					}
				}
				break;
			case Mode.Variable:
				if(vcFrom.Amount >= amount)
				{
					// Example with variableRate 0.01 and amount 1050: to is 10.5, toInt is 10 and
					// adjustedAmount is 1000, so 1000 is spent, 50 kept and 10 awarded. With
					// amount 50, toInt is 0, adjustedAmount is 0 and nothing happens.
					float to = amount * variableRate;
					int toInt = (int)to;
					int adjustedAmount = (int)(toInt / variableRate);
					if(UnityEngine.Application.isEditor){
						UnityEngine.Debug.Log("amount: " + amount + ", to: " + to + ", actualTo: " + toInt + ", actualAmount: " + adjustedAmount);
					}
					if(adjustedAmount > 0)
					{
						if(vcTo.absoluteMax <= 0 || (vcTo.Amount + toInt) < vcTo.absoluteMax){
							vcFrom.Spend(adjustedAmount);
							vcTo.Award(toInt);
							return true;
						}
					}
				}
				break;
			}
			// Reached when the source holds too little, or when a Variable exchange buys nothing
			// or is blocked by the target limit.
			return false;
		}
	}

}
