 /*
  * Sends gameplay, monetisation, tutorial and session events to Unity Analytics, plus purchase and
  * uninstall data to AppsFlyer, through static methods that callers invoke at the matching game
  * moment. Most methods build a small dictionary of parameters and pass it to
  * AnalyticsEvent.Custom or to the AdOffer, AdStart and AdComplete helpers. Raw numbers such as
  * distance, air time, scrap, freshness, premium balance, session length and time of day first
  * pass through private Format helpers, which turn them into coarse buckets or rounded steps so
  * each reported parameter has few distinct values. Distance-based events also read the persistent
  * distance profile from PlayerProfileHandler, and purchase events read the player profile, so
  * those profiles must be loaded before these methods run.
  */
 using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using Firebase.Messaging;

public class AnalyticsHandler : MonoBehaviour
{
	private static AnalyticsHandler instanceForUninstallCheck;

	private bool tokenSent;
	/// <summary>
	/// Each event name below is the exact string sent to Unity Analytics, grouped by area prefix.
	/// Changing one reports under a new name, separate from data already collected under the old
	/// one.
	/// </summary>
	private const string app_testUser = "app_testUser";
	private const string app_pirate = "app_pirate";
	private const string app_sessionOpen_localTime = "app_sessionOpen_localTime";
	private const string app_sessionClose = "app_sessionClose";

	/// <summary>
	/// Ad placement ids are passed as the placementId of the ad events, so one constant ties
	/// together the offer, start and complete events of a placement.
	/// </summary>
	private const string ad_outOfGameRewarder_boost_money = "ad_outOfGameRewarder_boost_money";

	private const string iap_store_visited = "iap_store_visited";
	private const string iap_product_purchased = "iap_product_purchased";

	private const string ad_inGameRewarder_boost_money = "ad_inGameRewarder_boost_money";
	private const string ad_inGameRewarder_boost_scrap = "ad_inGameRewarder_boost_scrap";
	private const string ad_inGameRewarder_boost_premium = "ad_inGameRewarder_boost_premium";

	private const string gp_gameOver = "gp_gameOver";

	private const string gp_market_sell = "gp_market_sell";
	private const string ad_market_boost_money = "ad_market_boost_money";
	private const string iap_market_boost_money = "iap_market_boost_money";

	private const string gp_onDeath = "gp_onDeath";
	private const string gp_onDeath_sell = "gp_onDeath_sell";
	private const string ad_onDeath_revive = "ad_onDeath_revive";
	private const string iap_onDeath_revive = "iap_onDeath_revive";

	private const string iap_orchard_instagrow = "iap_orchard_instagrow";
	private const string gp_orchard_upgradeTree = "gp_orchard_upgradeTree";
	private const string gp_orchard_swapTree = "gp_orchard_swapTree";
	private const string gp_orchard_buyTreeSlot = "gp_orchard_buyTreeSlot";
	private const string gp_orchard_buyTree = "gp_orchard_buyTree";
	private const string gp_orchard_unlockTreeTier = "gp_orchard_unlockTreeTier";

	private const string fruit_shared = "fruit_shared";

	private const string chal_fruit_levelUp = "chal_fruit_levelUp";

	private const string up_garage_purchaseMount = "up_garage_purchaseMount";
	private const string up_cannon_levelUp = "up_cannon_levelUp";

	private const string tut_introduction_beginRoll = "tut_introduction_beginRoll";
	private const string tut_introduction_beginJump = "tut_introduction_beginJump";
	private const string tut_introduction_completeJump = "tut_introduction_completeJump";
	private const string tut_introduction_death = "tut_introduction_death";
	
    public static string GetUserId()
    {
		return AnalyticsSessionInfo.userId; 
	}

    public static void SetUserId(string userId)
    {
		Analytics.SetUserId(userId);
    }

	/// <summary>
	/// Sets up AppsFlyer with its key and app id before calling init. It then attaches the Firebase
	/// token handler only when ServicesSignInHandler reports that Firebase started. Each call adds
	/// another subscription, so calling this twice would forward every token twice.
	/// </summary>
	public static void InitUAAnalytics()
	{
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");

		//These are your app's specific Settings and should be changed accordingly
		AppsFlyer.setAppID("YOUR_APP_ID");

		//These are your app's specific Settings and should be changed accordingly
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

		if (!ServicesSignInHandler.HasFirebaseInitFailed())
		{
			FirebaseMessaging.TokenReceived += OnFireBaseTokenReceived;
		}
	}

