/*
 * Keeps the player's coin balance, backed by TRXFacade, which records each balance change as a
 * transaction with a reason. Purchases and rewards first log an economy analytics event. They then
 * go through updateBalance, which writes to TRXFacade, reloads the cached balance field and calls
 * every registered listener with the new value. Start loads the balance, and once the game config
 * is ready a first launch grants the configured starting coins. SyncTransactions applies passed-in
 * transactions and can first reset the history to the starting balance.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using Assets.Script.Framework.Services.Finance.Transaction;
using com.brataren.tentenworld.finance.transactions;

namespace Assets.Script.Framework.Services.Finance
{
    internal class FinanceProvider : global::Finance, Provider     
    {
        private const string FIRST_START_KEY = "finance_firstStart";
        /// <summary>
        /// Cached copy of TRXFacade's balance. GetBalance reads only this field, so a change in
        /// TRXFacade is not seen until forceLoadBalance runs.
        /// </summary>
        private int balance = 0;
        private readonly List<Action<int>> listeners = new List<Action<int>>();

        public void Awake()
        {
            
        }

        public void Start()
        {
            forceLoadBalance();
            
            ServiceLocator.GetGameConfig().AddReadyListener(OnConfigReady);
        }

        private void OnConfigReady()
        {
            // The flag defaults to true when nothing is stored, so only a run with no stored value
            // grants the starting coins. It is cleared before the reward is given.
            if (ServiceLocator.GetDB().GetBool(FIRST_START_KEY, true))
            {
                ServiceLocator.GetDB().SetBool(FIRST_START_KEY, false, false);
                
                Reward(
                    Reason.INITIAL, 
                    ServiceLocator.GetGameConfig().GetInt("StartingCoin"));
            }
            // Listeners are notified even when no reward was given, so they receive the balance
            // that Start loaded without notifying anyone.
            updateListeners();
        }

        public void Purchase(Item item, Action successCallback, Action failureCallback)
        {
            int price = Cost.GetCost(item);
            
            Purchase(item, price, successCallback, failureCallback);
        }

        public void Purchase(Item item, int customPrice, Action successCallback, Action failureCallback)
        {
            // A price equal to the balance is allowed: with a balance of 100 and a price of 100
            // the purchase succeeds and leaves 0. The charge is recorded as a negative amount.
            if (GetBalance() >= customPrice)
            {
                ServiceLocator.GetAnalytics().TrackEvent(
                    "economy", 
                    new Dictionary<string, string> {
                    {"type", "gold"},
                    {"status", "sink"},
                    {"reason", item.ToString().ToLower()},
                    { "amount", (-customPrice).ToString() }
                });
                updateBalance(Reason.SPENT, -customPrice);
                // Called after the balance and listeners are updated, so the callback already sees
                // the reduced balance.
                successCallback();
            }
            else
            {
                failureCallback();
            }
        }

        public void Reward(Reason reason, int amount)
        {
            ServiceLocator.GetAnalytics().TrackEvent(
                "economy", 
                new Dictionary<string, string> {
                    {"type", "gold"},
                    {"status", "source"},
                    {"reason", reason.ToString().ToLower()},
                    {"amount", amount.ToString()}
                });
            updateBalance(reason, amount);
        }

        public bool HasBalanceFor(Item item)
        {
            return HasBalanceFor(Cost.GetCost(item));
        }

        public bool HasBalanceFor(int price)
        {
            return GetBalance() >= price;
        }

        public int GetCost(Item item)
        {
            return Cost.GetCost(item);
        }

        public void Destroy()
        {
            
        }


        public void SyncTransactions(List<com.brataren.tentenworld.finance.transactions.Transaction> newTransactions, bool cleanSync)
        {
            if (cleanSync)
            {
                // A clean sync clears the transaction history and records the starting coins as an
                // INITIAL entry before the new transactions are applied.
                TRXFacade.RemoveAllTransactions();
                updateBalance(Reason.INITIAL, ServiceLocator.GetGameConfig().GetInt("StartingCoin"));
            }
            
            TRXFacade.SyncTransactions(newTransactions);
            // A negative result is lifted back toward zero: a balance of -30 becomes a ZEROBALANCE
            // reward of 30.
            if (TRXFacade.GetBalance() < 0)
            {
                Reward(Reason.ZEROBALANCE, -TRXFacade.GetBalance());
            }
            // TRXFacade.SyncTransactions does not go through updateBalance, so the cached balance
            // is reloaded and listeners are notified here.
            forceLoadBalance();
            updateListeners();
        }

        
        public List<com.brataren.tentenworld.finance.transactions.Transaction> GetTransactions()
        {
            return TRXFacade.GetTransactions();
        }

        public int GetBalance()
        {
            return balance;
        }

        public void AddBalanceUpdateListener(Action<int> callback)
        {
            listeners.Add(callback);
            // A new listener is called at once with the current balance, so it does not have to
            // wait for the next change.
            callback(GetBalance());
        }

        public void RemoveBalanceUpdateListener(Action<int> callback)
        {
            if (listeners.Contains(callback))
            {
                listeners.Remove(callback);
            }
        }

        private void updateBalance(Reason reason, int amount)
        {
            TRXFacade.BalanceUpdate(reason, amount);
            forceLoadBalance();
            updateListeners();
        }

        private void forceLoadBalance()
        {
            balance = TRXFacade.GetBalance();
        }

        private void updateListeners()
        {
            foreach (var cb in listeners)
            {
                cb(balance);
            }
        }

        
    }
}
