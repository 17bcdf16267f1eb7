using Lorvizo.Social;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A point on a map road that can carry the player's or a friend's avatar. The player's final
/// point is drawn over the points before it.
/// </summary>
public class MapFriendContainer : MonoBehaviour
{
    [SerializeField]
    private GameObject _playerMark = null;
    [SerializeField]
    private Image _avatar = null;

    // The avatar is the player's (user) or a friend's (friend), cut from the atlases when they hold it.
    public void Setup(bool isPlayer, bool withAvatar, FBUser user, AtlasCreator.Atlas[] atlases, bool isLast = false, FB_Score friend = null)
    {
        gameObject.SetActive(true);
        _playerMark.SetActive(isPlayer);
        _avatar.gameObject.SetActive(withAvatar);
        if (withAvatar)
        {
            Sprite sprite = AtlasCreator.FindSprite(atlases, user != null ? user.userID : friend.UserId);
            if (sprite == null)
            {
                Texture2D image = user != null ? (Texture2D)user.image : friend.GetProfileImage(FB_ProfileImageSize.square);
                if (image != null)
                    sprite = AtlasCreator.CreateSprite(image, new Rect(0, 0, 1, 1));
            }
            _avatar.sprite = sprite;
        }
        if (isLast)
            transform.SetSiblingIndex(transform.parent.childCount - 1);
    }

    public void Off()
    {
        gameObject.SetActive(false);
    }
}
