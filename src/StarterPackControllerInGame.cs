/*
 * Limits the in-game starter pack to at most one showing, recorded in a stored flag, and forwards
 * activation to the pack model.
 */
using UnityEngine;
using Assets.Scripts.Framework.Services.StoreSystem;
using Assets.Scripts.Framework.Services;

public class StarterPackControllerInGame : StarterPackController {

	protected override bool CanPackageStart () {
		bool showInGamePack = ServiceLocator.GetDB ().GetBool ("opened_starter_inGame", false);

		// The flag is set only when all three checks pass, so a failed check leaves the pack
		// eligible later.
		if (!showInGamePack && base.CanPackageStart () && ServiceLocator.GetStore().didFetchProducts) {
			ServiceLocator.GetDB ().SetBool ("opened_starter_inGame", true, true);
			return true;
		}

		return false;
	}

	protected override void ActivateModel () {
		packModel.ActivateModelPack ();
	}
}
