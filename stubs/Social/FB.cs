// Stand-in for the Facebook SDK's Facebook.Unity.FB: logged in exactly when the FBLeaderboard stand-in is.
namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsLoggedIn { get { return Lorvizo.Social.FBLeaderboard.IsUserLoggedIn; } }
    }
}
