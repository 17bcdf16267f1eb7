using Lorvizo.Social;
using UnityEngine;

/// <summary>
/// Stands each logged-in player's friend on the race track at the friend's best distance, on the
/// ground found straight below that point.
/// </summary>
public static class FBAvatarSpawner
{
    private const float RayHeight = 1000f;

    public static void Create()
    {
        if (!FBLeaderboard.IsUserLoggedIn)
            return;
        foreach (FBUser user in FBLeaderboard.users)
        {
            int distance = FBLeaderboard.ScoreDistanse(user.score);
            if (user.userIsPlayer || distance <= 0)
                continue;
            FBGameAvatar avatar = FBGameAvatar.CreateAvatar(user.image as Texture2D);
            avatar.name = user.username;
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(distance, RayHeight), Vector2.down);
            avatar.transform.position = new Vector3(distance, hit ? hit.point.y : 0f, 0f);
        }
    }
}
