// Code outside the Services namespaces names effects as AudioService.Dictionary.Effect.
global using AudioService = Assets.Scripts.Framework.Services.AudioService;

namespace Assets.Scripts.Framework.Services.AudioService.Dictionary
{
    /// <summary>
    /// Members take implicit values from 0 upward, so inserting one shifts every later value; NONE
    /// is 0 and LEVEL_UP is 27.
    /// </summary>
    public enum Effect
    {
        NONE,
        CLICK,
        PLAY,
        MOVE_FAIL,
        MOVE_SUCCESS,
        NEW_PIECE,
        MERGE,
        /// <summary>
        /// MERGE1 through MERGE6 follow MERGE, taking values 7 to 12.
        /// </summary>
        MERGE1,
        MERGE2,
        MERGE3,
        MERGE4,
        MERGE5,
        MERGE6,
        GAMEOVER,
        GAMEOVER_HIGHSCORE,
        NEW_RECORD,
		ROTATE,
		SLIDING_MENU,
		MERGE_CHAIN_2_1,
		MERGE_CHAIN_2_2,
		MERGE_CHAIN_2_3,
		MERGE_CHAIN_3_1,
		EXPLOSION,
		GAIN_COIN,
		M_SPAWN,
		PIECE_CHANGE_BOOSTER,
		SILENT,
		LEVEL_UP
    }
}
