// Stand-in for Lorvizo.Social.FBLeaderboardSettings: the name and (blank) picture shown for the player while logged out.
using UnityEngine;

namespace Lorvizo.Social
{
    public class FBLeaderboardSettings
    {
        public static readonly FBLeaderboardSettings Instance = new FBLeaderboardSettings();

        public string DefaultPlayerName = "Player";
        public Texture DefaultUserImage = new Texture2D(50, 50);
    }
}
