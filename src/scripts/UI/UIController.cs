/*
 * Drives the play and level-editor interface as a scene-wide singleton. Awake makes the newest
 * UIController the shared instance, destroying an older one's GameObject. Start then wires the
 * mode switch, restores the saved UI scale, builds the brush palette and level-file list, and
 * applies background 0. Button handlers read and write game state held in Tiler, PlayerControl and
 * Stats, such as the campaign level, difficulty and current brush. Purchases run in two steps: a
 * buff method stores an action in _waitforAction, and OnConfirmed runs it once. Timed buff icons,
 * the info banner and the server level list are driven by coroutines on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    private const string URI_RATEUS_GOOGLE = "https://play.google.com/store/apps/details?id=com.belvelin.fluffball";
    private const string URI_RATEUS_APPLE = "";
    private const string URI_RATEUS_WINDOWS = "";

    /// <summary>
    /// One background theme; SetBackground copies each field onto the renderer with the matching
    /// number, sky onto bgr_00 through ground2 onto bgr_06.
    /// </summary>
    [Serializable]
    public class BackgroundMaterialsList
    {
        public Material tex00_sky;
        public Material tex01_back;
        public Material tex02_front;
        public Material tex03_div1;
        public Material tex04_gronud1;
        public Material tex05_div2;
        public Material tex06_ground2;
    }
    /// <summary>
    /// Set in Awake to the most recently awakened UIController, so other scripts reach the current
    /// scene's interface through it.
    /// </summary>
    public static UIController instance;

    public CameraControl c;

    /// <summary>
    /// Flipped by ExitDialog; while true, both the play-only and editor-only panels stay hidden.
    /// </summary>
    bool isExitDialogShown;

    /// <summary>
    /// Brush prefabs copied from Tiler in Start; opos indexes them and ChangeObj keeps it within 0
    /// to objects.Length - 1.
    /// </summary>
    Transform[] objects;

    int opos;
    public Transform objPos;
    public Transform bgParent;
    public RectTransform scroll;
    public RectTransform filebuttons;
    public RectTransform servfilebuttons;
    public RectTransform exitdialog;

    public RectTransform nullButton;
    public RectTransform toStartPos;
    public RectTransform modeButton;
    public RectTransform buttonsOpenFile;
    public RectTransform butonsDownloadLevels;

    public RectTransform panelDelDialog;
    public RectTransform HowToPlay;

    public RectTransform paneSend;
    public RectTransform panelOpen;
    public RectTransform panelSendExist;
    public RectTransform panelLoadingServ;

    public RectTransform panelEnd;
    public RectTransform panelInfo;
    /// <summary>
    /// Pending coroutine that hides panelInfo; ShowInfo stops it before starting a new one, so only
    /// the latest message's timer hides the banner.
    /// </summary>
    Coroutine hideInfo;
    public RectTransform _onlyGame;
    public RectTransform _onlyEditor;
    public RectTransform _modeSwitch;
    public RectTransform diedPanel;
    public UIAcceptDialog delDialog;

    public Text delText;
    public Text currBG;

    public Text scaleCurrent;
    public Scrollbar scrollbarr;

    public RectTransform wheel;
    Animator wanim;

    Transform wheeltarget;

    public AudioClip[] music_l1;
    public AudioClip[] music_l2;
    public AudioClip[] music_l3;
    public AudioClip[] music_l4;
    public AudioClip[] music_l5;
    public AudioClip[] music_l6;
    public AudioClip[] music_edit;
    /// <summary>
    /// Built in Awake from the six per-level arrays, so index 0 holds music_l1 and index 5 holds
    /// music_l6.
    /// </summary>
    public AudioClip[][] music_game;

    public ArrayList lvlserver;

    public GameObject inet;
    /// <summary>
    /// Which folder Tst listed last; when true, each file entry also loses its share button.
    /// </summary>
    public  bool isOpenNetFldr;

    public Text levelTime;
    public Text levelname;
    public Text levelcoins;
    public Text leveldeaths;

    public Renderer bgr_00;
    public Renderer bgr_01;
    public Renderer bgr_02;
    public Renderer bgr_03;
    public Renderer bgr_04;
    public Renderer bgr_05;
    public Renderer bgr_06;
    public Renderer bgr_07;

    public float[] spd_sky;
    public float[] spd_top;
    public float[] spd_grass;
    public float[] spd_ground;
    public float[] spd_rocks;
    public float[] spd_bottom;

    /// <summary>
    /// Index of the applied background theme; SetBackground updates it only for ids inside
    /// bgMaterials.
    /// </summary>
    public int bg_id = 0;
    public RectTransform boxButton;
    public RectTransform helpEdit;

    /// <summary>
    /// Z coordinate given to the wheel when UpdWheel moves it over an object.
    /// </summary>
    public float tst;
    public float scrollBGSpeed = 0f;

    public RectTransform[] offEditOnly;
    public RectTransform[] help;

    public GameObject saveToText;
    public GameObject guide;

    public bool isEditOnly = false;

    public GameObject buttonShield;

    [SerializeField]
    private GameObject[] particlesForSkins;
    public BackgroundMaterialsList[] bgMaterials;

    private int _keysTotal;
    private int _keysRemaining;

    [SerializeField]
    private Text _textKeys;

    [SerializeField]
    private Text _textCoins;

    private delegate void WaitForDelegate();

    /// <summary>
    /// Action waiting for the question panel's confirmation; OnConfirmed invokes and then clears
    /// it.
    /// </summary>
    private WaitForDelegate _waitforAction;

    [SerializeField]
    private QuestionPanel _questionPanel;

    [SerializeField]
    private Image _buffJump;
    [SerializeField]
    private Image _buffJumpDonate;
    [SerializeField]
    private Image _buffShield;
    [SerializeField]
    private Image _buffShieldDonate;
    [SerializeField]
    private Image _buffSave;
    [SerializeField]
    private Image _buffSaveDonate;

    [SerializeField]
    private GameObject _panelRateUs;

    private float reminder = 15f;

    /// <summary>
    /// Images with a running countdown; ConsumeBuffCo skips an image already listed, so each icon
    /// has at most one countdown at a time.
    /// </summary>
    private List<Image> imgsTimer = new List<Image>();

    public Color colorTimeBetter;
    public Color colorTimeWorst;

    /// <summary>
    /// Result faces; ShowEndPanel turns on exactly one of them, chosen by the share of coins
    /// collected.
    /// </summary>
    public GameObject _panelEndBall;
    public GameObject _face_0;
    public GameObject _face_1_33;
    public GameObject _face_34_66;
    public GameObject _face_67_99;
    public GameObject _face_100;

    public void OnClickRateUs()
    {
        // Storing DateTime.MaxValue as the next reminder date means the date check in ShowEndPanel
        // does not come due again.
        Application.OpenURL(URI_RATEUS_GOOGLE);
        PlayerPrefsPlus.SetString("dateRateUs", DateTime.MaxValue.ToString());
        ShowInfo("Thank you!", 3f, Color.green, Color.white);
    }

    /// <summary>
    /// Show amount of coins that player need to collect and that is left 
    /// </summary>
    public void ShowCoins()
    {
        // Shows 0 collected when no player exists, otherwise for example "3/10" with 3 coins
        // picked of 10 on the level.
        _textCoins.text = (PlayerControl.instance ? PlayerControl.instance.GetCollectedCoins : 0) + "/" + Tiler.instance.coinsOnLevel;
    }

    public void ShowEndPanel(int coins, float time, float timeOld = -1f)
    {
        panelEnd.gameObject.SetActive(true);
        panelEnd.GetComponent<Animator>().SetBool("isOn", true);
        _panelEndBall.SetActive(true);
        // Coin ratio for the face; 0 coins of 0 gives NaN and counts as full. Example: 4 of 12 is
        // 0.333, which is above 0.33 and selects _face_34_66.
        float res = coins / (float) Tiler.instance.coinsOnLevel;
        if (float.IsNaN(res))
        {
            res = 1f;
        }
        _face_0.SetActive(false);
        _face_1_33.SetActive(false);
        _face_34_66.SetActive(false);
        _face_67_99.SetActive(false);
        _face_100.SetActive(false);
        if (res == 0f)
        {
            _face_0.SetActive(true);
        }
        else if (res > 0f && res <= 0.33f)
        {
            _face_1_33.SetActive(true);
        }
        else if (res > 0.33f && res <= 0.66f)
        {
            _face_34_66.SetActive(true);
        }
        else if (res > 0.66f && res <= 0.99f)
        {
            _face_67_99.SetActive(true);
        }
        else if (res > 0.99f)
        {
            _face_100.SetActive(true);
        }

        // Difference from the previous time. Example: time 12.5 and timeOld 14 give -1.5, shown as
        // "12.5s (-1.5)" in colorTimeBetter. With timeOld -1 there is no bracket, and the better
        // color is used. A negative time or coin count shows "Skipped" and 0 coins.
        float ttime = time - timeOld;
        levelname.text = Tiler.instance.levelname;
        levelTime.text = time < 0 || coins < 0 ? "Skipped" : time.ToString("##.##") + "s " + (timeOld < 0 ? string.Empty : "(" + (ttime >= 0 ? "+" : string.Empty) + ttime.ToString("#.##") + ")");
        levelTime.color = ttime < 0 || timeOld == -1 ? colorTimeBetter : colorTimeWorst;
        levelcoins.text = time < 0 || coins < 0 ? "0" : coins.ToString();
        leveldeaths.text = PlayerControl.instance.deaths.ToString();

        // Rate-us scheduling. The first completion stores a date five minutes ahead. Later, once
        // more than two levels are completed in the session and that date has passed, the panel
        // opens and the date moves one day ahead.
        if (PlayerPrefsPlus.HasKey("dateRateUs"))
        {
            if (Stats.levelsCompletedOnSession <= 2)
            {
                return;
            }
            DateTime date = DateTime.Parse(PlayerPrefsPlus.GetString("dateRateUs"));
            if (DateTime.Compare(DateTime.Now, date) >= 0)
            {
                _panelRateUs.SetActive(true);
                PlayerPrefsPlus.SetString("dateRateUs", DateTime.Now.AddDays(1d).ToString());
            }
        }
        else
        {
            PlayerPrefsPlus.SetString("dateRateUs", DateTime.Now.AddMinutes(5d).ToString());
        }
    }

    /// <summary>
    /// Set value of total keys 
    /// </summary>
    public void SetKeysTotal()
    {
        // Adds one key to the total and resets remaining to it, so the label reads 0 collected;
        // for example, the third call shows "0/3".
        _keysTotal++;
        _keysRemaining = _keysTotal;
        _textKeys.text = (_keysTotal - _keysRemaining) + "/" + _keysTotal;
    }

    /// <summary>
    /// Set value of total keys 
    /// </summary>
    /// <param name="keys">Total keys by a game logic</param>
    public void SetKeysTotal(int keys)
    {
        // Replaces the count in one step, with the same 0-collected label as the counting
        // overload.
        _keysTotal = keys;
        _keysRemaining = _keysTotal;
        _textKeys.text = (_keysTotal - _keysRemaining) + "/" + _keysTotal;
    }

    /// <summary>
    /// Decrement keys remaining to take
    /// </summary>
    public void SetKeysRemaining()
    {
        // One key picked up; with 3 keys and one taken, the label shows "1/3".
        _keysRemaining--;
        _textKeys.text = (_keysTotal - _keysRemaining) + "/" + _keysTotal;
    }

    void Start()
    {
        // Subscribed before any buy button can open the panel, so a confirmation always reaches
        // OnConfirmed.
        _questionPanel.onConfirmed += OnConfirmed;
        c = Camera.main.GetComponent<CameraControl>();
        currBG.text = bg_id.ToString();
        UpdUI(c.isEditorMode);
        objects = Tiler.instance.objects;
        opos = 0;
        // Fills the brush palette and file list for the folder flag set in the inspector.
        Tst(isOpenNetFldr);
        wanim = wheel.GetComponent<Animator>();
        // The animator is cached just above, so WheelHide closes the wheel instead of only
        // fetching the component.
        WheelHide();
        c.OnModeChanged += UpdUI;

        // With help turned off, every help object is destroyed; null slots are skipped.
        if (PlayerPrefsPlus.GetBool("noHelp"))
        {
            for (int i = 0; i < help.Length; i++)
            {
                if (help[i])
                {
                    Destroy(help[i].gameObject);
                }
            }
        }

        // A saved scale is reapplied and its slider hidden; scaleFactorr also writes the value
        // back to prefs.
        if (PlayerPrefsPlus.GetBool("UIScaleSet") && PlayerPrefsPlus.HasKey("UIScaleSet") && PlayerPrefsPlus.HasKey("UIScale"))
        {
            scrollbarr.gameObject.SetActive(false);
            scrollbarr.value = PlayerPrefsPlus.GetFloat("UIScale");
            scaleFactorr();

            // How-to-play is kept only for the first campaign level with help on, and shown only
            // in play mode on difficulty 0.
            if (PlayerPrefsPlus.GetBool("noHelp") || (Stats.nextLevel != 1))
            {
                Destroy(HowToPlay.gameObject);
            }

            if (!Stats.isEditorMode && (Stats.nextLevel == 1) && (Stats.difficulty == 0) && !PlayerPrefsPlus.GetBool("noHelp") && HowToPlay.gameObject)
            {
                HowToPlay.gameObject.SetActive(true);
            }
        }
        else
        {
            // No saved scale yet, so the slider is shown for the player to pick one.
            scrollbarr.gameObject.SetActive(true);
        }

        if (isEditOnly)
        {
            for (int i = 0; i < offEditOnly.Length; i++)
            {
                offEditOnly[i].gameObject.SetActive(false);
            }
        }

        // In play mode the mode switch and editor help are hidden; in editor mode the play guide
        // is removed.
        if (!Stats.isEditorMode)
        {
            modeButton.gameObject.SetActive(false);
            if (helpEdit != null)
            {
                helpEdit.gameObject.SetActive(false);
            }
        }
        else
        {
            Destroy(guide);
            if (helpEdit != null)
            {
                helpEdit.gameObject.SetActive(true);
            }
        }

        SetBackground(0);
        ShowCoins();
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            if (instance)
            {
                Destroy(instance.gameObject);
            }
            instance = this;
        }

        music_game = new AudioClip[][] { music_l1, music_l2, music_l3, music_l4, music_l5, music_l6};
    }

    void Update()
    {
        // The Pause button toggles the exit dialog, so pressing it again closes the dialog.
        if (Input.GetButtonDown("Pause"))
        {
            ExitDialog();
        }
    }

    public void scaleFactorr()
    {
        // Maps the 0..1 slider onto a canvas scale of 0.6..2.3; for example 0.5 gives 1.45. The
        // value is saved so Start can restore it.
        GetComponent<CanvasScaler>().scaleFactor = (0.6f + 1.7f * scrollbarr.value);
        PlayerPrefsPlus.SetFloat("UIScale", scrollbarr.value);
        PlayerPrefsPlus.SetBool("UIScaleSet", true);
    }

    public void UpdUI(bool value)
    {
        _onlyEditor.gameObject.SetActive(value);
        _onlyGame.gameObject.SetActive(!value);
    }

    public void ShowInfo(string text, float time, Color color, Color bg_color)
    {
        // Darkens the text color to half its RGB while keeping alpha; green 0,1,0 becomes 0,0.5,0.
        color.r *= 0.5f;
        color.g *= 0.5f;
        color.b *= 0.5f;
        Text t = panelInfo.Find("Text").GetComponent<Text>();
        t.text = text;
        t.color = color;
        if (hideInfo != null)
            StopCoroutine(hideInfo);
        hideInfo = StartCoroutine(HidePanelInfo(time));
        panelInfo.gameObject.SetActive(true);
        // Moved to the last sibling so the banner draws above the other panels.
        panelInfo.SetAsLastSibling();

    }

    IEnumerator HidePanelInfo(float time)
    {
        yield return new WaitForSeconds(time);
        panelInfo.gameObject.SetActive(false);
    }

    public void ChangeObj(bool isBack)
    {

        // Steps back or forward through the brush prefabs, stopping at either end instead of
        // wrapping.
        if (isBack)
        {
            if (opos > 0)
            {
                opos--;
            }
        }
        else
        {
            if (opos < objects.Length - 1)
            {
                opos++;
            }
        }

        // Destroyed immediately so the new brush is the only child when it is added below.
        int cc = objPos.childCount;
        for (int i = cc - 1; i >= 0; i--)
        {
            DestroyImmediate(objPos.GetChild(i).gameObject);
        }

        // The player reference is kept and restored after Instantiate, so spawning the brush copy
        // cannot leave PlayerControl.instance pointing elsewhere.
        PlayerControl ball = PlayerControl.instance;
        Transform obj = Instantiate(objects[opos]);
        PlayerControl.instance = ball;
        obj.gameObject.name = "brush";

        obj.SetParent(objPos);
        obj.position = Vector2.zero;
        // Tells Tiler which prefab index is the active brush.
        Tiler.instance.brush1 = opos;
        Tiler.instance.UpdateCBrush();
    }

    public void Tst(bool isNet)
    {
        this.isOpenNetFldr = isNet;
        int cc = scroll.childCount;
        for (int i = cc - 1; i >= 0; i--)
        {
            DestroyImmediate(scroll.GetChild(i).gameObject);
        }

        // Box and Coin prefabs get no palette button, but each button keeps the full-array index
        // i, so BrushButton indexes into Tiler.objects directly.
        for (int i = 0; i < Tiler.instance.objects.Length; i++)
        {
            if (!Tiler.instance.objects[i].gameObject.CompareTag("Box") && !Tiler.instance.objects[i].gameObject.CompareTag("Coin"))
            {

                RectTransform bt = Instantiate(nullButton, scroll);
                bt.GetComponent<Image>().sprite = Tiler.instance.objects[i].GetComponent<SpriteRenderer>().sprite;
                bt.GetComponent<BrushButton>().index = i;
            }
        }
        // The template is made active only while it is cloned, so the copy starts active while the
        // template stays hidden.
        boxButton.gameObject.SetActive(true);
        RectTransform boxb = Instantiate(boxButton);
        boxb.SetParent(scroll);
        boxb.localScale = Vector3.one;
        boxButton.gameObject.SetActive(false);

        cc = filebuttons.childCount;
        for (int i = cc - 1; i >= 0; i--)
        {
            DestroyImmediate(filebuttons.GetChild(i).gameObject);
        }

        string pth;
        if (isNet)
        {
            pth = Tiler.instance.FILES_NET;
        }
        else
        {
            pth = Tiler.instance.FILES_LOCAL;
        }

        DirectoryInfo info = new DirectoryInfo(pth);
        // Only .lvl files directly in the chosen folder are listed.
        FileInfo[] dir = info.GetFiles("*.lvl", SearchOption.TopDirectoryOnly);

        if (dir.Length > 0)
        {
            for (int i = 0; i < dir.Length; i++)
            {

                RectTransform bf = Instantiate(buttonsOpenFile);
                bf.SetParent(filebuttons);

                if (isOpenNetFldr)
                {
                    Destroy(bf.Find("ButtonShare").gameObject);
                }
                bf.localScale = Vector3.one;
                string fname = string.Empty;

                // Drops the last four characters, the ".lvl" extension; for example "intro.lvl" is
                // shown as "intro".
                for (int j = 0; j < dir[i].Name.ToCharArray().Length - 4; j++)
                {
                    fname += dir[i].Name.ToCharArray()[j];
                }

                bf.Find("ButtonFileName").Find("Text").GetComponent<Text>().text = fname;
            }
        }
    }

    public void setTimeRunning(bool isRunning)
    {
        // A time scale of 0 freezes scaled time and physics; 1 restores normal speed.
        Time.timeScale = isRunning ? 1f : 0f;
    }

    public void ExitDialog()
    {
        isExitDialogShown = !isExitDialogShown;

        if (isExitDialogShown)
        {
            _onlyGame.gameObject.SetActive(false);
            _onlyEditor.gameObject.SetActive(false);
        }
        else
        {
            // Closing the dialog restores the panels that match the camera's current mode.
            UpdUI(c.isEditorMode);
        }

        exitdialog.gameObject.SetActive(isExitDialogShown);
    }

    public void ExitApp()
    {
        // Restores the default downward gravity and removes backups before loading the main scene.
        Physics2D.gravity = new Vector2(0, -Tiler.instance.gravity_def);
        Tiler.instance.CleanBackups();
        SceneManager.LoadScene("main");
    }

    public void NextLevel()
    {
        // A nextLevel of 0 means no campaign is running, so the player returns to the main scene.
        if (Stats.nextLevel != 0)
        {
            Stats.openfile = "_";
            Stats.nextLevel++;
            // Past the last level of a tier, play moves to level 1 of the next tier. Example: on
            // difficulty 0 with 10 easy levels, level 10 becomes 11, which exceeds 10, so play
            // moves to level 1 of difficulty 1.
            if ((Stats.difficulty == 0 && Stats.nextLevel > Tiler.instance.levels_easy.Length) || (Stats.difficulty == 1 && Stats.nextLevel > Tiler.instance.levels_medium.Length))
            {
                Stats.nextLevel = 1;
                Stats.difficulty++;
            }

            // Past the last hard level, the completion scene loads instead of a level.
            if ((Stats.difficulty == 2) && (Tiler.instance.levels_hard.Length < Stats.nextLevel))
            {
                SceneManager.LoadScene("complete");
                return;
            }
            Stats.isEditorMode = false;
            // Parses the level chosen through Stats, then rebuilds the scene from it.
            Tiler.instance.Parse();
            Tiler.instance.Reload(false);
        }
        else
        {
            SceneManager.LoadScene("main");
        }
    }

    public void UpdWheel(GameObject g)
    {
        wheeltarget = g.transform;

        // Centers the wheel on the object in x and y, using tst as depth.
        wheel.position = new Vector3(wheeltarget.position.x, wheeltarget.position.y, tst);
        wheel.GetComponent<Animator>().SetBool("on", true);

        GameObject DelFirst = wheel.Find("Delete").gameObject;
        GameObject DelBound = wheel.Find("DelBound").gameObject;
        GameObject Interact = wheel.Find("Interact").gameObject;
        GameObject InteractSecond = wheel.Find("InteractSecond").gameObject;

        // Picks wheel buttons by what the object is. Buttons and teleport boxes get delete, bound
        // delete and interact. Animated triggers add interact, and double triggers add a second
        // one. Any other object gets delete only. ButtonGame is tested first.
        if (g.GetComponent<ButtonGame>())
        {
            DelFirst.SetActive(true);
            DelBound.SetActive(true);
            Interact.SetActive(true);
            InteractSecond.SetActive(false);
        }
        else if (g.CompareTag("Trigger") && g.GetComponent<Animator>())
        {
            DelFirst.SetActive(true);
            DelBound.SetActive(false);
            Interact.SetActive(true);
            InteractSecond.SetActive(false);
        }
        else if (g.CompareTag("TriggerDouble") && g.GetComponent<Animator>())
        {
            DelFirst.SetActive(true);
            DelBound.SetActive(false);
            Interact.SetActive(true);
            InteractSecond.SetActive(true);
        }
        else if (g.GetComponent<TeleBox>())
        {
            DelFirst.SetActive(true);
            DelBound.SetActive(true);
            Interact.SetActive(true);
            InteractSecond.SetActive(false);
        }
        else
        {
            DelFirst.SetActive(true);
            DelBound.SetActive(false);
            Interact.SetActive(false);
            InteractSecond.SetActive(false);
        }
    }

    public void WheelHide()
    {
        wheeltarget = null;
        // Before the animator is cached there is nothing to animate, so the first call only
        // fetches it.
        if (wanim)
        {
            wanim.SetBool("on", false);
        }
        else
        {
            wanim = wheel.GetComponent<Animator>();
        }
    }

    public void InputLeft(bool b)
    {
        // Sets the player's held-input flags, so the on-screen arrows and jump button act like
        // held keys.
        PlayerControl.instance.inputLeft = b;
    }

    public void InputRight(bool b)
    {
        PlayerControl.instance.inputRight = b;
    }

    public void InputJump(bool b)
    {
        PlayerControl.instance.inputJump = b;
    }

    public void ServerGetFiles()
    {
        StartCoroutine(DownloadFileList());
    }

    IEnumerator PrintServerFiles()
    {
        WWW www = new WWW("http://levels.example/TBall/Levels/");
        yield return www;
        // Prints the raw server listing to the log.
        print(www.text);
    }

    /// <summary>
    /// Получает список файлов с сервера
    /// </summary>
    IEnumerator DownloadFileList()
    {
        panelLoadingServ.gameObject.SetActive(true);
        // The short waits give the loading panel a frame to appear before the list is cleared and
        // the request is made.
        yield return new WaitForSeconds(0.01f);
        //чистим список файлов
        int childsfiles = servfilebuttons.childCount;
        for (int i = childsfiles - 1; i >= 0; i--)
        {
            DestroyImmediate(servfilebuttons.GetChild(i).gameObject);
        }

        yield return new WaitForSeconds(0.1f);

        // Captures the text between "> " and ".lvl</a>" in each link of the listing as the level
        // name.
        Regex regex = new Regex("<a href=\".*\"> (?<name>.*).lvl</a>");//регулярное выражение для поиска имени файла
        WWW www = new WWW("http://levels.example/TBall/Levels/");//получаем список
        yield return www;
        string result = www.text;
        MatchCollection matches = regex.Matches(result); // запускаем поиск по регулярному выраж. в полученном списке 

        // With no matches the loading panel is hidden at once; the final line hides it again after
        // the empty loop.
        if (matches.Count == 0)
        {
            panelLoadingServ.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.01f);
        }

        foreach (Match match in matches)//перебираем каждый файл
        {
            //создаем кнопки для каждого файла
            yield return new WaitForSeconds(0.01f);
            if (match.Success)//если файл найден
            {
                RectTransform buttonservfile = Instantiate(butonsDownloadLevels);
                buttonservfile.SetParent(servfilebuttons);
                buttonservfile.localScale = Vector3.one;
                buttonservfile.Find("ButtonFileName").Find("Text").GetComponent<Text>().text = match.Groups["name"].ToString();

                // Local path of the downloaded-levels folder, used to check whether this level is
                // already saved.
                string pth = Path.GetFullPath(".") + "/" + Tiler.instance.FILES_NET;

                if (File.Exists(pth + "/" + match.Groups["name"] + ".lvl"))
                {
                    print("file exist - no need to dload");
                    buttonservfile.Find("ButtonFileName").gameObject.GetComponent<Animator>().SetBool("isOnServer", false);
                }
                else
                {
                    // The animator flag marks levels with no local copy; levels already downloaded
                    // get false.
                    buttonservfile.Find("ButtonFileName").gameObject.GetComponent<Animator>().SetBool("isOnServer", true);
                }
            }
        }

        panelLoadingServ.gameObject.SetActive(false);
    }

    public void SetBackgroundStep(bool forward)
    {
        // Going back stops at 0. Going forward past the last theme is rejected by SetBackground,
        // so bg_id stays put; for example, with three themes, stepping forward from 2 does
        // nothing.
        int nextId = bg_id;
        if (forward)
        {
            nextId++;
        }
        else
        {
            nextId--;
            if (nextId < 0)
            {
                nextId = 0;
            }
        }

        SetBackground(nextId);
    }

    public void SetBackground(int id)
    {
        // Out-of-range ids are ignored, so materials, bg_id and particles stay unchanged.
        if (id >= bgMaterials.Length || id < 0)
        {
            return;
        }
        bgr_00.material = bgMaterials[id].tex00_sky;
        bgr_01.material = bgMaterials[id].tex01_back;
        bgr_02.material = bgMaterials[id].tex02_front;
        bgr_03.material = bgMaterials[id].tex03_div1;
        bgr_04.material = bgMaterials[id].tex04_gronud1;
        bgr_05.material = bgMaterials[id].tex05_div2;
        bgr_06.material = bgMaterials[id].tex06_ground2;

        bg_id = id;
        if (currBG != null)
        {
            currBG.text = id.ToString();
        }

        // Every skin particle is turned off, then the one matching the theme index is turned on if
        // it exists.
        for (int i = 0; i < particlesForSkins.Length; i++)
        {
            particlesForSkins[i].SetActive(false);
        }

        if (particlesForSkins.Length > id)
        {
            particlesForSkins[id].SetActive(true);
        }
    }

    public void SetHelpNoShow(bool b)
    {
        // Saved so that Start removes help objects on later loads.
        PlayerPrefsPlus.SetBool("noHelp", b);
    }

    public void ShieldUpd()
    {
        Ads.ShieldOn();
    }

    /// <summary>
    /// Kinds of buffs shown on the interface
    /// </summary>
    public enum BUFFS
    {
        NONE,
        SHIELD,
        JUMP,
        SAVE
    }

    public void BuffShieldOn()
    {
        if (PlayerControl.instance)
        {
            _waitforAction = PlayerControl.instance.BuffAddShield;
        }
        // The purchase action is stored only when a player exists; confirming the panel then runs
        // it through OnConfirmed.
        _questionPanel.ShowPanel("Do you want to buy one-time protection?", PlayerControl.instance.COST_BUFF_SHIELD);
    }

    public void BuffDoubleJumpOn()
    {
        if (PlayerControl.instance)
        {
            _waitforAction = PlayerControl.instance.BuffAddDoubleJump;
        }
        _questionPanel.ShowPanel("Do you want to buy Double Jump for 15 seconds?", PlayerControl.instance.COST_BUFF_DOUBLEJUMP);
    }

    public void BuffAddSaveDeath()
    {
        if (PlayerControl.instance)
        {
            _waitforAction = PlayerControl.instance.BuffAddSaveDeath;
        }
        _questionPanel.ShowPanel("Do you want to buy consumable Saving level stats on death effect?", PlayerControl.instance.COST_BUFF_LEVELSAVE);
    }

    public void SkipLevel()
    {
        if (PlayerControl.instance)
        {
            _waitforAction = PlayerControl.instance.SkipLevel;
        }
        _questionPanel.ShowPanel("Do you want to skip level?", Stats.GetSkipLevelCost());
    }

    void OnConfirmed()
    {
        // Time is resumed before the stored purchase action runs, and the action is cleared
        // afterwards so a later confirmation cannot repeat it.
        setTimeRunning(true);
        UnityEngine.Debug.Log("Confirmed " + _waitforAction.Method.Name);
        _waitforAction.Invoke();
        _waitforAction = null;
    }

    public void BuffSetState(BUFFS bufftype, bool state, bool isdonate = false)
    {
        // Without a Tiler instance, for example while the level is being torn down, icons are left
        // unchanged.
        if (!Tiler.instance)
        {
            return;
        }
        switch (bufftype)
        {
            case BUFFS.JUMP:
                // The bought double-jump icon starts full and empties over TIME_DOUBLE_JUMP; the
                // plain icon only shows or hides.
                if (isdonate)
                {
                    _buffJumpDonate.gameObject.SetActive(state);
                    _buffJumpDonate.fillAmount = 1f;
                    if (state)
                    {
                        ConsumeBuff(_buffJumpDonate, BuffsBall.TIME_DOUBLE_JUMP);
                    }
                }
                else
                {
                    _buffJump.gameObject.SetActive(state);
                    _buffJump.fillAmount = 1f;
                }
                break;
            case BUFFS.SHIELD:
                if (isdonate)
                {
                    // Turning a shield on shows a full icon. Turning it off leaves the icon up and
                    // runs a two-second countdown that hides it.
                    if (state)
                    {
                        _buffShieldDonate.gameObject.SetActive(state);
                    }
                    _buffShieldDonate.fillAmount = 1f;
                    if (!state)
                    {
                        ConsumeBuff(_buffShieldDonate, 2);
                    }
                }
                else
                {
                    if (state)
                    {
                        _buffShield.gameObject.SetActive(state);
                    }
                    _buffShield.fillAmount = 1f;
                    if (!state)
                    {
                        ConsumeBuff(_buffShield, 2f);
                    }
                }
                break;
            case BUFFS.SAVE:
                if (isdonate)
                {
                    // Save-on-death icons only show or hide, without a countdown.
                    _buffSaveDonate.gameObject.SetActive(state);
                }
                else
                {
                    _buffSave.gameObject.SetActive(state);
                }
                break;
        }
    }

    public void ConsumeBuff(Image img, float wait)
    {
        StartCoroutine(ConsumeBuffCo(img, wait));
    }

    private IEnumerator ConsumeBuffCo(Image img, float wait)
    {
        // Drains fillAmount from 1 to 0 over wait seconds and then hides the icon. Example: wait 2
        // at 60 frames per second takes about 120 frames, lowering fill by about 0.008 each frame.
        if (!imgsTimer.Contains(img))
        {
            float current = wait;
            imgsTimer.Add(img);
            while (current >= 0)
            {
                img.fillAmount = current / wait;
                current -= Time.deltaTime;
                yield return null;
            }
            imgsTimer.Remove(img);
            img.gameObject.SetActive(false);
        }

    }
}
