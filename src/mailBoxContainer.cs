using System;
using Lorvizo.Social;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the mailbox: a friend to ask for fuel (send toggle) or a friend's request to take
/// (take toggle), of type "ask" (the friend asks for fuel) or "send" (the friend sent fuel).
/// </summary>
public class mailBoxContainer : MonoBehaviour
{
    public Toggle _togleSend;
    public Toggle _togleTake;
    [SerializeField]
    private Text _name = null;
    [SerializeField]
    private Text _message = null;
    [SerializeField]
    private Image _avatar = null;

    [NonSerialized]
    public FBUser user;
    [NonSerialized]
    public FBRequest rec;
    [NonSerialized]
    public string type;

    public void ShowSend(FBUser user, AtlasCreator.Atlas[] atlases, Action onToggle)
    {
        this.user = user;
        _name.text = user.username;
        _message.text = string.Empty;
        SetAvatar(atlases);
        _togleTake.gameObject.SetActive(false);
        _togleSend.gameObject.SetActive(true);
        _togleSend.onValueChanged.AddListener(isOn => onToggle());
    }

    // A sender who is not among the loaded friends is still answered by id.
    public void ShowTake(FBUser friend, AtlasCreator.Atlas[] atlases, string type, FBRequest rec, Action onToggle)
    {
        user = friend ?? new FBUser { userID = rec.FromId, username = rec.FromName };
        this.type = type;
        this.rec = rec;
        _name.text = rec.FromName;
        _message.text = type == "ask" ? "YOUR FRIEND ASKS A GIFT" : "YOU GOT A GIFT";
        SetAvatar(atlases);
        _togleSend.gameObject.SetActive(false);
        _togleTake.gameObject.SetActive(true);
        _togleTake.onValueChanged.AddListener(isOn => onToggle());
    }

    private void SetAvatar(AtlasCreator.Atlas[] atlases)
    {
        Sprite sprite = AtlasCreator.FindSprite(atlases, user.userID);
        if (sprite == null && user.image != null)
            sprite = AtlasCreator.CreateSprite((Texture2D)user.image, new Rect(0, 0, 1, 1));
        _avatar.sprite = sprite;
    }
}
