/*
 * Drives the main menu through typed commands and checks what they change in PlayerPrefs, UI
 * widgets, audio, frame settings and the current scene. Each test starts from Play.Fresh, so
 * prefs, the sdcard folders and the error list begin empty. Commands then run strictly in order,
 * and each assertion depends on the state the earlier commands left behind. Game.Boot is called
 * again partway through a test to check that saved settings are read back and reapplied on a
 * restart.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests {

	[Fact]
	public void StartLoadsTheMenuWithItsDefaults () {
		Play.Fresh ();
		Assert.Equal ("main", SceneManager.current);
		// A fresh start is expected to open only the first easy level; the level list checks below
		// rely on this.
		Assert.Equal (1, PlayerPrefs.GetInt ("openedlevels_easy"));
		Assert.Equal (1, PlayerPrefs.GetInt ("set_music"));
		Assert.Equal (1f, PlayerPrefs.GetFloat ("volume_music"));
		Assert.True (Directory.Exists ("sdcard/TiledBall/local") && Directory.Exists ("sdcard/TiledBall/online"));
		Assert.True (Play.Get<AudioSource> ("Music").isPlaying);
		// The toggle is expected off while the music plays, and turning it on stops the music (see
		// the next test), so here "on" means muted.
		Assert.False (Play.Get<Toggle> ("ToggleMusic").isOn);
		Assert.Equal (1f, Play.Get<Slider> ("SliderVolume").value);
		Assert.Equal ("0", Play.Text ("TextCoins"));
		Assert.Empty (Engine.errors);
	}

	[Fact]
	public void SettingsAreKeptAndAppliedOnTheNextStart () {
		Play.Fresh ();
		// Each toggle is set before the MainMenu handler runs, because the handler reads the
		// toggle's current value.
		Play.Run ("set ToggleMusic true", "MainMenu SetMusic", "set ToggleSound true", "MainMenu SetSound",
			"set ToggleFps true", "MainMenu SetFPS", "set ToggleVsync true", "MainMenu VsyncSet",
			"set SliderMusic 0.5", "set SliderVolume 0.25");
		Assert.False (Play.Get<AudioSource> ("Music").isPlaying);
		Assert.Equal (0.5f, Play.Get<AudioSource> ("Music").volume);
		// With the fps and vsync toggles both on, the expectation is a cap of 30 frames and a
		// vSyncCount of 2.
		Assert.Equal (30, Application.targetFrameRate);
		Assert.Equal (2, QualitySettings.vSyncCount);

		// Rebooting without Fresh keeps the PlayerPrefs written above, so the widgets and audio
		// must come back from saved values alone.
		Game.Boot ();
		Assert.True (Play.Get<Toggle> ("ToggleMusic").isOn && Play.Get<Toggle> ("ToggleSound").isOn);
		Assert.True (Play.Get<Toggle> ("ToggleFps").isOn && Play.Get<Toggle> ("ToggleVsync").isOn);
		Assert.Equal (0.25f, Play.Get<Slider> ("SliderVolume").value);
		Assert.Equal (0.5f, Play.Get<AudioSource> ("Music").volume);
		Assert.False (Play.Get<AudioSource> ("Music").isPlaying);
		Assert.Equal (30, Application.targetFrameRate);

		// Turning vsync off is expected to restore 60 frames and a vSyncCount of 0. Settings 1 and
		// ResetScaleUI are checked only through their prefs.
		Play.Run ("set ToggleMusic false", "MainMenu SetMusic", "set ToggleVsync false", "MainMenu VsyncSet", "MainMenu Settings 1", "MainMenu ResetScaleUI");
		Assert.True (Play.Get<AudioSource> ("Music").isPlaying);
		Assert.Equal (60, Application.targetFrameRate);
		Assert.Equal (0, QualitySettings.vSyncCount);
		Assert.Equal (1, PlayerPrefs.GetInt ("settings"));
		Assert.Equal (0, PlayerPrefs.GetInt ("UIScaleSet"));

		Play.Run ("MainMenu LoadGame 1", "frames 2");
		Assert.Single (Engine.labels);
	}

	[Fact]
	public void LevelSelectListsOpenedLevelsAndOpensOne () {
		Play.Fresh ();
		// Medium is locked at this point, so clicking it is expected to leave the difficulty at 0
		// (easy).
		Play.Run ("PanelDifficulty SetActive true", "click Easy", "click Medium");
		Assert.Equal (0, Stats.difficulty);
		Assert.True (Play.Get<Button> ("Easy").interactable);
		Assert.False (Play.Get<Button> ("Medium").interactable);
		// A locked difficulty is expected to be dimmed to alpha 0.6. The alpha is read through a
		// Color so the float compares exactly.
		Assert.Equal (new Color (0, 0, 0, 0.6f).a, Play.Get<Image> ("Hard").color.a);
		// One button, because only easy level 1 is open; an unplayed level shows "No time" and 0%.
		Assert.Equal (1, Play.Find ("LevelMenu").transform.childCount);
		Assert.Equal ("No time", Play.Text ("TextTime"));
		Assert.Equal ("0%", Play.Text ("TextProgress"));

		PlayerPrefs.SetInt ("openedlevels_medium", 1);
		// The pref is written directly, and the panel is switched off and on again so that it
		// reads the opened levels afresh before Medium is clicked.
		Play.Run ("PanelDifficulty SetActive false", "PanelDifficulty SetActive true", "click Medium");
		Assert.Equal (1, Stats.difficulty);
		Assert.Equal (1, Play.Find ("LevelMenu").transform.childCount);
		Play.Run ("MainMenu LoadLevelFromButton 1", "frames 2");
		Assert.Equal ("level", SceneManager.current);
		Assert.Equal ("Medium 1", Tiler.instance.levelname);
	}

	[Fact]
	public void SkinsAreBoughtUsedAndLeadToTheDifficulties () {
		Play.Fresh ();
		// Two AddCoinTest calls give 20 coins, which exactly matches the price of skin 1 shown on
		// its button.
		Play.Run ("MainMenu SetSkinPanel true", "PanelSkins AddCoinTest", "PanelSkins AddCoinTest", "click Skin1");
		Assert.Equal ("Bouncer", Play.Text ("TextName"));
		Assert.Equal ("Buy now", Play.Text ("ButtonUse/Text"));
		Assert.Equal ("20", Play.Text ("Skin1/Text"));

		Play.Run ("PanelSkins OnClickUse");
		// Buying spends all 20 coins, stores the chosen skin id and clears the price label.
		Assert.Equal (0, Stats.GetCoins ());
		Assert.True (Stats.isSkinUnlocked (1));
		Assert.Equal (1, PlayerPrefs.GetInt ("skin_id"));
		Assert.Equal ("GO!", Play.Text ("ButtonUse/Text"));
		Assert.Equal ("", Play.Text ("Skin1/Text"));
		Assert.Equal ("skin1", Play.Get<SpriteRenderer> ("PlayerSkin/Sphere").sprite.name);

		// Skin 2 costs more than the 0 coins now left, so the use button reports the shortfall.
		Play.Run ("click Skin2");
		Assert.Equal ("Need more coins", Play.Text ("ButtonUse/Text"));
		Play.Run ("click Skin0");
		Assert.Equal ("Use", Play.Text ("ButtonUse/Text"));
		// Selecting the owned skin 0 sets skin_id back to 0. The coin added next is then removed,
		// so the balance ends at 0 again.
		Play.Run ("PanelSkins OnClickUse", "PanelSkins AddCoinTest", "PanelSkins RemoveCoins");
		Assert.Equal (0, PlayerPrefs.GetInt ("skin_id"));
		Assert.Equal (0, Stats.GetCoins ());
		Assert.Equal ("GO!", Play.Text ("ButtonUse/Text"));

		// Pressing the button while it reads "GO!" is expected to swap the skins panel for the
		// difficulty panel.
		Play.Run ("PanelSkins OnClickUse");
		Assert.True (Play.Shown ("PanelDifficulty"));
		Assert.False (Play.Shown ("PanelSkins"));
		Assert.Empty (Engine.errors);
	}

	[Fact]
	public void AnAdGivesTenCoinsAndAShield () {
		Play.Fresh ();
		// A single AddCoinTest gives 10 coins, short of the 20 needed; the ad then adds 10 more.
		Play.Run ("MainMenu SetSkinPanel true", "PanelSkins AddCoinTest", "click Skin1");
		Assert.Equal ("Need more coins", Play.Text ("ButtonUse/Text"));
		Play.Run ("PanelSkins OnClickShowAds");
		Assert.Equal (20, Stats.GetCoins ());
		Assert.Equal ("20", Play.Text ("PanelSkins/TextCoins"));
		Assert.Equal ("Buy now", Play.Text ("ButtonUse/Text"));

		Play.Run ("MainMenu LoadGame 1", "frames 2", "UIControl ShieldUpd");
		Assert.Equal (20, Stats.GetCoins ());
		Assert.True (Play.Shown ("_buffShieldDonate"));
		// A second ad during play raises the total from 20 to 30, and the game then asks a
		// question that is answered No.
		Play.Run ("UIControl BuffShieldOn", "click Ads");
		Assert.Equal ("You have: 30", Play.Text ("TextCoinsNow"));
		Assert.True (Play.Shown ("QuestionPanel/Yes"));
		Play.Run ("click No");
		// The first lethal touch is expected to be absorbed by the shield, leaving deaths at 0;
		// the same touch again counts as a death.
		Play.Run ("touch block_2|1 block_3|3");
		Assert.Equal (0, Play.Ball.deaths);
		Play.Run ("touch block_2|1 block_3|3");
		Assert.Equal (1, Play.Ball.deaths);
	}

	[Fact]
	public void LinksOpenTheirAddressAndExitQuits () {
		Play.Fresh ();
		// Play.Out captures console output, where each opened link is printed with an "open url:"
		// prefix.
		string printed = Play.Out ("MainMenu OpenWebpage https://example.org/tiledball", "TryOtherGames TryOther", "TryOtherGames OpenSite");
		Assert.Contains ("open url: https://example.org/tiledball", printed);
		Assert.Contains ("open url: https://play.google.com/store/apps/developer?id=BelveLin", printed);
		Assert.Contains ("open url: https://belvelin.com", printed);

		// Some frames pass before rating, and more frames pass afterwards before the thank-you
		// text is expected to appear.
		Play.Run ("MainMenu LoadGame 1", "frames 75");
		Assert.Contains ("open url: https://play.google.com/store/apps/details?id=com.belvelin.fluffball", Play.Out ("UIControl OnClickRateUs"));
		Play.Run ("frames 50");
		Assert.Equal ("Thank you!", Play.Text ("PanelInfo/Text"));

		SceneManager.LoadScene ("complete");
		// The complete scene needs one frame to start before LoadLvl, and then a few frames to
		// reach the main scene.
		Play.Run ("frames 1", "Complete LoadLvl", "frames 3");
		Assert.Equal ("main", SceneManager.current);
		Play.Run ("MainMenu ExitApp");
		Assert.True (Engine.quit);
	}

	[Fact]
	public void MenuDummyBallRunsFromTheTriggers () {
		Play.Fresh ();
		Rigidbody2D dummy = Play.Get<Rigidbody2D> ("PlayerDummy");
		float vx = dummy.velocity.x;
		// The left trigger is expected to push the dummy rightward and the right trigger leftward,
		// each compared with the velocity before the touch.
		Play.Run ("touch TriggerLeft PlayerDummy");
		Assert.True (dummy.velocity.x > vx);
		vx = dummy.velocity.x;
		Play.Run ("touch TriggerRight PlayerDummy");
		Assert.True (dummy.velocity.x < vx);
	}
}
