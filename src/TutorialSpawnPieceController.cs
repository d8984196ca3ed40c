/*
 * Collapses the preview and selectable slots into one for the tutorial. PreviewPiece reads the
 * current piece, and preview requests spawn the selectable directly and update the rotation
 * circle. Presenting spawns a piece only if the slot is empty.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Util;

[Serializable]
public class TutorialSpawnPieceController : SpawnPieceController
{	
	public override IPiece PreviewPiece
    {
        get
        {
            return CurrentPiece;
        }
        set
        {
			base.PreviewPiece = value;
        }
    }

	public override void CreateSelectablePiece(IEnumerable<BlockType> typePool, PieceType? type)
	{
		// Do nothing
	}
	
	public override void SwitchPreviewToSelectable()
	{	
		//Do Nothing	
	}

	public override void CreateNexPreviewPiece(IEnumerable<BlockType> typePool, PieceType? type)
	{
		base.CreateSelectablePiece(typePool, type);
		pieceTrayInstance.CheckForRotationPiece();
	}

	public override void PresentSelectableToPlayer()
	{
		base.CreateSelectablePiece(null, null);		
	}
}
