/*
 * Records which transaction reasons may appear only once in a ledger, and checks a list against
 * that rule. Only INITIAL is marked unique. Every other reason may repeat, including reasons
 * absent from the table.
 */
using System.Collections.Generic;

namespace com.brataren.tentenworld.finance.transactions
{
	public class ReasonExtensions
	{
		public ReasonExtensions ()
		{
		}
		private static Dictionary<Reason, bool> uniqueness = new Dictionary<Reason, bool> (new Dictionary<Reason, bool>
		{
			{ Reason.INITIAL, true }
		});

		public static bool IsUnique (Reason reason)
		{
			if (uniqueness.ContainsKey (reason))
			{
				return uniqueness [reason];
			}

			return false;
		}

		/// <summary>
		/// For example, INITIAL becomes unavailable once any transaction in the list has it.
		/// Non-unique reasons are always available.
		/// </summary>
		public static bool IsAvailable (Reason reason, List<Transaction> transactions)
		{
			if (IsUnique (reason))
			{
				foreach (Transaction transaction in transactions)
				{
					if (transaction.reason == reason)
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}
