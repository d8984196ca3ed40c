/*
 * Variant that starts each session with bonuses of 35 on ids 5 and 6 instead of loading saved
 * ones, and also listens for the eight-explode topic. That event turns saving off, clears the
 * bonuses and records in the database that the first explode happened. Score updates never clear
 * the bonuses here.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Util;

public class InitialDynamicWeightChanger : DynamicWeightChanger 
{
	public InitialDynamicWeightChanger() 
	{

	}

	protected override void InitializationFacade ()
	{
		InitializeSubcriber();

		InitializeWeightToChange();
	}

	protected override void InitializeSubcriber ()
	{
		base.InitializeSubcriber();
		MergedServiceProvider.GetService<MessageBus>().Subscribe(MessageBus.Topic.EIGHT_EXPLODE, this);
	}

	protected override void InitializeWeightToChange ()
	{
		AddWeightToChange(5, 35);
		AddWeightToChange(6, 35);		
	}

	public override void OnEvent (MessageBus.Event anEvent)
	{		
		base.OnEvent(anEvent);

		if (anEvent.topic.Equals(MessageBus.Topic.EIGHT_EXPLODE))
		{
			DisableSaveAtEnd();
			weightToChange.Clear();

			ServiceLocator.GetDB().SetBool(PieceGenerator.IS_FIRST_EXPLODE_TRIGGERED, true, true);
		}
	}

	protected override bool IsHighScorePassed ()
	{
		return false;
	}
}
