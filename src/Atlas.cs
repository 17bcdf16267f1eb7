using System;
using System.Collections.Generic;
using Lorvizo.Social;
using UnityEngine;

/// <summary>
/// Keeps the friends' avatar atlases for the whole session. Once the player is logged in and every
/// friend's picture has arrived, it packs the round (circle) and square avatars and raises
/// loadAtlass.
/// </summary>
public class Atlas : MonoBehaviour
{
    private static Atlas _instance;

    public static Atlas instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("Atlas").AddComponent<Atlas>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public AtlasCreator.Atlas[] atlasesCircle;
    public AtlasCreator.Atlas[] atlasesSquare;
    public AtlasCreator.Atlas[] atlasesNoFriens;
    public Action loadAtlass = delegate { };

    private void Update()
    {
        if (atlasesSquare == null && FBLeaderboard.IsUserLoggedIn && FBLeaderboard.users.Count > 0
            && FBLeaderboard.users.TrueForAll(u => u.loadImage))
        {
            Pack(FBLeaderboard.users);
        }
    }

    private void Pack(List<FBUser> users)
    {
        List<Texture2D> squares = new List<Texture2D>();
        List<string> ids = new List<string>();
        foreach (FBUser user in users)
        {
            squares.Add((Texture2D)user.image);
            ids.Add(user.userID);
        }
        atlasesSquare = AtlasCreator.CreateAtlas("avatarSquare", squares.ToArray(), ids.ToArray());
        // The race result panel may have packed the round avatars already.
        if (atlasesCircle == null)
            atlasesCircle = AtlasCreator.CreateAtlas("avatarCircle", Circles(users));
        loadAtlass();
    }

    // Friends who do not play yet, packed round like the players.
    public void SetatlasesNoFriens(List<FBUser> users)
    {
        atlasesNoFriens = AtlasCreator.CreateAtlas("atlasesNoFriens", Circles(users));
    }

    private static Texture2D[] Circles(List<FBUser> users)
    {
        Texture2D[] textures = new Texture2D[users.Count];
        for (int i = 0; i < users.Count; i++)
        {
            Texture image = users[i].image;
            textures[i] = AtlasCreator.CalculateTexture(image.width, image.height, image.width / 2, image.width / 2, image.height / 2, image);
            textures[i].name = users[i].userID;
        }
        return textures;
    }
}
