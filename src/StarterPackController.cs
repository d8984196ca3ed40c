/*
 * Shows a starter pack offer for a limited window once the player has started or finished at least
 * 3 games and does not own the coin doubler. The window starts at the first time the pack was
 * checked, which is stored once in the database as a binary DateTime. By default the window ends 2
 * days and 10 minutes after that start. If local time is still before the end, the model is
 * activated with both times. A store update that reports the coin doubler hides the object.
 */
using System;
using System.Text;
using Assets.Scripts.Framework.Services;

public class StarterPackController : UnityEngine.MonoBehaviour 
{
	protected const string game_starter_counter = "game_start_counter";

	private const int DayAvailableToPurchase = 2;
	protected const int numberOfGamesToActivate = 3;
	
	private const string FIRST_TIME = "first_time_date";
	private const string EXPIRING_DATE = "expiring_date";

	[UnityEngine.SerializeField]	
	protected StarterPackModel packModel;

	private GetExpiringDateTime getExpiringDateTime;
	
	private DateTime expiringDateTime; 		

	public static void IncreaseNumberCounter()
	{
		int gameStarterNumber = ServiceLocator.GetDB().GetInt(game_starter_counter, 0);
		// Static so it can be called without a controller instance; each call adds one to the
		// stored start count.
		ServiceLocator.GetDB().SetInt(game_starter_counter, gameStarterNumber + 1, true);
	}

	void Start ()
	{
		InitializeMenuPack();
		MergedServiceProvider.GetService<StoreManager>().OnStoreUpdate += DisableObject;
	}

    void OnDestroy()
    {
        // The handler is removed only if the store service still exists when this object is
        // destroyed.
        if (MergedServiceProvider.HasService<StoreManager>())
        {
            MergedServiceProvider.GetService<StoreManager>().OnStoreUpdate -= DisableObject;
        }
    }

	private void DisableObject (object sender, EventArgs e)
	{
		if (MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler)
		{			
			this.gameObject.SetActive(false);
		}
	}

	private void InitializeMenuPack ()
	{
		if (CanPackageStart())
		{
			ActivateStarterPack();
		}
	}

	protected virtual bool CanPackageStart ()
	{
		return !MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler && (ServiceLocator.GetDB().GetInt(game_starter_counter, 0) >= numberOfGamesToActivate || ServiceLocator.GetDB().GetInt("game_end_count", 0) >= numberOfGamesToActivate);
	}

	private void ActivateStarterPack ()
	{
		getExpiringDateTime = new GetExpiringDateTime(DayAvailableToPurchase);
		expiringDateTime = getExpiringDateTime.GetExpiringDate();

		if (!HasStarterExpired(expiringDateTime))
		{
			ActivateModel();
		}
	}

	protected virtual void ActivateModel ()
	{	
		packModel.ActivateModelPack();
		packModel.SetPackTimeLeft(getExpiringDateTime.GetSavedTime(), expiringDateTime);
	}

	private bool HasStarterExpired(DateTime expiringDateTime)
	{
		return DateTime.Compare(DateTime.Now, expiringDateTime) > 0;
	}

	private class GetExpiringDateTime
	{
		private string firstTimeSaved; 
		private string savedExpiringDate; 

		public GetExpiringDateTime (double DayAvailableToPurchase)
		{			
			// The flag means the first-time value is written only on the first check; later checks
			// read it back.
			if (!ServiceLocator.GetDB().GetBool("time_setted", false))
			{	
				ServiceLocator.GetDB().SetString(FIRST_TIME, DateTime.Now.ToBinary().ToString(), true);
				ServiceLocator.GetDB().SetBool("time_setted", true, true);
			}

			firstTimeSaved = ServiceLocator.GetDB().GetString(FIRST_TIME, System.DateTime.Now.ToBinary().ToString());

			// A stored expiring date wins. Otherwise, a first time of 09:00 on day 0 gives an
			// expiry of 09:10 on day 2.
			savedExpiringDate = ServiceLocator.GetDB().GetString(EXPIRING_DATE, GetSavedTime().AddDays(DayAvailableToPurchase).AddMinutes(10).ToBinary().ToString());
		}

		public DateTime GetSavedTime ()
		{
			return ConvertDateFromBynary(firstTimeSaved);
		}

		public DateTime GetExpiringDate ()
		{
			return ConvertDateFromBynary(savedExpiringDate);
		}

		private DateTime ConvertDateFromBynary (string date)
		{
			return DateTime.FromBinary(Convert.ToInt64(date));
		}
	}
}