	/// <summary>
	/// Passes each new Firebase messaging token to AppsFlyer as its uninstall-tracking token.
	/// </summary>
	private static void OnFireBaseTokenReceived(object sender, TokenReceivedEventArgs token)
	{
		AppsFlyer.updateServerUninstallToken(token.Token);
	}

	public static void IsTestUser(bool testUser)
	{
		AnalyticsEvent.Custom(
			app_testUser,
			new Dictionary<string, object> {
				{ "testUser", testUser }
			}
		);
	}

	public static void ReportPiratedCopy(string applicationIdentifier)
	{
		AnalyticsEvent.Custom(
			app_pirate,
			new Dictionary<string, object> {
				{ "applicationIdentifier", applicationIdentifier }
			}
		);
	}

	/// <summary>
	/// Snaps a distance to a multiple of 500 within its thousand. The part past the last whole
	/// thousand counts as 0 up to 333, 0.5 from 666 upward, and 0.5 in between. The whole-thousands
	/// count is Mathf.Round of distance/1000, stepped back by one when rounding went up, which
	/// makes it a floor for these cases. Traces: 3200 gives remainder 0 and 3 thousands, so 3000;
	/// 3800 gives remainder 1 and 3 thousands, so 4000; 3400 gives remainder 0.5, so 3500.
	/// </summary>
	private static float FormatDistance(float distance)
	{
		float remainder = distance % 1000;
		if(remainder >= 666)
		{
			remainder = 1;
		}
		else if(remainder <= 333)			
		{
			remainder = 0;
		}
		else
		{
			remainder = 0.5f;
		}

		float result = distance / 1000;
		result = Mathf.Round(result);
		// For negative input the C# remainder is negative, so it counts as 0, while rounding up
		// still subtracts one. A distance of -200 therefore reports -1000.
		if(result > distance / 1000) // if it went up then we want it to actually be a decrease for the situation where the user goes 3400 where 3000 should be what's logging
		{
			result -= 1;
		}

		result += remainder;
		result *= 1000;

		return result;
	}

	/// <summary>
	/// Removes the player's current starting distance before bucketing, so the value reflects
	/// ground covered past the launch point. With 5200 travelled and a start of 1000,
	/// FormatDistance gets 4200 and returns 4000. Needs the persistent distance profile to be
	/// available.
	/// </summary>
	private static float FormatDistanceLessCannonAmount(float distance)
	{
		float currentStartingDistance = PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentStartingDistance();
		float distanceMinusStarting = distance - currentStartingDistance;
		return FormatDistance(distanceMinusStarting);
	}

	/// <summary>
	/// Rounds to whole seconds before bucketing, so 19.6s reports as "20-40s". The boundaries are
	/// 10 and 20 inclusive, and only values rounding above 40 report "&gt;40s".
	/// </summary>
	private static string FormatAirTime(float airTimeInSeconds)
	{
		int roundedAirTime = Mathf.RoundToInt(airTimeInSeconds);

		if(roundedAirTime > 40)
		{
			return ">40s";
		}
		else if(roundedAirTime >= 20)
		{
			return "20-40s";
		}
		else if(roundedAirTime >= 10)
		{
			return "10-20s";
		}
		else
		{
			return "<10s";
		}
	}

	/// <summary>
	/// Same pattern as FormatAirTime, in metres: the value is rounded first, then compared against
	/// 5, 10 and 20. A ride rounding to exactly 20 is "10-20m".
	/// </summary>
	private static string FormatWallRideDistance(float wallRideDistance)
	{
		int roundedWallRideDistance = Mathf.RoundToInt(wallRideDistance);

		if(roundedWallRideDistance > 20)
		{
			return ">20m";
		}
		else if(roundedWallRideDistance >= 10)
		{
			return "10-20m";
		}
		else if(roundedWallRideDistance >= 5)
		{
			return "5-10m";
		}
		else
		{
			return "<5m";
		}
	}

	/// <summary>
	/// Rounds to the nearest ten, for example 14 to 10 and 36 to 40. Any positive amount that would
	/// round to zero, such as 3, is raised to 10, so any collection is told apart from none. Zero
	/// and negative amounts are left as rounded.
	/// </summary>
	private static int FormatScrapCollected(int scrapCollected)
	{
		int result = Mathf.RoundToInt(scrapCollected / 10f);
		result *= 10;
		if (scrapCollected > 0 && result == 0)
			result = 10;
		return result;
	}

