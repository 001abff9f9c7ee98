/*
 * Screens or moments where an ad can be placed, numbered from 0 (MainMenu) through 12
 * (ChallengeFriends) in declaration order.
 */
namespace SelneRa
{
    public enum AdsPlacementType
    {
        MainMenu,
        Play,
        LevelSelection,
        LevelCompleted,
        LevelFailed,
        Settings,
        Profile,
        Store,
        Gift,
        MultiplayerExit,
        ClashExit,
        MultiplayerMatchEnd,
        ChallengeFriends
    }
}
