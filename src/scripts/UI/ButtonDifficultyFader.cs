/*
 * Turns a difficulty button on or off by whether the PlayerPrefsPlus int stored under difficulty
 * is above zero. Init caches the parts and their starting colors, which come back when unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonDifficultyFader : MonoBehaviour {

	public string difficulty;

	Button _bt;
	Image _outline, _face;
	Text _text;

	Color fade = new Color( 0, 0, 0, 0.6f ), 
	cdefOutline, cdefFace, cdefText;

	void Init() {
		_bt = GetComponent<Button>();

		_outline = GetComponent<Image>();
		_face = transform.Find( "Image" ).GetComponent<Image>();
		_text = transform.Find("Text").GetComponent<Text>();

		cdefOutline = _outline.color;
		cdefFace = _face.color;
		cdefText = _text.color;
	}

	void Awake() {
		Init();
	}

	public void OnEnable() {
		int unlock = PlayerPrefsPlus.GetInt( difficulty );
		bool isUnlocked = unlock > 0;

		if ( !this._bt ) {
			Init();
		}

		this._bt.interactable = isUnlocked;
		this._outline.color = isUnlocked ? cdefOutline : fade;
		// Multiplying scales alpha too: 0.6 × 0.4 gives 0.24 for the face, 0.6 × 0.5 gives 0.3 for
		// the text.
		this._face.color = isUnlocked ? cdefFace : fade * 0.4f;
		this._text.color = isUnlocked ? cdefText : fade * 0.5f;
	}

	void Update() {}
}