	/// <summary>
	/// Rounds a percentage to the nearest ten and appends "%", so 87 becomes "90%". The float
	/// division keeps the fraction that integer division would drop.
	/// </summary>
	private static string FormatFreshnessRemaining(int freshnessRemaining)
	{
		float result = freshnessRemaining / 10f;
		result = Mathf.Round(result);
		result *= 10;
		return result + "%";
	}

	/// <summary>
	/// Lower bounds are inclusive and 200 itself falls in "150-200", so "&gt;200" starts at 201.
	/// </summary>
	private static string FormatPremiumRanges(int premium)
	{
		if(premium > 200)
		{
			return ">200";
		}
		else if(premium >= 150)
		{
			return "150-200";
		}
		else if(premium >= 100)
		{
			return "100-150";
		}
		else if(premium >= 50)
		{
			return "50-100";
		}
		else
		{
			return "<50";
		}
	}

	/// <summary>
	/// Compares fractional hours of the local time of day, so 21:30 (21.5) goes to "9pm-9am" while
	/// exactly 21:00 stays in "5pm-9pm". Anything before 9:00 also lands in "9pm-9am", so that
	/// label covers both ends of the night. Per .NET rules, ToLocalTime leaves a Local-kind value
	/// as is and treats an Unspecified one as UTC.
	/// </summary>
	private static string FormatLocalTime(DateTime dateTime)
	{
		DateTime localTime = dateTime.ToLocalTime();

		if (localTime.TimeOfDay.TotalHours > 21)
		{
			return "9pm-9am";
		}
		else if (localTime.TimeOfDay.TotalHours >= 17)
		{
			return "5pm-9pm";
		}
		else if (localTime.TimeOfDay.TotalHours >= 14)
		{
			return "2pm-5pm";
		}
		else if (localTime.TimeOfDay.TotalHours >= 11)
		{
			return "11am-2pm";
		}
		else if (localTime.TimeOfDay.TotalHours >= 9)
		{
			return "9am-11am";
		}
		else
		{
			return "9pm-9am";
		}
	}

	/// <summary>
	/// Takes seconds. Exactly 1800 still reports "10-30 minutes", and each lower bound (60, 300,
	/// 600) is inclusive.
	/// </summary>
	private static string FormatSessionLength(int lengthInSeconds)
	{
		if(lengthInSeconds > 1800)
		{
			return ">30 minutes";
		}
		else if(lengthInSeconds >= 600)
		{
			return "10-30 minutes";
		}
		else if(lengthInSeconds >= 300)
		{
			return "5-10 minutes";
		}
		else if(lengthInSeconds >= 60)
		{
			return "1-5 minutes";
		}
		else
		{
			return "<1 minute";
		}
	}

	/// <summary>
	/// The day of week and the time bucket both come from the same local conversion of dateTime, so
	/// a session opened late on a UTC day can report the following local day.
	/// </summary>
	public static void SessionOpen_LocalTime(DateTime dateTime)
	{
		DateTime localTime = dateTime.ToLocalTime();
		AnalyticsEvent.Custom(
			app_sessionOpen_localTime,
			new Dictionary<string, object> {
				{"dayOfWeek", localTime.DayOfWeek.ToString()},
				{"localTime", FormatLocalTime(dateTime)}
			}
		);
	}

	/// <summary>
	/// Session length is bucketed, but compostCount is sent unchanged.
	/// </summary>
	public static void SessionClose(int lengthInSeconds, int compostCount)
	{
		AnalyticsEvent.Custom(
			app_sessionClose,
			new Dictionary<string, object> {
				{"length", FormatSessionLength(lengthInSeconds)},
				{"compostCount", compostCount}
			}
		);
	}

	/// <summary>
	/// Tutorial start and complete use Unity's standard tutorial events keyed by tutorialId. The
	/// intro steps below are separate custom events without parameters.
	/// </summary>
	public static void Tutorial_Start(string tutorialId)
    {
		AnalyticsEvent.TutorialStart(tutorialId);
	}

	public static void Tutorial_Complete(string tutorialId)
	{
		AnalyticsEvent.TutorialComplete(tutorialId);
	}

	public static void Tutorial_Intro_BeginRoll()
	{
		AnalyticsEvent.Custom(
			tut_introduction_beginRoll
		);
	}

