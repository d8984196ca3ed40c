/*
 * Stores the transaction list as an encrypted file with one line per transaction, plus a second
 * encrypted file. The second file holds an MD5 hash of the salt, all lines joined and the salt
 * again. PersistTransactions writes both files. LoadTransactions reads the lines back, builds the
 * same hash and compares it with the stored one. Both methods must build the hashed string the
 * same way. Otherwise every load fails the check, and a failed check makes the load return an
 * empty list and overwrite both files with that empty list.
 */
using System;
using System.Collections.Generic;
using com.brataren.tentenworld.finance.transactions;
using UnityEngine;
using System.Text;


namespace Assets.Script.Framework.Services.Finance.Transaction
{
	public static class Persistence
	{
		private const string SALT = "SIGNING_SALT_PLACEHOLDER";
		private const string ENCRYPTIONKEY = "ENCRYPTION_KEY_PLACEHOLDER_32CHR";

		/// <summary>
		/// Both paths are under Unity's persistent data folder, so the files survive app restarts.
		/// </summary>
		private static readonly string FILE = Application.persistentDataPath + "/trxpers";
		private static readonly string SIGN = Application.persistentDataPath + "/trxsign";

		private static readonly byte[] ENCRYPTIONIV = { 3, 4, 1, 2, 4, 22, 1, 3, 7, 4, 12, 9, 11, 2, 4, 5 };

		public static void PersistTransactions(List<com.brataren.tentenworld.finance.transactions.Transaction> transactions)
		{
			StringBuilder sb = new StringBuilder();

			EncryptedLocalWriter saveWriter = null;
			EncryptedLocalWriter signWriter = null;
			try
			{
				saveWriter = new EncryptedLocalWriter(FILE, ENCRYPTIONKEY, ENCRYPTIONIV);
				signWriter = new EncryptedLocalWriter(SIGN, ENCRYPTIONKEY, ENCRYPTIONIV);

				// The hashed text is salt, then every line with no separator, then salt again. For
				// example, lines A and B hash salt+A+B+salt.
				sb.Append(SALT);

				foreach (com.brataren.tentenworld.finance.transactions.Transaction transaction in transactions)
				{
					string line = transaction.ToString();

					sb.Append(line);
					saveWriter.WriteLine(line);
				}

				sb.Append(SALT);

				saveWriter.Close();
				signWriter.WriteLine(MD5Tool.CalculateMD5Hash(sb.ToString()));
				signWriter.Close();
			}
			catch (Exception e)
			{
				Debug.LogError("[TRANSACTIONS] Error writing.");
				Debug.LogError(e);
			}
			finally
			{
				if (saveWriter != null)
				{
					saveWriter.Close();
				}
				if (signWriter != null)
				{
					signWriter.Close();
				}
			}
		}

		public static List<com.brataren.tentenworld.finance.transactions.Transaction> LoadTransactions()
		{
			List<com.brataren.tentenworld.finance.transactions.Transaction> transactions = new List<com.brataren.tentenworld.finance.transactions.Transaction>();
			string confirmSign = string.Empty;

			StringBuilder sb = new StringBuilder();
			bool valid = false;

			EncryptedLocalReader saveReader = null;
			EncryptedLocalReader signReader = null;
			try
			{
				saveReader = new EncryptedLocalReader(FILE, ENCRYPTIONKEY, ENCRYPTIONIV);
				signReader = new EncryptedLocalReader(SIGN, ENCRYPTIONKEY, ENCRYPTIONIV);

				confirmSign = signReader.ReadLine();

				string line = saveReader.ReadLine();

				sb.Append(SALT);

				// Every line is appended to the hash, valid or not, so that it matches what
				// PersistTransactions hashed. Only transactions whose parsed reason is not INVALID
				// go into the returned list.
				while (line != null)
				{
					com.brataren.tentenworld.finance.transactions.Transaction transaction = new com.brataren.tentenworld.finance.transactions.Transaction(line);

					if (transaction.reason != com.brataren.tentenworld.finance.transactions.Reason.INVALID)
					{
						transactions.Add(transaction);
					}

					sb.Append(line);

					line = saveReader.ReadLine();
				}

				sb.Append(SALT);

				string actualSign = MD5Tool.CalculateMD5Hash(sb.ToString());
				valid = actualSign.Equals(confirmSign);
				saveReader.Close();
				signReader.Close();
			}
			catch (Exception e)
			{
				// Any exception while opening or reading either file counts as a failed check.
				valid = false;
				Debug.LogError("[TRANSACTIONS] File not found.");
				Debug.LogError(e);
			}
			finally
			{
				if (saveReader != null)
				{
					saveReader.Close();
				}
				if (signReader != null)
				{
					signReader.Close();
				}
			}

			// On a failed check the stored data is replaced with an empty list. Its hash is just
			// salt plus salt, so the next load passes with zero transactions.
			if (!valid)
			{
				Debug.LogError("[TRANSACTIONS] Failed.");
				transactions = new List<com.brataren.tentenworld.finance.transactions.Transaction>();
				PersistTransactions(transactions);
			}

			return transactions;
		}
	}
}
