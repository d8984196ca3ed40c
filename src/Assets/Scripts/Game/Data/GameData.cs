/*
 * Plain data containers for one game session, with no methods: GameData groups a single-piece
 * board, a multi-piece board, score and analytics counters. Both boards store cells as position
 * and type pairs plus an unlocked-block ceiling, and pieces as a block-type array with a rotation.
 */
namespace Assets.Scripts.Game.Data
{
    public class AnalyticsData
    {
        public float duration;

        public int blocksPlaced;

        public int blocksRemoved;

        public int eightsCount;

        public int moveCount;

        public int explodedBlocks;

        public bool didEightExploded;

        public int rotationCount;

        public int usedReplacePieceBooster;

        public int replacePieceBoosterClick;

        public int forcedOnePieceCount;

        public int doublePieceCount;

        public int chainCount;

        public int piecesPlaced;
    }
    
    public class BlockData
    {
        public IntVector2 position;

        public BlockType type;
    }
    
    public class BoardData
    {
        public int maxUnlockedBlock;

        public BlockData[] blockData;

        /// <summary>
        /// The single-piece board tracks one active and one preview piece, while
        /// MultiPieceBoardData below holds a tray array instead.
        /// </summary>
        public PieceData activePiece;

        public PieceData previewPiece;
    }
    
    public class MultiPieceBoardData
    {
        public int maxUnlockedBlock;

        public BlockData[] blockData;

        public PieceData[] trayPieces;
    }

    public class GameData
    {
        public BoardData board;

        public MultiPieceBoardData multiPieceBoard;

        public ScoreData score;

        public AnalyticsData analytics;

        public bool isVideoRewardActive;
    }

    public class PieceData
    {
        public BlockType[] blocks;

        public int rotation;
    }
    
    public class ScoreData
    {
        public int merges;

        public int rawScore;

        public int coins;
    }
}