	public static void Tutorial_Intro_BeginJump()
	{
		AnalyticsEvent.Custom(
			tut_introduction_beginJump
		);
	}

	public static void Tutorial_Intro_CompleteJump()
	{
		AnalyticsEvent.Custom(
			tut_introduction_completeJump
		);
	}

	public static void Tutorial_Intro_Death()
	{
		AnalyticsEvent.Custom(
			tut_introduction_death
		);
	}

	/// <summary>
	/// Ad events pass rewarded as true and no network name, so each report is told apart only by
	/// its placement id.
	/// </summary>
	public static void OutOfGameRewarder_Money_Boost_Ad_Offer()
	{
		AnalyticsEvent.AdOffer(true, null, ad_outOfGameRewarder_boost_money);
	}

	/// <summary>
	/// The start and complete events of this placement carry the base reward ratio, which the offer
	/// event does not.
	/// </summary>
	public static void OutOfGameRewarder_Money_Boost_Ad_Start(float baseRewardRatio)
	{
		AnalyticsEvent.AdStart(
			true,
			null,
			ad_outOfGameRewarder_boost_money,
			new Dictionary<string, object> { { "baseRewardRatio", baseRewardRatio } }
		);
	}

	public static void OutOfGameRewarder_Money_Boost_Ad_Complete(float baseRewardRatio)
	{
		AnalyticsEvent.AdComplete(
			true,
			null,
			ad_outOfGameRewarder_boost_money,
			new Dictionary<string, object> { { "baseRewardRatio", baseRewardRatio } }
		);
	}

	/// <summary>
	/// Reports one purchase to two services. AppsFlyer receives revenue, product id and currency as
	/// strings, while Unity Analytics receives the product id and days since first start, read from
	/// the player profile, with no price.
	/// </summary>
	public static void ProductPurchased(string productID, string price, string currency)
	{
		AppsFlyer.trackRichEvent(
			"af_purchase",
			new Dictionary<string, string> {
				{"af_revenue", price},
				{"af_content_id", productID},
				{"af_currency", currency}
			}
		);

		AnalyticsEvent.Custom(
			iap_product_purchased,
			new Dictionary<string, object> {
				{"productID", productID},
				{"daysSinceInstall", PlayerProfileHandler.GetPlayerProfile().GetDaysSinceFirstStart()}
			}
		);
	}

	public static void IAP_Store_Visited(int timesVisited)
	{
		AnalyticsEvent.Custom(
			iap_store_visited,
			new Dictionary<string, object> {
				{"timesVisited", timesVisited}
			}
		);
	}

	/// <summary>
	/// The in-game boost placements send offer, start and complete with no extra parameters, unlike
	/// the out-of-game and market placements.
	/// </summary>
	public static void InGameRewarder_Money_Boost_Ad_Offer()
	{
		AnalyticsEvent.AdOffer(true, null, ad_inGameRewarder_boost_money);
	}

	public static void InGameRewarder_Money_Boost_Ad_Start()
	{
		AnalyticsEvent.AdStart(true, null, ad_inGameRewarder_boost_money);
	}

	public static void InGameRewarder_Money_Boost_Ad_Complete()
	{
		AnalyticsEvent.AdComplete(true, null, ad_inGameRewarder_boost_money);
	}

	public static void InGameRewarder_Scrap_Boost_Ad_Offer()
	{
		AnalyticsEvent.AdOffer(true, null, ad_inGameRewarder_boost_scrap);
	}

	public static void InGameRewarder_Scrap_Boost_Ad_Start()
	{
		AnalyticsEvent.AdStart(true, null, ad_inGameRewarder_boost_scrap);
	}

	public static void InGameRewarder_Scrap_Boost_Ad_Complete()
	{
		AnalyticsEvent.AdComplete(true, null, ad_inGameRewarder_boost_scrap);
	}

	public static void InGameRewarder_Premium_Boost_Ad_Offer()
	{
		AnalyticsEvent.AdOffer(true, null, ad_inGameRewarder_boost_premium);
	}

	public static void InGameRewarder_Premium_Boost_Ad_Start()
	{
		AnalyticsEvent.AdStart(true, null, ad_inGameRewarder_boost_premium);
	}

	public static void InGameRewarder_Premium_Boost_Ad_Complete()
	{
		AnalyticsEvent.AdComplete(true, null, ad_inGameRewarder_boost_premium);
	}

