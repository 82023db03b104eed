/*
 * Asks the player to confirm spending coins. ShowPanel fills in the question and cost, refreshes,
 * and shows the panel above its siblings; Yes appears when Stats coins cover the cost, otherwise
 * the rewarded-ad button. Yes raises onConfirmed and then closes, and closing hides the panel and
 * calls setTimeRunning(true).
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class QuestionPanel : MonoBehaviour {

	[SerializeField]
	Text _textQuestion, _textCoinsCost, _textCoinsNow;

	[SerializeField]
	Button _buttonYes, _buttonNo, _buttonAds;

	int _cost;

	public event Action onConfirmed;

	void Start() {

		_buttonNo.onClick.AddListener ( () => Close() );
		_buttonYes.onClick.AddListener ( () => Confirm() );
		_buttonAds.onClick.AddListener( () => OnClickAds() );

		// Redraws when Ads raises onRewardAdded, so coins from a watched ad can show Yes; the
		// handler is removed in OnDestroy.
		Ads.onRewardAdded += UpdPanel;
	}

	void OnDestroy() {
		Ads.onRewardAdded -= UpdPanel;
	}

	void OnClickAds() {
		Ads.ShowRewardedAd();
	}

	void OnRewardAdded() {
		Stats.AddCoins( Ads.REWARD_COINS );
		UpdPanel();
	}

	void Close() {
		gameObject.SetActive( false );
		UIController.instance.setTimeRunning( true );
	}

	void Confirm() 
	{

		if ( this.onConfirmed != null ) {
			onConfirmed();
		}

		Close();
	}

	public void ShowPanel( string question, int cost ) {
		_cost = cost;

		_textQuestion.text = question;
		_textCoinsCost.text = cost.ToString();

		UpdPanel();

		gameObject.SetActive( true );

		transform.SetAsLastSibling();
		
	}

	void UpdPanel() {
		// Exactly one of the two buttons is shown: e.g. 40 coins against a cost of 50 shows only
		// the ad button.
		_buttonAds.gameObject.SetActive( Stats.GetCoins() < _cost );
		_buttonYes.gameObject.SetActive( Stats.GetCoins() >= _cost );

		_textCoinsNow.text = "You have: " + Stats.GetCoins().ToString();
	}
}
