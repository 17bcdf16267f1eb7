/*
 * Shows one of two panels by the phase passed to Open: an offer of more attempts for coins, or the
 * finished round with its won items. Buying spends coins and resumes play through
 * OnMoreAttemptBought, declining calls FinishGame, and OK calls LeaveGame; each click that goes
 * ahead closes the window through the view before the logic call. Listeners live only while the
 * component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens when attempts run out, offering more attempts for coins, and when the round ends,
/// showing the won items. The rewards container's children are named after the items.
/// </summary>
public class GameManFinishWindow : MonoBehaviour
{
	[SerializeField] private GameObject _outOfAttemptsPanel;
	[SerializeField] private GameObject _finishPanel;
	[SerializeField] private Button _buyAttemptsButton;
	[SerializeField] private Button _noThanksButton;
	[SerializeField] private Button _okButton;
	[SerializeField] private Text _priceText;
	[SerializeField] private Transform _rewardsContainer;
	[SerializeField] private GameManView _gameManView;

	private void OnEnable()
	{
		_buyAttemptsButton.onClick.AddListener(OnBuyAttemptsClick);
		_noThanksButton.onClick.AddListener(OnNoThanksClick);
		_okButton.onClick.AddListener(OnOkClick);
	}

	private void OnDisable()
	{
		_buyAttemptsButton.onClick.RemoveListener(OnBuyAttemptsClick);
		_noThanksButton.onClick.RemoveListener(OnNoThanksClick);
		_okButton.onClick.RemoveListener(OnOkClick);
	}

	public void Open(GameManLogic.GamePhase currentGamePhase, List<GameManSlot.Item> rewards)
	{
		bool outOfAttempts = currentGamePhase == GameManLogic.GamePhase.OutOfAttempts;
		_outOfAttemptsPanel.SetActive(outOfAttempts);
		_finishPanel.SetActive(!outOfAttempts);
		if (outOfAttempts)
		{
			// The offer panel shows only the price, so the rewards below are left untouched.
			_priceText.text = _gameManView.GetLogic().moreAttemptsPrice.ToString();
			return;
		}

		// A finished tutorial round is not shown again; the next rounds are dealt at random.
		if (_gameManView.thisTryTutorial)
			Progress.tutorial.isGameMan = true;

		// Each reward child is shown only when some won item's ToString equals the child's name; a
		// null or empty list hides them all.
		for (int i = 0; i < _rewardsContainer.childCount; i++)
		{
			Transform child = _rewardsContainer.GetChild(i);
			child.gameObject.SetActive(rewards != null && rewards.Exists(item => item.ToString() == child.name));
		}
		_gameManView.UpdateValues();
	}

	private void OnBuyAttemptsClick()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		// The price is cut to a whole number before the coin check.
		int price = (int) _gameManView.GetLogic().moreAttemptsPrice;
		if (Progress.game.currency < price)
		{
			// Too few coins spends nothing and keeps the window open.
			InterfaceControllersView.OnNotEnoughtCurrencyAct();
			return;
		}
		// Coins are taken and the displays refreshed before the round resumes.
		Progress.game.currency -= price;
		InterfaceControllersView.OnCurrencyChangedAct();
		_gameManView.UpdateValues();
		_gameManView.CloseFinishWindow();
		_gameManView.GetLogic().OnMoreAttemptBought();
	}

	private void OnNoThanksClick()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		_gameManView.CloseFinishWindow();
		_gameManView.GetLogic().FinishGame();
	}

	private void OnOkClick()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		_gameManView.CloseFinishWindow();
		_gameManView.GetLogic().LeaveGame();
	}
}
