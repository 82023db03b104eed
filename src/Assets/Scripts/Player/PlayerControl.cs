/*
 * The player's ball. Each frame it turns the inputLeft, inputRight and inputJump flags into force,
 * torque and jumps, within the limits of the current skin. Its triggers collect coins and react to
 * hazards. Skin values come from the SkinParameters on the skinSpheres entry picked by the saved
 * skin_id. Shield, double jump and level save bought in play live in a separate BuffsBall, which
 * Die uses up. Movement needs a Tiler instance, play mode and a run that has not ended. EndLevel
 * and SkipLevel end the run and write progress through Stats and PlayerPrefsPlus.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {

	public static PlayerControl instance;

	[System.Serializable]
	public class SkinSettings {
		public float forceLinear, forceAngle, speedMax, rotateMax, jump;
		public float mod_normal, mod_solid, mod_sand, mod_dirt, mod_metal, mod_ice, mod_snow, mod_water;
		public float waterGravity, waterModifier;
		public bool isDeathSaveLevel, isDoubleJump, isShieldEnabled;
	}

	public int COST_BUFF_SHIELD = 30;
	public int COST_BUFF_DOUBLEJUMP = 20;
	public int COST_BUFF_LEVELSAVE = 40;

	public GameObject[] skinSpheres; // по объекту на скин, у каждого SkinParameters
	public GroundChecker groundChecker;
	public GameObject effectCoin;
	public float forceTeleport;

	public bool inputLeft;
	public bool inputRight;
	public bool inputJump;

	public int deaths;

	/// <summary>
	/// Values of the active skin, replaced by UpdSkin.
	/// </summary>
	private SkinSettings skin;
	private BuffsBall buffs = new BuffsBall ();
	private Rigidbody2D rb;
	private int coins;
	/// <summary>
	/// Set by EndLevel and SkipLevel; it stops movement, triggers and any second EndLevel.
	/// </summary>
	private bool isEnded;
	/// <summary>
	/// Jump input of the previous frame, so a held key jumps only once.
	/// </summary>
	private bool isJumpHeld;
	private bool isDoubleJumpUsed;
	/// <summary>
	/// Whether the current shield was bought, so Die turns off the matching icon.
	/// </summary>
	private bool isShieldDonate;
	private float timeStart;

	public int GetCollectedCoins { get { return coins; } }

	void Awake () {
		instance = this;
		rb = GetComponent<Rigidbody2D> ();
	}

	void Start () {
		UpdSkin ();
		timeStart = Time.time;
		if (UIController.instance) {
			UIController.instance.ShowCoins ();
		}
	}

	/// <summary>
	/// Применяет скин skin_id: параметры, вид шара ("Sphere") и его трюки
	/// </summary>
	public void UpdSkin () {
		// skin_id must index skinSpheres: 0 to 2 for the three skins Scenes.Ball builds.
		GameObject sphere = skinSpheres [PlayerPrefsPlus.GetInt ("skin_id")];
		skin = sphere.GetComponent<SkinParameters> ().GetParams ();
		// Needs a child named Sphere; only its sprite changes.
		transform.Find ("Sphere").GetComponent<SpriteRenderer> ().sprite = sphere.GetComponent<SpriteRenderer> ().sprite;

		buffs.isShield = skin.isShieldEnabled;
		buffs.isSaveLevelOnDeath = skin.isDeathSaveLevel;
		isShieldDonate = false;
		if (UIController.instance) {
			UIController.instance.BuffSetState (UIController.BUFFS.SHIELD, skin.isShieldEnabled, isdonate: false);
			UIController.instance.BuffSetState (UIController.BUFFS.JUMP, skin.isDoubleJump, isdonate: false);
			UIController.instance.BuffSetState (UIController.BUFFS.SAVE, skin.isDeathSaveLevel, isdonate: false);
		}
	}

	void Update () {
		if (!Tiler.instance || Tiler.instance.isEditorMode || isEnded) {
			return;
		}

		// dir is 1 for right, -1 for left, and 0 when both or neither are held.
		int dir = (inputRight ? 1 : 0) - (inputLeft ? 1 : 0);
		if (dir != 0) {
			// Push is added only below the cap: with speedMax 5, a ball already at 5 gets no more
			// force but keeps its speed.
			if (Mathf.Abs (rb.velocity.x) < skin.speedMax) {
				rb.AddForce (new Vector2 (dir * skin.forceLinear, 0));
			}
			if (Mathf.Abs (rb.angularVelocity) < skin.rotateMax) {
				// The torque is opposite to dir, so the ball spins the way it rolls.
				rb.AddTorque (-dir * skin.forceAngle);
			}
		}

		if (groundChecker.isGrounded) {
			isDoubleJumpUsed = false;
		}
		// Only the frame the key goes down counts. On the ground it jumps; in the air a second
		// jump is allowed once, if the skin or a bought buff gives it.
		if (inputJump && !isJumpHeld) {
			if (groundChecker.isGrounded) {
				Jump ();
			} else if ((skin.isDoubleJump || buffs.isDoubleJump) && !isDoubleJumpUsed) {
				isDoubleJumpUsed = true;
				Jump ();
			}
		}
		isJumpHeld = inputJump;
	}

	void Jump () {
		// Clears the y speed, then pushes against gravity: with gravity (0,-9.81) and jump 300,
		// the force is (0,300).
		rb.velocity = new Vector2 (rb.velocity.x, 0);
		rb.AddForce (-Physics2D.gravity.normalized * skin.jump);
		// Marked airborne at once, so the next Update does not reset isDoubleJumpUsed before the
		// checker reports ground again.
		groundChecker.isGrounded = false;
	}

	void OnTriggerEnter2D ( Collider2D c ) {
		if (isEnded || !Tiler.instance) {
			return;
		}
		if (c.CompareTag ("Coin")) {
			coins++;
			Stats.AddCoins (1);
			if (effectCoin) {
				Instantiate (effectCoin).transform.position = c.transform.position;
			}
			Destroy (c.gameObject);
		} else if (c.CompareTag ("Hazard")) {
			Die (true);
		}
	}

	/// <summary>
	/// Смерть: щит берёт на себя одну смерть от опасности; с сохранением уровень остаётся как есть
	/// </summary>
	void Die ( bool isHazard ) {
		// The shield covers only hazard deaths, not Suicide; it is spent without counting a death
		// or moving the ball.
		if (isHazard && buffs.isShield) {
			buffs.isShield = false;
			UIController.instance.BuffSetState (UIController.BUFFS.SHIELD, false, isShieldDonate);
			return;
		}
		deaths++;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0;
		// With level save, the level and the collected coins stay, and both SAVE icons, bought and
		// from the skin, are turned off; without it, coins reset and the level reloads.
		if (buffs.isSaveLevelOnDeath) {
			buffs.isSaveLevelOnDeath = false;
			UIController.instance.BuffSetState (UIController.BUFFS.SAVE, false, true);
			UIController.instance.BuffSetState (UIController.BUFFS.SAVE, false, false);
		} else {
			coins = 0;
			Tiler.instance.Reload (true);
			UIController.instance.ShowCoins ();
		}
		Tiler.instance.ToStartPos ();
	}

	public void Suicide () {
		Die (false);
	}

	public void BuffAddShield () {
		Stats.SpendCoins (COST_BUFF_SHIELD);
		buffs.isShield = true;
		isShieldDonate = true;
		UIController.instance.BuffSetState (UIController.BUFFS.SHIELD, true, true);
	}

	public void BuffAddDoubleJump () {
		Stats.SpendCoins (COST_BUFF_DOUBLEJUMP);
		buffs.isDoubleJump = true;
		UIController.instance.BuffSetState (UIController.BUFFS.JUMP, true, true);
	}

	public void BuffAddSaveDeath () {
		Stats.SpendCoins (COST_BUFF_LEVELSAVE);
		buffs.isSaveLevelOnDeath = true;
		UIController.instance.BuffSetState (UIController.BUFFS.SAVE, true, true);
	}

	public void SkipLevel () {
		// Unlike EndLevel, nothing is stored in Stats here; the panel gets -1 for both values.
		Stats.SpendCoins (Stats.GetSkipLevelCost ());
		isEnded = true;
		OpenNextLevel ();
		UIController.instance.ShowEndPanel (-1, -1);
	}

	public void EndLevel ( Vector3 portal ) {
		if (isEnded) {
			return;
		}
		isEnded = true;
		inputLeft = inputRight = inputJump = false;
		rb.velocity = Vector2.zero;
		transform.position = portal;

		float time = Time.time - timeStart;
		float timeOld = -1f;
		// With Stats.nextLevel 0, nothing is stored or unlocked and timeOld stays -1; the old time
		// is read before SetLevelStats stores this run.
		if (Stats.nextLevel != 0) {
			timeOld = Stats.GetTimeStats (Stats.difficulty, Stats.nextLevel);
			Stats.SetLevelStats (coins, Tiler.instance.coinsOnLevel, time);
			OpenNextLevel ();
		}
		Stats.levelsCompletedOnSession++;
		UIController.instance.ShowEndPanel (coins, time, timeOld);
	}

	/// <summary>
	/// Открывает следующий уровень; последний уровень сложности открывает первый уровень следующей
	/// </summary>
	void OpenNextLevel () {
		if (Stats.nextLevel == 0) {
			return;
		}
		string[] keys = { "openedlevels_easy", "openedlevels_medium", "openedlevels_hard" };
		TextAsset[][] levels = { Tiler.instance.levels_easy, Tiler.instance.levels_medium, Tiler.instance.levels_hard };
		int d = Stats.difficulty;
		// The saved count is only raised: with nextLevel 2 on easy, openedlevels_easy becomes at
		// least 3.
		if (PlayerPrefsPlus.GetInt (keys [d]) < Stats.nextLevel + 1) {
			PlayerPrefsPlus.SetInt (keys [d], Stats.nextLevel + 1);
		}
		// With the two easy levels, nextLevel 2 on easy sets openedlevels_medium to 1 if it was
		// below 1; hard (d 2) has no next difficulty.
		if (Stats.nextLevel >= levels [d].Length && d < 2 && PlayerPrefsPlus.GetInt (keys [d + 1]) < 1) {
			PlayerPrefsPlus.SetInt (keys [d + 1], 1);
		}
	}

	/// <summary>
	/// Телепорт к коробке target: гравитация поворачивается к её grav, скорость поворачивается вместе с ней
	/// </summary>
	public void DoTeleport ( Transform target, Vector2 grav, Vector2 mov, bool isMovEqual, bool isCoordEqual, bool isGravityEqual ) {
		transform.position = new Vector3 (target.position.x, target.position.y, transform.position.z);
		Physics2D.gravity = grav * Tiler.instance.gravity_def;
		// Angle from grav: (0,-1) gives 0, (1,0) gives 90, (0,1) gives 180 and (-1,0) gives -90.
		Tiler.instance.SetScreenEffectDirection (grav.x * 90 + (grav.y > 0 ? 180 : 0));

		Vector2 v = rb.velocity;
		// Example: v (3,-2) with the gravity axis changed, isMovEqual true and isCoordEqual false
		// becomes (-2,3), then (-2,-3).
		if (!isGravityEqual) {
			v = new Vector2 (v.y, v.x);
		}
		if (!isMovEqual) {
			v.x = -v.x;
		}
		if (!isCoordEqual) {
			v.y = -v.y;
		}
		rb.velocity = v;
	}

	public void ForceAdd ( Vector2 face ) {
		// face (1,0) with forceTeleport 200, as Scenes sets it, gives a force of (200,0).
		rb.AddForce (face * forceTeleport);
	}
}
