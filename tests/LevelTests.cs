/*
 * Plays built-in levels through Play.Level, whose first argument picks the difficulty and whose
 * second picks the level number. It checks the HUD, level parsing, ball movement, tile effects,
 * deaths, buffs, progression and settings. Contacts are simulated with touch, stay and leave
 * commands that name two objects, and time passes through frames steps. Coins are added through
 * Stats so that purchase paths run, and PlayerPrefs and Stats values are read back to check what a
 * level stores.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests {

	[Fact]
	public void ALevelIsBuiltWithItsHudAndTheCameraFollowsTheBall () {
		Play.Level (0, 1);
		Assert.Equal ("0/1", Play.Text ("TextKeys"));
		Assert.Equal ("0/2", Play.Text ("OnlyGame/TextCoins"));
		Assert.Equal ("Easy 1", Play.Text ("PanelInfo/Text"));
		Assert.Equal ("Player", Play.Find ("block_2|1").tag);
		Play.Ball.transform.position = new Vector3 (3, -1, 0);
		Play.Run ("frames 1");
		Assert.Equal (new Vector2 (3, -1), (Vector2)Camera.main.transform.position);
		Assert.Empty (Engine.errors);
	}

	[Fact]
	public void LevelTextIsParsedIntoTilesRotationsActivityLinksAndBackground () {
		Play.Level (1, 1);
		Assert.Equal ("5", Tiler.instance.inpy.text);
		Assert.Equal ("9", Tiler.instance.inpx.text);
		Assert.Equal (90f, Play.Find ("block_3|6").transform.localEulerAngles.z);
		Assert.True (Play.Get<Animator> ("block_1|2").GetBool ("on"));
		Assert.False (Play.Get<Animator> ("block_3|6").GetBool ("on"));
		Assert.Same (Play.Get<Animator> ("block_3|6"), Play.Get<ButtonGame> ("block_2|2").anim);
		Assert.Equal (2, Tiler.instance.uic.bg_id);
		Assert.Equal ("bg2_tex00_sky", Play.Get<Renderer> ("Background0").material.name);
		Assert.Null (GameObject.Find ("block_1|1"));
	}

	[Fact]
	public void TheBallRollsAndJumpsOnlyFromTheGroundOrWithDoubleJump () {
		Play.Level (0, 1);
		Play.Run ("UIControl InputRight true", "UIControl InputRight false");
		Assert.True (Play.Body.velocity.x > 0 && Play.Body.angularVelocity < 0);

		Play.Run ("UIControl InputJump true", "UIControl InputJump false");
		Assert.Equal (0f, Play.Body.velocity.y);
		Play.Run ("touch block_2|1/GroundChecker block_3|1", "stay block_2|1/GroundChecker block_2|2", "UIControl InputJump true", "UIControl InputJump false");
		Assert.Equal (6f, Play.Body.velocity.y, 3);

		// With velocity zeroed, another jump without a new contact leaves y at 0.
		Play.Body.velocity = Vector2.zero;
		Play.Run ("UIControl InputJump true", "UIControl InputJump false");
		Assert.Equal (0f, Play.Body.velocity.y);

		// Buying the double jump with 100 coins allows one more jump in the air. Its cost comes
		// off the coins and the buff marker shows, and a further jump does nothing.
		Stats.AddCoins (100);
		Play.Run ("UIControl BuffDoubleJumpOn", "frames 1", "click Yes", "UIControl InputJump true", "UIControl InputJump false");
		Assert.Equal (6f, Play.Body.velocity.y, 3);
		Assert.Equal (100 - Play.Ball.COST_BUFF_DOUBLEJUMP, Stats.GetCoins ());
		Assert.True (Play.Shown ("_buffJumpDonate"));
		Play.Body.velocity = Vector2.zero;
		Play.Run ("UIControl InputJump true", "UIControl InputJump false");
		Assert.Equal (0f, Play.Body.velocity.y);
	}

	[Fact]
	public void KeysOpenThePortalThatEndsTheLevelAndSavesStats () {
		Play.Level (0, 1);
		Play.Run ("touch block_2|1 block_2|6");
		Assert.False (Play.Shown ("PanelEnd"));
		Play.Run ("touch block_2|1 block_2|2", "touch block_2|1 block_2|4", "touch block_2|1 block_2|4");
		Assert.Equal ("1/1", Play.Text ("TextKeys"));
		Assert.Equal ("1/2", Play.Text ("OnlyGame/TextCoins"));
		Assert.Equal (1, Stats.GetCoins ());
		Assert.True (Play.Get<Animator> ("block_2|6").GetBool ("on"));
		Play.Run ("frames 60");
		Assert.Null (GameObject.Find ("block_2|4"));

		// Entering the open portal shows the end panel. Coin stats of 50 follow from 1 of 2 coins,
		// and easy levels open up to 2.
		Play.Run ("frames 10", "touch block_2|1 block_2|6");
		Assert.True (Play.Shown ("PanelEnd"));
		Assert.Equal ("1", Play.Text ("PanelEnd/TextCoins"));
		Assert.Equal ("0", Play.Text ("TextDeaths"));
		Assert.Equal (":|", Play.Text ("Face"));
		Assert.Equal (50, Stats.GetCoinsStats (0, 1));
		Assert.True (Stats.GetTimeStats (0, 1) > 1.4f);
		Assert.Equal (2, PlayerPrefs.GetInt ("openedlevels_easy"));

		// Back in the level menu, progress shows that same 50 percent.
		Play.Run ("UIControl ExitApp", "frames 1", "MainMenu OpenLevelMenu 0");
		Assert.Equal (2, Play.Find ("LevelMenu").transform.childCount);
		Assert.Equal ("50%", Play.Text ("TextProgress"));
		Assert.EndsWith ("s", Play.Text ("TextTime"));
		Assert.Empty (Engine.errors);
	}

	[Fact]
	public void NextLevelGoesThroughTheDifficultiesToComplete () {
		Play.Level (0, 2);
		Play.Run ("touch block_2|1 block_2|6", "touch block_2|1 block_3|6");
		Assert.Equal (1, PlayerPrefs.GetInt ("openedlevels_medium"));
		Play.Run ("click ButtonNext", "frames 1");
		Assert.Equal ("Medium 1", Tiler.instance.levelname);
		Assert.False (Play.Shown ("PanelEnd"));
		Play.Run ("touch block_2|1 block_2|6", "touch block_2|1 block_2|7");
		Assert.Equal (1, PlayerPrefs.GetInt ("openedlevels_hard"));
		Play.Run ("UIControl NextLevel", "frames 1");
		Assert.Equal ("Hard 1", Tiler.instance.levelname);
		Assert.Equal ("level", SceneManager.current);
		Play.Run ("UIControl NextLevel");
		Assert.Equal ("complete", SceneManager.current);

		Play.Run ("Complete LoadLvl", "frames 2", "MainMenu LoadEditor", "UIControl NextLevel");
		Assert.Equal ("main", SceneManager.current);
	}

	[Fact]
	public void TilesPushTurnSwitchAndTeleport () {
		Play.Level (0, 2);
		Play.Run ("touch block_2|1 block_3|4");
		Assert.Equal (new Vector2 (0, 10), Play.Body.velocity);

		Play.Body.velocity = Vector2.zero;
		Play.Run ("touch block_2|1 block_2|2");
		Assert.Equal (new Vector2 (4, -2), (Vector2)Play.Ball.transform.position);
		Assert.Equal (new Vector2 (0, 4), Play.Body.velocity);
		Assert.Equal (new Vector2 (9.81f, 0), Physics2D.gravity);

		// In Medium 1 the fan at 3|6 starts off and does not push. The switch at 2|2 turns it on
		// and goes green, and within four frames the ball moves straight up.
		Play.Level (1, 1);
		Play.Body.velocity = Vector2.zero;
		Play.Run ("touch block_3|6/Fan block_2|1", "frames 5");
		Assert.Equal (Vector2.zero, Play.Body.velocity);
		Play.Run ("touch block_2|2 block_2|1");
		Assert.True (Play.Get<Animator> ("block_3|6").GetBool ("on"));
		Assert.Equal (new Color (0, 1, 0), Play.Get<SpriteRenderer> ("block_2|2").color);
		Play.Run ("frames 4");
		Assert.True (Play.Body.velocity.y > 0 && Play.Body.velocity.x == 0);

		// The saw at 1|4 and the rotator at 1|2 turn only while their animator's on flag is set.
		float saw = Play.Find ("block_1|4").transform.eulerAngles.z, rotator = Play.Find ("block_1|2").transform.eulerAngles.z;
		Play.Run ("frames 5");
		Assert.NotEqual (saw, Play.Find ("block_1|4").transform.eulerAngles.z);
		Assert.NotEqual (rotator, Play.Find ("block_1|2").transform.eulerAngles.z);
		Play.Get<Animator> ("block_1|4").SetBool ("on", false);
		Play.Get<Animator> ("block_1|2").SetBool ("on", false);
		saw = Play.Find ("block_1|4").transform.eulerAngles.z;
		rotator = Play.Find ("block_1|2").transform.eulerAngles.z;
		Play.Run ("frames 5");
		Assert.Equal (saw, Play.Find ("block_1|4").transform.eulerAngles.z);
		Assert.Equal (rotator, Play.Find ("block_1|2").transform.eulerAngles.z);

		// A coin effect is spawned on pickup and removed within 30 frames.
		Play.Run ("touch block_2|1 block_2|5");
		Assert.NotNull (GameObject.Find ("CoinEffect(Clone)"));
		Play.Run ("frames 30");
		Assert.Null (GameObject.Find ("CoinEffect(Clone)"));

		// Builds a small level in the editor: an activated fan at 1|1, a block at 1|2 and a Player
		// at 3|4. After the fan contact ends, the block keeps the velocity it had, so the fan no
		// longer pushes it.
		Play.Fresh ();
		Play.Run ("MainMenu LoadEditor", "frames 2", "BoxButton(Clone) BoxSet 8", "mouse 1 -1 down", "mouse 1 -1 up", "mouse 1 -1 down", "frames 25", "mouse 1 -1 up", "Tiler Interact true",
			"BoxButton(Clone) BoxSet 13", "mouse 2 -1 down", "mouse 2 -1 up", "BoxButton(Clone) BoxSet 2", "mouse 4 -3 down", "mouse 4 -3 up", "Tiler ChangeMode", "frames 1",
			"touch block_1|1/Fan block_1|2", "frames 2", "leave block_1|1/Fan block_1|2");
		Vector2 pushed = Play.Get<Rigidbody2D> ("block_1|2").velocity;
		Play.Run ("frames 5");
		Assert.Equal (pushed, Play.Get<Rigidbody2D> ("block_1|2").velocity);

		// In Hard 1, touching 1|2 moves that block to layer 13 within 40 frames and back to layer
		// 9 within 100 more.
		Play.Level (2, 1);
		Play.Run ("touch block_2|1 block_1|2", "frames 40");
		Assert.Equal (13, Play.Find ("block_1|2").layer);
		Play.Run ("frames 100");
		Assert.Equal (9, Play.Find ("block_1|2").layer);
		Assert.Empty (Engine.errors);
	}

	[Fact]
	public void DeathRebuildsTheLevelUnlessShieldOrSaveAndBuffsAreBought () {
		// Touching 3|3 kills the ball: deaths become 1 and it returns to (1, -2), the start at
		// 2|1. The level is rebuilt, so coins reset to 0/2 and 2|2 exists again.
		Play.Level (0, 1);
		Play.Run ("touch block_2|1 block_2|2", "UIControl InputRight true");
		Play.Ball.transform.position = new Vector3 (5, -2, 0);
		Play.Run ("touch block_2|1 block_3|3", "frames 1");
		Assert.Equal (1, Play.Ball.deaths);
		Assert.Equal (new Vector2 (1, -2), (Vector2)Play.Ball.transform.position);
		Assert.Equal ("0/2", Play.Text ("OnlyGame/TextCoins"));
		Assert.NotNull (GameObject.Find ("block_2|2"));

		// Without enough coins, the shield offer hides Yes and shows Ads.
		Play.Run ("UIControl BuffShieldOn", "frames 1");
		Assert.False (Play.Shown ("Yes"));
		Assert.True (Play.Shown ("Ads"));
		Play.Run ("click No");
		Stats.AddCoins (200);
		int coins = Stats.GetCoins ();
		// A bought shield absorbs the next hit at 3|3 and costs COST_BUFF_SHIELD, but Suicide
		// still counts a death.
		Play.Run ("UIControl BuffShieldOn", "frames 1", "click Yes", "touch block_2|1 block_3|3");
		Assert.Equal (coins - Play.Ball.COST_BUFF_SHIELD, Stats.GetCoins ());
		Assert.Equal (1, Play.Ball.deaths);
		Play.Run ("UIControl BuffShieldOn", "frames 1", "click Yes", "Tiler Suicide");
		Assert.Equal (2, Play.Ball.deaths);

		// With the save-death buff, the coin from 2|2 survives: after two hits, deaths rise by one
		// and coins still read 1/2.
		Play.Run ("UIControl BuffAddSaveDeath", "frames 1", "click Yes", "touch block_2|1 block_2|2", "touch block_2|1 block_3|3", "touch block_2|1 block_3|3");
		Assert.Equal (3, Play.Ball.deaths);
		Assert.Equal ("1/2", Play.Text ("OnlyGame/TextCoins"));
		Assert.True (Play.Shown ("_buffShieldDonate"));

		coins = Stats.GetCoins ();
		// Skipping costs GetSkipLevelCost, opens the next level and stores time -1 with the text
		// Skipped.
		Play.Run ("UIControl SkipLevel", "frames 1", "click Yes");
		Assert.Equal ("Skipped", Play.Text ("PanelEnd/TextTime"));
		Assert.Equal (coins - Stats.GetSkipLevelCost (), Stats.GetCoins ());
		Assert.Equal (2, PlayerPrefs.GetInt ("openedlevels_easy"));
		Assert.Equal (-1f, Stats.GetTimeStats (0, 1));
		Assert.Empty (Engine.errors);
	}

	[Fact]
	public void PauseScaleHelpAndBackground () {
		Play.Level (0, 1);
		Play.Run ("press Pause");
		Assert.False (Play.Shown ("OnlyGame"));
		Assert.True (Play.Shown ("ExitDialog"));
		Play.Run ("press Pause");
		Assert.True (Play.Shown ("OnlyGame"));
		Assert.False (Play.Shown ("ExitDialog"));

		Play.Run ("UIControl setTimeRunning false");
		Assert.Equal (0f, Time.timeScale);
		Play.Run ("UIControl setTimeRunning true", "set ScaleBar 0.5", "UIControl scaleFactorr", "UIControl SetHelpNoShow true", "UIControl SetBackgroundStep true");
		Assert.Equal (1, Tiler.instance.uic.bg_id);
		Assert.Equal ("bg1_tex00_sky", Play.Get<Renderer> ("Background0").material.name);

		Play.Run ("UIControl ExitApp", "frames 1", "MainMenu LoadGame 1", "frames 2");
		Assert.Equal (1.45f, Play.Get<CanvasScaler> ("UIControl").scaleFactor, 3);
		Assert.False (Play.Shown ("ScaleBar"));
		Assert.True (PlayerPrefsPlus.GetBool ("noHelp"));
	}
}
