/*
 * Static entry point to the transaction ledger. Every call reads the full list through
 * Persistence.LoadTransactions and writes changes back with PersistTransactions, so no list is
 * kept between calls. The balance is the sum of all loaded changes, and unique reasons such as
 * INITIAL are admitted only once.
 */
using System.Collections.Generic;
using com.brataren.tentenworld.finance.transactions;

namespace Assets.Script.Framework.Services.Finance.Transaction
{
	public class TRXFacade
	{
		public TRXFacade()
		{
		}

		public static void BalanceUpdate(Reason reason, int amount)
		{
			// The new transaction gets a fresh id. A zero amount or an INVALID reason makes it
			// invalid, and addTransaction then drops it without writing anything.
			addTransaction(new com.brataren.tentenworld.finance.transactions.Transaction(reason, amount));
		}

		/// <summary>
		/// For example, loaded changes of 100, -30 and 5 give 75. An empty ledger, or one that
		/// failed its check, gives 0.
		/// </summary>
		public static int GetBalance()
		{
			List<com.brataren.tentenworld.finance.transactions.Transaction> transactions = GetTransactions();

			int balance = 0;

			foreach (com.brataren.tentenworld.finance.transactions.Transaction transaction in transactions)
			{
				balance += transaction.change;
			}

			return balance;
		}

		/// <summary>
		/// Each accepted transaction is added to currentTransactions before the next one is
		/// checked. Duplicates inside newTransactions are therefore also rejected, by id or by
		/// unique reason. The merged list is written once at the end.
		/// </summary>
		public static void SyncTransactions(List<com.brataren.tentenworld.finance.transactions.Transaction> newTransactions)
		{
			List<com.brataren.tentenworld.finance.transactions.Transaction> currentTransactions = GetTransactions();

			foreach (com.brataren.tentenworld.finance.transactions.Transaction trx in newTransactions)
			{
				if (trx.IsAppendable(currentTransactions))
				{
					currentTransactions.Add(trx);
				}
			}

			writeTransactions(currentTransactions);
		}

		/// <summary>
		/// Writing an empty list also rewrites the signature to match it.
		/// </summary>
		public static void RemoveAllTransactions()
		{
			writeTransactions(new List<com.brataren.tentenworld.finance.transactions.Transaction>());
		}

		private static void addTransaction(com.brataren.tentenworld.finance.transactions.Transaction trx)
		{
			if (trx != null && trx.IsValid())
			{
				List<com.brataren.tentenworld.finance.transactions.Transaction> transactions = GetTransactions();

				if (ReasonExtensions.IsAvailable(trx.reason, transactions))
				{
					transactions.Add(trx);
					writeTransactions(transactions);
				}
			}
		}

		private static void writeTransactions(List<com.brataren.tentenworld.finance.transactions.Transaction> transactions)
		{
			Persistence.PersistTransactions(transactions);
		}

		public static List<com.brataren.tentenworld.finance.transactions.Transaction> GetTransactions()
		{
			return Persistence.LoadTransactions();
		}
	}
}
