/*
 * Holds the player's two balances and the exchange tables loaded from XML resources. The static
 * constructor loads the tables and seeds zero balances on first access. AddCoins and SpendCoins
 * adjust one balance and raise OnUpdatedCurrency. Each conversion adds one currency and spends the
 * other, so listeners see OnUpdatedCurrency twice, then OnFinishConvertCurrency once.
 * CurrencyRatioOfPremium is keyed by premium cost as a string and CurrencyRatioOfCoins by
 * basic-coin amount. An unknown key throws KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CurrencyController
{
	public static Dictionary< CurrencyType, int > PlayerOwnedCurrency	= new Dictionary<CurrencyType, int>();
	public static Dictionary< string, CurrencyExchangeRate > CurrencyRatioOfPremium = new Dictionary<string, CurrencyExchangeRate>();
	public static Dictionary< string, CurrencyExchangeRate > CurrencyRatioOfCoins	= new Dictionary<string, CurrencyExchangeRate>();

	public static event System.Action OnFinishConvertCurrency;
	public static event System.Action OnUpdatedCurrency;
	
	public static int atLeastConvert = 5000;
	public static int atLeastConvertPP = 50;
	public static int changeRatio = 100;
	
	static CurrencyController()
	{
		InitXML();
		PopulateData ();
	}
	
	public static void PopulateData ()
	{
		// Adds a zero balance for enum values 0 and 1 unless one exists, so later += and -= on
		// those types find an entry.
		for ( int i = 0; i < 2; ++i ) 
		{
			if ( !PlayerOwnedCurrency.ContainsKey( (CurrencyType) i ) )
			{
				PlayerOwnedCurrency.Add( (CurrencyType) i, 0 );
			}
		}
	}
	
	public static void InitXML ()
	{
		List<CurrencyExchangeRate> currencRatioList = null;
		int len = 0;
		
		// Kindle table, keyed by basicCoinsConvertedTo. On a duplicate key the first row wins.
		currencRatioList = new List<CurrencyExchangeRate>( GameSerializer.DeserializeObject2< CurrencyExchangeRate[] >( ( Resources.Load( "XML/CurrencyExchangeRatesKindle" ) as TextAsset ).text ) );
		len = currencRatioList.Count;
		
		for ( int i = 0; i < len; ++i ) {
			string ppKey = currencRatioList[ i ].basicCoinsConvertedTo.ToString();
			if ( !CurrencyRatioOfCoins.ContainsKey( ppKey ) ) {
				CurrencyRatioOfCoins.Add( ppKey, currencRatioList[ i ] );
			}
		}
		
		// Standard table, keyed by premiumCoins. On a duplicate key the first row wins.
		currencRatioList = new List<CurrencyExchangeRate>( GameSerializer.DeserializeObject2< CurrencyExchangeRate[] >( ( Resources.Load( "XML/CurrencyExchangeRates" ) as TextAsset ).text ) );
		len = currencRatioList.Count;
		
		for ( int i = 0; i < len; ++i ) {
			string ppKey = currencRatioList[ i ].premiumCoins.ToString();
			if ( !CurrencyRatioOfPremium.ContainsKey( ppKey ) ) {
				CurrencyRatioOfPremium.Add( ppKey, currencRatioList[ i ] );
			}
		}
	}
	
	public static void InitAmount( int ownCoins, int ownPremiumCoins )
	{
		PlayerOwnedCurrency[ CurrencyType.BasicCoin ] = ownCoins;
		PlayerOwnedCurrency[ CurrencyType.PremiumCoin ] = ownPremiumCoins;
	}

	/// <summary>
	/// Throws KeyNotFoundException for a type not seeded in PlayerOwnedCurrency.
	/// </summary>
	public static void AddCoins( CurrencyType ct, int amount )
	{
		PlayerOwnedCurrency[ ct ] += amount;
		if( OnUpdatedCurrency != null ) {
			OnUpdatedCurrency();	
		}
	}

	public static void SpendCoins( CurrencyType ct, int amount )
	{
		PlayerOwnedCurrency[ ct ] -= amount;
		if( OnUpdatedCurrency != null ) {
			OnUpdatedCurrency();	
		}
	}
	
#region Currency exchange
	/// <summary>
	/// amount is both the table key and the premium amount spent. For example, ConvertCoins(100)
	/// adds the "100" entry's basicCoinsConvertedTo coins and spends 100 premium coins.
	/// </summary>
	public static void ConvertCoins( int amount )
	{
		string key = amount.ToString();
			
		AddCoins ( CurrencyType.BasicCoin, CurrencyRatioOfPremium[ key ].basicCoinsConvertedTo );
		SpendCoins ( CurrencyType.PremiumCoin, amount );
		
		if( OnFinishConvertCurrency != null ) {
			OnFinishConvertCurrency();
		}
	}
	
	/// <summary>
	/// Reverse direction. The key is a basic-coin amount, and the spend reads basicCoinsConvertedTo
	/// from the entry keyed by that same value.
	/// </summary>
	public static void ConvertPetPoints( int amount ) {
		string key = amount.ToString();
		
		AddCoins( CurrencyType.PremiumCoin, CurrencyRatioOfCoins[ key ].premiumCoins );
		SpendCoins( CurrencyType.BasicCoin, CurrencyRatioOfCoins[ key ].basicCoinsConvertedTo );
		
		if( OnFinishConvertCurrency != null ) {
			OnFinishConvertCurrency();
		}
	}

	/// <summary>
	/// Yield is the per-pack yield times convertTimes. usedAmount is spent as given, since the
	/// caller computes it as pack cost times convertTimes.
	/// </summary>
	public static void CustomConvertCoins( int usedAmount, int convertTimes, string convertPackName )
	{
		AddCoins( CurrencyType.BasicCoin, CurrencyRatioOfPremium[ convertPackName ].basicCoinsConvertedTo * convertTimes );
		SpendCoins( CurrencyType.PremiumCoin, usedAmount );
		
		if( OnFinishConvertCurrency != null ) {
			OnFinishConvertCurrency();
		}
	}
	
	public static void CustomConvertPetPoints( int usedAmount, int convertTimes, string convertPackName ) {
		AddCoins( CurrencyType.PremiumCoin, CurrencyRatioOfCoins[ convertPackName ].premiumCoins * convertTimes );
		SpendCoins( CurrencyType.BasicCoin, usedAmount );
		
		if( OnFinishConvertCurrency != null ) {
			OnFinishConvertCurrency();
		}
	}
#endregion
}

/// <summary>
/// One row of the exchange XML: a premium cost and the basic coins it corresponds to.
/// </summary>
public class CurrencyExchangeRate {
	
	public int premiumCoins;
	public int basicCoinsConvertedTo;
	
}
