/*
 * A single ledger entry made of a random id, a reason and a signed amount, serialized as
 * id$REASON$change. Both constructors end in validate. It turns any entry with an empty id, an
 * INVALID reason or a zero change into the invalid form: empty id, INVALID and 0.
 */
using System;
using System.Collections.Generic;

namespace com.brataren.tentenworld.finance.transactions
{
	public class Transaction
	{
		private const char DELIMITER = '$';

		public string transactionId { get; private set; }

		public Reason reason { get; private set; }

		public int change { get; private set; }

		public Transaction(Reason reason, int amount)
		{
			transactionId = generateTrxId();
			this.reason = reason;
			change = amount;
			validate();
		}

		/// <summary>
		/// For example, "ab12$INITIAL$100" gives id ab12, reason INITIAL and change 100. Text that
		/// does not split into exactly three parts leaves the id null, and an unparsable amount
		/// becomes 0; either way validate invalidates the entry. An unmatched reason name leaves
		/// reason at its default value.
		/// </summary>
		public Transaction(string serialized)
		{
			string[] components = serialized.Split(DELIMITER);

			if (components.Length == 3)
			{
				transactionId = components[0];
				foreach (Reason r in Enum.GetValues(typeof(Reason)))
				{
					if (r.ToString().Equals(components[1]))
					{
						reason = r;
					}
				}
				int changeValue = 0;
				int.TryParse(components[2], out changeValue);
				change = changeValue;
			}

			validate();
		}

		private static string generateTrxId()
		{
			// Removing the hyphens leaves 32 hex digits, which cannot contain the '$' delimiter.
			return Guid.NewGuid().ToString().Replace("-", string.Empty);
		}

		public override string ToString()
		{
			return transactionId + DELIMITER + reason.ToString() + DELIMITER + change;
		}

		public bool IsValid()
		{
			return !(reason == Reason.INVALID || transactionId == null || transactionId.Equals(string.Empty) || change == 0);
		}

		/// <summary>
		/// Rejects the transaction when its reason is unique and already present, or when its id is
		/// already in the list.
		/// </summary>
		public bool IsAppendable(List<Transaction> transactions)
		{
			bool isUniqueReason = ReasonExtensions.IsUnique(reason);

			foreach (Transaction trx in transactions)
			{
				if (isUniqueReason && trx.reason == reason)
				{
					return false;
				}
				if (transactionId.Equals(trx.transactionId))
				{
					return false;
				}
			}

			return true;
		}

		private void validate()
		{
			if (!IsValid())
			{
				invalidate();
			}
		}

		private void invalidate()
		{
			transactionId = string.Empty;
			reason = Reason.INVALID;
			change = 0;
		}
	}
}