	/// <summary>
	/// Every parameter except cannonLevel passes through a Format helper. The distance also has the
	/// starting distance subtracted, so it depends on the persistent distance profile at the moment
	/// of the call.
	/// </summary>
	public static void GameOver(float airTimeInSeconds, float wallRideDistance, float distanceTravelled, int cannonLevel, int scrapCollected)
	{
		AnalyticsEvent.Custom(
			gp_gameOver,
			new Dictionary<string, object> {
				{"airTimeInSeconds", FormatAirTime(airTimeInSeconds)},
				{"wallRideDistance", FormatWallRideDistance(wallRideDistance)},
				{"distanceTravelled", FormatDistanceLessCannonAmount(distanceTravelled)},
				{"cannonLevel", cannonLevel},
				{"scrapCollected", FormatScrapCollected(scrapCollected)}
			}
		);
	}

	/// <summary>
	/// The fruit is identified by its definition's name localization key. A null fruit throws when
	/// its definition is read, before any event is sent.
	/// </summary>
	public static void Market_Sell(float distanceTravelled, Fruit fruit, int freshnessRemaining)
	{
		AnalyticsEvent.Custom(
			gp_market_sell,
			new Dictionary<string, object> {
				{"distanceTravelled", FormatDistanceLessCannonAmount(distanceTravelled)},
				{"fruit", fruit.GetDefinition().GetNameLocalizationKey()},
				{"freshnessRemaining", FormatFreshnessRemaining(freshnessRemaining)}
			}
		);
	}

	public static void Market_Boost_Money_Premium(float saleValueRatio)
	{
		AnalyticsEvent.Custom(
			iap_market_boost_money,
			new Dictionary<string, object> {
				{"saleValueRatio", saleValueRatio}
			}
		);
	}

	public static void Market_Boost_Ad_Offer()
	{
		AnalyticsEvent.AdOffer(true, null, ad_market_boost_money);
	}

	/// <summary>
	/// Start and complete of the market ad carry the sale value ratio, and the offer carries
	/// nothing.
	/// </summary>
	public static void Market_Boost_Ad_Start(int saleValueRatio)
	{
		AnalyticsEvent.AdStart(
			true,
			null,
			ad_market_boost_money,
			new Dictionary<string, object> { { "saleValueRatio", saleValueRatio } }
		);
	}

	public static void Market_Boost_Ad_Complete(int saleValueRatio)
	{
		AnalyticsEvent.AdComplete(
			true,
			null,
			ad_market_boost_money,
			new Dictionary<string, object> { { "saleValueRatio", saleValueRatio } }
		);
	}

	/// <summary>
	/// The chunk configuration string is sent exactly as passed, with no bucketing.
	/// </summary>
	public static void OnDeath(string chunkConfiguration)
	{
		AnalyticsEvent.Custom(
			gp_onDeath,
			new Dictionary<string, object> {
				{ "chunkConfiguration", chunkConfiguration }
			}
		);
	}

	public static void OnDeath_Sell(Fruit fruit, int revives)
	{
		AnalyticsEvent.Custom(
			gp_onDeath_sell,
			new Dictionary<string, object> {
				{ "fruit", fruit.GetDefinition().GetNameLocalizationKey() },
				{ "revives", revives }
			}
		);
	}

	/// <summary>
	/// The revive events send the revive count unchanged and the distance through the same
	/// starting-distance subtraction and bucketing as GameOver.
	/// </summary>
	public static void OnDeath_Revive_IAP(int previousRevives, float distanceTravelled)
	{
		AnalyticsEvent.Custom(
			iap_onDeath_revive,
			new Dictionary<string, object> {
				{ "previousRevives", previousRevives },
				{ "distanceTravelled", FormatDistanceLessCannonAmount(distanceTravelled) }
			}
		);
	}

	public static void OnDeath_Revive_Ad_Offer()
	{
		AnalyticsEvent.AdOffer(true, null, ad_onDeath_revive);
	}

	public static void OnDeath_Revive_Ad_Start(int previousRevives, float distanceTravelled)
	{
		AnalyticsEvent.AdStart(
			true, 
			null,
			ad_onDeath_revive,
			new Dictionary<string, object> { 
				{ "previousRevives", previousRevives },
				{ "distanceTravelled", FormatDistanceLessCannonAmount(distanceTravelled) }
			}
		);
	}

