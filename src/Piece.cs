/*
 * A piece of one or more blocks moved by a Selectable's select, drag and deselect events. Each
 * drag event moves it by the pointer's delta; once the pointer has travelled past a threshold the
 * drag counts as started, block shadows appear and the piece floats up and under the finger over
 * 0.2 s. On release, a press that never started a drag snaps the piece home and rotates it, while
 * a real drag publishes PIECE_DROP. Init must supply the MessageBus before a rotation or drop
 * publishes.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Util;
using InputSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Piece : MonoBehaviour, IPiece
{
    /// <summary>
    /// Half the centre-to-centre gap: with two blocks, AddBlock leaves them at -blockSpacing and
    /// +blockSpacing.
    /// </summary>
    public float blockSpacing;
    
    private ISelectable _selectable;
    private MessageBus _messageBus;

    private bool _isCancelled;
    private int _rotationCount;
    
    /// <summary>
    /// Null between presses; set from the first drag event of a press and used to measure the start
    /// threshold.
    /// </summary>
    private DragEventArgs _initialDragEventArgs;
    /// <summary>
    /// Holds the last drag event so each move applies only the delta since then.
    /// </summary>
    private DragEventArgs _previousDragEventArgs;
    
    /// <summary>
    /// True once the threshold is crossed in the current press; cleared on deselect.
    /// </summary>
    private bool _didStartDrag;
    private float _dragStartTime;
    /// <summary>
    /// Amounts of the float already applied, so each event adds only the remainder.
    /// </summary>
    private float _previousLerpValue;
    private float _previousLerpXValue;
    private float _floatDistance;
    private float _floatXDistance;

    protected List<IBlock> _blocks = new List<IBlock>();
    
    public event EventHandler OnDragStart;
    public event EventHandler OnDragEnd;

    #region IPiece

    private void Awake()
    {
        // A Selectable component must be on the same GameObject; these handlers are removed again
        // in OnDestroy.
        _selectable = GetComponent<Selectable>();
        _selectable.OnSelect += HandleOnSelect;
        _selectable.OnDeselect += HandleOnDeselect;
        _selectable.OnDrag += HandleOnDrag;

        isRotationEnabled = true;
        isDragEnabled = true;
    }

    protected virtual void Start() {
    }

    void OnDestroy() {
        _selectable.OnSelect -= HandleOnSelect;
        _selectable.OnDeselect -= HandleOnDeselect;
        _selectable.OnDrag -= HandleOnDrag;
    }

    public void Init(MessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    void SetTransformAlpha(Transform tr, float alpha)
    {
        for(int i = 0; i < tr.childCount; i++)
        {
            SetTransformAlpha(tr.GetChild(i), alpha);
        }

        SpriteRenderer spr = tr.GetComponent<SpriteRenderer>();
        if(spr){
            spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, alpha);
        }
    }

    public void SetAlpha(float alpha)
    {
        SetTransformAlpha(transform, alpha);
    }
    public IList<IBlock> blocks {
        get {
            // Returns a copy, so callers cannot change the internal list.
            return new List<IBlock>(_blocks);
        }
    }

    public PieceType type {
        get {
            // Zero or one block both count as SINGLE.
            return _blocks.Count <= 1 ? PieceType.SINGLE : PieceType.DOUBLE;
        }
    }

    public int rotation {
        get {
            // _rotationCount cycles 0..3, giving 0, 90, 180 or 270.
            return _rotationCount * 90;
        }
    }

    public bool isRotationEnabled {
        get; set;
    }

    public bool isDragEnabled {
        get; set;
    }

    public void Rotate() {
        if (_blocks.Count > 1 && isRotationEnabled) {
            _rotationCount += 1;

            if (_rotationCount > 3) {
                _rotationCount = 0;
            }

            var finalRotation = transform.eulerAngles;
            // Angles are set from the count rather than added, e.g. the fourth tap wraps the count
            // to 0 and both piece and blocks return to 0; each tween's completion then sets the
            // exact final angle.
            finalRotation.z = -90f * _rotationCount;

            LeanTween.rotateZ(gameObject, finalRotation.z, 0.2f).setOnComplete(() => {
                transform.eulerAngles = finalRotation;
            });

            _blocks.ForEach(b => {
                // Each block's dots turn by -90 × count and the block is tweened to +90 × count.
                b.RotateDots(-90 * _rotationCount);

                var blockRotation = b.transform.eulerAngles;
                blockRotation.z = 90 * _rotationCount;

                LeanTween.rotateZ(b.transform.gameObject, blockRotation.z, 0.2f).setOnComplete(() => {
                    b.transform.eulerAngles = blockRotation;
                });
            });

            MessageBus.Event pieceRotateEvent = new MessageBus.Event(MessageBus.Topic.PIECE_ROTATE, this);
            _messageBus.Publish(pieceRotateEvent);
            ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.ROTATE);
        }
    }

	public virtual void AddBlock(IBlock blockGO) {
		// The first block sits at the origin; each later one shifts the existing blocks left by
		// blockSpacing and is placed 2 × blockSpacing right of the last.
		if (_blocks.Count == 0) {
			AddFirstBlock (blockGO);
		} else {
			AddAdditionalBlock (blockGO);
		}

		_blocks.Add(blockGO);

		// A new block grows from zero to full size over 0.2 s.
		blockGO.transform.localScale = Vector3.zero;
		LeanTween.scale (blockGO.transform.gameObject, Vector3.one, 0.2f).setEase (LeanTweenType.easeInCubic);
	}

    public void CancelDrop() {
        // While set, a release skips Deselect, so it neither rotates nor publishes a drop until
        // the return tween ends.
        _isCancelled = true;

        LeanTween.moveLocal(gameObject, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
            _isCancelled = false;
        });;
    }

	public virtual void Destroy(){
		Destroy (this.gameObject);
	}
	protected virtual void HandleOnDrag(object sender, DragEventArgs e) {
        // The first event of a press seeds both fields, so its delta is zero.
        if (_initialDragEventArgs == null) {
            _initialDragEventArgs = e;
            _previousDragEventArgs = e;
        }

        if (isDragEnabled) {
            var delta = e.worldPosition - _previousDragEventArgs.worldPosition;
            transform.position += new Vector3(delta.x, delta.y, 0);

            float elapsedSeconds = (Time.time - _dragStartTime);
            float transitionTime = 0.2f;
            float lerpInverse = elapsedSeconds / transitionTime;

            // For 0.2 s after the drag starts the piece eases up by _floatDistance and across by
            // _floatXDistance, added in steps so the finger movement above is kept; the first event after
            // the window adds what is left (Lerp clamps at 1).
            if (_didStartDrag && (lerpInverse < 1f || _previousLerpValue != _floatDistance || _previousLerpXValue != _floatXDistance)) {
                float lerpValue = Mathf.Lerp(0f, _floatDistance, lerpInverse);
                float jumpDistance = lerpValue - _previousLerpValue;

                float lerpXValue = Mathf.Lerp(0f, _floatXDistance, lerpInverse);
                float jumpX = lerpXValue - _previousLerpXValue;

                transform.position += new Vector3(jumpX, jumpDistance,0.0f);

                _previousLerpValue = lerpValue;
                _previousLerpXValue = lerpXValue;
            }
        }

        // SqrMagnitude is already non-negative; 0.2 is a squared distance, about 0.45 world units
        // of travel.
        var distance = Mathf.Abs(Vector3.SqrMagnitude(_initialDragEventArgs.worldPosition - e.worldPosition));
        if (!_didStartDrag && distance > 0.2f) {
            _didStartDrag = true;
            _dragStartTime = Time.time;

            var touch = e.worldPosition;
    		var lowestBlock = GetLowestBlock();

            // The piece rises by this amount, so the lowest block ends 4 units above the touch:
            // touch y 1 and lowest block y 0.5 give 4.5, moving that block to 5.
            _floatDistance = (touch.y - lowestBlock.transform.position.y) + 4f;
            _floatXDistance = touch.x - transform.position.x;
            // The Y counterpart is reset on deselect, so both floats start from zero.
            _previousLerpXValue = 0;

            DragStart();

            foreach (IBlock b in blocks) {
                b.ShowShadow();
            }
        }

        _previousDragEventArgs = e;
    }

    protected virtual void DragStart() {
        if (OnDragStart != null) {
            OnDragStart(this, EventArgs.Empty);
        }
    }

    void HandleOnDeselect(object sender, EventArgs e) {
        // A cancelled drop skips Deselect but still ends the drag and hides the shadows.
        if (!_isCancelled) {
            Deselect();
        }

        DragEnd();

        foreach (IBlock b in blocks) {
            b.HideShadow();
        }

        // Clears drag state so the next press starts fresh.
        _didStartDrag = false;
        _initialDragEventArgs = null;
        _previousLerpValue = 0;
    }

    protected virtual void DragEnd() {
        if (OnDragEnd != null) {
            OnDragEnd(this, EventArgs.Empty);
        }
    }

    protected virtual void Deselect() {
        // No drag started means a tap: the piece returns to its slot and rotates.
        if (!_didStartDrag) {
            transform.localPosition = Vector3.zero;
            Rotate();
        }
        else {
            MessageBus.Event pieceDropEvent = new MessageBus.Event(MessageBus.Topic.PIECE_DROP, this);
            _messageBus.Publish(pieceDropEvent);
        }
    }

    protected virtual void HandleOnSelect(object sender, EventArgs e) {
    }
	
    #endregion



    #region private
	private void AddFirstBlock(IBlock blockGO) {
		blockGO.transform.SetParent(transform);
		blockGO.transform.localPosition = Vector3.zero;
	}

	private void AddAdditionalBlock(IBlock blockGO) {
		foreach (IBlock block in _blocks) {
			block.transform.localPosition += new Vector3(-blockSpacing, 0, 0);
		}

        var lastBlock = _blocks.Last();
        blockGO.transform.SetParent(transform);
        blockGO.transform.localPosition = new Vector3(lastBlock.transform.localPosition.x + blockSpacing * 2, 0, 0);
	}

	/**
	 * Sorts and gets the the lowest block that is on the tray in current position of this piece
	 **/
	private IBlock GetLowestBlock() {
		List<IBlock> sortedBlockList = new List<IBlock>(_blocks);
		// Sorted by world y ascending, so First is the lowest; with no blocks First throws.
		sortedBlockList.Sort(delegate(IBlock b1, IBlock b2) {	return b1.transform.position.y.CompareTo(b2.transform.position.y);});
		return sortedBlockList.First();
	}
    #endregion
}
