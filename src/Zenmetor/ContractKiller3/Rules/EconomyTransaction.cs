namespace Zenmetor.ContractKiller3.Rules
{
	/// <summary>
	/// The direction of an economy event: the player receives or spends an item or currency.
	/// </summary>
	public enum EconomyTransaction
	{
		ReceiveItem,
		SpendItem,
		ReceiveCurrency,
		SpendCurrency
	}
}
