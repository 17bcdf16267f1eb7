/*
 * Drives the game's social features: the mailbox and out-of-fuel window, the messages and
 * ask-friends scrolls, the friends leaderboards, request folding, the daily gift limit, the avatar
 * atlas and avatars placed along the track. FBLeaderboard keeps its friends, requests, sent
 * requests, invite count and handlers in statics. ResetSocial therefore clears them in both the
 * constructor and Dispose, so tests do not leak into one another. A test seeds friends and
 * requests, logs in, builds its views under the inactive canvas and then activates it. Results are
 * read from FBLeaderboard.Sent and requests, FBMail and GameEnergy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lorvizo.Social;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Kind = Lorvizo.Social.FBRequest.FBRequestActionType;

namespace Game.Tests
{
    public class SocialTests : EngineFixture, IDisposable
    {
        // The scene's UI root: built inactive, so fields are set before Awake/OnEnable, as a scene file does.
        readonly GameObject canvas = new GameObject("Canvas", typeof(RectTransform));

        public SocialTests()
        {
            ResetSocial();
            // The canvas starts active as a field initializer and is switched off here, before any
            // test adds views under it.
            canvas.SetActive(false);
        }

        /// <summary>
        /// Explicit interface implementation, so teardown reaches this method. The canvas is hidden
        /// before the statics are cleared, and the base teardown runs last.
        /// </summary>
        void IDisposable.Dispose()
        {
            canvas.SetActive(false);
            ResetSocial();
            base.Dispose();
        }

        // The social stand-in keeps its state in statics: logged out, no friends, requests, records or handlers.
        static void ResetSocial()
        {
            FBLeaderboard.LogOut();
            FBLeaderboard.TestAccount = null;
            FBLeaderboard.users.Clear();
            FBLeaderboard.requests.Clear();
            FBLeaderboard.friendsNotFromGame.Clear();
            FBLeaderboard.Sent.Clear();
            FBLeaderboard.Invites = 0;
            FBLeaderboard.PostedScores.Clear();
            CEC3Score.GetInstance().Posted.Clear();
            CEC3Score.GetInstance().Requested.Clear();
            FBUser.Tscore = 0;
            // Clears every static non-public delegate field on FBLeaderboard, so handlers that
            // earlier tests' views attached are dropped.
            foreach (FieldInfo f in typeof(FBLeaderboard).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
        }

        /// <summary>
        /// Three friends with ids 1001 to 1003 and scores 500, 300 and 900. With the account's own
        /// 400, leaderboard order is 900, 500, 400, 300.
        /// </summary>
        static FBUser Ann() { return new FBUser { userID = "1001", username = "Ann", score = 500 }; }
        static FBUser Bob() { return new FBUser { userID = "1002", username = "Bob", score = 300 }; }
        static FBUser Cid() { return new FBUser { userID = "1003", username = "Cid", score = 900 }; }

        static void LogIn(params FBUser[] friends)
        {
            // Friends are added before LogIn so the login finds them. One step lets the login's
            // follow-up work run.
            FBLeaderboard.users.AddRange(friends);
            FBLeaderboard.TestAccount = new FBUser { userID = "1000", username = "Me", score = 400 };
            FBLeaderboard.LogIn();
            EngineLoop.Step();
        }

        static FBRequest Request(FBUser from, Kind kind) { return new FBRequest { FromId = from.userID, FromName = from.username, ActionType = kind }; }

        static void SetFuel(int energy)
        {
            Progress.gameEnergy.energy = energy;
            // The restore timer starts at the current time together with the new energy value.
            Progress.gameEnergy.restoreStartTime = GameEnergy.Now();
        }

        GameObject Node(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // A null parent puts the node under the canvas.
            go.transform.SetParent(parent ?? canvas.transform);
            foreach (var component in components) go.AddComponent(component);
            return go;
        }

        T UI<T>(string name, Transform parent = null) where T : Component { return Node(name, parent, typeof(T)).GetComponent<T>(); }

        static void Set(object target, params (string field, object value)[] fields)
        {
            foreach (var f in fields) EngineLoop.SetField(target, f.field, f.value);
        }

        // A scrolled row as the scroll prefabs hold it: a button with a name, avatar, toggle and check mark.
        GameObject Row(string name, params string[] texts)
        {
            // The row is a Button, so tests select it through onClick.
            var row = Node(name, null, typeof(Image), typeof(Button));
            row.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 60);
            row.transform.SetParent(null); // a prefab asset, outside the scene
            foreach (var text in texts) UI<Text>(text, row.transform);
            UI<RawImage>("Avatar", Node("mask", row.transform).transform);
            // The toggle has its own hidden Check inside it. The direct Check child, also hidden,
            // is the one tests find with Find("Check").
            Node("Check", UI<Toggle>("Toggle", row.transform).transform).SetActive(false);
            Node("Check", row.transform).SetActive(false);
            return row;
        }

        static string Text(GameObject row, string child) { return row.transform.Find(child).GetComponent<Text>().text; }

        /// <summary>
        /// Only active direct children count, so hidden templates and prefabs never appear among
        /// the rows.
        /// </summary>
        static List<GameObject> Children(Transform t) { return t.Cast<Transform>().Select(c => c.gameObject).Where(g => g.activeSelf).ToList(); }

        mailBoxContainer MailRow(Transform parent)
        {
            var row = UI<mailBoxContainer>("itm_mailMsg_noTxt_1", parent);
            Set(row, ("_togleSend", UI<Toggle>("Send", row.transform)), ("_togleTake", UI<Toggle>("Take", row.transform)),
                ("_name", UI<Text>("Name", row.transform)), ("_message", UI<Text>("Message", row.transform)), ("_avatar", UI<Image>("Avatar", row.transform)));
            // The template stays inactive, so Children sees only rows the view creates.
            row.gameObject.SetActive(false);
            return row;
        }

        [Fact]
        public void J29_Mailbox_OutOfFuelWindow_AsksFriends_AcceptingAGiftAddsFuelAndRemovesTheRequest()
        {
            LogIn(Ann(), Bob());
            // Two gifts from friend 1001 and one ask from friend 1002.
            FBLeaderboard.requests.AddRange(new[] { Request(Ann(), Kind.Send), Request(Ann(), Kind.Send), Request(Bob(), Kind.AskFor) });
            SetFuel(0);

            var view = UI<mailBoxView>("mailbox");
            var list = Node("List", null);
            GameObject endFuel = Node("EndFuel", null), mail = Node("Mail", null), acceptNo = Node("AcceptNo", null), sendNo = Node("SendNo", null);
            Button ask = UI<Button>("Ask"), send = UI<Button>("Send"), accept = UI<Button>("Accept"), checkAll = UI<Button>("CheckAll");
            Set(view, ("_windowEndFuel", endFuel), ("_buttonEndFuelClose", UI<Button>("Close")), ("_buttonGetFuel", UI<Button>("GetFuel")),
                ("_buttonAskFriend", ask), ("_windowMail", mail), ("_labelmail", Node("MailLabel", null)), ("_buttonMesagesClose", UI<Button>("MailClose")),
                ("_buttonCheskAllMesage", checkAll), ("_buttonAccept", accept), ("_buttonAcceptNo", acceptNo),
                ("_labelAskl", Node("AskLabel", null)), ("_buttonSend", send), ("_buttonSendNo", sendNo), ("_conteiner", MailRow(list.transform)),
                ("Shade", Node("Shade", null)), ("parent", list), ("_animationShadow", UI<Animation>("Shadow")), ("_animationPanel", UI<Animation>("Panel")));
            canvas.SetActive(true);
            canvas.SetActive(false); // the game hides the mailbox and shows it again
            canvas.SetActive(true);

            // The out-of-fuel window opens while the mail window stays closed.
            view.OnBtnShowEndFuelClick();
            Assert.True(endFuel.activeSelf);
            Assert.False(mail.activeSelf);

            ask.onClick.Invoke();
            EngineLoop.Step(); // the friends' avatars are packed, then the ask list opens
            Assert.True(mail.activeSelf);
            var rows = Children(list.transform).Select(g => g.GetComponent<mailBoxContainer>()).ToList();
            Assert.Equal(new[] { "Ann", "Bob" }, rows.Select(r => r.user.username));
            checkAll.onClick.Invoke();
            Assert.All(rows, r => Assert.True(r._togleSend.isOn));
            // After Check All, only the first row is unticked, so the ask goes to friend 1002
            // alone.
            rows[0]._togleSend.isOn = false;
            Assert.True(send.gameObject.activeSelf);
            send.onClick.Invoke();
            var asked = Assert.Single(FBLeaderboard.Sent);
            Assert.Equal(Kind.AskFor, asked.ActionType);
            Assert.Equal(new[] { "1002" }, asked.To);

            view.OnBtnMailFuel();
            EngineLoop.Step();
            rows = Children(list.transform).Select(g => g.GetComponent<mailBoxContainer>()).ToList();
            Assert.Equal(new[] { "ask", "send" }, rows.Select(r => r.type)); // Ann's two gifts are one row
            // Ticks Take on the gift row, which stands for both gifts from friend 1001.
            rows[1]._togleTake.isOn = true;
            Assert.True(accept.gameObject.activeSelf);
            accept.onClick.Invoke();
            // Accepting takes fuel from 0 to 1 and removes both gift requests, leaving only the
            // ask.
            Assert.Equal(1, GameEnergy.GetEnergy);
            Assert.Equal(new[] { Kind.AskFor }, FBLeaderboard.requests.Select(r => r.ActionType));
        }

        [Fact]
        public void J30_MessagesAcceptGiftsAndAsks_AskFriendsSendsOneRequestPerChosenFriend()
        {
            // One gift from friend 1001 and one ask from friend 1002, with three friends logged
            // in.
            LogIn(Ann(), Bob(), Cid());
            FBLeaderboard.requests.Add(Request(Ann(), Kind.Send));
            FBLeaderboard.requests.Add(Request(Bob(), Kind.AskFor));
            SetFuel(0);

            var messages = UI<MessagesScroll>("Messages");
            Button accept = UI<Button>("Accept"), checkAll = UI<Button>("CheckAll");
            Set(messages, ("content", Node("Content", messages.transform)), ("messagePrefab", Row("Message", "Title", "Text")),
                ("scrollHandle", UI<Image>("Handle")), ("_pMessageBtnCheckAll", checkAll), ("_pMessageBtnAccept", accept));
            var askFriends = UI<AskFriendsScroll>("AskFriends");
            Button send = UI<Button>("Send"), askAll = UI<Button>("CheckAll");
            Set(askFriends, ("content", Node("Content", askFriends.transform)), ("friendPrefab", Row("Friend", "Name")),
                ("scrollHandle", UI<Image>("Handle")), ("_btnChekAll", askAll), ("_btnSend", send));
            canvas.SetActive(true);
            EngineLoop.Step();

            var friendRows = Children(askFriends.content.transform);
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, friendRows.Select(r => Text(r, "Name")));
            // Tapping rows 0 and 2 picks friends 1001 and 1003. Sending makes one AskFor request
            // to both and shows the check mark on those two rows.
            friendRows[0].GetComponent<Button>().onClick.Invoke();
            friendRows[2].GetComponent<Button>().onClick.Invoke();
            EngineLoop.Step();
            Assert.True(send.interactable);
            send.onClick.Invoke();
            var asked = FBLeaderboard.Sent.Last();
            Assert.Equal(Kind.AskFor, asked.ActionType);
            Assert.Equal(new[] { "1001", "1003" }, asked.To);
            Assert.Equal(new[] { true, false, true }, friendRows.Select(r => r.transform.Find("Check").gameObject.activeSelf));
            friendRows[1].GetComponent<Button>().onClick.Invoke();
            askAll.onClick.Invoke(); // every row is ticked, so Check All flips them all, the asked ones with hidden toggles too
            Assert.Empty(EngineLoop.Errors);

            var messageRows = Children(messages.content.transform);
            // Texts read from each message row show friend 1002's ask before friend 1001's gift.
            Assert.Equal(new[] { "Bob", "Ann" }, messageRows.Select(r => Text(r, "Text"))); // asks first, then gifts
            // Accept stays non-interactable until Check All ticks the rows.
            Assert.False(accept.interactable);
            checkAll.onClick.Invoke();
            EngineLoop.Step();
            Assert.True(accept.interactable);
            accept.onClick.Invoke();
            // Accepting reads 3 fuel and empties the requests. The ask from friend 1002 is
            // answered with a gift to 1002.
            Assert.Equal(3, GameEnergy.GetEnergy);
            Assert.Empty(FBLeaderboard.requests);
            var answered = FBLeaderboard.Sent.Last(); // Bob's ask is answered with a gift
            Assert.Equal(Kind.Send, answered.ActionType);
            Assert.Equal(new[] { "1002" }, answered.To);
            Assert.All(messageRows, r => Assert.True(r.transform.Find("Check").gameObject.activeSelf));
        }

        FacebookResultPanelItem ResultRow(Transform parent)
        {
            // Name, score, avatar and send controls sit under a Friend child. The Invite button is
            // directly on the row.
            var row = UI<FacebookResultPanelItem>("Friend", parent);
            var friend = Node("Friend", row.transform);
            Set(row, ("_friend", friend), ("_number", UI<Text>("Number", friend.transform)), ("_name", UI<Text>("Name", friend.transform)),
                ("_score", UI<Text>("Score", friend.transform)), ("_avatar", UI<Image>("Avatar", friend.transform)), ("_playerBack", Node("Back", friend.transform)),
                ("_buttonSend", UI<Button>("Send", friend.transform)), ("_sendDisabled", Node("Sent", friend.transform)), ("_buttonInvite", UI<Button>("Invite", row.transform)));
            return row;
        }

        [Fact]
        public void J31_FriendsLeaderboards_OfferLoginWhenLoggedOut_ListFriendsByScore_SendGifts()
        {
            FBLeaderboard.users.AddRange(new[] { Ann(), Bob(), Cid() });
            FBLeaderboard.TestAccount = new FBUser { userID = "1000", username = "Me", score = 400 };
            // Friend 1002 is marked as gifted today, so neither leaderboard offers a gift to 1002.
            FBMail.SendedTo("1002"); // Bob got a gift today
            Progress.game.totalDistance = 400;
            new GameObject("Game").AddComponent(typeof(Progress).Assembly.GetType("Game")); // kept from the preloader

            var menu = UI<FBScrollPanel>("MenuFriends");
            Button login = UI<Button>("Login"), invite = UI<Button>("Invite");
            var menuRow = Row("Player", "Number", "Name", "Distance");
            UI<Button>("send_btn", menuRow.transform);
            Node("send_enable", menuRow.transform);
            var menuList = Node("Content", menu.transform);
            Set(menu, ("content", menuList), ("playerPrefab", menuRow), ("scrollHandle", UI<Image>("Handle")),
                ("_panelText", UI<Text>("PanelText")), ("btnLogin", login), ("btnInvite", invite), ("btnLoginTutorial", UI<Button>("LoginTutorial")));

            // The race's result window, hidden in its scene, with the friends' leaderboard inside.
            var resultView = UI<GUIResultView>("Result");
            resultView.gameObject.SetActive(false);
            var result = UI<FacebookResultPanel>("ResultFriends", resultView.transform);
            var list = Node("List", result.transform);
            var rowPrefab = ResultRow(list.transform);
            rowPrefab.gameObject.SetActive(false);
            GameObject scroll = Node("Scroll", null), loader = Node("Loader", null);
            Set(result, ("content", list), ("playerPrefab", rowPrefab.gameObject), ("scrollHandle", UI<Image>("Handle")), ("scroll", scroll),
                ("scrollResk", UI<ScrollRect>("ScrollRect")), ("Loader", loader), ("maxCountFrient", 6));
            Set(resultView, ("_bestDistance", Node("Best", null)), ("_friendsPanel", result));
            canvas.SetActive(true);

            login.onClick.Invoke();
            EngineLoop.Step();
            Assert.True(FBLeaderboard.IsUserLoggedIn);
            Assert.False(login.gameObject.activeSelf);
            // After login, the menu lists everyone by score: 900, 500, 400 (the account itself),
            // 300.
            Assert.Equal(new[] { "Cid", "Ann", "Me", "Bob" }, Children(menuList.transform).Select(r => Text(r, "Name")));

            // As GUIView does at the race start and end: set the result window up (no friends outside the game), then show it.
            resultView.Init();
            resultView.ShowWindow();
            // Right after ShowWindow, only the player's own row is shown, with score 400.
            var own = Assert.Single(Children(list.transform));
            Assert.Equal("400", own.transform.Find("Friend/Score").GetComponent<Text>().text);
            EngineLoop.Run(0.1f); // then the friends whose scores loaded at the login, best first
            var rows = Children(list.transform).Select(g => g.GetComponent<FacebookResultPanelItem>()).ToList();
            Assert.True(scroll.activeSelf);
            Assert.Empty(EngineLoop.Errors);
            Assert.Equal(new[] { "Cid", "Ann", "Me", "Bob" }, rows.Take(4).Select(r => r.transform.Find("Friend/Name").GetComponent<Text>().text));
            Assert.Equal(new[] { "900", "500", "400", "300" }, rows.Take(4).Select(r => r.transform.Find("Friend/Score").GetComponent<Text>().text));
            // Send is shown for friends 1003 and 1001 only. It is not shown on the own row, and
            // not for 1002, who was gifted today.
            Assert.Equal(new[] { true, true, false, false }, rows.Take(4).Select(r => r._buttonSend.gameObject.activeSelf));

            rows[0]._buttonSend.onClick.Invoke();
            Assert.Equal(new[] { "1003" }, FBLeaderboard.Sent.Last().To);
            // Sending hides that row's button and uses up friend 1003's gift for today.
            Assert.False(rows[0]._buttonSend.gameObject.activeSelf);
            Assert.False(FBMail.CanSendToUser("1003"));

            // The menu's "send to all" skips whoever had a gift today.
            invite.onClick.Invoke();
            // Send to all now reaches only friend 1001, since 1002 and 1003 were already gifted.
            Assert.Equal(new[] { "1001" }, FBLeaderboard.Sent.Last().To);
            Assert.False(FBMail.CanSendToUser("1001"));

            rows.Last().transform.Find("Invite").GetComponent<Button>().onClick.Invoke();
            // The last row's Invite adds one to the invite count.
            Assert.Equal(1, FBLeaderboard.Invites);
        }

        [Fact]
        public void FBMail_FoldsEachFriendsRequestsIntoOne_AndAnsweringUsesThemAllUp()
        {
            FBRequest annGift = Request(Ann(), Kind.Send), deleted = Request(Bob(), Kind.Send);
            deleted.State = FBRequest.FBRequestState.Deleted;
            FBLeaderboard.requests.AddRange(new[] { annGift, Request(Ann(), Kind.Send), Request(Ann(), Kind.AskFor), deleted, Request(Cid(), Kind.Send) });

            // Sends fold by sender in order of first appearance, and the deleted request is
            // skipped: 1001, then 1003. Asks give 1001.
            Assert.Equal(new[] { "1001", "1003" }, FBMail.GetUniqueSends().Select(r => r.FromId));
            Assert.Equal(new[] { "1001" }, FBMail.GetUniqueAsks().Select(r => r.FromId));

            // Removing one of friend 1001's gifts marks it Deleted. It also removes that sender's
            // other gift from the unique sends, while the ask from 1001 stays.
            FBMail.RemoveRequest(annGift);
            Assert.Equal(FBRequest.FBRequestState.Deleted, annGift.State);
            Assert.Equal(new[] { "1003" }, FBMail.GetUniqueSends().Select(r => r.FromId));
            Assert.Single(FBMail.GetUniqueAsks());
        }

        [Fact]
        public void FBMail_AGiftGoesToAFriendOncePerDay()
        {
            Assert.True(FBMail.CanSendToUser("1001"));
            // The mark applies only to the given id. Friend 1002 can still be sent a gift.
            FBMail.SendedTo("1001");
            Assert.False(FBMail.CanSendToUser("1001"));
            Assert.True(FBMail.CanSendToUser("1002"));
        }

        [Fact]
        public void AtlasCreator_PacksEachTextureUnderItsName_AndCutsRoundAvatars()
        {
            var textures = Enumerable.Range(0, 5).Select(i =>
            {
                var t = new Texture2D(4, 4) { name = "u" + i };
                // Each 4x4 texture has a different red value, i/10, so every atlas region can be
                // told apart.
                t.SetPixels(Enumerable.Repeat(new Color(i / 10f, 1f, 1f, 1f), 16).ToArray());
                return t;
            }).ToArray();

            var atlas = Assert.Single(AtlasCreator.CreateAtlas("avatars", textures));
            Assert.Equal(5, atlas.uvRects.Length);
            foreach (var texture in textures)
            {
                Rect uv = atlas.uvRects.Single(r => r.name == texture.name).uvRect;
                // Pixel (1,1) of each source is compared with the atlas pixel one step in from
                // that texture's uv origin.
                Assert.Equal(texture.GetPixel(1, 1), atlas.texture.GetPixel((int)(uv.x * atlas.texture.width) + 1, (int)(uv.y * atlas.texture.height) + 1));
            }

            // With these arguments the round cut keeps the centre pixel and clears the corner.
            var round = AtlasCreator.CalculateTexture(4, 4, 2, 2, 2, textures[3]);
            Assert.Equal(textures[3].GetPixel(2, 2), round.GetPixel(2, 2));
            Assert.Equal(Color.clear, round.GetPixel(0, 0));
        }

        [Fact]
        public void FBAvatarSpawner_StandsFriendsOnTheTrackAtTheirBestDistances()
        {
            var prefab = new GameObject("FBPlayerAvatar", typeof(FBGameAvatar));
            Set(prefab.GetComponent<FBGameAvatar>(), ("tex_frame", new Texture2D(60, 60)), ("tex_default", new Texture2D(50, 50)));
            // The avatar prefab is registered as a resource so that FBAvatarSpawner.Create can
            // load it by name.
            EngineLoop.RegisterResource("FBPlayerAvatar", prefab);
            LogIn(Ann(), Cid(), new FBUser { userID = "1004", username = "Dan", score = 0 });

            FBAvatarSpawner.Create();

            // The prefab itself is excluded, and avatars are ordered along x.
            var avatars = UnityEngine.Object.FindObjectsOfType<FBGameAvatar>().Where(a => a.gameObject != prefab).OrderBy(a => a.transform.position.x).ToList();
            Assert.Equal(new[] { "Ann", "Cid" }, avatars.Select(a => a.name));
            // Avatars stand at x equal to the friends' scores, 500 and 900. The friend with score
            // 0 gets none.
            Assert.Equal(new[] { 500f, 900f }, avatars.Select(a => a.transform.position.x));
        }
    }
}
