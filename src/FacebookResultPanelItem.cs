using System;
using Lorvizo.Social;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A pooled row of the friends' result list: a friend (rank, name, score, avatar, gift button) or
/// the invite-friends button.
/// </summary>
public class FacebookResultPanelItem : MonoBehaviour
{
    [SerializeField]
    private GameObject _friend = null;
    [SerializeField]
    private Text _number = null;
    [SerializeField]
    private Text _name = null;
    [SerializeField]
    private Text _score = null;
    [SerializeField]
    private Image _avatar = null;
    [SerializeField]
    private GameObject _playerBack = null;
    public Button _buttonSend;
    [SerializeField]
    private GameObject _sendDisabled = null;
    [SerializeField]
    private Button _buttonInvite = null;

    // Without a uv rect the whole texture is the avatar.
    public void SetupFriend(string userID, string number, string name, string score, Texture texture, bool isPlayer, Rect? uvRect)
    {
        _friend.SetActive(true);
        _buttonInvite.gameObject.SetActive(false);
        _number.text = number;
        _name.text = name;
        _score.text = score;
        _avatar.sprite = AtlasCreator.CreateSprite((Texture2D)texture, uvRect ?? new Rect(0, 0, 1, 1));
        _playerBack.SetActive(isPlayer);
        SetSendButton(true, false, null);
    }

    public void OnImageLoaded(FBUser user)
    {
        if (user.image != null)
            _avatar.sprite = AtlasCreator.CreateSprite((Texture2D)user.image, new Rect(0, 0, 1, 1));
    }

    // hide: no gift button at all; otherwise the live button when a gift can be sent, else its
    // greyed twin. The callback gets this row.
    public void SetSendButton(bool hide, bool canSend, Action<Transform> onSend)
    {
        _buttonSend.gameObject.SetActive(!hide && canSend);
        _sendDisabled.SetActive(!hide && !canSend);
        _buttonSend.onClick.RemoveAllListeners();
        if (onSend != null)
            _buttonSend.onClick.AddListener(() => onSend(transform));
    }

    public void SetupInviteFriends(UnityAction onInvite)
    {
        _friend.SetActive(false);
        _buttonInvite.gameObject.SetActive(true);
        _buttonInvite.onClick.RemoveAllListeners();
        _buttonInvite.onClick.AddListener(onInvite);
    }
}
