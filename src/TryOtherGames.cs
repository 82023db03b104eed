/*
 * Button handlers that open the configured store page or web site through Application.OpenURL.
 */
using UnityEngine;

public class TryOtherGames : MonoBehaviour {

	public string WEB_GOOGLEPLAY = "https://play.google.com/store/apps/developer?id=BelveLin",
	WEB_IPHONE = "", WEB_WINDOWS = "", WEB_SITE = "https://belvelin.com";
	
	public void TryOther() {
		Application.OpenURL(WEB_GOOGLEPLAY);
	}

	public void OpenSite() {
		Application.OpenURL(WEB_SITE);
	}
}
