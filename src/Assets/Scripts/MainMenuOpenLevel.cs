/*
 * Opens the level named by its button text, downloading it into the online folder first when it is
 * only listed on the server. It hands the absolute file path to Stats.openfile and loads the level
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuOpenLevel : MonoBehaviour {

	public bool isNeedToDownload;
    public bool isNet;

    public string FILES_NET;
	public string FILES_LOCAL;

	public Text text;

	public void OpenLvl () {

		StartCoroutine (DloadFile (text.text));
		
	}

	IEnumerator DloadFile ( string lvlname ) {

		string filePath = string.Empty;

        if (isNeedToDownload) {

			filePath = Path.GetFullPath (".");
			filePath += "/" + FILES_NET;

			filePath += "/" + lvlname + ".lvl";

			// Names that resolve outside the online folder, such as ones containing ../, end the
			// coroutine without downloading.
			if (!IsInsideFolder (filePath, Path.GetFullPath (".") + "/" + FILES_NET)) {
				yield break;
			}

			yield return new WaitForSeconds (0.01f);

			string url = "http://levels.example/TBall/Levels/" + lvlname + ".lvl";

			WWW www = new WWW(url);

			yield return www;

			do {
			} while (!www.isDone);

			// A failed request stops here, so no file is written and no scene loads.
			if (www.error != null) {
				yield break;
			}

			File.WriteAllBytes(filePath, www.bytes);

			yield return new WaitForSeconds (0.01f);

            // After saving, the button opens the stored copy on later clicks.
            isNet = true;
			isNeedToDownload = false;

		} else {

            string folder;

            if (isNet) {
                folder = FILES_NET;
            } else {
                folder = FILES_LOCAL;
            }

			filePath = Path.GetFullPath (".");
			filePath += "/" + folder;
			filePath += "/" + lvlname + ".lvl";

		}

		Stats.openfile = filePath;
		Stats.isEditorMode = false;
		SceneManager.LoadScene ("level");

	}

	static bool IsInsideFolder ( string path, string folder ) {
		string full = Path.GetFullPath (path);
		// The trailing separator keeps a sibling folder like online2 from matching the online
		// folder.
		string baseDir = Path.GetFullPath (folder).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		return full.StartsWith (baseDir, System.StringComparison.Ordinal);
	}
}
