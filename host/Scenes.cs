// Start program: builds in code the objects that each scene's scripts find, look up and read, wired as a scene file
// would wire them (no scene files; art and sounds are blank placeholders with a name only).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {

	/// <summary>
	/// Hidden root for the current scene's templates; NewPrefabs must set it before Tile, Palette
	/// or the button templates parent under it. Being inactive, its children are inactive in
	/// hierarchy, so Physics2D.Raycast and Camera.main pass over them.
	/// </summary>
	static Transform prefabs;

	/// <summary>
	/// Components are added in the order given, and a null parent leaves the object at the root;
	/// worldPositionStays false keeps its local position, rotation and scale unchanged under the
	/// parent.
	/// </summary>
	static GameObject Make (string name, Transform parent, params Type[] types) {
		GameObject g = new GameObject (name, types);
		if (parent) {
			g.transform.SetParent (parent, false);
		}
		return g;
	}

	static GameObject UI (string name, Transform parent, params Type[] types) {
		// RectTransform goes first so the transform is a RectTransform, which the (RectTransform)
		// casts on .transform below depend on.
		return Make (name, parent, types.Prepend (typeof (RectTransform)).ToArray ());
	}

	static GameObject Hidden (GameObject g) {
		// Returns the same object, so a call can wrap Make or UI inline.
		g.SetActive (false);
		return g;
	}

	static Text Label (string name, Transform parent, string text = "") {
		Text t = UI (name, parent, typeof (Text)).GetComponent<Text> ();
		t.text = text;
		return t;
	}

	static T Named<T> (string name) where T : UnityEngine.Object, new () {
		// A blank asset with only its name set, so sprites, clips and materials differ by name
		// alone.
		T o = new T ();
		o.name = name;
		return o;
	}

	static AudioClip[] Clips (string name, int count) {
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) {
			// The index is appended: Clips ("skin", 3) gives skin0, skin1 and skin2.
			clips [i] = Named<AudioClip> (name + i);
		}
		return clips;
	}

	/// <summary>A private [SerializeField], set as the scene file sets it.</summary>
	static void Wire (object target, string field, object value) {
		// Finds an instance field of that name, public or not, on the target's runtime type. A
		// misspelt name makes GetField return null, and the call throws NullReferenceException; a
		// value of the wrong type makes SetValue throw ArgumentException.
		target.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue (target, value);
	}

	static void NewPrefabs () {
		// Each scene builder calls this first for a fresh root; the earlier root is not destroyed
		// here.
		prefabs = Hidden (Make ("Prefabs", null)).transform;
	}

	static TextAsset Level (string name) {
		// Reads Levels/<name>.txt under the program's base directory, and File.ReadAllText throws
		// if the file is missing; the asset takes the name without the extension.
		return new TextAsset (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Levels", name + ".txt"))) { name = name };
	}

	public static void Preload () {
		Make ("Preloading", null, typeof (Preloading));
	}

	public static void Complete () {
		Make ("Complete", null, typeof (LoadLevel));
	}

	/// <summary>The ball with its Sphere, GroundChecker and three skins (menu ball and level tile).</summary>
	static GameObject Ball (string name, Transform parent) {
		GameObject ball = Make (name, parent, typeof (SpriteRenderer), typeof (Rigidbody2D), typeof (Collider2D), typeof (PlayerControl));
		// The tag the trigger handlers compare against; ButtonGame and PlayerControl check it.
		ball.tag = "Player";
		ball.layer = 12;
		ball.GetComponent<SpriteRenderer> ().sprite = Named<Sprite> ("ball");
		PlayerControl pc = ball.GetComponent<PlayerControl> ();
		// Multiplier in PlayerControl.ForceAdd.
		pc.forceTeleport = 200;
		// UpdSkin finds this child by the name Sphere and copies the chosen skin's sprite onto it.
		Make ("Sphere", ball.transform, typeof (SpriteRenderer));
		GroundChecker gc = Make ("GroundChecker", ball.transform, typeof (Collider2D), typeof (GroundChecker)).GetComponent<GroundChecker> ();
		gc.GetComponent<Collider2D> ().isTrigger = true;
		// A zero size keeps the checker out of Physics2D.Raycast, which needs size.x above 0.
		gc.GetComponent<Collider2D> ().size = Vector2.zero;
		gc.player = pc;
		// Layer 8 is the one Palette gives the Ground tile.
		gc.layer_ground = 8;
		pc.groundChecker = gc;
		// A hidden holder: the skins are data objects that UpdSkin reads parameters and sprites
		// from, not drawn balls.
		Transform skins = Hidden (Make ("Skins", ball.transform)).transform;
		string[] names = { "Classic", "Bouncer", "Guardian" };
		string[] descriptions = { "The first ball.", "Jumps higher, and twice.", "Shield and level saving on death." };
		int[] costs = { 0, 20, 50 };
		// The array index is the skin id that UpdSkin takes from the saved skin_id.
		pc.skinSpheres = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			GameObject s = Make ("Skin" + i, skins, typeof (SpriteRenderer), typeof (SkinParameters));
			s.GetComponent<SpriteRenderer> ().sprite = Named<Sprite> ("skin" + i);
			SkinParameters p = s.GetComponent<SkinParameters> ();
			p.skinname = names [i];
			p.description = descriptions [i];
			p.cost = costs [i];
			p.forceLinear = 10;
			p.forceAngle = 50;
			p.speedMax = 5;
			p.rotateMax = 500;
			// Only skin 1 (Bouncer) jumps with 400 and has a double jump; skin 2 (Guardian) alone
			// starts with shield and level save.
			p.jump = i == 1 ? 400 : 300;
			p.isDoubleJump = i == 1;
			p.isShieldEnabled = p.isDeathSaveLevel = i == 2;
			pc.skinSpheres [i] = s;
		}
		return ball;
	}

	public static void Menu () {
		// Fresh prefab root before the button and particle templates below use it.
		NewPrefabs ();
		MainMenu mm = Make ("MainMenu", null, typeof (MainMenu)).GetComponent<MainMenu> ();
		mm.FILES_PATH = "TiledBall";
		// The counts match the level files Level () loads: two easy, one medium and one hard.
		mm.max_lvls_easy = 2;
		mm.max_lvls_medium = 1;
		mm.max_lvls_hard = 1;
		mm.tSound = Make ("ToggleSound", null, typeof (Toggle)).GetComponent<Toggle> ();
		mm.tMusic = Make ("ToggleMusic", null, typeof (Toggle)).GetComponent<Toggle> ();
		mm.tFps = Make ("ToggleFps", null, typeof (Toggle)).GetComponent<Toggle> ();
		mm.tVsync = Make ("ToggleVsync", null, typeof (Toggle)).GetComponent<Toggle> ();
		mm.volume = Make ("SliderVolume", null, typeof (Slider)).GetComponent<Slider> ();
		mm.volume_music = Make ("SliderMusic", null, typeof (Slider)).GetComponent<Slider> ();
		// false for the sound slider, true for the music slider.
		mm.volume.onValueChanged.AddListener (() => mm.ChangeVolume (false));
		mm.volume_music.onValueChanged.AddListener (() => mm.ChangeVolume (true));
		mm.bg1 = Make ("Background1", null, typeof (BGScrollMenu)).GetComponent<BGScrollMenu> ();
		mm.bg2 = Make ("Background2", null, typeof (BGScrollMenu)).GetComponent<BGScrollMenu> ();
		mm.bg2.transform.localPosition = new Vector3 (20, 0, 0);
		// Two backgrounds 20 apart with width 20 tile a strip. Background1 starts at 0 and reaches
		// -20 after 20 seconds at speed -1, then moves 40 to the right, to 20; Background2 is at 0
		// by then.
		foreach (BGScrollMenu bg in new[] { mm.bg1, mm.bg2 }) {
			bg.speed = -1;
			bg.width = 20;
		}
		mm.mus = Make ("Music", null, typeof (AudioSource)).GetComponent<AudioSource> ();
		mm.snd = Make ("Sound", null, typeof (AudioSource)).GetComponent<AudioSource> ();
		mm.sndJump = Named<AudioClip> ("jump");
		mm.textCoins = Label ("TextCoins", null);
		mm.colorProgressNormal = Color.yellow;
		mm.colorProgressFull = Color.green;
		mm.panelInfo = (RectTransform)Hidden (UI ("PanelInfo", null)).transform;
		Label ("Text", mm.panelInfo);
		mm.panelLoading = UI ("PanelLoading", null);
		mm.panelOpen = (RectTransform)UI ("OpenLevelsList", null).transform;
		mm.panelLevelMenu = (RectTransform)UI ("LevelMenu", null).transform;

		// Template for one entry in the open-levels list: a ButtonFileName button whose
		// MainMenuOpenLevel.text points at its own label.
		mm.buttonPrefab = (RectTransform)UI ("ButtonOpenLevel", prefabs).transform;
		MainMenuOpenLevel mmol = UI ("ButtonFileName", mm.buttonPrefab, typeof (Button), typeof (MainMenuOpenLevel)).GetComponent<MainMenuOpenLevel> ();
		mmol.text = Label ("Text", mmol.transform);

		// Level-menu button template; its Text, TextProgress and TextTime labels are named
		// children only, not set on fields here.
		mm.buttonLevelMenuPrefab = (RectTransform)UI ("ButtonLevel", prefabs, typeof (Button)).transform;
		Label ("Text", mm.buttonLevelMenuPrefab);
		Label ("TextProgress", UI ("ImageProgress", mm.buttonLevelMenuPrefab, typeof (Image)).transform);
		Label ("TextTime", mm.buttonLevelMenuPrefab);

		// A whole ball built by Ball at the scene root, with the three skins and the Sphere child
		// like the in-level ball.
		mm.playerSkin = Ball ("PlayerSkin", null).GetComponent<PlayerControl> ();

		GameObject difficulty = Hidden (UI ("PanelDifficulty", null));
		string[] levels = { "Easy", "Medium", "Hard" };
		for (int i = 0; i < 3; i++) {
			GameObject b = UI (levels [i], difficulty.transform, typeof (Button), typeof (Image), typeof (ButtonDifficultyFader));
			UI ("Image", b.transform, typeof (Image));
			Label ("Text", b.transform, levels [i]);
			// The same PlayerPrefsPlus keys that PlayerControl.OpenNextLevel raises.
			b.GetComponent<ButtonDifficultyFader> ().difficulty = "openedlevels_" + levels [i].ToLower ();
			// A copy for each pass: a lambda capturing i would see its final value, 3, on every
			// button.
			int d = i;
			b.GetComponent<Button> ().onClick.AddListener (() => mm.OpenLevelMenu (d));
		}

		GameObject ps = Hidden (UI ("PanelSkins", null));
		mm.panelSkins = ps;
		SkinPanel sp = ps.AddComponent<SkinPanel> ();
		sp._textName = Label ("TextName", ps.transform);
		sp._textDescription = Label ("TextDescription", ps.transform);
		sp._textCoins = Label ("TextCoins", ps.transform);
		sp._imageBall = UI ("ImageBall", ps.transform, typeof (Image)).GetComponent<Image> ();
		sp._textButtonUse = Label ("Text", UI ("ButtonUse", ps.transform).transform);
		sp.panelDifficulty = difficulty;
		sp.buttonWatchAds = UI ("ButtonWatchAds", ps.transform);
		sp.scroll = UI ("SkinList", ps.transform, typeof (ScrollRect)).GetComponent<ScrollRect> ();
		sp.aud = Make ("SkinSounds", ps.transform, typeof (AudioSource), typeof (PlayAudio)).GetComponent<PlayAudio> ();
		sp.aud.clip = Clips ("skin", 3);
		// Private SkinPanel fields set by name; these sprites share names with the skin sprites
		// Ball makes but are separate objects.
		Wire (sp, "skinSprites", new[] { Named<Sprite> ("skin0"), Named<Sprite> ("skin1"), Named<Sprite> ("skin2") });
		Wire (sp, "cursor", UI ("Cursor", ps.transform).transform);
		Wire (sp, "_panelAdsNotify", Hidden (UI ("PanelAdsNotify", ps.transform)));
		for (int i = 0; i < 3; i++) {
			// One list button per skin; skinId i matches the index into PlayerControl.skinSpheres.
			GameObject b = UI ("Skin" + i, sp.scroll.transform, typeof (Button), typeof (Image), typeof (ButtonSkin));
			Label ("Text", b.transform);
			b.GetComponent<ButtonSkin> ().skinId = i;
			b.GetComponent<ButtonSkin> ().skinpanel = sp;
		}

		PlayerDummy dummy = Make ("PlayerDummy", null, typeof (Rigidbody2D), typeof (Collider2D), typeof (PlayerDummy)).GetComponent<PlayerDummy> ();
		// Tagged Player like the ball, so tag checks treat it alike.
		dummy.tag = "Player";
		dummy.forceJump = new Vector2 (0, 300);
		dummy.forceMove = 500;
		dummy.forceSpin = 300;
		// A particle template kept under prefabs.
		dummy.prefabJumpParticles = Make ("JumpParticles", prefabs, typeof (ParticleSystem));
		dummy.timeJumpMin = 1;
		dummy.timeJumpMax = 3;
		dummy.timeRunMin = 1;
		dummy.timeRunMax = 2;
		for (int i = 0; i < 2; i++) {
			GameObject t = Make (i == 0 ? "TriggerLeft" : "TriggerRight", null, typeof (Collider2D), typeof (DummyPlayerTrigger));
			t.GetComponent<Collider2D> ().isTrigger = true;
			// TriggerLeft gets direction 1 and TriggerRight -1.
			t.GetComponent<DummyPlayerTrigger> ().direction = i == 0 ? 1 : -1;
		}
		Make ("TryOtherGames", null, typeof (TryOtherGames));
	}

	/// <summary>A palette tile: tag, layer, sprite, collider and its scripts.</summary>
	static GameObject Tile (string name, string tag, bool trigger, params Type[] types) {
		// Prepend twice gives SpriteRenderer, Collider2D, then the given types: Tile ("Key", ...,
		// typeof (ParticleSystem), typeof (Key)) yields SpriteRenderer, Collider2D,
		// ParticleSystem, Key, all under prefabs.
		GameObject g = Make (name, prefabs, types.Prepend (typeof (Collider2D)).Prepend (typeof (SpriteRenderer)).ToArray ());
		g.tag = tag;
		g.GetComponent<SpriteRenderer> ().sprite = Named<Sprite> (name);
		g.GetComponent<Collider2D> ().isTrigger = trigger;
		return g;
	}

	/// <summary>The trigger collider that stays on when Tiler turns the tile's first collider off in play.</summary>
	static GameObject Touchable (GameObject tile) {
		tile.AddComponent<Collider2D> ().isTrigger = true;
		return tile;
	}

	static GameObject Child (string name, GameObject parent, string tag, params Type[] types) {
		// A child with its own trigger collider and tag, such as the saw's Blade.
		GameObject g = Make (name, parent.transform, types.Prepend (typeof (Collider2D)).ToArray ());
		g.tag = tag;
		g.GetComponent<Collider2D> ().isTrigger = true;
		return g;
	}

	/// <summary>Tiler.objects, in the order of the README's palette table.</summary>
	static Transform[] Palette () {
		GameObject ground = Tile ("Ground", "Ground", false);
		ground.layer = 8;
		// The palette's Player entry is a full ball under prefabs.
		GameObject ball = Ball ("Player", prefabs);
		// The coin pickup effect PlayerControl instantiates at each collected coin.
		GameObject effect = Make ("CoinEffect", prefabs, typeof (AudioSource), typeof (DestroyerAuto));
		effect.GetComponent<DestroyerAuto> ().timer = 0.5f;
		ball.GetComponent<PlayerControl> ().effectCoin = effect;

		Key key = Tile ("Key", "Key", true, typeof (ParticleSystem), typeof (Key)).GetComponent<Key> ();
		key.sound = Named<AudioClip> ("key");
		key.sound_opendoor = Named<AudioClip> ("opendoor");

		// Gravity down, then turned by 90, 180 and 270 degrees; the box moves and pushes a quarter turn on from its gravity.
		Vector2[] down = { new Vector2 (0, -1), new Vector2 (1, 0), new Vector2 (0, 1), new Vector2 (-1, 0) };
		Transform[] boxes = new Transform[4];
		for (int i = 0; i < 4; i++) {
			// Names run TeleBox, TeleBox90, TeleBox180 and TeleBox270. For i 1, grav is (1,0) and
			// mov = face = down [2] = (0,1); for i 3, the index wraps to 0, giving (0,-1).
			TeleBox box = Tile (i == 0 ? "TeleBox" : "TeleBox" + i * 90, "Box", true, typeof (TeleBox)).GetComponent<TeleBox> ();
			box.grav = down [i];
			box.mov = box.face = down [(i + 1) % 4];
			// A zero size, like the GroundChecker, keeps this child out of Physics2D.Raycast.
			Child ("forward", box.gameObject, "Untagged").GetComponent<Collider2D> ().size = Vector2.zero;
			boxes [i] = box.transform;
		}

		GameObject end = Tile ("End", "End", true, typeof (Animator), typeof (ParticleSystem), typeof (endPortal));
		Make ("ParticleKeys", end.transform, typeof (ParticleSystem)).GetComponent<ParticleSystem> ().loop = true;

		// ObjectActivator tints the button's own sprite green for on and red for off.
		GameObject button = Touchable (Tile ("ButtonGame", "Button", true, typeof (Animator), typeof (meshpos), typeof (ObjectActivator), typeof (ButtonGame)));
		ObjectActivator activator = button.GetComponent<ObjectActivator> ();
		activator.spriteToColor = button.GetComponent<SpriteRenderer> ();
		activator.colorOn = new Color32 (0, 255, 0, 255);
		activator.colorOff = new Color32 (255, 0, 0, 255);

		// The fan tile's own collider is solid; the force and sound sit on the child trigger named
		// Fan.
		GameObject fan = Touchable (Tile ("Fan", "Trigger", false, typeof (Animator), typeof (meshpos)));
		Fan f = Child ("Fan", fan, "Untagged", typeof (AudioSource), typeof (Fan)).GetComponent<Fan> ();
		f.force = 20;
		f.maxspeed = 10;

		GameObject rotator = Touchable (Tile ("Rotator", "TriggerDouble", false, typeof (Animator), typeof (meshpos), typeof (rotator)));
		rotator.GetComponent<rotator> ().speed = 90;

		GameObject saw = Touchable (Tile ("Saw", "Trigger", false, typeof (Animator), typeof (meshpos), typeof (AudioSource), typeof (rotate)));
		saw.GetComponent<rotate> ().speed = 180;
		saw.GetComponent<rotate> ().anim = saw.GetComponent<Animator> ();
		saw.GetComponent<rotate> ().aud = saw.GetComponent<AudioSource> ();
		// The Blade child carries the Hazard tag, which PlayerControl treats as a death.
		Child ("Blade", saw, "Hazard");

		Jumper jumper = Touchable (Tile ("Jumper", "Jumper", true, typeof (Jumper))).GetComponent<Jumper> ();
		jumper.force = 500;
		jumper.sound = Named<AudioClip> ("jump");

		// Block and BigRock have solid colliders and bodies; ButtonGame counts both tags as
		// presses.
		GameObject block = Tile ("Block", "Block", false, typeof (Rigidbody2D));
		block.layer = 11;
		GameObject rock = Tile ("BigRock", "BigRock", false, typeof (Rigidbody2D), typeof (TrashAutoHide));
		rock.layer = 9;

		// Eighteen entries by position: 0 Null, 1 Ground, 2 Player, 3 Coin, 4 Key, 5 TeleBox, 6
		// End, 7 ButtonGame, 8 Fan, 9 Rotator, 10 Saw, 11 Jumper, 12 Block, 13 BigRock, 14 Hazard,
		// then TeleBox90, TeleBox180 and TeleBox270 at 15 to 17.
		return new[] { Tile ("Null", "Null", false).transform, ground.transform, ball.transform, Tile ("Coin", "Coin", true).transform, key.transform,
			boxes [0], end.transform, button.transform, fan.transform, rotator.transform, saw.transform, jumper.transform,
			block.transform, rock.transform, Tile ("Hazard", "Hazard", true).transform, boxes [1], boxes [2], boxes [3] };
	}

	public static void Level () {
		// Fresh prefab root before Palette and the button templates use it.
		NewPrefabs ();
		GameObject cam = Make ("Main Camera", null, typeof (Camera), typeof (AudioSource), typeof (CameraControl));
		// Camera.main finds the camera by this tag; z -10 stays, since CameraControl copies only x
		// and y.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3 (0, 0, -10);
		Make ("snd1", cam.transform, typeof (AudioSource));

		GameObject ui = UI ("UIControl", null, typeof (CanvasScaler), typeof (UIController));
		UIController uic = ui.GetComponent<UIController> ();
		Transform game = UI ("OnlyGame", ui.transform).transform, editor = UI ("OnlyEditor", ui.transform).transform;
		uic._onlyGame = (RectTransform)game;
		uic._onlyEditor = (RectTransform)editor;
		// Private UIController fields set by name.
		Wire (uic, "_textKeys", Label ("TextKeys", game));
		Wire (uic, "_textCoins", Label ("TextCoins", game));
		// Each name is both the field Wire sets and the object's name; all six images start
		// hidden.
		foreach (string buff in new[] { "_buffJump", "_buffJumpDonate", "_buffShield", "_buffShieldDonate", "_buffSave", "_buffSaveDonate" }) {
			Wire (uic, buff, Hidden (UI (buff, game, typeof (Image))).GetComponent<Image> ());
		}
		uic.HowToPlay = (RectTransform)Hidden (UI ("HowToPlay", ui.transform)).transform;
		uic.help = new[] { uic.HowToPlay };
		uic.scrollbarr = UI ("ScaleBar", ui.transform, typeof (Scrollbar)).GetComponent<Scrollbar> ();
		uic.exitdialog = (RectTransform)Hidden (UI ("ExitDialog", ui.transform)).transform;
		uic.panelInfo = (RectTransform)Hidden (UI ("PanelInfo", ui.transform)).transform;
		Label ("Text", uic.panelInfo);
		Wire (uic, "_panelRateUs", Hidden (UI ("PanelRateUs", ui.transform)));

		uic.panelEnd = (RectTransform)Hidden (UI ("PanelEnd", ui.transform, typeof (Animator))).transform;
		uic.levelname = Label ("TextLevelName", uic.panelEnd);
		uic.levelTime = Label ("TextTime", uic.panelEnd);
		uic.levelcoins = Label ("TextCoins", uic.panelEnd);
		uic.leveldeaths = Label ("TextDeaths", uic.panelEnd);
		uic._panelEndBall = UI ("Ball", uic.panelEnd);
		uic._face_0 = Label ("Face", uic._panelEndBall.transform, ":(").gameObject;
		uic._face_1_33 = Label ("Face", uic._panelEndBall.transform, ":/").gameObject;
		uic._face_34_66 = Label ("Face", uic._panelEndBall.transform, ":|").gameObject;
		uic._face_67_99 = Label ("Face", uic._panelEndBall.transform, ":)").gameObject;
		uic._face_100 = Label ("Face", uic._panelEndBall.transform, ":D").gameObject;
		// Next hides the end panel before NextLevel runs.
		UI ("ButtonNext", uic.panelEnd, typeof (Button)).GetComponent<Button> ().onClick.AddListener (() => {
			uic.panelEnd.gameObject.SetActive (false);
			uic.NextLevel ();
		});
		uic.colorTimeBetter = Color.green;
		uic.colorTimeWorst = Color.red;

		QuestionPanel qp = Hidden (UI ("QuestionPanel", ui.transform)).AddComponent<QuestionPanel> ();
		Wire (uic, "_questionPanel", qp);
		Wire (qp, "_textQuestion", Label ("TextQuestion", qp.transform));
		Wire (qp, "_textCoinsCost", Label ("TextCost", qp.transform));
		Wire (qp, "_textCoinsNow", Label ("TextCoinsNow", qp.transform));
		foreach (string b in new[] { "Yes", "No", "Ads" }) {
			// Sets the fields _buttonYes, _buttonNo and _buttonAds.
			Wire (qp, "_button" + b, UI (b, qp.transform, typeof (Button)).GetComponent<Button> ());
		}

		uic.wheel = (RectTransform)UI ("Wheel", editor, typeof (Animator)).transform;
		foreach (string b in new[] { "Delete", "DelBound", "Interact", "InteractSecond" }) {
			UI (b, uic.wheel);
		}
		uic.objPos = UI ("BrushPreview", editor).transform;
		uic.scroll = (RectTransform)UI ("Palette", editor, typeof (ScrollRect)).transform;
		UIScroller scroller = UI ("ScrollUp", editor, typeof (UIScroller)).GetComponent<UIScroller> ();
		// Drives the Palette's ScrollRect at speed 1.
		scroller._scroll = uic.scroll.GetComponent<ScrollRect> ();
		scroller.speed = 1;
		uic.boxButton = (RectTransform)Hidden (UI ("BoxButton", editor, typeof (Button), typeof (UIBoxBtn))).transform;
		uic.modeButton = (RectTransform)UI ("ModeButton", editor).transform;
		uic.helpEdit = (RectTransform)UI ("HelpEdit", editor).transform;
		uic.guide = UI ("Guide", game);
		uic.currBG = Label ("CurrentBG", editor);
		uic.panelOpen = (RectTransform)UI ("OpenScrollPanel", editor).transform;
		uic.filebuttons = (RectTransform)UI ("FileList", uic.panelOpen).transform;
		uic.servfilebuttons = (RectTransform)UI ("ServerFileList", uic.panelOpen).transform;
		uic.inet = Hidden (UI ("Inet", editor));
		uic.panelLoadingServ = (RectTransform)Hidden (UI ("PanelLoadingServ", editor)).transform;
		uic.paneSend = (RectTransform)Hidden (UI ("PanelSend", editor)).transform;
		UI ("ButtonSend", uic.paneSend, typeof (SendToServer));
		uic.panelSendExist = (RectTransform)Hidden (UI ("PanelSendExist", editor)).transform;
		UI ("ButtonOverwrite", uic.panelSendExist, typeof (SendToServer));
		uic.panelDelDialog = (RectTransform)Hidden (UI ("DeleteDialog", editor, typeof (UIAcceptDialog))).transform;
		uic.delDialog = uic.panelDelDialog.GetComponent<UIAcceptDialog> ();
		uic.delText = Label ("Text", uic.panelDelDialog);

		// NullButton carries the BrushButton that sets Tiler.brush1.
		uic.nullButton = (RectTransform)UI ("NullButton", prefabs, typeof (Image), typeof (Button), typeof (BrushButton)).transform;
		uic.buttonsOpenFile = (RectTransform)UI ("FileButton", prefabs).transform;
		GameObject open = UI ("ButtonFileName", uic.buttonsOpenFile, typeof (Button), typeof (UIOpenFile), typeof (UIDeleteFile));
		Text name = Label ("Text", open.transform);
		open.GetComponent<UIDeleteFile> ().filetext = name;
		// The same Text is shared by UIDeleteFile.filetext and SendToServer.text.
		UI ("ButtonShare", uic.buttonsOpenFile, typeof (SendToServer)).GetComponent<SendToServer> ().text = name;
		uic.butonsDownloadLevels = (RectTransform)UI ("ServerFileButton", prefabs).transform;
		Label ("Text", UI ("ButtonFileName", uic.butonsDownloadLevels, typeof (Animator)).transform);

		// One clip for each level music set, music1_0 to music6_0; the editor gets two,
		// music_edit0 and music_edit1.
		uic.music_l1 = Clips ("music1_", 1);
		uic.music_l2 = Clips ("music2_", 1);
		uic.music_l3 = Clips ("music3_", 1);
		uic.music_l4 = Clips ("music4_", 1);
		uic.music_l5 = Clips ("music5_", 1);
		uic.music_l6 = Clips ("music6_", 1);
		uic.music_edit = Clips ("music_edit", 2);
		Renderer[] bgr = new Renderer[7];
		for (int i = 0; i < 7; i++) {
			bgr [i] = Make ("Background" + i, null, typeof (Renderer)).GetComponent<Renderer> ();
			// "bgr_0" + i gives the field names bgr_00 to bgr_06.
			Wire (uic, "bgr_0" + i, bgr [i]);
		}
		uic.bgMaterials = new UIController.BackgroundMaterialsList[6];
		for (int i = 0; i < 6; i++) {
			UIController.BackgroundMaterialsList m = new UIController.BackgroundMaterialsList ();
			// GetFields () with no flags returns the public fields; for list 2, a field named x
			// gets a Material named bg2_x.
			foreach (FieldInfo f in typeof (UIController.BackgroundMaterialsList).GetFields ()) {
				f.SetValue (m, Named<Material> ("bg" + i + "_" + f.Name));
			}
			uic.bgMaterials [i] = m;
		}

		fps counter = Make ("Fps", null, typeof (fps)).GetComponent<fps> ();
		counter.he = 5;
		counter.color = Color.white;

		Tiler tiler = Make ("Tiler", null, typeof (Tiler)).GetComponent<Tiler> ();
		tiler.uic = uic;
		tiler.FILES_PATH = "TiledBall";
		tiler.spriteSize = 1;
		// Palette builds under the prefab root set at the start of this method.
		tiler.objects = Palette ();
		tiler.defLevel = Level ("default");
		// The counts here are the array lengths PlayerControl.OpenNextLevel compares against.
		tiler.levels_easy = new[] { Level ("easy1"), Level ("easy2") };
		tiler.levels_medium = new[] { Level ("medium1") };
		tiler.levels_hard = new[] { Level ("hard1") };
		tiler.inpx = UI ("InputX", editor, typeof (InputField)).GetComponent<InputField> ();
		tiler.inpy = UI ("InputY", editor, typeof (InputField)).GetComponent<InputField> ();
		tiler.filename = UI ("FileName", editor, typeof (InputField)).GetComponent<InputField> ();
		tiler.cbrush = UI ("CurrentBrush", editor, typeof (Image)).GetComponent<Image> ();
		tiler.cross = Make ("Cross", prefabs).transform;
		Wire (tiler, "particlesScreenEffects", new[] { Make ("ScreenEffect", null).transform });
		// Bush is a trigger tile used in the green, snow and city sets; Tumbleweed has a body and
		// is used in green and sand.
		Transform bush = Tile ("Bush", "Environement", true).transform;
		Tumbleweed weed = Tile ("Tumbleweed", "Environement", false, typeof (Rigidbody2D), typeof (Tumbleweed)).GetComponent<Tumbleweed> ();
		weed.speedRot = 90;
		weed.jumpForce = 100;
		weed.jumpDelay = 2;
		tiler._env_green = new[] { bush, weed.transform };
		tiler._env_snow = new[] { bush };
		tiler._env_sand = new[] { weed.transform };
		tiler._env_city = new[] { bush };
	}
}
