using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before leaving a round that is in play; confirming leaves the game and starts the wait
/// before the next round.
/// </summary>
public class GameManCloseConfirmWindow : MonoBehaviour
{
	[SerializeField] private Button _confirmButton;
	[SerializeField] private Button _declineButton;
	[SerializeField] private GameManView _gameManView;

	private void OnEnable()
	{
		_confirmButton.onClick.AddListener(ConfirmClose);
		_declineButton.onClick.AddListener(DeclineClose);
	}

	private void OnDisable()
	{
		_confirmButton.onClick.RemoveListener(ConfirmClose);
		_declineButton.onClick.RemoveListener(DeclineClose);
	}

	public void ConfirmClose()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		_gameManView.CloseConfirmWindow();
		_gameManView.GetLogic().LeaveGame();
	}

	public void DeclineClose()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		_gameManView.CloseConfirmWindow();
	}
}
