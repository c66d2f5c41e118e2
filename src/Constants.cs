/// <summary>
/// Holds the game's fixed tuning values and messages, plus one mutable field, GameMode, which
/// starts at MODE_LEVELS. timePerLevel has one episode row of 24 level times, read by episode and
/// then level, so the first level gets 60 seconds and the last 120. LEVELCOMPLETEREWARD lists coins
/// for one to three stars, so two stars pay 200. The XP amounts are plain integers, and xp is the
/// text suffix written after them.
/// </summary>
public static class Constants
{
    public enum GAME_MODE
    {
        MODE_LEVELS,
        SURVIVAL,
        TIMETRIAL,
        TIMEBONUS,
        MODE_SANDBOX,
        DEBUG
    }

    public static GAME_MODE GameMode = GAME_MODE.MODE_LEVELS;

    // Minutes between two rewarded videos.
    public const int TIME_TO_SHOW_AD = 3;
    public const int rewardedCashAmount = 500;

    // Seconds for each level, by episode and level.
    public static readonly float[,] timePerLevel =
    {
        { 60, 60, 60, 75, 75, 75, 75, 75, 90, 90, 90, 90, 90, 90, 90, 90, 120, 120, 120, 120, 120, 120, 120, 120 }
    };

    // Coins for one, two and three stars.
    public static readonly int[] LEVELCOMPLETEREWARD = { 100, 200, 300 };

    public const string msgBeltError = "Fasten your seatbelt!";
    public const string msgBeltCor = "Seatbelt fastened";
    public const string msgIndiError = "Wrong indicator!";
    public const string msgnoIndiError = "No indicator!";
    public const string msgIndiCor = "Indicator used";
    public const string msgNoCrossingError = "No crossing here!";
    public const string msgSignalError = "Signal jumped!";
    public const string msgSignalCor = "Stopped at the signal";
    public const string msgSpeedError = "Over the speed limit!";
    public const string msgCollision = "Collision!";

    public const int beltXP = 10;
    public const int indiXP = 10;
    public const int nocrossingXP = 20;
    public const int signalXP = 20;
    public const int speedXP = 10;
    public const int collisionXP = 15;
    public const string xp = " XP";
}
