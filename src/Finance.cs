/*
 * Service contract for in-game currency: buying an item at its cost or at a custom price with
 * success and failure callbacks, balance checks and queries, rewards tagged with a reason, syncing
 * a transaction list, and listeners for balance changes.
 */
using System;
using Assets.Scripts.Framework.Services;
using UnityEngine;
using System.Collections.Generic;
using com.brataren.tentenworld.finance.transactions;

public interface Finance : Provider
{
    void Purchase(Item item, Action onSuccess, Action onFailure);
    void Purchase(Item item, int customPrice, Action onSuccess, Action onFailure);
    bool HasBalanceFor(Item item);
    bool HasBalanceFor(int price);
    int GetCost(Item item);
    int GetBalance();
    void Reward(com.brataren.tentenworld.finance.transactions.Reason reason, int amount);
    void SyncTransactions(List<Transaction> newTransactions, bool cleanSync);
    List<Transaction> GetTransactions();
    void AddBalanceUpdateListener(Action<int> callback);
    void RemoveBalanceUpdateListener(Action<int> callback);
    
}
