// Stand-in for the Unity Ads service (not rebuilt): ready once initialized, and a shown ad is watched to the end at once.
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static bool isInitialized { get; private set; }

		public static void Initialize (string gameId) {
			isInitialized = true;
		}

		public static bool IsReady (string placementId) {
			return isInitialized;
		}

		public static void Show (string placementId, ShowOptions options) {
			// The callback runs at once here; Unity Ads calls it only after the ad closes.
			options.resultCallback (IsReady (placementId) ? ShowResult.Finished : ShowResult.Failed);
		}
	}
}
