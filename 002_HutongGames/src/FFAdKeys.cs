/// <summary>
/// Collects setting and counter keys as compile-time string constants, in two families. Local keys
/// carry the "ad/", "Total/" or "Nbo/" prefix. Remote keys carry the "rennovia_goo_" prefix and mostly
/// share a setting name with a local key, so one setting can be looked up under either key. The
/// class holds no state and no logic. Const values are copied into each caller at compile time, so
/// changing a string moves the setting to a new key rather than renaming it.
/// </summary>
public static class FFAdKeys
{
	/// <summary>
	/// Default identifiers in the Google Mobile Ads form: the app id uses a tilde before its final
	/// part, and the two unit ids use a slash.
	/// </summary>
	public const string DefAppId = "ca-app-pub-0000000000000000~0000000000";
	public const string DefRewardId = "ca-app-pub-0000000000000000/0000000000";
	public const string DefInstId = "ca-app-pub-0000000000000000/0000000001";

	public const string CountOfMiniGames = "ad/CountOfStartMiniGames";

	public const string RewardFormButtonStyle = "Total/RewardButtonStyle";
	public const string SiblingIndexofGame = "Total/GameSiblingIndex";

	/// <summary>
	/// Four switches, split by exit versus reload and by interrupted versus normal mini-game, each
	/// with a Remote* twin below.
	/// </summary>
	public const string InterruptedMinigameExitInterstitialEnabled = "ad/InterruptedMinigameExitInterstitialEnabled";
	public const string InterruptedMinigameReloadInterstitialEnabled = "ad/InterruptedMinigameReloadInterstitialEnabled";
	public const string MinigameExitInterstitialEnabled = "ad/MinigameExitInterstitialEnabled";
	public const string MinigameReloadInterstitialEnabled = "ad/MinigameReloadInterstitialEnabled";
	public const string ShowInterMapToGame = "ad/ShowInterMapToGame";
	public const string NoAdPackageBought = "ad/NoAdPackageBought";
	public const string ShowInterStartToMap = "ad/ShowInterStartToMap";
	public const string IsRewardForm = "Total/IsRewardForm";
	public const string FirstLaunch = "Total/FirstLaunch";
	public const string ShowRewardCloseButtonAfter = "Total/ShowRewardCloseButtonAfter";
	public const string RewardGamesIap = "Total/RewardGamesIap";
	public const string InterGamesIap = "Total/InterstitialGamesIap";
	public const string GamesStarted = "Total/GamesStarted";
	public const string FirstLaunchTime = "Total/FirstLaunchTime";
	public const string InterstitialGames = "Total/InterstitialGames";
	public const string RewardError = "Total/RewardError";
	public const string RewardGames = "Total/RewardGames";
	public const string RewardedGames = "Total/RewardedGames";
	public const string RewardedGame = "Total/RewardedGame";
	public const string RewardedTime = "Total/RewardedTime";
	public const string OnRewardAdWhenInAppMode = "Total/OnRewardAdWhenInAppMode";
	public const string OnInterstitialAdWhenInAppMode = "Total/OnInterstitialAdWhenInAppMode";
	public const string OpenRewardMode = "Total/OpenRewardMode";
	public const string CountGames = "Total/CountGames";
	public const string InterCountIfNoReward = "Total/InterCountIfNoReward";
	public const string DisableRewardAfterPurchase = "Total/DisableRewardAfterPurchase";

	/// <summary>
	/// Only this key and RemoteNboEnabled use the Nbo prefix.
	/// </summary>
	public const string NboEnabled = "Nbo/Enabled";

	/// <summary>
	/// Remote twins use camel-case names after "rennovia_goo_ad_". The pairing is by setting name only:
	/// the local twin of RemoteInterGames is InterstitialGames, not InterGames.
	/// </summary>
	public const string RemoteInterruptedMinigameExitInterstitialEnabled = "rennovia_goo_ad_interruptedMinigameExitInterstitialEnabled";
	public const string RemoteInterruptedMinigameReloadInterstitialEnabled = "rennovia_goo_ad_interruptedMinigameReloadInterstitialEnabled";
	public const string RemoteMinigameExitInterstitialEnabled = "rennovia_goo_ad_minigameExitInterstitialEnabled";
	public const string RemoteMinigameReloadInterstitialEnabled = "rennovia_goo_ad_minigameReloadInterstitialEnabled";
	public const string RemoteShowInterMapToGame = "rennovia_goo_ad_showInterMapToGame";
	public const string RemoteShowInterStartToMap = "rennovia_goo_ad_showInterStartToMap";
	public const string RemoteIsRewardForm = "rennovia_goo_ad_isRewardForm";
	public const string RemoteShowRewardCloseButtonAfter = "rennovia_goo_ad_showRewardCloseButtonAfter";
	public const string RemoteRewardGamesIap = "rennovia_goo_ad_rewardGamesIap";
	public const string RemoteRewardGames = "rennovia_goo_ad_rewardGames";
	public const string RemoteInterGamesIap = "rennovia_goo_ad_interstitialGamesIap";
	public const string RemoteInterGames = "rennovia_goo_ad_interstitialGames";
	public const string RemoteOnRewardAdWhenInAppMode = "rennovia_goo_ad_onRewardAdWhenInAppMode";
	public const string RemoteOnInterstitialAdWhenInAppMode = "rennovia_goo_ad_onInterstitialAdWhenInAppMode";
	public const string RemoteOpenRewardMode = "rennovia_goo_ad_openRewardMode";
	public const string RemoteCountGames = "rennovia_goo_ad_countGames";
	public const string RemoteInterCountIfNoReward = "rennovia_goo_ad_interCountIfNoReward";
	public const string RemoteMinutesToShowFirstAd = "rennovia_goo_ad_minutesToShowFirstAd";
	/// <summary>
	/// Its string ends in "rewardButton", unlike the local "Total/RewardButtonStyle", so search by
	/// field name rather than by string.
	/// </summary>
	public const string RemoteRewardFormButtonStyle = "rennovia_goo_ad_rewardButton";

	public const string RemoteNboEnabled = "rennovia_goo_nbo_enabled";

	/// <summary>
	/// None of the keys from here down has a Remote* twin in this class.
	/// </summary>
	public const string NoRewardVideo = "Total/NoRewardVideo";
	public const string RewardedVideo = "Total/RewardedVideo";
	public const string ClosedVideo = "Total/ClosedVideo";
	public const string ClosedInter = "Total/ClosedInter";
	public const string NBORestart = "Total/NBORestart";
	public const string LevelButton = "Total/LevelButton";
	public const string GameForReward = "Total/GameForReward";
}
