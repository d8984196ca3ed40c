/*
 * Runs a one-time, step-by-step tutorial for the multi-piece tray. Initialize fills the tray with
 * fixed pieces; each step then brightens one piece, plays a finger hint and masks the screen
 * around that piece and its target cells. Placement and rotation messages advance a shared step
 * counter, and each advance re-runs PresentNextTutorialStep. Past the last step, the board is
 * re-enabled, TUTORIAL_END is published, a persisted flag is set and the finger is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class MultiPieceTutorial : MonoBehaviour, MessageBus.Subscriber {

    #region CONSTS

    /// <summary>
    /// Key of the stored flag that makes Initialize and OnEvent skip the tutorial once it has been
    /// completed.
    /// </summary>
    private const string INITIAL_TUTORIAL_FINISHED_KEY = "initial_tutorial_finished";

    #endregion
    #region EXPOSED_DATA

    [SerializeField]
    protected Game game;
    [SerializeField]
    protected InGameMenu gameMenu;
    [SerializeField]
    protected MultiPieceTray multiPieceTray;
    [SerializeField]
    protected GameObject Finger;
    [SerializeField]
    protected UIMaskComponent maskComponent;

    #endregion

    #region VARIABLES

    private MessageBus bus;
    private Finger finger;
    private Board board;

    #endregion

    #region LEVELS

    /// <summary>
    /// One entry per tray piece; CreateTutorialPieces passes their block and piece types to the
    /// tray in this order.
    /// </summary>
    [SerializeField]
    protected List<tutorialPieces> tutPieces;

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Reads and writes go straight to the database service, and the setter stores true whatever
    /// value is assigned.
    /// </summary>
    public bool isInitialTutorialFinished {
        private set {
            Assets.Scripts.Framework.Services.ServiceLocator.GetDB().SetBool(INITIAL_TUTORIAL_FINISHED_KEY, true, true);
        }
        get {
            return Assets.Scripts.Framework.Services.ServiceLocator.GetDB().GetBool(INITIAL_TUTORIAL_FINISHED_KEY, false);
        }
    }

    #endregion

    /// <summary>
    /// Ordered step definitions; step indexes this array and also picks the tray piece, clamped to
    /// the last piece.
    /// </summary>
    [SerializeField]
    protected TutSteps[] Steps;
    int step = 0;

    /// <summary>
    /// Initialize with specified bus and board.
    /// </summary>
    /// <param name="board">Board.</param>
    public void Initialize(MessageBus bus, Board board) {
        // When the flag is already set, nothing is initialized or subscribed, so bus, board and
        // finger stay null.
        if (!isInitialTutorialFinished) {
            this.bus = bus;
            this.board = board;

            this.maskComponent.Initialize();

            GameObject fingerObj = GameObject.Instantiate(this.Finger);
            this.finger = fingerObj.GetComponent<Finger>();
            this.finger.rootCanvas = this.gameMenu.transform.parent.gameObject;

            this.bus.Subscribe(MessageBus.Topic.PIECE_PLACE, this);                   // for taps
            this.bus.Subscribe(MessageBus.Topic.PIECE_ROTATE, this);                  // for pinches
            
            CreateTutorialPieces();
        }
    }

    void CreateTutorialPieces() {
        List<BlockType[]> blks = new List<BlockType[]>();
        List<PieceType> types = new List<PieceType>();

        for (int i = 0; i < this.tutPieces.Count; i++) {
            blks.Add(this.tutPieces[i].blockTypes);
            types.Add(this.tutPieces[i].pieceTypes);
        }

        multiPieceTray.OverrideSpawnPieces(blks, types, true);

        // Every tray piece starts dimmed and locked; each step later brightens only its own piece.
        for (int i = 0; i < this.multiPieceTray.piecesArray.Length; i++) {
            this.multiPieceTray.piecesArray[i].isDragEnabled = false;
            this.multiPieceTray.piecesArray[i].isRotationEnabled = false;
            this.multiPieceTray.piecesArray[i].SetAlpha(0.5f);
        }

        this.multiPieceTray.piecesArray[0].isDragEnabled = true;
        
        PresentNextTutorialStep();
    }

    void PresentNextTutorialStep() {
        // The finishing branch runs once step equals Steps.Length, for example after the third
        // advance when there are three steps.
        if (step >= this.Steps.Length) {
            this.maskComponent.Clear();
            this.EnableAllBlocks();
            
            this.bus.Publish(new MessageBus.Event(MessageBus.Topic.TUTORIAL_END, this));
            this.isInitialTutorialFinished = true;

            /* Unsubscribe from events */
            this.bus.Unsubscribe(MessageBus.Topic.PIECE_PLACE, this);
            this.bus.Unsubscribe(MessageBus.Topic.PIECE_ROTATE, this);

            if (this.finger != null) {
                this.finger.Hide();
            }

            /* Clean up */
            if (finger != null && finger.gameObject != null) {
                GameObject.Destroy(finger.gameObject);
            }
        }
        else {
            this.DisableAllBlocks();

            // Clamps to the last tray piece when there are more steps than pieces, so step 4 with
            // three pieces uses index 2.
            int index = this.step < this.multiPieceTray.piecesArray.Length ? this.step : this.multiPieceTray.piecesArray.Length - 1;
            Piece curpiece = this.multiPieceTray.piecesArray[index];
            curpiece.SetAlpha(1f);
            curpiece.isRotationEnabled = this.Steps[this.step].isRotating;

            curpiece.OnDragStart += delegate (object sender, EventArgs e) {
                this.finger.Hide();
            };

            curpiece.OnDragEnd += delegate (object sender, EventArgs e) {
                this.finger.Show();
            };

            this.finger.transform.position = curpiece.transform.position + new Vector3(0, -1f);
            // Rotation steps only play a tap. Drag steps also unlock dragging and animate toward a
            // point three units below PositionPlace, keeping only its x and y.
            if (this.Steps[this.step].isRotating) {
                finger.PlayTap();
            } else {
                curpiece.isDragEnabled = true;
                Vector2 endpos = this.Steps[this.step].PositionPlace + new Vector3(0, -3);
                finger.PlayDrag(endpos);
            }

            this.HighlightPieces(curpiece);
        }
    }

    void ProceedToNextStep() {
        this.step++;
        this.PresentNextTutorialStep();
    }

    public void OnEvent(MessageBus.Event anEvent) {
        // After the tutorial has finished, further placement or rotation messages no longer move
        // the step.
        if (this.isInitialTutorialFinished) return;

        switch (anEvent.topic) {
            case MessageBus.Topic.PIECE_PLACE:
                this.ProceedToNextStep();
                break;
            case MessageBus.Topic.PIECE_ROTATE:
                this.ProceedToNextStep();
                break;
        }
    }


    #region MASK_UTILITIES

    /// <summary>
    /// Turns world-space rects and points into screen rects offset from the screen centre, sized
    /// against a reference screen height of 740 pixels.
    /// </summary>
    private void SetHighlights(Vector3[] piecePositions, Rect[] boardRects) {

        if (piecePositions == null && boardRects == null) return;

        float halfScreenWidth = Screen.width * 0.5f;
        float halfScreenHeight = Screen.height * 0.5f;
        // On a 1480-pixel-tall screen this is 2, so a 100-unit rect becomes 200 pixels.
        float heightMultiplier = Screen.height / 740f;

        List<Rect> rects = new List<Rect>();
        if (boardRects != null) {
            for (int i = 0; i < boardRects.Length; i++) {
                Rect rect = boardRects[i];
                // Only the rect's corner is projected to the screen; its width and height are
                // scaled, not projected.
                Vector3 scrPos = Camera.main.WorldToScreenPoint(new Vector3(rect.x, rect.y));
                rects.Add(new Rect(scrPos.x - halfScreenWidth, scrPos.y - halfScreenHeight,
                    rect.width * heightMultiplier, rect.height * heightMultiplier));
            }
        }

        if (piecePositions != null) {
            for (int i = 0; i < piecePositions.Length; i++) {
                Vector3 scrPos = Camera.main.WorldToScreenPoint(piecePositions[i]);
                rects.Add(new Rect(scrPos.x - halfScreenWidth, scrPos.y - halfScreenHeight,
                            100f * heightMultiplier, 100f * heightMultiplier));
            }
        }

        // The old mask animates out before the new rects are applied, and AnimateIn runs only
        // after MaskRects reports ready through OnMaskReady.
        this.maskComponent.AnimateOut(delegate {
            this.maskComponent.MaskRects(rects.ToArray(), this.OnMaskReady);
        });
    }
    
    private void OnMaskReady() {
        Debug.Log("<color=yellow>Mask is ready.</color>");
        this.maskComponent.AnimateIn();
    }

    /// <summary>
    /// Highlight the specified array of piece and grid positions.
    /// </summary>
    private void HighlightPieces(IPiece piece) {
        List<GridSystem.GridBlock> targetGridBlocks = new List<GridSystem.GridBlock>();
        List<Rect> highlightRects = new List<Rect>();
        // Rotation steps highlight only the piece and leave every board cell disabled.
        if (!this.Steps[this.step].isRotating) {
            GridSystem.GridBlock[][] blocks = this.board.grid.GetGridBlocks();
            foreach (Vector2 pos in this.Steps[this.step].GridPosition) {
                // Grid arrays are indexed row first, so pos.y picks the row and pos.x the column.
                GridSystem.GridBlock block = blocks[(int)pos.y][(int)pos.x];

                highlightRects.Add(new Rect(block.transform.position, new Vector2(100, 100)));

                targetGridBlocks.Add(block);
            }
        }
        // The piece always gets a larger 150-unit highlight, added after any grid cells.
        highlightRects.Add(new Rect(((Piece)piece).transform.position, new Vector2(150, 150)));

        this.SetHighlights(null, highlightRects.ToArray());
        // Re-enables only the target cells after DisableAllBlocks locked the whole board, so the
        // piece can land only there.
        this.SetGridBlocksState(targetGridBlocks.ToArray(), false);
    }

    /// <summary>
    /// Enables all blocks on the board.
    /// </summary> 
    private void EnableAllBlocks() {
        // Passing false clears isDisabled on every cell, which undoes DisableAllBlocks.
        GridSystem.GridBlock[] blocks = ArrayUtilities.FlattenArray(this.board.grid.GetGridBlocks());
        this.SetGridBlocksState(blocks, false);
    }

    /// <summary>
    /// Disables all blocks on the board.
    /// </summary>
    private void DisableAllBlocks() {
        GridSystem.GridBlock[] blocks = ArrayUtilities.FlattenArray(this.board.grid.GetGridBlocks());
        this.SetGridBlocksState(blocks, true);
    }

    private void SetGridBlocksState(GridSystem.GridBlock[] blocks, bool isDisabled) {
        foreach (GridSystem.GridBlock gridBlock in blocks) {
            gridBlock.isDisabled = isDisabled;
        }
    }

    #endregion
}
