// Stand-in for Lorvizo.Social.FBUser: a Facebook user (the player or a friend) with score and avatar; lists sort best score first.
using System;
using UnityEngine;

namespace Lorvizo.Social
{
    public class FBUser : IComparable<FBUser>
    {
        // The last score the player set.
        public static int Tscore;

        public string userID;
        public string username;
        public int score;
        public Texture image;
        public bool loadImage;
        public bool userIsPlayer;

        public event Action<FBUser> OnImageUpdated;

        public void SetScore(int value)
        {
            score = value;
            Tscore = value;
            FBLeaderboard.PostedScores.Add(value);
        }

        public int CompareTo(FBUser other) { return other.score.CompareTo(score); }

        // Avatars are blank here: the picture "arrives" as a blank texture.
        internal void LoadBlankImage()
        {
            if (loadImage) return;
            if (image == null) image = new Texture2D(50, 50);
            loadImage = true;
            if (OnImageUpdated != null) OnImageUpdated(this);
        }
    }
}
