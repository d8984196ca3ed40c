namespace com.brataren.tentenworld.finance.transactions
{
	/// <summary>
	/// Why a balance changed. Transactions are stored by name; INVALID is 0, the value a
	/// transaction keeps when its stored name matches none of these.
	/// </summary>
	public enum Reason
	{
		INVALID = 0,
		INITIAL,
		SPENT,
		ZEROBALANCE,
		PURCHASE,
		SCORE_REWARD,
		VIDEO_REWARD,
		LEVEL_UP
	}
}
