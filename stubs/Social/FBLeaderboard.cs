// Stand-in for Lorvizo.Social.FBLeaderboard (Facebook login, friends' scores, app requests): no network, state in memory.
// Logged out at start; LogIn succeeds only when a test has set TestAccount. Friends are the FBUsers a test puts in users,
// incoming requests those in requests, non-playing friends those in friendsNotFromGame. What the game sends is recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorvizo.Social
{
    public static class FBLeaderboard
    {
        // Test switch: the account the login dialog signs into (null: the login fails).
        public static FBUser TestAccount;

        public static bool IsFBInited = true;
        public static bool IsUserLoggedIn { get; private set; }
        public static FBUser CurrentUser;
        public static readonly List<FBUser> users = new List<FBUser>();
        public static readonly List<FBRequest> requests = new List<FBRequest>();
        public static readonly List<FBUser> friendsNotFromGame = new List<FBUser>();

        // Records: gifts sent and asked for, wall posts, invite dialogs opened, scores the player set.
        public static readonly List<SentRequest> Sent = new List<SentRequest>();
        public static readonly List<string> Posts = new List<string>();
        public static int Invites;
        public static readonly List<int> PostedScores = new List<int>();

        public static event Action<bool> OnUserLoggedIn;
        public static event Action<List<FBUser>> OnScoresLoaded;
        public static event Action<List<FBRequest>> OnRequestsLoaded;
        public static event Action<List<string>> OnRequestComplete;
        public static event Action<List<FBUser>> OnFriendsNotFromGameLoadedAct;

        public class SentRequest
        {
            public FBRequest.FBRequestActionType ActionType;
            public string Title, Message, ObjectId, Data;
            public string[] To;
        }

        // As with the SDK's login dialog, the answer comes on the next frame, so callers may subscribe after asking.
        public static void LogIn()
        {
            new GameObject("FBLoginDialog").AddComponent<LoginDialog>();
        }

        class LoginDialog : MonoBehaviour
        {
            void Update()
            {
                Destroy(gameObject);
                FinishLogIn();
            }
        }

        // A successful login reports the login, then the friends' scores, then the requests, then the avatars.
        static void FinishLogIn()
        {
            if (TestAccount == null)
            {
                if (OnUserLoggedIn != null) OnUserLoggedIn(false);
                return;
            }
            IsUserLoggedIn = true;
            CurrentUser = TestAccount;
            CurrentUser.userIsPlayer = true;
            if (!users.Contains(CurrentUser)) users.Insert(0, CurrentUser);
            if (OnUserLoggedIn != null) OnUserLoggedIn(true);
            if (OnScoresLoaded != null) OnScoresLoaded(new List<FBUser>(users));
            LoadAppRequests();
            foreach (var user in users.ToArray()) user.LoadBlankImage();
        }

        // Like the SDK, logging out raises no login event.
        public static void LogOut()
        {
            IsUserLoggedIn = false;
            CurrentUser = null;
            users.Clear();
        }

        public static void LoadAppRequests()
        {
            if (IsUserLoggedIn && OnRequestsLoaded != null) OnRequestsLoaded(new List<FBRequest>(requests));
        }

        public static void GetFriendsNotFromGame()
        {
            if (!IsUserLoggedIn) return;
            foreach (var user in friendsNotFromGame) user.LoadBlankImage();
            if (OnFriendsNotFromGameLoadedAct != null) OnFriendsNotFromGameLoadedAct(new List<FBUser>(friendsNotFromGame));
        }

        public static void SendGift(string title, string message, string objectId, string data, string[] to)
        {
            Request(FBRequest.FBRequestActionType.Send, title, message, objectId, data, to);
        }

        public static void AskGift(string title, string message, string objectId, string data, string[] to)
        {
            Request(FBRequest.FBRequestActionType.AskFor, title, message, objectId, data, to);
        }

        // Logged in: recorded as sent and completed with its recipients. Logged out: fails (null).
        static void Request(FBRequest.FBRequestActionType type, string title, string message, string objectId, string data, string[] to)
        {
            if (IsUserLoggedIn)
                Sent.Add(new SentRequest { ActionType = type, Title = title, Message = message, ObjectId = objectId, Data = data, To = to });
            if (OnRequestComplete != null) OnRequestComplete(IsUserLoggedIn ? new List<string>(to) : null);
        }

        // Opens the invite-friends dialog.
        public static void AppRequest() { Invites++; }

        public static void PostToFacebook(string message) { Posts.Add(message); }

        // A score is progress along the map in thousandths of a level: level = score / 1000 + 1, percent = (score % 1000) / 1000.
        public static int ScoreDistanse(int score) { return score; }
        public static long ScoreLevel(int score) { return score / 1000 + 1; }
        public static float ScorePercent(int score) { return score % 1000 / 1000f; }
    }
}
