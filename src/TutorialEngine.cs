/*
 * Runs two first-play tutorials and keeps whether each is finished as a flag in the DB service. If
 * the initial tutorial is not finished, the constructor sets up the screen mask, a pointing finger
 * and a tutorial piece generator, and it listens for piece spawn and rotate messages. On each
 * spawn, only the grid cells named by the piece's blocks stay enabled, and the mask cuts out those
 * cells and the piece tray while the finger plays a tap or drag hint. When a piece is placed and
 * the generator has no steps left, the tutorial ends: TUTORIAL_END is published, the flag is
 * saved, the subscriptions are dropped and the finger is destroyed.
 */
using static MessageBus;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TutorialEngine : Subscriber {
    const string INITIAL_TUTORIAL_FINISHED_KEY = "initial_tutorial_finished";
    const string EXPLOSION_TUTORIAL_FINISHED_KEY = "explosion_tutorial_finished";

    Board _board;
    MessageBus _messageBus;
    UIMaskComponent _mask;
    TutorialPieceGenerator pieceGenerator;
    Finger _finger;

    /// <summary>
    /// Mean world position of the cells enabled for the current piece; the spawn and rotate
    /// handlers both use it as the drag target.
    /// </summary>
    Vector3 _averageEnabledGridBlockPosition;

    public TutorialEngine(Game game, IBlockGenerator blockGenerator, MessageBus messageBus, UIMaskComponent mask,
        InGameMenu inGameMenu) {
        _mask = mask;
        _board = game.configGameType.ConfiguredBoard;
        _messageBus = messageBus;

        // Placement messages are subscribed only while the explosion tutorial flag is unset.
        if (!isExplosionTutorialFinished) {
            _messageBus.Subscribe(Topic.PIECE_PLACE, this);
        }

        if (!isInitialTutorialFinished) {
            _mask.Initialize();


            // The finger comes from a Resources prefab and is given the in-game menu's parent as
            // its root canvas.
            var fingerGO = GameObject.Instantiate(Resources.Load<GameObject>("Finger"));
            _finger = fingerGO.GetComponent<Finger>();
            _finger.rootCanvas = inGameMenu.transform.parent.gameObject;

            _messageBus.Subscribe(Topic.PIECE_SPAWN, this);
            _messageBus.Subscribe(Topic.PIECE_ROTATE, this);

            // Replacing the tray's generator makes the tutorial generator supply the pieces, and
            // it shares this engine's message bus.
            pieceGenerator = GameObject.Instantiate(Resources.Load<TutorialPieceGenerator>("TutorialPieceGenerator"));
            pieceGenerator.blockGenerator = blockGenerator;
            pieceGenerator.messageBus = messageBus;
            _board.pieceTray.pieceGenerator = pieceGenerator;
        }
    }

    public bool isInitialTutorialFinished {
        // Both flags are read from the DB on every access rather than cached.
        get { return Assets.Scripts.Framework.Services.ServiceLocator.GetDB().GetBool(INITIAL_TUTORIAL_FINISHED_KEY); }
        // The setter ignores value and always stores true, so this property can set the flag but
        // never clear it.
        private set { Assets.Scripts.Framework.Services.ServiceLocator.GetDB().SetBool(INITIAL_TUTORIAL_FINISHED_KEY, true, true); }
    }

    public bool isExplosionTutorialFinished {
        get {
            return Assets.Scripts.Framework.Services.ServiceLocator.GetDB().GetBool(EXPLOSION_TUTORIAL_FINISHED_KEY);
        }
        private set { Assets.Scripts.Framework.Services.ServiceLocator.GetDB().SetBool(EXPLOSION_TUTORIAL_FINISHED_KEY, true, true); }
    }

    /// <summary>
    /// PIECE_SPAWN and PIECE_ROTATE are dropped in CompleteInitialTutorial; this finalizer drops
    /// only PIECE_PLACE.
    /// </summary>
    ~TutorialEngine() {
        _messageBus.Unsubscribe(Topic.PIECE_PLACE, this);
    }
    
    /// <summary>
    /// Each world point goes through the main camera to screen space and is then shifted by half
    /// the screen, so the screen centre becomes (0, 0). Sizes scale with screen height over 740: on
    /// a screen 1480 pixels tall a 100-unit cell becomes 200 pixels.
    /// </summary>
    void SetHighlights(Vector3[] piecePositions, Rect[] boardRects) {
        if (piecePositions == null && boardRects == null) { return;  }

        float halfWidth = Screen.width * 0.5f;
        float halfHeight = Screen.height * 0.5f;
        float scaleFactor = Screen.height / 740f;

        List<Rect> rects = new List<Rect>();

        if (boardRects != null) {
            for (int i = 0; i < boardRects.Length; i++) {
                Rect rect = boardRects[i];

                Vector3 screenPos = Camera.main.WorldToScreenPoint(new Vector3(rect.x, rect.y));
                rects.Add(new Rect(screenPos.x - halfWidth, screenPos.y - halfHeight, rect.width * scaleFactor,
                    rect.height * scaleFactor));
            }
        }

        if (piecePositions != null) {
            for (int i = 0; i < piecePositions.Length; i++) {
                Vector3 screenPos = Camera.main.WorldToScreenPoint(piecePositions[i]);
                // Each piece position gets a fixed 100-unit square before scaling.
                rects.Add(new Rect(screenPos.x - halfWidth, screenPos.y - halfHeight, 100 * scaleFactor,
                    100 * scaleFactor));
            }
        }

        // The mask fades out, the new cut-outs are rendered, and OnMaskReady fades it back in, so
        // the rectangles are swapped while the mask is transparent.
        _mask.AnimateOut(() => {
            _mask.MaskRects(rects.ToArray(), OnMaskReady);
        });
    }

    void OnMaskReady() {
        Debug.Log("<color=yellow>Mask is ready.</color>");
        _mask.AnimateIn();
    }

    /// <summary>
    /// A spawn message carries the piece in its data under "piece", while place and rotate messages
    /// carry it as the origin.
    /// </summary>
    public void OnEvent(MessageBus.Event anEvent) {
        switch (anEvent.topic) {
            case Topic.PIECE_SPAWN:
                IPiece spawnPiece = (IPiece)anEvent.data["piece"];
                OnPieceSpawn(spawnPiece);
                break;

            case Topic.PIECE_PLACE:
                IPiece placedPiece = (IPiece)anEvent.origin;
                OnPiecePlace(placedPiece);
                break;

            case Topic.PIECE_ROTATE:
                IPiece rotatedPiece = (IPiece) anEvent.origin;
                OnPieceRotate(rotatedPiece);
                break;
        }
    }

    void OnPieceSpawn(IPiece piece) {
        if (isInitialTutorialFinished) { return; }


        // All cells are enabled again first so that cells disabled for the previous piece do not
        // stay locked.
        EnableAllBlocks();
        _averageEnabledGridBlockPosition = Vector3.zero;

        List<IntVector2> enabledGridBlockPositions = new List<IntVector2>();
        List<Rect> boardRects = new List<Rect>();
        // Each block names its target cells through FixedGridPosition. A cell listed by several
        // blocks is counted once, so cells at (0,0,0) and (2,0,0) average to (1,0,0).
        foreach (IBlock subBlock in piece.blocks) {
            FixedGridPosition gridPosition = subBlock.transform.GetComponent<FixedGridPosition>();

            foreach (IntVector2 vector in gridPosition.positions) {
                // The grid is indexed row first: y selects the row and x the column.
                GridSystem.GridBlock gridblock = _board.grid.GetGridBlocks()[vector.y][vector.x];

                if (!enabledGridBlockPositions.Contains(vector)) {
                    boardRects.Add(new Rect(gridblock.transform.position, new Vector2(100, 100)));
                    enabledGridBlockPositions.Add(vector);
                    _averageEnabledGridBlockPosition += gridblock.transform.position;
                }
            }
        }

        _averageEnabledGridBlockPosition /= enabledGridBlockPositions.Count;


        // The piece tray gets a larger 150-unit cut-out so the spawned piece stays visible through
        // the mask.
        boardRects.Add(new Rect(_board.pieceTray.transform.position, new Vector2(150, 150)));
        SetHighlights(null, boardRects.ToArray());

        // Every cell outside the piece's targets is disabled, so only the target cells stay
        // usable.
        var blocks = ArrayUtilities.FlattenArray(_board.grid.GetGridBlocks()).Where(gb => {
            return !enabledGridBlockPositions.Contains(gb.gridPosition);
        });

        SetGridBlocksDisability(blocks.ToArray(), true);

        // The cast to Piece gives access to its drag events: the finger hides while the piece is
        // dragged and shows again when the drag ends.
        Piece p = (Piece)piece;
        p.OnDragStart += (sender, args) => {
            _finger.Hide();
        };
        
        p.OnDragEnd += (sender, args) => {
            _finger.Show();
        };

        // The finger starts one unit below the piece. A rotatable piece gets the tap hint first,
        // and OnPieceRotate switches it to the drag hint; any other piece gets the drag hint
        // toward a point three units below the cells' average.
        _finger.transform.position = piece.transform.position + new Vector3(0,-1, 0);
        if (piece.isRotationEnabled) {
            _finger.PlayTap();
        } else {
            _finger.PlayDrag(_averageEnabledGridBlockPosition + new Vector3(0, -3, 0));
        }
    }

    void OnPieceRotate(IPiece piece) {
        // Only a rotation made while dragging is off enables dragging and starts the drag hint;
        // later rotations change nothing here.
        if (!piece.isDragEnabled) {
            piece.isDragEnabled = true;
            _finger.PlayDrag(_averageEnabledGridBlockPosition + new Vector3(0, -3, 0));
        }
    }

    void OnPiecePlace(IPiece piece) {
        if (!isInitialTutorialFinished) {
            // The tutorial ends only after the generator's last scripted piece has been placed,
            // and then the mask fades out before it is cleared.
            if (!pieceGenerator.hasRemainingSteps) {
                CompleteInitialTutorial();                
                _mask.AnimateOut(() => { _mask.Clear(); });
            }
        } else if (!isExplosionTutorialFinished) {
        }
    }

    void CompleteInitialTutorial() {
        EnableAllBlocks();
        // Cells are enabled again and TUTORIAL_END is published before the flag is stored and the
        // subscriptions are dropped.
        MessageBus.Event anEvent = new MessageBus.Event(Topic.TUTORIAL_END, this);
        _messageBus.Publish(anEvent);

        isInitialTutorialFinished = true;
        _messageBus.Unsubscribe(Topic.PIECE_SPAWN, this);
        _messageBus.Unsubscribe(Topic.PIECE_ROTATE, this);

        // _finger exists only if the initial tutorial was pending when this engine was
        // constructed.
        if (_finger != null) {
            _finger.Hide();
        }
        if (_finger != null && _finger.gameObject != null) {
            Object.Destroy(_finger.gameObject);
        }
    }

    void EnableAllBlocks() {
        var blocks = _board.grid.GetGridBlocks().FlattenArray();
        SetGridBlocksDisability(blocks, false);
    }

    void SetGridBlocksDisability(GridSystem.GridBlock[] blocks, bool isDisabled) {
        foreach (GridSystem.GridBlock block in blocks) {
            block.isDisabled = isDisabled;
        }
    }
}
