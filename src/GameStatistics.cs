using System;
using System.Xml.Serialization;

/// <summary>
/// This contains all static game player statisitcs data
/// Usage: Auto save to GameStatisticsData.xml when game quit
/// when play just load it from it, and update its content when game is playing
/// </summary>

public class GameStatistics
{
    /// <summary>
    /// the number of player setting the game and get bonus without any interaction on the game screen
    /// </summary>
    public int numOfGetBonus;
    /// <summary>
    /// Read at tutorial setup: a new player with a count above zero skips the tutorials.
    /// </summary>
    public int numOfLoggedIn;

    public bool shouldCheckSisterGameSaveConvertion = true;
    public SerializableDictionary<string, bool> isAskedForRate = new SerializableDictionary<string, bool>();
    public int numCustomersServed;
    public int numDishesCooked;
    /// <summary>
    /// Both spree fields are reset to zero by GameData.Init on every boot.
    /// </summary>
    public int maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession;
    public int maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession;
    public int numOfPickBonus;
    public int numOfPickOfflineBonus;
    public bool isSisterGameSaveConverted;
    public bool didSisterGameSaveConvertAlertAppear;
    public int receivedOneTimeRewardIndex;
    public bool getLoginFBGetReward;
    public bool isOpendLoginFBDialog;
    public int lastNumLikeds;
    public int loginTimes;
    /// <summary>
    /// DateTime defaults to its minimum value, so a review prompt is already due when this is
    /// unset.
    /// </summary>
    public DateTime nextDisplayAskForReviewTime;
}
