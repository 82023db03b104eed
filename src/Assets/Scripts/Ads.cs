/*
 * Shows the rewarded-video placement and grants a reward only when the ad is watched to the end.
 * Both public rewards go through Show, which initializes the service if needed and returns
 * silently when no ad is ready. The coin reward adds REWARD_COINS (10) and raises onRewardAdded.
 * The shield reward runs only while PlayerControl.instance exists: it adds the shield's cost in
 * coins, then calls BuffAddShield.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public static class Ads {

	const string GAME_ID = "tiledball";
	const string PLACEMENT_REWARDED = "rewardedVideo";
	public const int REWARD_COINS = 10;

	public static event Action onRewardAdded;

	public static void InitializeAds () {
		if (!Advertisement.isInitialized) {
			Advertisement.Initialize (GAME_ID);
		}
	}

	public static bool isAdsReady () {
		return Advertisement.IsReady (PLACEMENT_REWARDED);
	}

	public static void ShowRewardedAd () {
		Show (AddCoins);
	}

	/// <summary>
	/// Реклама за щит: щит как купленный, без траты монет
	/// </summary>
	public static void ShieldOn () {
		Show (AddShield);
	}

	static void Show ( Action reward ) {
		InitializeAds ();
		if (!isAdsReady ()) {
			return;
		}
		Advertisement.Show (PLACEMENT_REWARDED, new ShowOptions { resultCallback = result => {
			if (result == ShowResult.Finished) {
				reward ();
			}
		} });
	}

	static void AddCoins () {
		Stats.AddCoins (REWARD_COINS);
		if (onRewardAdded != null) {
			onRewardAdded ();
		}
	}

	static void AddShield () {
		if (PlayerControl.instance) {
			Stats.AddCoins (PlayerControl.instance.COST_BUFF_SHIELD);
			PlayerControl.instance.BuffAddShield ();
		}
	}
}