	public static void OnDeath_Revive_Ad_Complete(int previousRevives, float distanceTravelled)
	{
		AnalyticsEvent.AdComplete(
			true,
			null,
			ad_onDeath_revive,
			new Dictionary<string, object> { 
				{ "previousRevives", previousRevives },
				{ "distanceTravelled", FormatDistanceLessCannonAmount(distanceTravelled) }
			}
		);
	}

	/// <summary>
	/// Reports the premium balance held before the purchase as a range from FormatPremiumRanges
	/// instead of an exact amount.
	/// </summary>
	public static void Orchard_Instagrow(int premiumBeforePurchase)
	{
		AnalyticsEvent.Custom(
			iap_orchard_instagrow,
			new Dictionary<string, object> {
				{ "premiumBeforePurchase", FormatPremiumRanges(premiumBeforePurchase) }
			}
		);
	}

	/// <summary>
	/// Reports the tree's upgrade level as read at call time, so calling after the upgrade is
	/// applied sends the level just reached.
	/// </summary>
	public static void Orchard_UpgradeTree(FruitTree tree)
	{
		AnalyticsEvent.Custom(
			gp_orchard_upgradeTree,
			new Dictionary<string, object> {
				{ "tree", tree.GetDefinition().GetLocalizationKey() },
				{ "levelAchieved", tree.GetUpgradeLevel() }
			}
		);
	}

	/// <summary>
	/// Reads both trees, so neither may be null. Only the old tree's level is sent.
	/// </summary>
	public static void Orchard_SwapTree(FruitTree oldTree, FruitTree newTree)
	{
		AnalyticsEvent.Custom(
			gp_orchard_swapTree,
			new Dictionary<string, object> {
				{ "oldTree", oldTree.GetDefinition().GetLocalizationKey() },
				{ "oldTreeLevel", oldTree.GetUpgradeLevel()},
				{ "newTree", newTree.GetDefinition().GetLocalizationKey() }
			}
		);
	}

	public static void Orchard_BuyTreeSlot(int slotIndex, int treeStoreTierUnlocked)
	{
		AnalyticsEvent.Custom(
			gp_orchard_buyTreeSlot,
			new Dictionary<string, object> {
				{ "slotIndex", slotIndex },
				{ "treeStoreTierUnlocked", treeStoreTierUnlocked }
			}
		);
	}

	public static void Orchard_BuyTree(FruitTree tree)
	{
		AnalyticsEvent.Custom(
			gp_orchard_buyTree,
			new Dictionary<string, object> {
				{ "tree", tree.GetDefinition().GetLocalizationKey() }
			}
		);
	}

	public static void Orchard_UnlockTreeTier(int treeStoreTierUnlocked)
	{
		AnalyticsEvent.Custom(
			gp_orchard_unlockTreeTier,
			new Dictionary<string, object> {
				{ "treeStoreTierUnlocked", treeStoreTierUnlocked }
			}
		);
	}

	public static void Fruit_Shared()
	{
		AnalyticsEvent.Custom(fruit_shared);
	}

	/// <summary>
	/// fruitType is sent as given, unlike the fruit events above that derive a localization key
	/// from a Fruit.
	/// </summary>
	public static void Challenge_LevelUp(string fruitType, int levelAchieved)
	{
		AnalyticsEvent.Custom(
			chal_fruit_levelUp,
			new Dictionary<string, object> {
				{ "fruitType", fruitType},
				{ "levelAchieved", levelAchieved}
			}
		);
	}

	/// <summary>
	/// Reads the mount's nameLocalizationKey field directly, so mount must not be null.
	/// </summary>
	public static void Garage_PurchaseMount(MountInfo mount, int treeStoreTierUnlocked)
	{
		AnalyticsEvent.Custom(
			up_garage_purchaseMount,
			new Dictionary<string, object> {
				{ "mount", mount.nameLocalizationKey },
				{ "treeStoreTierUnlocked", treeStoreTierUnlocked }
			}
		);
	}

	/// <summary>
	/// Sends the reached cannon level together with the highest tree store tier unlocked, the same
	/// tier parameter that the garage and tree slot events use.
	/// </summary>
	public static void Cannon_LevelUp(int levelAchieved, int treeStoreTierUnlocked)
	{
		AnalyticsEvent.Custom(
			up_cannon_levelUp,
			new Dictionary<string, object> {
				{ "levelAchieved", levelAchieved},
				{ "treeStoreTierUnlocked", treeStoreTierUnlocked }
			}
		);
	}
}
