/// <summary>
/// A plain data object that holds two integer amounts, coins and pcoins.
/// </summary>
public class BackUpSpendMoney
{

	public int coins;	
	public int pcoins;
	
}
