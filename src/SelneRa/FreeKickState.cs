/*
 * Free-kick states, from NONE (0) through ready, won or missed, to COMPLETED (8).
 */
namespace SelneRa
{
    public enum FreeKickState
    {
        NONE,
        READY,
        READY_TO_PLAY,
        PRE_WON,
        WON,
        PRE_MISS,
        MISSED,
        NEXT_FREEKICK,
        COMPLETED
    }
}
