/*
 * Shows one skin button as unlocked (white, no price) or locked (tinted, showing its cost)
 * according to Stats, and sends clicks to the SkinPanel. Start reads the cost and draws the first
 * state. While enabled, the button follows the panel's unlock and ball-change events, redrawing
 * itself on each and moving the panel cursor onto itself when its own id is the one chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSkin : MonoBehaviour {
	
	public int skinId;
	
	int skinCost;
	
	public SkinPanel skinpanel;
	
	Image _imageBall;
	
	/// <summary>
	/// Half-transparent black tint for a locked skin.
	/// </summary>
	Color colorOff = new Color( 0, 0, 0, 0.5f );
	
	void Start() {
		skinCost = skinpanel.GetCost( skinId );
		Check();
		
		GetComponent<Button>().onClick.AddListener( () => OnClick() );
	}
	
	void OnEnable() {
		skinpanel.OnUnlocked += OnUnlocked;
		skinpanel.OnBallChanged += OnChangedSkin;
	}
	
	void OnDestroy() {
		Debug.Log( "OnDestroy" );
	}
	
	void OnDisable() {
		skinpanel.OnUnlocked -= OnUnlocked;
		skinpanel.OnBallChanged -= OnChangedSkin;
	}
	
	void Check() {
		Debug.Log( "Check on " + gameObject.name );
		bool isUnlocked = Stats.isSkinUnlocked( skinId );

		if ( _imageBall == null ) {
			_imageBall = transform.GetComponent<Image>();
		}

		_imageBall.color = isUnlocked ? Color.white : colorOff;
		transform.Find( "Text" ).GetComponent<Text>().text = isUnlocked ? string.Empty : skinCost.ToString();
	}
	
	void OnClick() {
		skinpanel.OnSelectBall( skinId );
		Check();
	}
	
	void OnUnlocked( int id ) {
		if ( id == skinId ) {
			GetComponent<Image>().color = Color.white;
			transform.Find( "Text" ).GetComponent<Text>().text = string.Empty;
		} 
		
		Check();
	}
	
	void OnChangedSkin( int id ) {
		if ( id == skinId ) {
			skinpanel.SetCursorTo( transform );
		}
		
		Check();
	}
}
