/*
 * Builds, plays and edits a tile-grid level. Parse reads a level text (plain or LZF-packed) into
 * parallel arrays of tile ids, quarter-turn rotations and two-digit activity states, plus a list
 * of rows that link two cells. Reload then instantiates prefabs as children of this object at grid
 * positions and re-wires box pairs and button/trigger pairs from those rows, so Parse must run
 * before Reload whenever the source changes. In editor mode, Update turns clicks into placement,
 * rectangle fills, linking and deletion, and each edit first writes a snapshot with Backup that
 * Undo can later reload through Parse. The save methods and the server coroutines write and
 * exchange files in the same row format that Parse reads.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Tiler : MonoBehaviour
{

	/// <summary>
	/// Awake keeps the newest Tiler as the instance and destroys the GameObject of any earlier one.
	/// </summary>
	public static Tiler instance = null;//синглтон

	/// <summary>
	/// Indexed by the tile ids stored in parsed. In editor mode, Reload instantiates objects[0] for
	/// empty cells too, so every cell has a clickable object; BlockChange(0, ...) is how a cell
	/// gets erased.
	/// </summary>
	public Transform[] objects; // Префабы тайлов
	/// <summary>
	/// Cell (row x, column y) is placed at world (spriteSize*y, -spriteSize*x), so rows run
	/// downward and columns run to the right.
	/// </summary>
	public float spriteSize; // размер тайла. по хорошему это значение должно быть равно ширине из графического файла, если конечно тайл не чего-то сложного
	public TextAsset level; // Файл с уровнем
	public TextAsset defLevel; // Файл с пустым уровнем (по умолчанию)
	public TextAsset[] levels_easy; // Файлы обычных уровней
	public TextAsset[] levels_medium; // файлы обычных уровней
	public TextAsset[] levels_hard; // файлы обычных уровней


	public bool isEditorMode; //режим редактора
	/// <summary>
	/// Parse sets columns to the widest row's cell count and rows to the tile-line count. Reload
	/// falls back to these values when the size input fields are absent.
	/// </summary>
	public int columns; // Значения в оригинале лежат в перекрученном массиве, в этих переменных хранится реальный размер уровня
	public int rows;

	/// <summary>
	/// brush1 is an index into objects used for placement and fills. A value of 5 disables the
	/// long-press rectangle fill in Update.
	/// </summary>
	public int brush1; //Обьект, который будет устанавливаться по нажиманию ЛКМ
	public int brush2; //Не используется (хбз зачем я добавил этот параметр)
	private Vector2 startPos;
	private Vector2 currPos;
	/// <summary>
	/// mesh is indexed [row, column] and parallels parsed. Cells stay null where nothing was
	/// instantiated, which in play mode covers every empty tile.
	/// </summary>
	private Transform[,] mesh; // двумерный массив обьектов уровня
	private bool isEditorChanged; //не используется
	private bool isNeedToWheel; //"колесо" - меню обьектов, редактирование

	private int b0, b1, b2, b3, b4; // буфферные переменные
	/// <summary>
	/// parsed, rotation and activity always share one size. rotation holds quarter turns 0..3,
	/// applied as rotation*90 degrees. activity packs two flags as tens/units digits: 10 means
	/// "on", 1 means "secondary", 11 means both.
	/// </summary>
	private int[,] parsed; // массив чисел уровня, файл с уровнем записывается и считывается прямо в этот массив
	/// <summary>
	/// Each bounds row is [rowA, colA, rowB, colB]. It joins two boxes, or a button and a trigger
	/// in either order.
	/// </summary>
	private int[,] bounds; // массив связей обьектов
	private int[,] rotation; // массив поворотов обьектов по уровню
	private int[,] activity; // Какие обьекты попали на тайлы уровня


	public InputField inpx; // поле ввода x
	public InputField inpy; // поле ввода y
	public Transform obj1; // указывает на объект, который нужно связать
	public TeleBox box1;
	public TeleBox box2;
	private Transform clickedBox;
	public Transform cross; // HEX SP костыль для указания на блоки
	/// <summary>
	/// cr1 marks the first selected box or the selected button; cr2 marks the box's current partner
	/// or the selected trigger. Both are destroyed whenever a selection completes or is cancelled.
	/// </summary>
	private Transform cr1; // стартовый маркер, выводится после выбора первого блока.
	private Transform cr2;

	public InputField filename; //поле ввода имени файла

	public string fname;
	public UIController uic; //Управление интерфейсом
	public Animator triggerAnimator; // HEX SP какая-то проверялка, на самом деле используется только в редакторе
	public ButtonGame triggrButton;
	/// <summary>
	/// Rotation given to newly placed tiles. It is wrapped to 0..3 by Rotate and copied into
	/// rotation[] by BlockChange.
	/// </summary>
	public int crot; //текущее положение обьекта для установки (rotate current).
	public Image cbrush; // иконка brush`а
	private float pushtime;

	public float gravity_def;
	private Vector2 grav;

	/// <summary>
	/// A press held longer than this many seconds counts as long. A long press without moving opens
	/// the wheel; a long press released over another tile fills a rectangle.
	/// </summary>
	private const float longclicktime = 0.4f;

	public string FILES_PATH;
	public string FILES_LOCAL;
	public string FILES_NET;
	public RaycastHit2D hit;
	public Transform hit_transform;
	public Transform endportal;

	private Vector2 startPoint;

	private AudioSource mus;

	const string uploadUrl = "http://levels.example/TBall/upload.php"; // адрес страницы, куда будут загружаться файлы
	public bool isFileToSendExists;
	public string fileToSend=string.Empty;
	public string levelname;
	private Vector3 cursorPositionOnClick;
	private bool clickPressed;

	private int curr_bgid;



	public Transform[] _env_green;
	public Transform[] _env_snow;
	public Transform[] _env_sand;
	public Transform[] _env_city;



	[SerializeField] private Transform[] particlesScreenEffects;



	/// <summary>
	/// Number of the next cache slot "backupN" that Backup will write. Slots wrap so that only
	/// indices 0..backupMax are used.
	/// </summary>
	private int backupCounter = 9;
	private int backupMax = 50;
	private Vector3 gravDirection;


	/// <summary>
	/// Decoration objects are not parented to this transform, so Destr does not remove them; Reload
	/// destroys them through this list instead.
	/// </summary>
	List<Transform> _envList = new List<Transform>();
	public int coinsOnLevel;

	private bool isOverUI;

	public void SetScreenEffectDirection(float dir)
	{
		
		// Only the z euler angle is set, so every screen-effect transform gets the same absolute
		// roll of dir degrees.
		gravDirection = new Vector3(0,0, dir);
		for (int i = 0; i < particlesScreenEffects.Length; i++) {
			particlesScreenEffects [i].localEulerAngles = gravDirection;
		}
	}

	void Awake()
	{
		// Newest wins: a second Tiler replaces the first rather than destroying itself.
		if (instance == null)
		{//если ссылка не установлена
			instance = this;//присваиваем ссылку
		}
		else if (instance != this)
		{//если ссылка уже установлена, но указывает не на меня
			Destroy(instance.gameObject); //удаляем старый объект
			instance = this; //присваиваем ссылку
			Debug.Log("destroyed old tiler, set new");
		}

		// The prefix is applied once per Awake, so FILES_PATH must hold a relative folder name
		// when the component is set up. FILES_NET and FILES_LOCAL are derived from the prefixed
		// value.
		FILES_PATH = "sdcard/" + FILES_PATH;
		FILES_NET = FILES_PATH + "/online";
		FILES_LOCAL = FILES_PATH + "/local";

		// Creates the root folder and both subfolders up front, so later File.Exists, File.Delete
		// and CompressText calls find their folders.
		if (!Directory.Exists(FILES_PATH)) {Directory.CreateDirectory(FILES_PATH);}
		if (!Directory.Exists(FILES_LOCAL)) {Directory.CreateDirectory(FILES_LOCAL);}
		if (!Directory.Exists(FILES_NET)) {Directory.CreateDirectory(FILES_NET);}
	}

	// Use this for initialization
	void Start ()
	{
		// Copies the mode and the sound/music flags from Stats and player prefs before anything
		// reads them.
		isEditorMode = Stats.isEditorMode;
		Stats.set_sound = PlayerPrefsPlus.GetBool("set_sound");
		Stats.set_music = PlayerPrefsPlus.GetBool("set_music");

		// The original gravity is saved so ChangeMode can restore it after editor mode sets
		// gravity to zero.
		grav = Physics2D.gravity;
		mus = Camera.main.GetComponent<AudioSource> ();
		// Picks a random track from the set for the current background id and remembers that id.
		mus.clip = uic.music_game [uic.bg_id] [UnityEngine.Random.Range (0, uic.music_game [uic.bg_id].Length)];
		curr_bgid = uic.bg_id;
		if (!PlayerPrefsPlus.GetBool("set_music")) {
			mus.Stop ();
		} else {
			mus.volume = PlayerPrefsPlus.GetFloat ("volume_music");
			mus.Play ();
		}
		// Reload resets gravity to (0, -gravity_def), so levels always start with straight-down
		// gravity of the scene's magnitude.
		gravity_def = Mathf.Abs(Physics2D.gravity.y);
		if (uic == null) {uic = GameObject.Find ("UIControl").GetComponent<UIController> ();}
		filename.text = "_";
		if (Stats.openfile == null) {Stats.openfile = "_";}


		// Placeholder grid only; Reload replaces mesh with one sized from parsed.
		mesh = new Transform[10, 10];
		Parse ();
		Reload (false);

		brush1 = 0;
		brush2 = 0;

		crot = 0;
		isEditorChanged = isEditorMode;
		Camera.main.gameObject.GetComponent<CameraControl> ().ChangeMode(isEditorMode);
		if (isEditorMode) {
			transform.position = new Vector3 (transform.position.x, transform.position.y, -5);
		} else {
			transform.position = new Vector3 (transform.position.x, transform.position.y, 0);
		}
		UpdateCBrush ();




		if (Stats.isEditorMode) {
			UIController.instance.ShowInfo ("Editor mode", 2, Color.green, Color.black);
		}

		// A "settings" value of 2 selects 30 fps with a vSync count of 2; any other value selects
		// a 60 fps target with vSync off.
		if(PlayerPrefsPlus.GetInt("settings") == 2){
			Application.targetFrameRate = 30;
			QualitySettings.vSyncCount = 2;
		}else{
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (!isEditorMode) {//редактирование было написано, когда игры еще не существовало, а потому проверка. я тупой.
			return;
		}

		// The over-UI flag is only refreshed while a button is held and only from the first touch;
		// with a plain mouse and no touches it stays false.
		if (Input.GetMouseButton (0)) {
			if (Input.touchCount > 0) {
				isOverUI = EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId);
			} else {
				isOverUI = false;
			}
		}

		// A press records its screen position and time and arms the long-press wheel.
		// hit_transform is updated only when the press lands on a tile that is a child of this
		// object, so it can keep an older tile otherwise.
		if (Input.GetMouseButtonDown (0) && !isOverUI) {
			cursorPositionOnClick = Input.mousePosition;

			pushtime = Time.time;
			isNeedToWheel = true;
			hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (hit && hit.transform.parent == transform) {
				hit_transform = hit.transform;
			}
		}
		// Fires at most once per press because isNeedToWheel is cleared. The wheel opens only if
		// the cursor has not moved since the press and the tile is not tagged "Null".
		if (Time.time - pushtime > longclicktime && isNeedToWheel && Input.mousePosition == cursorPositionOnClick) {
			isNeedToWheel = false;
			if(hit.collider != null && hit.transform.parent==transform && !hit.transform.gameObject.CompareTag("Null")){
				uic.UpdWheel (hit.transform.gameObject); //колесо
			}
		}


		if (Input.GetMouseButtonUp (0) && !isOverUI)
		{
			// Release handling splits on press duration: a long press means rectangle fill, a
			// short one means select, link or place.
			if (Time.time - pushtime > longclicktime) {

				// The fill needs a closed wheel, a brush other than 5, and a press that started on
				// a tile. The raycast is repeated at the release position to find the opposite
				// corner.
				if (!uic.wheel.GetComponent<Animator> ().GetBool ("on") && brush1 != 5 && hit.transform == hit_transform) {
					hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

					if(hit && hit.transform.parent==transform && hit_transform != null){

						// Both corners are read from meshpos or the block name, so they are grid
						// indices rather than world positions.
						int[] start = getCoordinates (hit_transform.gameObject);
						int[] end = getCoordinates (hit.transform.gameObject);
						// Normalises the corners into inclusive ranges. For example, a start of
						// (5,2) and an end of (3,4) give rows 3..5 and columns 2..4, nine cells
						// filled with brush1 under one Backup.
						if (start[0] != end[0] || start[1] != end[1]) {
							int x0, y0, x1, y1;
							if (start [0] < end [0]) {
								x0 = start [0];
								x1 = end [0];
							} else {
								x0 = end [0];
								x1 = start [0];
							}
							if (start [1] < end [1]) {
								y0 = start [1];
								y1 = end [1];
							} else {
								y0 = end [1];
								y1 = start [1];
							}
							Backup ();
							for (int x = x0; x <= x1; x++) {
								for (int y = y0; y <= y1; y++) {
									BlockChange (brush1, null, new int[]{ x, y });
								}
							}
						}


					}
				}

			} else {
				// A short release cancels the pending wheel before handling the click.
				isNeedToWheel = false;

				if (hit.collider != null && hit.transform.parent != null)
				{

					// Linking boxes takes two clicks. The first click selects box1, marks it, and
					// marks its existing partner if there is one. A click on a different box
					// completes the link.
					if (hit.transform.gameObject.GetComponent<TeleBox>() != null)
					{
						clickedBox = hit.transform;
						if (box1 == null)
						{
							box1 = clickedBox.gameObject.GetComponent<TeleBox>();
							Transform cros = Instantiate(cross);
							if (cr1 != null)
							{
								DestroyImmediate(cr1.gameObject);
							}
							cros.position = new Vector3(box1.transform.position.x, box1.transform.position.y, -7);
							cros.name = "cross_marker";
							cr1 = cros;
							if (box1.target != null)
							{
								Transform cros2 = Instantiate(cross);
								cros2.position = new Vector3(box1.target.transform.position.x, box1.target.transform.position.y, -7);
								cr2 = cros2;
								cros2.name = "cross_marker";
							}
						}
						else if (box1 != null && box1 != clickedBox.gameObject.GetComponent<TeleBox>())
						{
							// Links both boxes to each other and appends their cells as a new
							// bounds row, growing the array by one through a copy. Clicking box1
							// again does nothing.
							box2 = clickedBox.gameObject.GetComponent<TeleBox>();
							box1.target = box2.transform;
							box2.target = box1.transform;
							int newLength = bounds.GetLength(0) + 1;
							int[,] newBoundsArray = new int[newLength, 4];
							for (int i = 0; i < bounds.GetLength(0); i++)
							{
								newBoundsArray[i, 0] = bounds[i, 0];
								newBoundsArray[i, 1] = bounds[i, 1];
								newBoundsArray[i, 2] = bounds[i, 2];
								newBoundsArray[i, 3] = bounds[i, 3];
							}
							newBoundsArray[newLength - 1, 0] = box1.x;
							newBoundsArray[newLength - 1, 1] = box1.y;
							newBoundsArray[newLength - 1, 2] = box2.x;
							newBoundsArray[newLength - 1, 3] = box2.y;
							bounds = newBoundsArray;
							box2 = null;
							box1 = null;
							clickedBox = null;
							if (cr1 != null)
							{
								DestroyImmediate(cr1.gameObject);
							}
							if (cr2 != null)
							{
								DestroyImmediate(cr2.gameObject);
							}
						}
					}
					else if (hit.transform.gameObject.GetComponent<ButtonGame>() != null || (hit.transform.gameObject.CompareTag("Trigger") || hit.transform.gameObject.CompareTag("TriggerDouble")) && hit.transform.gameObject.GetComponent<Animator>() != null)
					{
						// A button and a trigger can be picked in either order, across separate
						// clicks. Each pick replaces any earlier pick of the same kind together
						// with its marker. Because && binds tighter than ||, any ButtonGame
						// qualifies, but a trigger must also carry an Animator.
						if (hit.transform.gameObject.GetComponent<ButtonGame>() != null)
						{
							triggrButton = hit.transform.gameObject.GetComponent<ButtonGame>();
							triggrButton.Reload();
							Transform cros = Instantiate(cross);
							if (cr1 != null)
							{
								DestroyImmediate(cr1.gameObject);
							}
							cros.position = new Vector3(triggrButton.transform.position.x, triggrButton.transform.position.y, -7);
							cros.name = "cross_marker";
							cr1 = cros;
						}
						if (hit.transform.gameObject.CompareTag("Trigger") || hit.transform.gameObject.CompareTag("TriggerDouble"))
						{
							triggerAnimator = hit.transform.gameObject.GetComponent<Animator>();
							Transform cros2 = Instantiate(cross);
							if (cr2 != null)
							{
								DestroyImmediate(cr2.gameObject);
							}
							cros2.position = new Vector3(triggerAnimator.transform.position.x, triggerAnimator.transform.position.y, -7);
							cros2.name = "cross_marker";
							cr2 = cros2;

						}

						// Once both ends are picked, the button drives the trigger's Animator. The
						// row [button cell, trigger cell] is appended to bounds, and both
						// selections and markers are cleared.
						if (triggerAnimator != null && triggrButton != null)
						{
							triggrButton.anim = triggerAnimator;
							triggrButton.Reload();
							int newLength = bounds.GetLength(0) + 1;
							int[,] newBoundsArray = new int[newLength, 4];
							for (int i = 0; i < bounds.GetLength(0); i++)
							{
								newBoundsArray[i, 0] = bounds[i, 0];
								newBoundsArray[i, 1] = bounds[i, 1];
								newBoundsArray[i, 2] = bounds[i, 2];
								newBoundsArray[i, 3] = bounds[i, 3];
							}
							// Cell coordinates come from meshpos, so both prefabs must carry that
							// component for the stored link to point at the right cells.
							newBoundsArray[newLength - 1, 0] = triggrButton.GetComponent<meshpos>().x;
							newBoundsArray[newLength - 1, 1] = triggrButton.GetComponent<meshpos>().y;
							newBoundsArray[newLength - 1, 2] = triggerAnimator.GetComponent<meshpos>().x;
							newBoundsArray[newLength - 1, 3] = triggerAnimator.GetComponent<meshpos>().y;
							bounds = newBoundsArray;
							triggerAnimator = null;
							triggrButton = null;
							if (cr1 != null)
							{
								DestroyImmediate(cr1.gameObject);
							}
							if (cr2 != null)
							{
								DestroyImmediate(cr2.gameObject);
							}
						}
					}
					else if (hit.transform.parent.gameObject == this.gameObject)
					{
						// Any other tile: drop pending selections, snapshot, then paint brush1
						// over the clicked cell.
						clickedBox = null;
						box2 = null;
						box1 = null;
						if (cr1 != null)
						{
							DestroyImmediate(cr1.gameObject);
						}
						if (cr2 != null)
						{
							DestroyImmediate(cr2.gameObject);
						}
						Backup();
						// Placing a Player tile first resets the cell of PlayerControl.instance to
						// tile 0, unless that is the cell being painted, so the player object is
						// moved rather than duplicated.
						if (objects [brush1].CompareTag ("Player") && PlayerControl.instance && hit.collider.gameObject != PlayerControl.instance.gameObject) {
							BlockChange (0, PlayerControl.instance.gameObject);
						}
						
						BlockChange(brush1, hit.collider.gameObject);
						triggerAnimator = null;
						triggrButton = null;
					}
					clickedBox = null;
				}
				else
				{
					// A click on empty space or on an object outside the grid only cancels pending
					// selections.
					box2 = null;
					box1 = null;
					if (cr1 != null)
					{
						DestroyImmediate(cr1.gameObject);
					}
					if (cr2 != null)
					{
						DestroyImmediate(cr2.gameObject);
					}
					triggerAnimator = null;
					triggrButton = null;
				}
			}
		}
		//Удаление блоков ПКМ
		if (Input.GetMouseButtonDown (1))
		{
			// Right click always cancels pending selections. It erases a cell to tile 0 only when
			// the ray hits a direct child of this object.
			box2 = null;
			box1 = null;
			triggerAnimator = null;
			triggrButton = null;
			if (cr1 != null)
			{
				DestroyImmediate(cr1.gameObject);
			}
			if (cr2 != null)
			{
				DestroyImmediate(cr2.gameObject);
			}
			RaycastHit2D hit2 = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (hit2.collider != null && hit2.transform.parent != null && hit2.transform.parent.gameObject == this.gameObject
				)
			{
				Backup();
				BlockChange(0, hit2.transform.gameObject);
			}
		}
	}

	//Перезагрузка уровня
	public void Reload(bool ignorePlayer = false)
	{

		// Reload rebuilds the scene from parsed, rotation, activity and bounds, so Parse (or an
		// edit to those arrays) must come first.
		foreach (Transform _tr in _envList) {
			Destroy (_tr.gameObject);
		}
		_envList.Clear ();

		// Keys, gravity and child objects are reset before rebuilding. With ignorePlayer set,
		// Destr keeps the existing player and its tile is skipped below.
		Stats.keys = 0;
		UIController.instance.SetKeysTotal (0);
		Physics2D.gravity = new Vector2 (0, -gravity_def);
		Destr(ignorePlayer);
		int x, y;
		int newColumns, newRows;
		// In the editor, the size comes from the input fields, falling back to the current array
		// size on bad input, and is capped at 70 rows and 100 columns. In play mode the parsed
		// size is used unchanged.
		if (isEditorMode)
		{
			if(inpx != null){
				newColumns=int.TryParse (inpx.text, out newColumns) ? newColumns : parsed.GetLength(1);
			}else{
				newColumns=columns;
			}
			if(inpy != null){
				newRows=int.TryParse (inpy.text, out newRows) ? newRows : parsed.GetLength(0);
			}else{
				newRows=rows;
			}
			if (newRows > 70)
			{
				newRows = 70;
				inpy.text = newRows.ToString();
			}
			if (newColumns > 100)
			{
				newColumns = 100;
				inpx.text = newColumns.ToString();
			}
		}
		else
		{
			newRows = parsed.GetLength(0);
			newColumns = parsed.GetLength(1);
		}
		// Resizing keeps the overlapping region. For example, an old 12x20 grid resized to 10x25
		// copies rows 0..9 and columns 0..19; new cells stay 0, which means empty.
		mesh = new Transform[newRows, newColumns];
		int[,] parsed_old = parsed;
		int[,] rotation_old = rotation;
		int[,] activity_old = activity;

		parsed = new int[newRows, newColumns];
		rotation = new int[newRows, newColumns];
		activity = new int[newRows, newColumns];
		int sendRows;
		if (parsed.GetLength(0) < parsed_old.GetLength(0)) { sendRows = parsed.GetLength(0);}
		else{sendRows = parsed_old.GetLength(0);}
		int sendCols;
		if (parsed.GetLength (1) < parsed_old.GetLength (1)) {sendCols = parsed.GetLength (1);}
		else {sendCols = parsed_old.GetLength (1);}
		for (int i = 0; i < sendRows; i++)
		{
			for (int j = 0; j < sendCols; j++)
			{
				parsed[i, j] = parsed_old[i, j];
				rotation[i, j] = rotation_old[i, j];
				activity[i, j] = activity_old[i, j];
			}
		}

		int tileId = 0;
		Transform[] _env;
		// Chooses decoration prefabs by background id. Ids 4 and 5 reuse the green and sand sets,
		// and unknown ids fall back to green.
		switch (uic.bg_id) {
		case 0:
			_env = _env_green;
			break;
		case 1:
			_env = _env_snow;
			break;
		case 2:
			_env = _env_sand;
			break;
		case 3:
			_env = _env_city;
			break;
		case 4:
			_env = _env_green;
			break;
		case 5:
			_env = _env_sand;
			break;
		default:
			_env = _env_green;
			break;
		}
		coinsOnLevel = 0;


		for (x = 0; x < newRows; x++)
		{

			for (y = 0; y < newColumns; y++)
			{
				if (x < parsed.GetLength(0) && y < parsed.GetLength(1)) {tileId = parsed [x, y];}else{tileId = 0;}
				if ( tileId == 0 && !isEditorMode) {
					// In play mode only, an empty cell directly above a non-empty one gets a
					// decoration with probability 39/100 (Random.Range(0,100) yields 0..99, and
					// 61..99 pass). The decoration gets a random roll and the z depth of
					// objects[0].
					if (x < newRows-1 && parsed [x + 1, y] != 0 && UnityEngine.Random.Range(0,100)>60) {
						Transform tr = Instantiate (_env[UnityEngine.Random.Range(0,_env.Length)]);
						tr.position = new Vector3(spriteSize*y,-spriteSize*x,objects[tileId].position.z);
						tr.eulerAngles = new Vector3 (0, 0, UnityEngine.Random.Range(0f,360f));
						
						_envList.Add (tr);
					}
				} else {
					
				
					// Skipping the player tile keeps the player that Destr spared, so a reload
					// does not create a second one.
					if (objects [tileId].CompareTag ("Player") && ignorePlayer) {continue;}
					Transform m = Instantiate(objects[tileId]);
					// The name format "block_row|col" is what getCoordinates and Interact parse
					// when meshpos is missing.
					m.gameObject.name = "block_" + x + "|" + y;
					if (m.gameObject.GetComponent<meshpos>() != null) {
						m.gameObject.GetComponent<meshpos> ().x = x;
						m.gameObject.GetComponent<meshpos> ().y = y;
					}
					// The prefab's own z is kept so that layers of different tile types stay
					// ordered.
					m.position = new Vector3(spriteSize*y,-spriteSize*x,objects[tileId].position.z);
					m.SetParent(this.transform);
					m.localEulerAngles = new Vector3(0, 0, rotation[x, y]*90);
					if (m.gameObject.GetComponent<TeleBox>() != null)
					{
						m.gameObject.GetComponent<TeleBox>().x = x;
						m.gameObject.GetComponent<TeleBox>().y = y;
					}
					else if (m.GetComponent<ButtonGame>() != null) {
						m.gameObject.GetComponent<Animator> ().SetBool ("on", (activity [x, y] / 10 == 1)); //отсекаем вторую цифру. первая сохраняет состояние on. вторая - secondary. (on , secondary)
						if (activity [x, y] % 10 == 1) {//включаем secondary, если есть
							m.gameObject.GetComponent<Animator> ().SetBool ("secondary", true);
						}

					}
					else if (m.GetComponent<PlayerControl>() != null) {
						// The player tile's position becomes the respawn point for ToStartPos, and
						// in play mode the camera follows it.
						startPos = m.position;
						if (!isEditorMode) {
							Camera.main.GetComponent<CameraControl> ().follow = m;
						}
					}else if (m.CompareTag ("End")) {
						endportal = m;
						endportal.Find("ParticleKeys").GetComponent<ParticleSystem>().Play();
					}

					// Buttons, triggers and jumpers have their colliders disabled in play mode.
					// Animated ones then show the decoded activity state: tens digit for "on"
					// (with particles), units digit for "secondary" on TriggerDouble.
					if (m.gameObject.GetComponent<ButtonGame> () != null || m.CompareTag ("Trigger") ||m.CompareTag ("TriggerDouble") || m.CompareTag ("Jumper")) {
						if (!isEditorMode) {
							m.gameObject.GetComponent <Collider2D>().enabled = false;
						}
						if (m.gameObject.GetComponent<ButtonGame> () != null || m.CompareTag ("Trigger") ||m.CompareTag ("TriggerDouble")) {
							m.GetComponent<Animator> ().SetBool ("on", (activity [x, y] / 10 == 1));
							ParticleSystem ps = m.GetComponent<ParticleSystem>();
							if (ps != null) {
								if (activity [x, y] / 10 == 1) {
									ps.Play ();
								} else {
									ps.Stop ();
								}
							}
							if (m.CompareTag ("TriggerDouble")) {
								m.GetComponent<Animator> ().SetBool ("secondary", (activity [x, y] % 10 == 1));
							}
						}
					}
					// coinsOnLevel counts only instantiated coin tiles, so it is rebuilt on every
					// Reload.
					if (m.CompareTag ("Coin")) {coinsOnLevel++;}
					mesh[x, y] = m;
				}
			}
		}
		// Restores links from bounds. Rows whose cells are out of range or uninstantiated are
		// skipped; for example, after shrinking the grid, links into the removed area are dropped.
		for (int i = 0; i < bounds.GetLength(0); i++) {
			if (mesh.GetLength (0) > bounds [i, 0] && mesh.GetLength (0) > bounds [i, 2] && mesh.GetLength (1) > bounds [i, 1] && mesh.GetLength (1) > bounds [i, 3] 
				&& mesh [bounds [i, 0], bounds [i, 1]] != null && mesh [bounds [i, 2], bounds [i, 3]] != null) {
			// Two boxes point at each other. Otherwise, a button in either slot gets the Animator
			// of a trigger in the other slot.
			if (mesh [bounds [i, 0], bounds [i, 1]].CompareTag ("Box") && mesh [bounds [i, 2], bounds [i, 3]].CompareTag ("Box")) {
				mesh [bounds [i, 0], bounds [i, 1]].GetComponent <TeleBox> ().target = mesh [bounds [i, 2], bounds [i, 3]];
				mesh [bounds [i, 2], bounds [i, 3]].GetComponent <TeleBox> ().target = mesh [bounds [i, 0], bounds [i, 1]];
				}
			else {
				if (mesh [bounds [i, 0], bounds [i, 1]].GetComponent <ButtonGame> () != null) {
					if (mesh [bounds [i, 2], bounds [i, 3]].CompareTag ("Trigger") || mesh [bounds [i, 2], bounds [i, 3]].CompareTag ("TriggerDouble")) {

					mesh [bounds [i, 0], bounds [i, 1]].GetComponent <ButtonGame> ().anim = mesh [bounds [i, 2], bounds [i, 3]].GetComponent<Animator> ();
					continue;}
				}
				if (mesh [bounds [i, 2], bounds [i, 3]].GetComponent <ButtonGame> () != null) {
					if (mesh [bounds [i, 0], bounds [i, 1]].CompareTag ("Trigger") || mesh [bounds [i, 0], bounds [i, 1]].CompareTag ("TriggerDouble")) {
						mesh [bounds [i, 2], bounds [i, 3]].GetComponent <ButtonGame> ().anim = mesh [bounds [i, 0], bounds [i, 1]].GetComponent<Animator> ();
					}
				}
			}
			}
		}
		// bounds is regenerated from the live links, so it only keeps rows that actually resolved
		// above.
		SaveBounds ();
		// A new random track is chosen from the current background's set each time the level is
		// rebuilt.
		mus.clip = uic.music_game [uic.bg_id] [UnityEngine.Random.Range (0, uic.music_game [uic.bg_id].Length)];
		if (Stats.set_music) {
			mus.volume = PlayerPrefsPlus.GetFloat("volume_music");
			mus.Play ();
		}

		if (!Stats.isEditorMode) {
			UIController.instance.ShowInfo (levelname,2,Color.green,Color.black);
		}
	}
	//Уничтожение уровня
	void Destr(bool ignorePlayer)
	{
		coinsOnLevel = 0;
		// Markers are found by name and destroyed immediately one at a time, so each Find sees the
		// remaining ones.
		while (GameObject.Find("cross_marker")!=null)
		{
			DestroyImmediate(GameObject.Find("cross_marker"));
		}
		cr1 = null;
		cr2 = null;
		// Children are walked from the last index down because DestroyImmediate detaches a child
		// at once and would shift the indices of later ones.
		int i = transform.childCount;
		for (int j = i - 1; j >= 0; j--)
		{
			// The editor destroys children immediately so the rebuilt grid never overlaps the old
			// one. Play mode uses deferred Destroy and can spare the player.
			if (isEditorMode)
			{
					DestroyImmediate (transform.GetChild (j).gameObject);
			}
			else
			{
				if (ignorePlayer && transform.GetChild (j).gameObject.CompareTag ("Player")) {
					continue;
				}
				Destroy (transform.GetChild (j).gameObject);
			}
		}
	}
	//Полный сброс уровня на пустой
	public void Clear()
	{
		// Clear switches the level asset to the empty default and resets the file name to "_"
		// before re-parsing.
		level = defLevel;
		filename.text = "_";
		Parse();
		Reload (false);
	}
	/// <summary>
	/// Разбирает текст уровня в массивы тайлов, поворотов, состояний и связей
	/// </summary>
	public void Parse()
	{
		// newColumns ends up as the largest cell count found in any tile line.
		int newColumns = 0; //временные переменные. Дальше будет много перевода типов, чтобы записать в нормальный массив.
		string[] txts = defLevel.text.Split(new char[] { '\n' });
		// Source priority: an explicit Stats.openfile path (consumed by resetting it to "_"), then
		// a built-in level chosen by difficulty, then a file named by the filename field, and
		// otherwise the default level text.
		if (Stats.openfile != "_") {
			txts = DecompressFile(Stats.openfile).Split(new char[] { '\n' });
			levelname = Stats.openfile;
			Stats.openfile = "_";
		}else
			if(Stats.nextLevel != 0){
				switch (Stats.difficulty) {
				case 0:
					if(Stats.nextLevel<=levels_easy.Length){
						txts = levels_easy [Stats.nextLevel-1].text.Split(new char[] { '\n' });}
					levelname = "Easy " + Stats.nextLevel;
					break;
				case 1:
					if (Stats.nextLevel <= levels_medium.Length) {
						txts = levels_medium [Stats.nextLevel - 1].text.Split (new char[] { '\n' });}
					levelname = "Medium " + Stats.nextLevel;
					break;
				case 2:
					if (Stats.nextLevel <= levels_hard.Length) {
						txts = levels_hard [Stats.nextLevel - 1].text.Split (new char[] { '\n' });}
					levelname = "Hard " + Stats.nextLevel;
					break;
				}
				
			}
			else { 
			// The folder follows the UI's online/local choice. A missing file silently leaves the
			// default text in place.
			string folder;
			if (uic.isOpenNetFldr) {
				folder = FILES_NET;
			} else {
				folder = FILES_LOCAL;
			}
			if(File.Exists(folder+ "/" + filename.text + ".lvl")){
					txts = DecompressFile(folder + "/" + filename.text + ".lvl").Split(new char[] { '\n' });
					levelname = filename.text;
			}
		}
		// Trims levelname to the part after the last '/' or '\' and before its last '.', with
		// earlier dots removed. For example, "local/level1.lvl" becomes "level1". A name without a
		// dot keeps its full value.
		string validLevelName = string.Empty, fullLevelName = levelname;
		for (int i = 0; i < fullLevelName.Length; i++) {
			if (fullLevelName [i] != '.') {
				validLevelName = validLevelName + fullLevelName [i];
				if (fullLevelName [i] == '/' || fullLevelName [i] == '\\') {
					validLevelName = string.Empty;
				}
			} else {
				levelname = validLevelName;
			}
		}
		// Lines before the first line beginning with '=' are tile rows; every line after that
		// separator is a link line.
		int rows=0, bcount=0;
		bool sub = false;
		for(int i = 0; i < txts.Length; i++){
			if (sub == false) {
				if (txts [i].ToCharArray () [0] == '=') {
					sub = true;
				} else {
					rows++;
				}

			} else {bcount++;}
		}
		// Splits the text into two arrays; the separator line itself is dropped.
		string[] tileLines = new string[rows];
		string[] linkLines = new string[bcount];
		for (int a = 0; a < txts.Length; a++) {
			if (a < rows) {
				tileLines [a] = txts [a];
			} else if (a == rows) {
				continue;
			} else {
				linkLines [a - rows - 1] = txts [a];
			}
		}
		
		File.Delete (Application.temporaryCachePath+"/data");

		// Кладем из файла в информацию из принтов
		int maxArrayForbuffer = 0;
		// A row's character count is an upper bound on its cells, since each cell ends with '|'.
		// That makes this a safe width for the temporary arrays.
		for (int i = 0; i < tileLines.Length; i++)
		{
			if (maxArrayForbuffer < tileLines[i].Length)
				maxArrayForbuffer = tileLines[i].Length;
		}

		int[,] tiles = new int[tileLines.Length, maxArrayForbuffer];
		int[,] rotations = new int[tileLines.Length, maxArrayForbuffer];
		int[,] states = new int[tileLines.Length, maxArrayForbuffer];
		int column=0;
		for (int i = 0; i < tileLines.Length; i++)
		{
			string numbuffer="";
			char[] chars = tileLines[i].ToCharArray ();
			for (int j = 0; j < chars.Length; j++) {
				// Cell grammar: digits accumulate; 'r' ends the tile id, 'a' ends the rotation,
				// and '|' ends the activity and advances the column. For example, "12r1a10|" gives
				// tile 12, rotation 1, activity 10. A 'b' sets the background, and other non-digit
				// characters are ignored.
				switch (chars [j]) {
				case 'r':
					if(!int.TryParse(numbuffer, out tiles[i,column])){tiles[i,column] = 0;}
					numbuffer="";
					break;
				case 'a':
					if(!int.TryParse(numbuffer, out rotations[i,column])){rotations[i,column] = 0;}
					numbuffer="";
					break;
				case '|':
					if(!int.TryParse(numbuffer, out states[i,column])){states[i,column] = 0;}
					column++;
					// Shorter rows are padded to the widest row's cell count with zeros, which
					// means empty tiles.
					if (column > newColumns)
					{
						newColumns = column;
					}
					numbuffer="";
					break;
				case 'b':
					int parsedNum = 0;
					if(int.TryParse(numbuffer, out parsedNum)){uic.SetBackground(parsedNum);}
					numbuffer="";
					break;
				default:
					int tester = 0;
					if(int.TryParse(chars[j].ToString(), out tester)){numbuffer = numbuffer + chars [j];}
					break;
				}
			}
			column = 0;
		}//Конец чтения файла уровня

		// Copies the temporary arrays into ones trimmed to the real column count and pushes the
		// size to the input fields.
		parsed = new int[tiles.GetLength(0), newColumns];//Делаем числовой массив с проинициализированными значениями из файла. теперь это - ссылка файла.
		rotation = new int[tiles.GetLength(0), newColumns];
		activity = new int[tiles.GetLength(0), newColumns];
		rows = tiles.GetLength(0);
		columns = newColumns;
		if(inpx!=null)inpx.text = columns.ToString();
		if(inpy!=null)inpy.text = rows.ToString();

		for (int i = 0; i < tiles.GetLength(0); i++)
		{
			for (int j = 0; j < newColumns; j++)
			{
				parsed[i, j] = tiles[i, j];
				rotation[i, j] = rotations[i, j];
				activity[i, j] = states[i, j];
			}
		}

		// One bounds row is created per link line, including the trailing background line such as
		// "3b", which leaves its row all zeros.
		bounds = new int[linkLines.Length, 4];
		for (int i = 0; i < linkLines.Length; i++)
		{
			string buffer = "";
			char[] mchars=linkLines[i].ToCharArray();
			int coordinate = 0;
			if (mchars.Length > 0) {
				for (int j = 0; j < mchars.Length; j++) {
					switch (mchars[j]) {
					// Each '.' closes one coordinate in slot order. For example, "2.3.5.7." gives
					// [2,3,5,7].
					case '.':
						int c;
						if(!int.TryParse(buffer, out c)){c = 0;}
						bounds[i,coordinate]=c;
						coordinate++;
						buffer="";
						break;
					// Only the single character before 'b' is read, so this path handles
					// background ids 0..9.
					case 'b':
						int bg_id = 0;
						int.TryParse(mchars[j-1].ToString(),out bg_id);
						uic.SetBackground(bg_id);
						break;
					default:
						int tester = 0;
						if(int.TryParse(mchars[j].ToString(), out tester)){buffer = buffer + mchars [j];}
						break;
					}
				}
			}

		}
	}
	/// <summary>
	/// Записывает xy-координаты связанных блоков
	/// </summary>
	void SaveBounds()
	{
		// SaveBounds rebuilds bounds from the live objects. It scans mesh row by row and records
		// one row per linked box or linked button.
		int count = 0;
		// Temporary capacity is 1000 link rows; the result is trimmed to the number actually
		// found.
		int[,] ng_bounds = new int[1000, 4];
		for (int i = 0; i < mesh.GetLength(0); i++)
		{
			for (int j = 0; j < mesh.GetLength(1); j++)
			{
				if (mesh[i, j] != null)
				{
					if (mesh[i, j].GetComponent<TeleBox>() != null || mesh[i, j].GetComponent<ButtonGame>() != null)
					{
						// A cell counts only if its TeleBox has a target or its ButtonGame has an
						// Animator assigned.
						if (mesh[i, j].GetComponent<TeleBox>() && mesh[i, j].GetComponent<TeleBox>().target || mesh[i, j].GetComponent<ButtonGame>() && mesh[i, j].GetComponent<ButtonGame>().anim)
						{
							bool needtoadd = true;
							// A cell already present as either end of an earlier row is skipped.
							// Because box links are mutual, each pair is stored once, from the box
							// met first in the scan.
							for (int a = 0; a < count; a++)
							{
								if ((i == ng_bounds[a, 0] && j == ng_bounds[a, 1]) || (i == ng_bounds[a, 2] && j == ng_bounds[a, 3]))
								{
									needtoadd = false;
								}
							}
							if (needtoadd)
							{
								// The partner's cell comes from TeleBox.x/y for boxes and from the
								// Animator object's meshpos for buttons.
								int tx = 0, ty = 0;
								if (mesh[i, j].GetComponent<TeleBox>())
								{
									tx = mesh[i, j].GetComponent<TeleBox>().target.GetComponent<TeleBox>().x;
									ty = mesh[i, j].GetComponent<TeleBox>().target.GetComponent<TeleBox>().y;
								}
								else if (mesh[i, j].GetComponent<ButtonGame>())
								{
									tx = mesh[i, j].GetComponent<ButtonGame>().anim.GetComponent<meshpos>().x;
									ty = mesh[i, j].GetComponent<ButtonGame>().anim.GetComponent<meshpos>().y;
								}
								ng_bounds[count, 0] = i;
								ng_bounds[count, 1] = j;
								ng_bounds[count, 2] = tx;
								ng_bounds[count, 3] = ty;
								count++;
							}
						}
					}
				}
			}
		}
		// The returned array is exactly count rows long; an empty grid yields zero rows.
		bounds = new int[count, 4];
		for (int a = 0; a < count; a++)
		{
			bounds[a, 0] = ng_bounds[a, 0];
			bounds[a, 1] = ng_bounds[a, 1];
			bounds[a, 2] = ng_bounds[a, 2];
			bounds[a, 3] = ng_bounds[a, 3];
		}
	}
	/// <summary>
	/// Поворачивает блок по массиву. rotation[, ].
	/// </summary>
	/// <param name="clockwise">If set to <c>true</c> clockwise.</param>
	public void RotateBlock(bool clockwise)
	{
		// RotateBlock acts on the tile last pressed, through hit_transform.
		int[] mcoords = getCoordinates (hit_transform.gameObject);
		int x=mcoords [0];
		int y=mcoords [1];
		// Clockwise is a decrement. It wraps into 0..3, so 0 turned clockwise becomes 3 and 3
		// turned counter-clockwise becomes 0.
		if (clockwise)
		{
			rotation[x, y]--;
		}
		else
		{
			rotation[x, y]++;
		}
		if (rotation[x, y] > 3)
		{
			rotation[x, y] = 0;
		}
		else if (rotation[x, y] < 0)
		{
			rotation[x, y] = 3;
		}
		// The object is rebuilt from its prefab with the new rotation under the same name, and
		// hit_transform moves to the new object so wheel actions keep working.
		string mname = mesh[x, y].gameObject.name;
		DestroyImmediate(mesh[x, y].gameObject);
		Transform m = Instantiate(objects[parsed[x, y]]);
		m.gameObject.name = mname;
		m.position = new Vector3(spriteSize*y,-spriteSize*x,objects[parsed[x, y]].position.z);
		m.SetParent(this.transform);
		m.localEulerAngles = new Vector3(0, 0, rotation[x, y]*90);
		mesh[x, y] = m;
		hit_transform = m;
		if (m.gameObject.GetComponent<TeleBox>() != null)
		{
			m.gameObject.GetComponent<TeleBox>().x = x;
			m.gameObject.GetComponent<TeleBox>().y = y;
		}
		if (m.gameObject.GetComponent<meshpos>() != null)
		{
			m.gameObject.GetComponent<meshpos>().x = x;
			m.gameObject.GetComponent<meshpos>().y = y;
		}

		// The new object has lost its links, so they are restored from bounds. This relies on
		// bounds matching the current grid.
		if (m.gameObject.GetComponent<TeleBox>() != null || m.gameObject.GetComponent<ButtonGame>() != null || m.CompareTag("Trigger") || m.CompareTag ("TriggerDouble")) {
			// A button re-links only through rows where it sits in the first slot, which is the
			// slot SaveBounds and the linking click use for buttons.
			if (m.gameObject.GetComponent<ButtonGame> () != null) {
				for (int i = 0; i < bounds.GetLength(0); i++)
				{
					if (bounds[i, 0] == x && bounds[i, 1] == y)
					{

						m.gameObject.GetComponent<ButtonGame>().anim = mesh [bounds [i, 2], bounds [i, 3]].GetComponent<Animator>();
					}
				}
			} else if (m.gameObject.GetComponent<TeleBox> () != null) {

				// For a box, both ends of the matching row are re-pointed, so the partner box
				// targets the new object.
				for (int i = 0; i < bounds.GetLength(0); i++)
				{
					if ((bounds[i, 0] == x && bounds[i, 1] == y) || (bounds[i, 2] == x && bounds[i, 3] == y))
					{
						mesh[bounds[i, 0], bounds[i, 1]].GetComponent<TeleBox>().target = mesh[bounds[i, 2], bounds[i, 3]];
						mesh[bounds[i, 2], bounds[i, 3]].GetComponent<TeleBox>().target = mesh[bounds[i, 0], bounds[i, 1]];
					}
				}
			} else if (m.CompareTag("Trigger") || m.CompareTag ("TriggerDouble")) {

				// For a trigger, the button at the other end of the row gets the new object's
				// Animator.
				for (int i = 0; i < bounds.GetLength(0); i++)
				{
					if (bounds[i, 0] == x && bounds[i, 1] == y)
					{
						mesh[bounds[i, 2], bounds[i, 3]].gameObject.GetComponent<ButtonGame>().anim = m.GetComponent<Animator>();
					}
					else if (bounds[i, 2] == x && bounds[i, 3] == y)
					{
						mesh[bounds[i, 0], bounds[i, 1]].gameObject.GetComponent<ButtonGame>().anim = m.GetComponent<Animator>();
					}
				}
			}
		}
	}
	/// <summary>
	/// Получает реальные координаты тайла из его имени или meshpos-класса
	/// </summary>
	/// <returns>The coordinates.</returns>
	/// <param name="g">game object</param>
	public int[] getCoordinates(GameObject g){
		// getCoordinates returns {row, column}, defaulting each part to 0 when it cannot be read.
		int x=0,y=0, c;
		// meshpos is preferred. Otherwise the "block_row|col" name is parsed: characters after '_'
		// collect into x until '|', and the rest become y. For example, "block_4|7" gives {4,7}.
		if (g.GetComponent<meshpos> ()) {
			meshpos mPos = g.GetComponent<meshpos> ();
			x = mPos.x;
			y = mPos.y;
		} else { //backward compatibility for objects without meshpos class
			string chars="";
			bool sw=false;
			char[] buffer = (g.name).ToCharArray ();
			for (int i = 0; i < buffer.Length; i++) {
				if (sw && buffer [i] != '|') {
					chars = chars + buffer [i];
				}
				if (buffer [i] == '_') {
					sw = true;
				}
				if (buffer [i] == '|') {
					if(int.TryParse(chars, out c)){x = c;}
					chars = "";
				}
			}
			if(int.TryParse(chars, out c)){y = c;}
			chars = "";
		}
		return new int[]{ x, y };
	}
	/// <summary>
	/// Изменить обьект по координатам
	/// </summary>
	/// <param name="id">Id.</param>
	/// <param name="mesh_coordinates">Mesh coordinates.</param>
	/// <param name="g">Game object.</param>
	void BlockChange(int id, GameObject g = null, int[] mesh_coordinates = null)
	{
		// BlockChange takes either an object, whose cell is looked up, or explicit coordinates,
		// which then require an object already in mesh at that cell. With neither, it only logs a
		// message.
		int[] coords = null;
		if (mesh_coordinates == null && g!=null) {
			coords = getCoordinates (g);
		} else if (mesh_coordinates != null) {
			coords = mesh_coordinates;
			g = mesh [coords [0], coords [1]].gameObject;
					}
		if (coords != null) {
			// Replacing a box removes every bounds row that touches its cell. Each match is
			// zeroed, then copied out into an array one row shorter.
			if(g.gameObject.CompareTag("Box")){
				// The loop runs to bounds.Length, but the GetLength(0) guard limits it to real
				// rows as the array shrinks.
				for(int i=0;i<bounds.Length;i++){
					if(i < bounds.GetLength(0)){
						if(coords[0] == bounds[i,0] && coords[1] == bounds[i,1] || coords[0] == bounds[i,2] && coords[1] == bounds[i,3]){
							bounds[i,0]=0;
							bounds[i,1]=0;
							bounds[i,2]=0;
							bounds[i,3]=0;
							int newLength = bounds.GetLength(0)-1;
							int[,] newBoundsArray = new int[newLength,4];
							for(int jk = 0; jk<newBoundsArray.GetLength(0); jk++){
								// src skips the removed row i; for example, removing row 1 of 3
								// copies source rows 0 and 2.
								int src = jk < i ? jk : jk + 1;
								if(bounds[src,0]!=0 || bounds[src,1]!=0 || bounds[src,2]!=0 || bounds[src,3]!=0){
									newBoundsArray[jk,0]=bounds[src,0];
									newBoundsArray[jk,1]=bounds[src,1];
									newBoundsArray[jk,2]=bounds[src,2];
									newBoundsArray[jk,3]=bounds[src,3];
								}
								}
							bounds = newBoundsArray;
						}
					}
					}
			}
			// The old name is kept so that name-based coordinate parsing still works for the
			// replacement.
			string mname = g.name;
			DestroyImmediate (mesh [coords [0], coords [1]].gameObject);
			Transform m = Instantiate (objects [id]);


			m.gameObject.name = mname;
			m.position = new Vector3 (spriteSize * coords [1], -spriteSize * coords [0], objects [id].position.z);
			m.SetParent (this.transform);
			// The new tile takes the current brush rotation crot, not the rotation of the tile it
			// replaces.
			rotation [coords[0], coords[1]] = crot;
			m.localEulerAngles = new Vector3 (0, 0, rotation [coords[0], coords[1]] * 90);
			// Only one of TeleBox or meshpos gets the coordinates: a prefab carrying both gets
			// them only on its TeleBox.
			if (m.gameObject.GetComponent<TeleBox> ()) {
				m.gameObject.GetComponent<TeleBox> ().x = coords [0];
				m.gameObject.GetComponent<TeleBox> ().y = coords [1];
			} else if (m.gameObject.GetComponent<meshpos> ()) {
				m.gameObject.GetComponent<meshpos> ().x = coords [0];
				m.gameObject.GetComponent<meshpos> ().y = coords [1];
			}
				mesh [coords [0], coords [1]] = m;
				parsed [coords [0], coords [1]] = id;
				// A button's stored activity is read back from its fresh Animator flags, encoded
				// as on = 10 plus secondary = 1; every other tile stores 0.
				if (m.GetComponent<ButtonGame> ()) {
					int state = 0;
					Animator anim = m.GetComponent<Animator> ();
					if (anim.GetBool ("on")) {
						state = 10;
					}
					if (anim.GetBool ("secondary")) {
						state++;
					}
					activity [coords [0], coords [1]] = state;
				} else {
					activity [coords [0], coords [1]] = 0;
				}
					// Any pending box selection is dropped after the change.
					box1 = null;
					box2 = null;
		} else {
			Debug.Log ("Sorry, i can't do that. Check parameters of BlockChange( xxx , yyy ) !");
		}
	}
	/// <summary>
	/// Открыть файл по имени /patch/filename
	/// </summary>
	/// <param name="n">name</param>
	public void OpenFile(string n)
	{
		// Only sets the name that Parse will look up under the current folder, then hands control
		// to uic.Tst with the folder flag.
		filename.text = n;
		uic.Tst(uic.isOpenNetFldr);
	}
	/// <summary>
	/// Режим редактора on/of
	/// </summary>
	public void ChangeMode()
	{
		// Flipping the mode then reloading matters: Reload instantiates empty cells and enables
		// colliders only in editor mode.
		isEditorMode = !isEditorMode;
		isEditorChanged = isEditorMode;
		Reload (false);
		Camera.main.gameObject.GetComponent<CameraControl> ().ChangeMode (isEditorMode);
		// Gravity is set after Reload, because Reload forces straight-down gravity. Editor mode
		// zeroes it and play mode restores the value saved in Start.
		if (isEditorMode) {
			transform.position = new Vector3 (transform.position.x, transform.position.y, -5);
			mus.clip = uic.music_edit [UnityEngine.Random.Range (0, uic.music_edit.Length)];
			Physics2D.gravity = Vector2.zero;
		} else {
			transform.position = new Vector3 (transform.position.x, transform.position.y, 0);
			mus.clip = uic.music_game [uic.bg_id] [UnityEngine.Random.Range (0, uic.music_game [uic.bg_id].Length)];
			Physics2D.gravity = grav;

		}
		if (Stats.set_music) {
			mus.volume = PlayerPrefsPlus.GetFloat("volume_music");
			mus.Play ();
		}

	}
	/// <summary>
	/// Удаление файла по пути filepath
	/// </summary>
	/// <param name="filepath">Filepath.</param>
	public void DeleteFile(string filepath)
	{
		// The file is removed from whichever folder the UI currently shows, under the name plus
		// ".lvl".
		string folder;
		if (uic.isOpenNetFldr) {
			folder = FILES_NET;
		} else {
			folder = FILES_LOCAL;
		}
		// File.Delete does not raise an error for a file that does not exist.
		File.Delete(folder+"/"+filepath+".lvl");
		uic.Tst(uic.isOpenNetFldr);
	}
	/// <summary>
	/// Сохранить файл по пути filename
	/// </summary>
	public void SaveTo()
	{

		// bounds is synced with the live links first, so the saved link rows match what is on
		// screen.
		SaveBounds();
		if (!Directory.Exists (FILES_LOCAL))
		{
			Directory.CreateDirectory (FILES_LOCAL);
		}
		// Sized for the tile rows, the separator, the link rows, the background line and one extra
		// unset entry. CompressText writes that extra entry as an empty line.
		string[] lns = new string[parsed.GetLength(0) + 1 + bounds.GetLength(0)+2];

		for (int i = 0; i < parsed.GetLength(0); i++)
		{
			for (int j = 0; j < parsed.GetLength(1); j++)
			{
				// Each cell is written as "tile r rotation a activity |"; for example, a row of
				// two cells becomes "3r0a0|5r2a10|", the exact grammar Parse reads.
				lns[i] = lns[i] + parsed[i, j] + "r" + rotation[i, j] + "a" + activity[i, j] + "|";
			}
		}
		// The separator line begins with '=', which is what Parse uses to split tile rows from
		// link rows.
		lns[parsed.GetLength(0)] = "=====";
		for (int i = 0; i < bounds.GetLength(0); i++)
		{
			lns[i + parsed.GetLength(0) + 1] = bounds[i, 0] + "." + bounds[i, 1] + "." + bounds[i, 2] + "." + bounds[i, 3] + ".";
		}
		// A background line such as "2b" follows the link rows; Parse reads it through the 'b'
		// case of the link loop.
		lns[parsed.GetLength(0) + 1+bounds.GetLength(0)] = uic.bg_id + "b"; //background id
		CompressText (lns, FILES_LOCAL + "/" + filename.text + ".lvl");
		uic.Tst(false);
	}
	/// <summary>
	/// Сохранить текст файла
	/// </summary>
	public void SaveText()
	{
		// Same output as SaveTo, plus a plain-text copy named "<name>.txt" next to the ".lvl"
		// file.
		SaveBounds();
		if (!Directory.Exists (FILES_LOCAL))
		{
			Directory.CreateDirectory (FILES_LOCAL);
		}
		string[] lns = new string[parsed.GetLength(0) + 1 + bounds.GetLength(0)+2];

		for (int i = 0; i < parsed.GetLength(0); i++)
		{
			for (int j = 0; j < parsed.GetLength(1); j++)
			{
				lns[i] = lns[i] + parsed[i, j] + "r" + rotation[i, j] + "a" + activity[i, j] + "|";
			}
		}
		lns[parsed.GetLength(0)] = "=====";
		for (int i = 0; i < bounds.GetLength(0); i++)
		{
			lns[i + parsed.GetLength(0) + 1] = bounds[i, 0] + "." + bounds[i, 1] + "." + bounds[i, 2] + "." + bounds[i, 3] + ".";
		}
		lns[parsed.GetLength(0) + 1+bounds.GetLength(0)] = uic.bg_id + "b"; //background id
		CompressText (lns, FILES_LOCAL + "/" + filename.text + ".lvl");
		// CompressText already writes "<name>.lvl.txt", so this adds a second readable copy under
		// a different name.
		File.WriteAllLines(FILES_LOCAL + "/" + filename.text + ".txt",lns);
		uic.Tst(false);
	}
	/// <summary>
	/// Поворот для будущих блоков (при установке)
	/// </summary>
	/// <param name="isClockwise">If set to <c>true</c> is clockwise.</param>
	public void Rotate(bool isClockwise)
	{
		// Same wrapping as RotateBlock, but it changes the brush rotation used for future
		// placements.
		if (isClockwise)
		{
			crot--;
		}
		else
		{
			crot++;
		}
		// For example, crot 3 turned counter-clockwise becomes 4 and wraps to 0.
		if (crot > 3)
		{
			crot = 0;
		}
		else if (crot < 0)
		{
			crot = 3;
		}
		UpdateCBrush();
	}
	/// <summary>
	/// Обновить иконку cbrush
	/// </summary>
	public void UpdateCBrush()
	{
		// The icon copies the brush prefab's sprite and the crot*90 roll, so every brush prefab
		// needs a SpriteRenderer.
		cbrush.sprite = objects[brush1].GetComponent<SpriteRenderer>().sprite;
		cbrush.rectTransform.localEulerAngles = new Vector3(0, 0, crot * 90);
		cbrush.GetComponent<RectTransform>().localScale = Vector3.one;
	}
	/// <summary>
	/// Удалить связь колесом
	/// </summary>
	public void DelBound()
	{
		// Only the live references are cleared here; bounds drops the link the next time
		// SaveBounds runs, as in Backup or a save.
		if (hit_transform.gameObject.GetComponent<ButtonGame>())
		{
			hit_transform.gameObject.GetComponent<ButtonGame>().anim = null;
		}
		// The partner box is unlinked too, so neither side keeps a one-way target.
		if (hit_transform.gameObject.GetComponent<TeleBox>())
		{
			if (hit_transform.gameObject.GetComponent<TeleBox>().target && hit_transform.gameObject.GetComponent<TeleBox>().target.gameObject.GetComponent<TeleBox>())
			{
				hit_transform.gameObject.GetComponent<TeleBox>().target.gameObject.GetComponent<TeleBox>().target = null;
			}
			hit_transform.gameObject.GetComponent<TeleBox>().target = null;
		}
	}
	/// <summary>
	/// Хитрый метод для колеса, чтобы удалить объект
	/// </summary>
	public void DeleteObj()
	{
		// Only tiles of this grid can be erased from the wheel; the wheel is hidden either way.
		if (hit_transform.parent.gameObject == this.gameObject)
		{
			BlockChange(0, hit_transform.gameObject);
		}
		uic.WheelHide();
	}
	/// <summary>
	/// Взаимодействие с анимационными блоками колесом
	/// </summary>
	public void Interact(bool isPrimary)
	{
		// Interact toggles one flag on the last pressed tile's Animator and stores the result in
		// activity.
		var animator = hit_transform.gameObject.GetComponent<Animator>();
		if (isPrimary)
		{
			animator.SetBool("on", !animator.GetBool("on"));
		}
		else
		{
			animator.SetBool("secondary", !animator.GetBool("secondary"));
		}
		// The cell is parsed from the object name only ("block_row|col"), not from meshpos.
		GameObject g = hit_transform.gameObject;
		string chars="";
		int x=0,y=0,c;
		bool sw=false;
		char[] buffer = (g.name).ToCharArray ();
		for (int i = 0; i < buffer.Length; i++) {
			if (sw && buffer [i] != '|') {
				chars = chars + buffer [i];
			}
			if (buffer [i] == '_') {
				sw = true;
			}
			if (buffer [i] == '|') {
				if(int.TryParse(chars, out c)){x = c;}
				chars = "";
			}
		}
		if(int.TryParse(chars, out c)){y = c;}
		chars = "";
		// Encodes the flags as on = 10 plus secondary = 1. For example, on with secondary becomes
		// 11, and secondary alone becomes 1.
		int binaryOn = 0;
		if (animator.GetBool ("on")) {
			binaryOn = 10;
		}
		if (animator.GetBool ("secondary")) {
			binaryOn++;
		}
		activity [x,y] = binaryOn;
		if (hit_transform.gameObject.GetComponent<ButtonGame> ())
		{
			hit_transform.gameObject.GetComponent<ButtonGame>().Reload();
		}
	}
	/// <summary>
	/// Телепортация персонажа в стартовую точку
	/// </summary>
	public void ToStartPos()
	{
		// startPos comes from the player tile's position in the last Reload.
		if (PlayerControl.instance != null)
		{
			PlayerControl.instance.transform.position = startPos;
		}
	}
	/// <summary>
	/// Самоубийство персонажа
	/// </summary>
	public void Suicide()
	{
		if (PlayerControl.instance != null)
		{
			PlayerControl.instance.Suicide();
		}
	}
	/// <summary>
	/// Получить угол поворота блока
	/// </summary>
	/// <returns>The rotation.</returns>
	public int GetRotation(int x, int y)
	{
		// Returns 0 until Parse has allocated the rotation array.
		if (rotation != null)
		{
			return rotation[x, y];
		}
		else
		{
			return 0;
		}
	}
	/// <summary>
	/// Уродливый метод для связи с сервером. После десятков попыток нормально и без зависаний дергать сервер так и не получилось, лучше не трогать.
	/// </summary>
	/// <param name="lvlname">Lvlname.</param>
	IEnumerator DloadFile(string lvlname){
		// The indicator stays visible while the request runs and is hidden after a short wait.
		uic.inet.SetActive(true);
		yield return new WaitForSeconds (0.01f);
		// The target path lies in the online folder under the working directory. An existing file
		// of the same name is overwritten.
		string p = Path.GetFullPath (".") + "/" + FILES_NET + "/" + lvlname + ".lvl";
		string url = "http://levels.example/TBall/Levels/" + lvlname + ".lvl";
		var www = new WWW (url);
		yield return www;
		while (www.isDone == false) {
		}
		// The file is written only when the request reported no error.
		if (www.error == null) {
			File.WriteAllBytes (p, www.bytes);
		}

		yield return new WaitForSeconds (0.01f);
		uic.inet.SetActive(false);
	}
	/// <summary>
	/// Здесь начинается стыдное. Не стоит кидаться камнями в мою лень и непрофессионализм, мне это не нравится. но доделывать некогда, а ничего не работало.
	/// </summary>
	/// <param name="localFileName">Local file name.</param>
	/// <param name="uploadURL">Upload url.</param>
	IEnumerator UploadFileCo(string localFileName, string uploadURL) {
		string[] lns = new string[1];
		// The player's platform id is compared against names listed on a block-list page.
		string id = Social.localUser.id;
		lns[0] = Social.localUser.userName;
		bool isBanned = false;

		// Парсинг если надо быть заботливым к серверу - лучше не использовать этот метод напрямую (там мегавсратый бот)
		// Вместо этого запрашивать необходимые ссылки на координаты блоков (лучше сразу обработанные).
		// и постить данные в определенный метод php с кучей параметров
		string uri = "http://levels.example/TBall/Blacklist";
		uic.inet.SetActive(true);
		yield return new WaitForSeconds(0.01f);
		// Captures each link text ending in "_id" as a name.
		Regex reg = new Regex("<a href=\".*\"> (?<name>.*)_id</a>");
		var q = new WWW(uri);
		yield return q;
		var result = q.text;
		MatchCollection matches = reg.Matches(result); 
		// The upload is aborted only when the page yields no matches and the request also failed.
		if (matches.Count == 0 && q.error != null) {
			print("parse failed.");
			uic.inet.SetActive(false); 
			yield break;
		}
		// A name equal to the player's id marks the player as banned, which leads to "Access
		// denied" below.
		foreach (Match match in matches) {
			if (!match.Success)continue; 
			if (id == match.Groups["name"].ToString()) {
				isBanned = true;
				uic.inet.SetActive(false);
				yield return true;
			}
		}
		// The local file is read through a file URL before it is posted.
		if (!isBanned) {
			var localFile = new WWW ("file:///" + localFileName);
			yield return localFile;
			// Files must be under 102400 bytes (100 KiB); larger ones only produce an error
			// message.
			if (localFile.size < 102400) {
				if (localFile.error == null) {
					Debug.Log ("Loaded file successfully");
				} else {
					Debug.Log ("Open file error: " + localFile.error);
					yield break;
				}
				uic.inet.SetActive(true);
				yield return new WaitForSeconds(0.01f);
				// The posted file name is the local path followed by "@", the player id and "_id".
				// The server's reply text is then shown to the player.
				WWWForm postForm = new WWWForm ();
				postForm.AddBinaryData (
					"theFile",
					localFile.bytes,
					localFileName + "@" + id + "_id",
					"text/plain");
				var upload = new WWW (uploadURL, postForm);

				yield return upload; 
				if (upload.error == null) {
					Debug.Log ("upload done :" + upload.text);
				} else {
					Debug.Log ("Error during upload: " + upload.error);
				}
				uic.ShowInfo(upload.text,2,Color.yellow,Color.black);
			} else {
				uic.ShowInfo("Error!      File too big.",2,Color.red,Color.black);
			}
			yield return new WaitForSeconds(0.01f);
		} else {
			uic.ShowInfo("Access denied",2,Color.white,Color.red);
			print ("Access denied");
		}
		uic.inet.SetActive(false);
	}
	/// <summary>
	/// Загрузка файла на сервер
	/// </summary>
	/// <param name="file">File.</param>
	public void UploadFile(string file){
		// Authenticates with the social platform first if needed; the upload starts only after a
		// successful login.
		if (!Social.localUser.authenticated) {
			Debug.Log ("not auth....");
			Social.localUser.Authenticate ((bool success) => {
				if (success) {
					Debug.Log ("You've successfully logged in");
					StartCoroutine ((UploadFileCo (Path.GetFullPath (".") + "/" + FILES_LOCAL + "/" + file + ".lvl", uploadUrl)));
				} else {
					Debug.Log ("Login failed for some reason");
				}
			}
				);
		} else {
			StartCoroutine ((UploadFileCo (Path.GetFullPath (".") + "/" + FILES_LOCAL + "/" + file + ".lvl", uploadUrl)));
		}
	}
	/// <summary>
	/// Скачивание файла с сервера
	/// </summary>
	/// <param name="lvlname">Name.</param>
	public void DownloadFile(string lvlname){
		// Starts the download coroutine; the file lands in the online folder.
		StartCoroutine (DloadFile (lvlname));
	}
	public void CheckFileOnServer(string name){
		// Same login gate as UploadFile, but it starts the server check instead.
		if (!Social.localUser.authenticated) {
			Debug.Log ("not auth....");
			Social.localUser.Authenticate ((bool success) => {
				if (success) {
					Debug.Log ("You've successfully logged in");
					StartCoroutine (CheckOnServer (name));
				} else {
					Debug.Log ("Login failed for some reason");
				}
			}
				);
		} else {
			StartCoroutine(CheckOnServer(name));
		}
	}
	/// <summary>
	/// Проверка - есть ли какой-нибудь файл на сервере
	/// </summary>
	/// <param name="name">Name.</param>
	public IEnumerator CheckOnServer(string name){
		string suffix = string.Empty;
		string id = Social.localUser.id;
		string uri = "http://levels.example/TBall/Levels";
		uic.inet.SetActive(true);
		// The answer is left in isFileToSendExists, since a started coroutine returns nothing to
		// its caller.
		isFileToSendExists = false;
		yield return new WaitForSeconds(0.01f);
		// Matches link texts ending in ".lvl" on the first listing.
		Regex reg = new Regex("<a href=\".*\"> (?<name>.*).lvl</a>"); 
		// Runs two passes: first the public level listing compared with the bare name, then the
		// upload listing compared with name + ".lvl@" + id, using a pattern for names ending
		// "_id".
		for (int i = 0; i < 2; i++) {
			var q = new WWW (uri);
			yield return q;
			var result = q.text;
			MatchCollection matches = reg.Matches (result); 
			// A listing with no matches is reported, and the loop then moves on to the next pass.
			if (matches.Count == 0) {
				print ("parse failed.");
				uic.inet.SetActive (true); 
				isFileToSendExists = false;
				yield return false;
			}
			foreach (Match match in matches) {
				if (!match.Success) continue; 
				// The first match sets the flag, hides the indicator and ends the coroutine.
				if (name + suffix == match.Groups ["name"].ToString ()) {
					isFileToSendExists = true;
					uic.inet.SetActive (false);
					yield break;
				}

			}
			uri = "http://levels.example/TBall/Upload";
			suffix = ".lvl@" + id;
			reg = new Regex ("<a href=\".*\"> (?<name>.*)_id</a>");
		}
		if(!isFileToSendExists){isFileToSendExists = false;}
		uic.inet.SetActive(false);
		yield return new WaitForSeconds(0.01f);
		yield return false;
	}
	/// <summary>
	/// Записать архивированный текст в файл. Запись LZF-архивированного файла в путь path
	/// </summary>
	/// <param name="text">Text.</param>
	/// <param name="path">Path.</param>
	public string CompressText(string[] text,string path){
		// Each line, including the last, is followed by '\n', so Parse's split yields one empty
		// trailing entry.
		var sourcefile = "";
		for (int i = 0; i < text.Length; i++) {
			sourcefile = sourcefile + text[i] + '\n';
		}
		// The text is encoded as ASCII, so any non-ASCII character is stored as '?'. The bytes are
		// then LZF-packed with CLZF2.
		File.WriteAllBytes(path,CLZF2.Compress (System.Text.Encoding.ASCII.GetBytes(sourcefile)));
		// A plain copy is written beside the packed file, at the same path with ".txt" appended.
		File.WriteAllText (path + ".txt", sourcefile);
		return "OK";
	}
	/// <summary>
	/// Прочитать LZF-архивированный файл.
	/// </summary>
	/// <returns>The file.</returns>
	/// <param name="archive">Archive.</param>
	public string DecompressFile(string archive){
		// Inverse of CompressText: unpacks with CLZF2 and decodes ASCII; the result is split on
		// '\n' by Parse.
		return System.Text.Encoding.ASCII.GetString (CLZF2.Decompress (File.ReadAllBytes (archive)));
	}

	public void Backup()
	{
		// Wraps before writing. For example, a counter of 51 becomes 0, so slots stay within
		// 0..backupMax.
		if (backupCounter > backupMax)
		{
			backupCounter = 0;
		}
		// bounds is refreshed from the live links so the snapshot matches the screen; the lines
		// use the same format as SaveTo.
		SaveBounds();
		string[] lns = new string[parsed.GetLength(0) + 1 + bounds.GetLength(0) + 2];

		for (int i = 0; i < parsed.GetLength(0); i++)
		{
			for (int j = 0; j < parsed.GetLength(1); j++)
			{
				lns[i] = lns[i] + parsed[i, j] + "r" + rotation[i, j] + "a" + activity[i, j] + "|";
			}
		}
		lns[parsed.GetLength(0)] = "=====";
		for (int i = 0; i < bounds.GetLength(0); i++)
		{
			lns[i + parsed.GetLength(0) + 1] = bounds[i, 0] + "." + bounds[i, 1] + "." + bounds[i, 2] + "." + bounds[i, 3] + ".";
		}
		lns[parsed.GetLength(0) + 1 + bounds.GetLength(0)] = uic.bg_id + "b"; //background id
		// The snapshot goes to the "backupN" cache slot, and the counter then points at the next
		// slot. For example, an edit at counter 9 writes backup9, the state before that edit, and
		// leaves the counter at 10.
		CompressText(lns, Application.temporaryCachePath + "/backup" + backupCounter);
		backupCounter++;
	}
	public void Undo(bool isRedo)
	{
		// Undo looks at the slot before the counter, and redo at the slot after it. For example,
		// at counter 10, undo loads backup9 and sets the counter to 9.
		int backupIndex;
		if (!isRedo) {
			backupIndex = backupCounter-1;
		} else {
			backupIndex = backupCounter+1;
		}
		// Nothing happens when the target slot file does not exist; for example, redo right after
		// an undo needs a later snapshot to exist.
		if (File.Exists (Application.temporaryCachePath + "/backup" + backupIndex)) {
			if (!isRedo) {
				backupCounter--;

			} else {
				backupCounter++;
			}
			// After stepping, the counter is wrapped back into 0..backupMax.
			if (backupCounter < 0) {
				backupCounter = backupMax;
			} else if (backupCounter > backupMax) {
				backupCounter = 0;
			}
			// The snapshot is loaded by pointing Stats.openfile at its path, which Parse reads
			// first. Parse resets it to "_", so the previous value is restored afterwards.
			string curr_name = Stats.openfile;
			Stats.openfile = Application.temporaryCachePath + "/backup" + backupCounter;
			Parse ();
			Reload (false);
			Stats.openfile = curr_name;
		}
	}
	public void CleanBackups()
	{
		// Deletes every snapshot slot from 0 through backupMax inclusive.
		for (int i = 0; i <= backupMax; i++) {
			if (File.Exists(Application.temporaryCachePath+"/backup"+i)) {
				File.Delete (Application.temporaryCachePath+"/backup"+i);
			}
		}
	}
	void OnApplicationQuit()
	{
		// Snapshots are removed when the application quits.
		CleanBackups();
	}
}
