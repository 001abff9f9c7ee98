/*
 * Enums, delegates, a struct, constants and small interfaces shared across the game. They describe
 * article, currency, collectible, kick, obstacle and match types, along with bot difficulty and UI
 * visibility callbacks. IAligner covers switching position mode and playing animations on a
 * GameObject. Most enum members have explicit values, so reordering members leaves their numbers
 * unchanged. Values that are serialized need the most care, and CollectibleType is written to JSON
 * by name.
 */
using UnityEngine;

public enum ArticleType {
    Skin = 0,
    Hair = 1,
    Shirt = 2,
    Shorts = 3,
    Socks = 4,
    Shoes = 5,
    Ball = 6,
    Face = 7,
    Eyewear = 8,
    FacialHair = 9,
}

/// <summary>
/// Passes the caller's inUserData back with the texture, so one callback can tell several requests
/// apart.
/// </summary>
public delegate void AvPhotoCallback(Texture tex, object inUserData);

/// <summary>
/// Starts at 1, so default(BagSlotState), which is 0, matches no named state.
/// </summary>
public enum BagSlotState {
    Empty = 1,
    Filled = 2,
    Unlocking = 3,
    ReadyToOpen = 4,
}

public enum BallMotion {
    Static = 0,
    Rolling = 1,
    Bouncing = 2,
    Airborne = 3,
}

public enum BuildRegion {
    Global = 0,
    Brazil = 1,
    China = 2,
}

/// <summary>
/// StringEnumConverter makes Json.NET write and read these by name, for example "TIMER_5" instead
/// of 4. Renaming a member changes the JSON, while renumbering one does not.
/// </summary>
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
public enum CollectibleType {
    NONE = 0,
    TARGET_BOARD = 1,
    STUDS = 2,
    DRINK_BOTTLE = 3,
    TIMER_5 = 4,
    TIMER_10 = 5,
    MULTIPLIER_2X = 6,
    MULTIPLIER_3X = 7,
    GIFTBOX = 8,
    SCORE_100 = 9,
    SCORE_500 = 10,
    SCORE_1000 = 11,
    ENERGY = 12,
    GAME_CURRENCY = 13,
    CASH_CURRENCY = 14,
    BOOSTER_FIRE = 15,
    BOOSTER_ICE = 16,
    BOOSTER_MULTI = 17,
    PRIZE_CARD = 18,
}

/// <summary>
/// Holds a single Vector2; as a struct it is copied on assignment, so changing a copy leaves the
/// original untouched.
/// </summary>
public struct CurlData {
    public Vector2 curlForce;
}

public enum CurrencyType {
    None = 0,
    SoftCurrency = 1,
    HardCurrency = 2,
    RealCurrency = 3,
    Ads = 4,
    Energy = 5,
    Bag = 6,
}

public enum CustomJerseyColor {
    BLACK = 0,
    WHITE = 1,
    YELLOW = 2,
    RED = 3,
    GREEN = 4,
    BLUE = 5,
    PURPLE = 6,
    RAINBOW = 7,
}

public enum FlickInterpState {
    Idle = 0,
    PreKickImpact = 1,
    PostKickImpact = 2,
}

/// <summary>
/// These are const, so their values are compiled into the code that uses them; changing one
/// requires rebuilding that code.
/// </summary>
public static class GPGSIds {
    public const string achievement_welcome = "ACHIEVEMENT_ID_PLACEHOLDER";
    public const int achievement_emoji_enthusiast = 19;
    public const int achievement_just_the_two_of_us = 20;
}

public enum GameType {
    OneVsOne = 0,
    OneVsThree = 1,
    TwoRounds = 2,
    ThreeRounds = 3,
    WithFriends = 4,
}

public enum Hand {
    Left = 0,
    Right = 1,
    Ambidextrous = 2,
}

public interface IAligner {
    void SetPositionMode(PositionMode inPositionMode);
    Animation pAnimation { get; }
    PositionMode pCurrentPositionMode { get; set; }
    void PlayAnimation(string inAnimName);
    void PlayIdleAnimation();
    void StopAnimation();
    GameObject pGameObject { get; }
}

public interface ISetter {
    void Set(object obj);
}

[System.Serializable]
public enum ItemListType {
    NONE = 0,
    CROWNS = 1,
    TICKETS = 2,
    EQUIPMENT = 3,
    VIDEO = 4,
    TIME = 5,
    CASH = 6,
    SCORE = 7,
    ENERGY = 8,
}

public enum KickType {
    FreeKick = 0,
    Volley = 1,
    Header = 2,
    BicycleKick = 3,
    ScissorKick = 4,
    HighVolley = 5,
    LowVolley = 6,
}

public enum MatchBall {
    Completion = 0,
    Perfection = 1,
    Score = 2,
    /// <summary>
    /// NumMatchBalls equals 3, the count of the real values before it, so it can size arrays or
    /// bound loops over MatchBall.
    /// </summary>
    NumMatchBalls = 3,
}

public enum MatchChangeType {
    Goal = 0,
    Miss = 1,
    Mulligan = 2,
    Empty = 3,
}

[System.Serializable]
public enum Mode {
    STOP = 0,
    FORWARD_ONESHOT = 1,
    FORWARD_INFINITE = 2,
    REVERSE_ONESHOT = 3,
    REVERSE_INFINITE = 4,
    PINGPONG = 5,
}

public enum MultiplayerBotDifficulty {
    InititalRounds = 0,
    SemiPro = 1,
    Pro = 2,
    Expert = 3,
    Legend = 4,
    Godlike = 5,
}

public enum MultiplayerBotEmojiLoc {
    CutScene = 0,
    PostMatchBotWon = 1,
    PostMatchBotLost = 2,
}

public enum MultiplayerMatchResult {
    Won = 0,
    Lost = 1,
    Tie = 2,
}

public enum ObstacleType {
    StationaryDefender = 0,
    StrafingDefender = 1,
    WallDefender = 2,
    AlertDefender = 3,
    Boat = 4,
    CliffObstacles = 5,
    TrainingDummy = 6,
    MovingDefender = 7,
    ApproachDefender = 8,
}

public enum ObstaclesDifficulty {
    EASY = 0,
    MEDIUM = 1,
    HARD = 2,
}

/// <summary>
/// Receives the widget along with its new visibility, so one handler can serve many widgets.
/// </summary>
public delegate void OnVisibilityChanged(UIWidget widget, bool isVisible);

public enum PicSource {
    None = 0,
    FriendManager = 1,
    ResourceManager = 2,
    AvPhotoManager = 3,
    SERVER = 4,
}
