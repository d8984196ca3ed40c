/*
 * Owns a tray's two piece slots, the selectable piece and the preview, and drives spawning through
 * the linked PieceTray. Both slot setters only fill an empty slot, so replacing a piece means
 * clearing the backing field first, as EraseSelectable and SwitchPreviewToSelectable do. A queued
 * NextPieceToGenerate overrides the next selectable spawn once. The preview is spawned at the UI
 * anchor, later switched into the selectable slot, and slid into the tray by
 * PresentSelectableToPlayer.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Util;
using Newtonsoft.Json;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Sound;

[Serializable]
public class SpawnPieceController
{	
	protected IPiece currentSelectablePiece; 
	protected IPiece previewPiece;

	protected PieceTray pieceTrayInstance;
	
	public NextPieceToGenerate nextPieceToGenerate = new NextPieceToGenerate();

	public struct NextPieceToGenerate
    {
        public IEnumerable<BlockType> blockTypes;
        public PieceType? pieceType;

        public void SetNextPieceProperties(IEnumerable<BlockType> blockTypes, PieceType? pieceType)
        {
            this.blockTypes = blockTypes;
            this.pieceType = pieceType;
        }

        public bool IsNexPieceSetted()
        {
            // Both parts are needed; a type without blocks does not count as queued.
            return pieceType.HasValue && blockTypes != null;
        }

        public void ResetNextPiece()
        {
            blockTypes = null;
            pieceType = null;
        }
    }

	public IPiece CurrentPiece 
    {
        get
        {
			return currentSelectablePiece;
        }
        set
        {
			// Assigning while a piece is held is silently ignored.
			if (currentSelectablePiece == null) 
			{
				currentSelectablePiece = value;
			} 
        }
    }

    public virtual IPiece PreviewPiece
    {
        get
        {
            return previewPiece;
        }
        set
        {
			if (previewPiece == null) 
			{
				previewPiece = value;
			} 
        }
    }

	public virtual void SetPieceTrayController (PieceTray pieceTrayInstance)
	{
		this.pieceTrayInstance = pieceTrayInstance;		
	}
	
	public virtual void CreateSelectablePiece(IEnumerable<BlockType> typePool, PieceType? type)
	{
		if (CurrentPiece == null) 
		{
			if (nextPieceToGenerate.IsNexPieceSetted()) 
			{
				CurrentPiece = pieceTrayInstance.SpawnPiece(nextPieceToGenerate.blockTypes, nextPieceToGenerate.pieceType.Value);

				nextPieceToGenerate.ResetNextPiece();
			}
			else 
			{
				CurrentPiece = pieceTrayInstance.SpawnPiece(typePool, type);
			}
		}

		// This runs even when a piece already existed, so a held single piece also hides the
		// circle.
		if (CurrentPiece.type.Equals(PieceType.SINGLE)) 
		{
			pieceTrayInstance.SetActiveStatusOfRotationCircle(false);
		}
	}
	
	public virtual void CreateNexPreviewPiece(IEnumerable<BlockType> typePool, PieceType? type)
	{
		if (PreviewPiece == null) 
		{
			PreviewPiece = pieceTrayInstance.SpawnPiece(typePool, type);

			InitializePreviewPiece();
		}
	}

	public virtual void EraseSelectable ()
	{
		currentSelectablePiece.Destroy();
		currentSelectablePiece = null;

		pieceTrayInstance.SetActiveStatusOfRotationCircle(false);
	}

	public virtual void SwitchPreviewToSelectable()
	{
		if (CurrentPiece != null) 
		{
			CurrentPiece.Destroy();
			currentSelectablePiece = null;
		}

		// The slot is cleared above, so the guarded setter takes the preview.
		CurrentPiece = PreviewPiece;		
	
		// Cleared through the field because the guarded setter would ignore null while a preview
		// is held.
		previewPiece = null;
	}

	public virtual void PresentSelectableToPlayer()
	{		
		AnimatePreviewToSelect(0.4f);
	}

	private void InitializePreviewPiece()
	{
		AnchorTransformToUI anchor = PreviewPiece.transform.gameObject.AddComponent<AnchorTransformToUI>();
		anchor.SetAnchorUI(pieceTrayInstance.PreviewAnchor);

		// The collider is off so the preview cannot be picked up; AnimatePreviewToSelect turns it
		// back on.
		PreviewPiece.transform.GetComponent<UnityEngine.BoxCollider2D>().enabled = false;
	}

	private void AnimatePreviewToSelect(float timeOfAnimation)
	{
		// Removes the anchor component added in InitializePreviewPiece before the piece is tweened
		// to the tray origin at full scale.
		AnchorTransformToUI anchor = CurrentPiece.transform.GetComponent<AnchorTransformToUI>();
		if (anchor != null)
		{
			UnityEngine.Object.Destroy(anchor);
		}

		LeanTween.moveLocal(CurrentPiece.transform.gameObject, UnityEngine.Vector3.zero, timeOfAnimation)
			.setEase(LeanTweenType.easeInOutQuart);
		
		LeanTween.scale(CurrentPiece.transform.gameObject, UnityEngine.Vector3.one, timeOfAnimation)
				.setEase(LeanTweenType.easeInOutQuart)
				.setOnComplete(() =>
				{
					// Dragging and the rotation check become available only once the 0.4 second
					// scale tween finishes.
					CurrentPiece.transform.GetComponent<UnityEngine.BoxCollider2D>().enabled = true;
					pieceTrayInstance.CheckForRotationPiece();
				});
	}

	
}
