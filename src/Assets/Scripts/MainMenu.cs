/*
 * Drives the main menu: it applies and saves sound, music, frame-rate, quality, skin and volume
 * preferences, builds the level-select grid for a difficulty, and lists level files. The level
 * list is rebuilt from two local folders and then from a remote index page, with a
 * MainMenuOpenLevel on each button telling it where its file lives. Starting a game, the editor or
 * a numbered level passes the choice through static Stats fields before loading the level scene.
 * Awake keeps the newest menu as the static instance and creates the level folders before Start
 * reads the stored settings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour {

	public static MainMenu instance; 

	public Toggle tSound;
	public Toggle tMusic;
	public Toggle tFps;
	public Toggle tVsync;
	public Toggle helpToggle;
	public Toggle tColorCorrection;

	public BGScrollMenu bg1;
	public BGScrollMenu bg2;

	public AudioSource mus;
	public AudioSource snd;

	public string FILES_PATH;

	/// <summary>
	/// Folders for levels made locally and for levels fetched from the server, both built under
	/// FILES_PATH in Awake.
	/// </summary>
	string FILES_LOCAL;
	string FILES_NET;
	string FILES_PACK;

	public RectTransform panelOpen;
	public RectTransform panelExit;
	public RectTransform panelLevelMenu;
	public RectTransform buttonPrefab;
	public RectTransform buttonLevelMenuPrefab;
	public Text debug;
	public RectTransform[] offEditOnly;
	public RectTransform[] offIfWSA;
	public bool isEditOnly;

	public int max_lvls_easy;
	public int max_lvls_medium;
	public int max_lvls_hard;

	public Slider volume;
	public Slider volume_music;

	public AudioClip sndJump;

	public PlayerControl playerSkin;

	public GameObject panelSkins;
	public GameObject panelLoading;

	public Text textCoins;

	public Color colorProgressNormal;
	public Color colorProgressFull;

	public RectTransform panelInfo;
	Coroutine hideInfo;

	public void UpdCoins ( ) {
		textCoins.text = Stats.GetCoins ().ToString ();
	}

	public void SetSkinPanel ( bool b ) {
		panelSkins.SetActive (b);
		UpdCoins ();
	}

	void Awake () {

		// A newer menu replaces an older one and destroys the older one's game object.
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			if (instance) {
				Destroy (instance.gameObject);
			}
			instance = this;
		}

		// Stats.isNoLoading is static, so the loading panel shows only on the first menu load of a
		// session and is hidden on later returns.
		if (Stats.isNoLoading) {
			panelLoading.gameObject.SetActive (false);
		} else {
			Stats.isNoLoading = true;
		}

		// The prefix is added to the inspector value, so a value of Levels becomes sdcard/Levels
		// with online and local folders below it.
		FILES_PATH = "sdcard/" + FILES_PATH;

		FILES_NET = FILES_PATH + "/online";
		FILES_LOCAL = FILES_PATH + "/local";

		if (!Directory.Exists (FILES_PATH)) {
			Directory.CreateDirectory (FILES_PATH);
		}

		if (!Directory.Exists (FILES_LOCAL)) {
			Directory.CreateDirectory (FILES_LOCAL);
		}

		if (!Directory.Exists (FILES_NET)) {
			Directory.CreateDirectory (FILES_NET);
		}
	}

    // Use this for initialization
    void Start () {

		// Easy always has at least one level open, so a new save can start level 1.
		if (PlayerPrefsPlus.GetInt ("openedlevels_easy") == 0 || !PlayerPrefsPlus.HasKey("openedlevels_easy")) {
			PlayerPrefsPlus.SetInt ("openedlevels_easy", 1);
		}

		if (!PlayerPrefsPlus.HasKey ("openedlevels_medium")) {
			PlayerPrefsPlus.SetInt ("openedlevels_medium", 0);
		}

		if (!PlayerPrefsPlus.HasKey ("openedlevels_hard")) {
			PlayerPrefsPlus.SetInt ("openedlevels_hard", 0);
		}

		if (!PlayerPrefsPlus.HasKey ("set_music")) {
			PlayerPrefsPlus.SetBool ("set_music", true);
		}

		if (!PlayerPrefsPlus.HasKey ("volume")) {
			PlayerPrefsPlus.SetFloat ("volume", 1);
		}

		if (!PlayerPrefsPlus.HasKey ("volume_music")) {
			PlayerPrefsPlus.SetFloat ("volume_music", 1);
		}

		if (!PlayerPrefsPlus.HasKey("ChromaticAbberation")) {
			PlayerPrefsPlus.SetBool ("ChromaticAbberation", false);
		}

		// Quality setting 2 pairs with 30 fps and vSyncCount 2; any other value runs at 60 fps
		// without vsync.
		if (PlayerPrefsPlus.GetInt ("settings") == 2) {
			Application.targetFrameRate = 30;
			QualitySettings.vSyncCount = 2;
		} else {
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
		}

		volume.value = PlayerPrefsPlus.GetFloat ("volume");
		volume_music.value = PlayerPrefsPlus.GetFloat ("volume_music");

        // The same stored number is also applied as the quality level.
        QualitySettings.SetQualityLevel(PlayerPrefsPlus.GetInt("settings"));

		Stats.set_sound = PlayerPrefsPlus.GetBool ("set_sound");

		// The sound toggle mirrors set_sound directly, while the music toggle shows the inverse of
		// set_music.
		tSound.isOn = Stats.set_sound;

		Stats.set_music = PlayerPrefsPlus.GetBool ("set_music");
		tMusic.isOn = !Stats.set_music;

		tFps.isOn = PlayerPrefsPlus.GetBool ("set_fps");

		tVsync.isOn = PlayerPrefsPlus.GetInt("settings") == 2;

		if (!Stats.set_music) {
			mus.Stop ();
		} else {
			mus.Play ();
		}

		// Resetting openfile to "_" and nextLevel to 0 clears any level choice left from an
		// earlier visit.
		Stats.openfile = "_";
		Stats.nextLevel = 0;
		UpdCoins ();

		if (isEditOnly) {
			for (int i = 0; i < offEditOnly.Length; i++) {
				offEditOnly [i].gameObject.SetActive (false);
			}
		}

	}

	public void FullscreenButton () {
		
	}

	public void ExitApp () {
		Application.Quit ();
	}

    /// <summary>
    /// Stores the level actually applied by QualitySettings rather than i.
    /// </summary>
    public void Settings(int i)
    {
        QualitySettings.SetQualityLevel(i, true);
        PlayerPrefsPlus.SetInt("settings", QualitySettings.GetQualityLevel());
    }

	public void LoadGame (int lvl) {
		Stats.openfile = "_";
		Stats.nextLevel = lvl;
		Stats.isEditorMode = false;
		SceneManager.LoadScene ("level");
	}

	public void LoadEditor () {
		Stats.openfile = "_";
		Stats.isEditorMode = true;
		SceneManager.LoadScene ("level");
	}

	public void SetSound () {
		Stats.set_sound = tSound.isOn;
		PlayerPrefsPlus.SetBool ("set_sound", Stats.set_sound);
	}

	public void SetMusic () {
		// The music toggle is inverted: turning it on stores set_music false and stops the music.
		Stats.set_music = !tMusic.isOn;
		PlayerPrefsPlus.SetBool ("set_music", Stats.set_music);
		if (!Stats.set_music) {
			mus.Stop ();
		} else {
			mus.Play ();
		}
	}

	public void SetFPS () {
		PlayerPrefsPlus.SetBool ("set_fps", tFps.isOn);
	}

	public void SetSkin ( int i ) {
		PlayerPrefsPlus.SetInt ("skin_id", i);
		playerSkin.UpdSkin ();

		Transform t = playerSkin.transform.Find ("Sphere");

		// Clears everything under the preview's Sphere child after the skin is updated.
		for (int z = 0; z < t.childCount; z++) {
			Destroy (t.GetChild (z).gameObject);
		}
	}

	public void VsyncSet () {
		// The toggle stores 2 or 1 in settings, which Start also uses as the quality level next
		// time.
		int q = tVsync.isOn ? 2 : 1;
		PlayerPrefsPlus.SetInt ("settings", q);

		if (q == 2) {
			Application.targetFrameRate = 30;
			QualitySettings.vSyncCount = 2;
		} else {
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
		}
	}

	public void UpdateOpenMenu () {
		StartCoroutine (DownloadFileList ());
	}

	public void ResetScaleUI ( ) {
		PlayerPrefsPlus.SetFloat ("UIScale", 0);
		PlayerPrefsPlus.SetBool ("UIScaleSet", false);
	}

	/// <summary>
	/// Clears the open panel, adds a button for every .lvl file in the local and online folders,
	/// then fetches the remote index and adds buttons for listed levels not already saved. Short
	/// waits between steps spread the work over frames.
	/// </summary>
	IEnumerator DownloadFileList() {

		yield return new WaitForSeconds (0.01f);

		int childsfiles = panelOpen.childCount;
		for (int i = childsfiles - 1; i >= 0; i--) {
			DestroyImmediate (panelOpen.GetChild (i).gameObject);
		}

		DirectoryInfo di = new DirectoryInfo (FILES_LOCAL);
		FileInfo[] fls = di.GetFiles ("*.lvl", SearchOption.TopDirectoryOnly);

		if (fls.Length > 0) {
			for (int i = 0; i < fls.Length; i++) {
				RectTransform rect = Instantiate (buttonPrefab);
				rect.parent = panelOpen;
				rect.localScale = Vector3.one;
				string lvlname = string.Empty;
				// Drops the four-character .lvl extension: cave.lvl, eight characters, gives cave.
				for (int j = 0; j < fls [i].Name.ToCharArray ().Length - 4; j++) {
					lvlname += fls [i].Name.ToCharArray () [j];
				}
				rect.Find ("ButtonFileName").Find ("Text").GetComponent<Text> ().text = lvlname;
				MainMenuOpenLevel mmol = rect.Find ("ButtonFileName").GetComponent<MainMenuOpenLevel> ();
				mmol.FILES_LOCAL = FILES_LOCAL;
				mmol.FILES_NET = FILES_NET;
				mmol.isNeedToDownload = false;
				mmol.isNet = false;
			}
		}

		di = new DirectoryInfo (FILES_NET);
		fls = di.GetFiles ("*.lvl", SearchOption.TopDirectoryOnly);

		if (fls.Length > 0) {
			for (int i = 0; i < fls.Length; i++) {
				RectTransform rect = Instantiate (buttonPrefab);
				rect.parent = panelOpen;
				rect.localScale = Vector3.one;
				string lvlname = string.Empty;
				for (int j = 0; j < fls [i].Name.ToCharArray ().Length - 4; j++) {
					lvlname += fls [i].Name.ToCharArray () [j];
				}
				rect.Find ("ButtonFileName").Find ("Text").GetComponent<Text> ().text = lvlname;
				MainMenuOpenLevel mmol = rect.Find ("ButtonFileName").GetComponent<MainMenuOpenLevel> ();
				mmol.FILES_LOCAL = FILES_LOCAL;
				mmol.FILES_NET = FILES_NET;
				mmol.isNeedToDownload = false;
				mmol.isNet = true;
			}
		}

		yield return new WaitForSeconds (0.01f);

		yield return new WaitForSeconds (0.1f);

		// Captures the text between the closing "> " and ".lvl</a>" of each anchor as the level
		// name.
		Regex regex = new Regex("<a href=\".*\"> (?<name>.*).lvl</a>");
		WWW www = new WWW("http://levels.example/TBall/Levels/");

			yield return www;

		string result = www.text;
		
		MatchCollection matches = regex.Matches(result);

		// An empty match set only logs and leaves the panel with the folder entries.
		if (matches.Count == 0) {
			print ("parse failed.");
			yield return new WaitForSeconds (0.01f);
		}

		foreach (Match match in matches) {
			yield return new WaitForSeconds (0.01f);
			if (match.Success) {
				// Names already present in the online folder are skipped because the earlier loop
				// listed them.
				if (!File.Exists(Path.GetFullPath(".") + "/" + FILES_NET + "/" + match.Groups["name"] + ".lvl")) {
					RectTransform rect = Instantiate(buttonPrefab);
					rect.parent = panelOpen;
					rect.localScale = Vector3.one;
					rect.Find("ButtonFileName").Find("Text").GetComponent<Text>().text = match.Groups["name"].ToString();
					MainMenuOpenLevel mmol = rect.Find ("ButtonFileName").GetComponent<MainMenuOpenLevel> ();
					mmol.FILES_LOCAL = FILES_LOCAL;
					mmol.FILES_NET = FILES_NET;
					// isNeedToDownload tells the button to fetch the file before opening it.
					mmol.isNeedToDownload = true;
					mmol.isNet = true;
				}
			}
		}

	}

	/// <summary>
	/// Rebuilds the level grid for difficulty 0, 1 or 2; any other value shows no buttons.
	/// </summary>
	public void OpenLevelMenu ( int difficulty ) {
		
		int childsfiles = panelLevelMenu.childCount;
		for (int i = childsfiles - 1; i >= 0; i--) {
			DestroyImmediate (panelLevelMenu.GetChild (i).gameObject);
		}

		Stats.difficulty = difficulty;

		int levelset;
		int maxlvls;

		switch (difficulty) {
		case 0:
			levelset = PlayerPrefsPlus.GetInt ("openedlevels_easy");
			maxlvls = max_lvls_easy;
			break;
		case 1:
			levelset = PlayerPrefsPlus.GetInt ("openedlevels_medium");
			maxlvls = max_lvls_medium;
			break;
		case 2:
			levelset = PlayerPrefsPlus.GetInt ("openedlevels_hard");
			maxlvls = max_lvls_hard;
			break;
		default:
			levelset = 0;
			maxlvls = 0;
			break;
		}

		int progress = 0;

		// Buttons run from 1 to the unlocked count, capped by the level count: 5 unlocked of 3
		// gives buttons 1 to 3.
		for (int i = 1; i <= levelset; i++) {
			if (i <= maxlvls) {
				RectTransform r = Instantiate (buttonLevelMenuPrefab);
				r.Find ("Text").GetComponent<Text> ().text = i.ToString ();
				r.SetParent (panelLevelMenu);
				r.localScale = Vector3.one;
				// Progress is a percentage stored under keys like 1.4 for medium level 4,
				// defaulting to 0; 75 fills the bar to 0.75.
				progress = PlayerPrefsPlus.GetInt (difficulty.ToString () + "." + i.ToString (), 0);
				Image im = r.Find ("ImageProgress").GetComponent<Image> ();
				im.fillAmount = progress / 100f;
				if (progress >= 100) {
					im.color = colorProgressFull;
				} else {
					im.color = colorProgressNormal;
				}
				Text t = im.transform.Find ("TextProgress").GetComponent<Text> ();
				t.text = progress.ToString () + "%";
				t = r.Find ("TextTime").GetComponent<Text> ();
				float time = Stats.GetTimeStats (difficulty, i);
				if (time > 0) {
					// Only positive times are shown; 9.5 appears as 9.5s.
					t.text = time.ToString ("#.##") + "s";
				} else {
					t.text = "No time";
				}
			}
		}

	}

	public void LoadLevelFromButton ( int l ) {

		Stats.openfile = "_";
		Stats.nextLevel = l;
		Stats.isEditorMode = false;
		SceneManager.LoadScene ("level");

	}

	public void SetDifficulty ( int d ) {

		Stats.difficulty = d;

	}

	void OnApplicationQuit () {
		
		// Deletes the temporary files backup0 through backup55, 56 names in all, when the app
		// quits.
		for (int i = 0; i <= 55; i++) {
			if (File.Exists (Application.temporaryCachePath + "/backup" + i.ToString ())) {
				File.Delete (Application.temporaryCachePath + "/backup" + i.ToString ());
			}
		}

	}

	public void OpenWebpage (  string webpage ) {

		Application.OpenURL (webpage);

	}

	public void ChangeVolume ( bool isMusic ) {
		if (isMusic) {
			PlayerPrefsPlus.SetFloat ("volume_music", volume_music.value);
			mus.volume = volume_music.value;
		} else {
			PlayerPrefsPlus.SetFloat ("volume", volume.value);
			snd.volume = volume.value;
			snd.clip = sndJump;
			// The jump sample previews the new volume only after the first second of play time.
			if (Time.time > 1) {
				snd.Play ();
			}
		}
	}

	public void ShowInfo ( string text, float time, Color color, Color bg_color ) {

		// Text colour channels are halved while alpha is kept.
		color.r *= 0.5f;
		color.g *= 0.5f;
		color.b *= 0.5f;

		Text t = panelInfo.Find ("Text").GetComponent<Text>();

		t.text = text;

		t.color = color;

		// Stopping the previous hide coroutine lets each new message stay for its own full time.
		if (hideInfo != null)
			StopCoroutine (hideInfo);
		hideInfo = StartCoroutine (HidePanelInfo (time));

		panelInfo.gameObject.SetActive (true);

	}

	IEnumerator HidePanelInfo ( float time ) {

		yield return new WaitForSeconds (time);

		panelInfo.gameObject.SetActive (false);

	}
}
