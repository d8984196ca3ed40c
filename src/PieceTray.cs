/*
 * Scene component that builds pieces from an injected generator, parents them under itself, hooks
 * their drag events and announces each one on the message bus. The current and preview slots live
 * in a SpawnPieceController set through SetSpawnPieceController, and the slot methods here forward
 * to it. That call and Init must therefore come before any spawning or slot access. Dragging hides
 * the rotation circle, and dropping shows it again only for a multi-block piece that allows
 * rotation. When the tutorial ends, a single-block piece of type TWO is queued as the next
 * selectable.
 */
using System;
using Assets.Scripts.Framework.Services;
using System.Collections.Generic;

public class PieceTray : UnityEngine.MonoBehaviour, MessageBus.Subscriber
{
    public IPieceGenerator pieceGenerator;
    public UnityEngine.SpriteRenderer rotateCircleSpriteRenderer;
    public UnityEngine.Animator rotateCircleAnimator;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject previewAnchor;

	private SpawnPieceController spawnPieceController;
    private IPiece lastCreatedPiece;

    /// <summary>
    /// Set only in Init, and SpawnPiece publishes through it.
    /// </summary>
    protected MessageBus _messageBus;

	public virtual void Init(IPieceGenerator pieceGenerator, MessageBus messageBus)
    {
        _messageBus = messageBus;
        this.pieceGenerator = pieceGenerator;
        _messageBus.Subscribe(MessageBus.Topic.TUTORIAL_END, this);
    }

    public IPiece SpawnRandomPiece()
    {
        return SpawnPiece(null, null);
    }

    public virtual IPiece SpawnPiece(System.Collections.Generic.IEnumerable<BlockType> typePool, PieceType? type)
    {
        // A null type means an unweighted random piece and typePool is ignored; with a type, a
        // given typePool is taken as the piece's blocks in order, so a restored piece keeps its layout.
        // A pool with too few blocks for the type gives a weighted piece of that type instead.
        Piece instance = type.HasValue ? (Piece) (pieceGenerator.Generate(typePool, type.Value, typePool != null) ?? pieceGenerator.Generate(null, type.Value)) : (Piece) pieceGenerator.Generate();

        instance.transform.SetParent(transform);
        instance.transform.localPosition = UnityEngine.Vector3.zero;
        instance.OnDragStart += HandleOnDragStart;
        instance.OnDragEnd += HandleOnDragEnd;

        // Subscribers find the new piece under the "piece" key of the event data.
        MessageBus.Event anEvent = new MessageBus.Event(MessageBus.Topic.PIECE_SPAWN, this, new Dictionary<string, object> { { "piece", instance } });
        _messageBus.Publish(anEvent);

        // Updated on every spawn, whether the piece becomes the selectable or the preview.
        LastCreatedPiece = instance;

        return instance;
    }

    public virtual bool IsTrayEmpty()
    {
        // Empty means there is no selectable piece; a preview piece alone does not count.
        return CurrentPiece == null;
    }

	protected virtual void HandleOnDragEnd (object sender, EventArgs e)
	{
		CheckForRotationPiece();
	}

	protected virtual void HandleOnDragStart (object sender, EventArgs e)
	{
		SetActiveStatusOfRotationCircle(false);
	}

	public UnityEngine.GameObject PreviewAnchor
	{
		get
		{
			return previewAnchor;
		}
	}

	public IPiece CurrentPiece 
    {
        get
        {
			return spawnPieceController.CurrentPiece;
        }
        set
        {
			spawnPieceController.CurrentPiece = value;
        }
    }

    public IPiece PreviewPiece
    {
        get
        {
			return spawnPieceController.PreviewPiece;
        }
        set
        {
			spawnPieceController.PreviewPiece = value;
        }
    }

    public IPiece LastCreatedPiece 
    {
        get
        {
            return lastCreatedPiece;
        }
        set 
        {
            lastCreatedPiece = value;
        }
    }

	public void SetSpawnPieceController(SpawnPieceController spawnPieceController)
	{
		this.spawnPieceController = spawnPieceController;		
		// The link goes both ways: the controller spawns through this tray and toggles its
		// rotation circle.
		this.spawnPieceController.SetPieceTrayController(this);
	}
	
	public void CreateSelectablePiece(IEnumerable<BlockType> typePool = null, PieceType? type = null)
	{
		spawnPieceController.CreateSelectablePiece(typePool, type);
	}
	
	public void CreateNextPreviewPiece(IEnumerable<BlockType> typePool = null, PieceType? typeSpecification = null)
	{
		spawnPieceController.CreateNexPreviewPiece(typePool, typeSpecification);
	}

	public void EraseSelectable ()
	{
		spawnPieceController.EraseSelectable();
	}

	public void SwitchPreviewToSelectable()
	{		
		spawnPieceController.SwitchPreviewToSelectable();
	}

	public void PresentSelectableToPlayer()
	{		
		spawnPieceController.PresentSelectableToPlayer();
	}


	internal void CheckForRotationPiece ()
	{		
		// The circle stays hidden for single-block pieces even when rotation is enabled.
		bool pieceToRotate = CurrentPiece != null && CurrentPiece.isRotationEnabled && CurrentPiece.blocks.Count > 1;
		SetActiveStatusOfRotationCircle(pieceToRotate);
	}

	internal void SetActiveStatusOfRotationCircle (bool status)
	{
		rotateCircleAnimator.SetBool("Rotate", status);
        rotateCircleSpriteRenderer.enabled = status;
	}

	public virtual void OnEvent (MessageBus.Event anEvent)
	{
		if (anEvent.topic.Equals(MessageBus.Topic.TUTORIAL_END)) 
		{			
			// nextPieceToGenerate is a struct field reached directly, so this call changes the
			// controller's stored value rather than a copy. CreateSelectablePiece uses it once and
			// then resets it.
			spawnPieceController.nextPieceToGenerate.SetNextPieceProperties(new BlockType[]{BlockType.TWO}, PieceType.SINGLE);
		}
	}
}
