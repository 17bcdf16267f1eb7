/*
 * Fills a scrollable leaderboard of Facebook friends sorted by score and lets the player send
 * gifts to friends or invite them. Init fills a pool of row objects from playerPrefab, and
 * OnEnable shows a placeholder "me" row. After login, or after ShowFriens and a scores-loaded
 * event, Loaded waits for every profile image, bakes the images into a circular-avatar atlas and
 * calls UpdateScroll to lay out ranked rows and an invite row. Gift requests are gated by
 * requestInProgress until OnRequestComplete clears it and marks the matching rows as sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using SmartLocalization;

public class FacebookResultPanel : MonoBehaviour
{
	/// <summary>
	/// Inspector-editable record of a name, a score and a texture; the offlineUsers list below is
	/// typed with FBScrollPanel's class of the same name, not with this one.
	/// </summary>
	[Serializable]
	public class OfflineFBUser
	{
		public string name;
		public int score;
		public Texture2D texture;
	}

	public GameObject content;
	public GameObject playerPrefab;
	public Image scrollHandle;
	public Button btnLogin;
	public Button btnInvite;
	public Button btnLoginTutorial;
	/// <summary>
	/// Placeholder row set up by OnEnable and hidden when UpdateScroll fills the real list.
	/// </summary>
	GameObject userDafault;
	public List<FBScrollPanel.OfflineFBUser> offlineUsers = new List<FBScrollPanel.OfflineFBUser> ();
	/// <summary>
	/// Rows currently on screen, each paired with its score entry. ClearUsers hides them, and
	/// OnRequestComplete matches request ids against their keys. The invite row is stored with an
	/// empty FB_Score.
	/// </summary>
	private List<KeyValuePair<FB_Score, GameObject>> scrollUsers = new List<KeyValuePair<FB_Score, GameObject>>();
	private List<string> sendedToIDs = new List<string>();

	/// <summary>
	/// Set just before a gift request and cleared in OnRequestComplete, so a second request cannot
	/// start while one is pending.
	/// </summary>
	private bool requestInProgress = false;
	private IEnumerator _hideScroll;
	/// <summary>
	/// Number of pooled row objects Init creates; the last one is reused as the invite row.
	/// </summary>
	public int maxCountFrient = 30;
	List<GameObject> friensContainer = new List<GameObject>();
	int count = 10;
	public GameObject scroll;
	public ScrollRect scrollResk;
	public GameObject Loader;
	/// <summary>
	/// Ensures Update starts Loaded only once after login.
	/// </summary>
	private bool Check;
	/// <summary>
	/// Shared by ShowFriensNoGame and Loaded; each atlas is built from the whole list as it stands
	/// at that time.
	/// </summary>
	List<Texture2D> textures = new List<Texture2D> ();
	List<Lorvizo.Social.FBUser> notGameFriens;
	AtlasCreator.Atlas[] atlases;
	/// <summary>
	/// Must run before OnEnable, which reads friensContainer[0] and would throw on an empty pool.
	/// </summary>
	public void Init(){
		for (int i = 0; i < maxCountFrient; i++) {
			GameObject user = Instantiate (playerPrefab);
			// Clones share the prefab's parent so they sit in the same scroll content.
			user.transform.SetParent (playerPrefab.transform.parent.transform);
			user.transform.localScale = new Vector3 (1, 1, 1);
			friensContainer.Add (user);
		}
		if(Lorvizo.Social.FBLeaderboard.IsUserLoggedIn){
            Lorvizo.Social.FBLeaderboard.OnFriendsNotFromGameLoadedAct += loadedFriensNoGame;
            Lorvizo.Social.FBLeaderboard.GetFriendsNotFromGame();
		}
        
	}

	/// <summary>
	/// Unsubscribes itself so it handles one response. If the panel is active, it builds the atlas
	/// now; otherwise it stores the list and hands it to Atlas.instance.
	/// </summary>
	void loadedFriensNoGame(List<Lorvizo.Social.FBUser> obj){
        Lorvizo.Social.FBLeaderboard.OnFriendsNotFromGameLoadedAct -= loadedFriensNoGame;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ShowFriensNoGame(obj));
        }
        else
        {
            notGameFriens = null;
            notGameFriens = obj;
            Atlas.instance.SetatlasesNoFriens(obj);
        }
	}
    IEnumerator ShowFriensNoGame(List<Lorvizo.Social.FBUser> obj)
    {
        foreach (Lorvizo.Social.FBUser user in obj)
        {
            // Passes half the width twice and half the height; a 200x100 image gives 100, 100 and
            // 50. Naming the texture with the user id lets atlas lookups find it.
            Texture2D incomingTexture = AtlasCreator.CalculateTexture(user.image.width, user.image.height, user.image.width / 2, user.image.width / 2, user.image.height / 2, user.image);
            incomingTexture.name = user.userID;
            textures.Add(incomingTexture);
        }
        notGameFriens = null;
        notGameFriens = obj;

        Atlas.instance.atlasesNoFriens = AtlasCreator.CreateAtlas("atlasesNoFriens", textures.ToArray());

        yield return null;
    }


    /// <summary>
    /// Subscribes here and unsubscribes in OnDisable, so request results reach only an enabled
    /// panel.
    /// </summary>
    private void OnEnable()
    {
		
		Lorvizo.Social.FBLeaderboard.OnRequestComplete += OnRequestComplete;
		if (Lorvizo.Social.FBLeaderboard.IsUserLoggedIn) {
			scroll.SetActive (true);
			scrollResk.enabled = true;
		} else {
			scrollResk.enabled = false;
			scroll.SetActive (false);
		}

		if(Lorvizo.Social.FBLeaderboard.CurrentUser != null && Progress.game.isOpenBox){
			playerPrefab.SetActive (false);
		}
		else{
			playerPrefab.SetActive (false);
			// Builds a local entry from the localized "ME" label, the total distance and the
			// default image, and shows it in pooled row 0 until real scores arrive.
			Dictionary<string, string> dict = LocalizationManagerSyveLix.instance.currentlyLanguageDatabase;
			string me;
			// If the key is missing, me stays null and the row shows no name.
			dict.TryGetValue ("ME", out me);
			Lorvizo.Social.FBUser selfFake = new Lorvizo.Social.FBUser () {
				username = me,
				score = Progress.game.totalDistance,
				image = Lorvizo.Social.FBLeaderboardSettings.Instance.DefaultUserImage
			};

			float height = 0;
			var go = friensContainer [0];
			var userInScrollItem = go.GetComponent<FacebookResultPanelItem> ();
			userInScrollItem.SetupFriend(selfFake.userID, (1).ToString(), selfFake.username, selfFake.score.ToString(), selfFake.image, true, null);
			userInScrollItem.OnImageLoaded(selfFake);

			var rect = go.GetComponent<RectTransform> ();
			// Row pitch is the row height plus 50; a 100-high row gives 150, which puts this row
			// at y = -150.
			height = rect.sizeDelta.y + 50;
			rect.localPosition = new Vector2 (0, -height * 1);
			go.transform.SetSiblingIndex (0);
			userDafault = go;
			go.SetActive (true);
			Loader.SetActive (false);
		}

	}

	void OnDisable(){
		if(btnLogin != null)
			btnLogin.onClick.RemoveAllListeners ();
		Lorvizo.Social.FBLeaderboard.OnRequestComplete -= OnRequestComplete;
	}

	/// <summary>
	/// Gathers the ids of leaderboard users who are not players, are not in sendedToIDs and pass
	/// FBMail.CanSendToUser, then sends one gift request for all of them. The gate closes even when
	/// no id qualifies and stays closed until OnRequestComplete runs.
	/// </summary>
	public void OnInviteAllFriends()
	{
		if (requestInProgress)
			return;
		Audio.PlayAction (Audio.Action.OnClick);
		List<string> userIDs = new List<string>();
		foreach(Lorvizo.Social.FBUser user in Lorvizo.Social.FBLeaderboard.users)
		{
			if(user.userIsPlayer == false && !sendedToIDs.Contains(user.userID))
			{
				if(FBMail.CanSendToUser(user.userID)){
							userIDs.Add(user.userID);
				}
			}
		}
		requestInProgress = true;
		Lorvizo.Social.FBLeaderboard.SendGift(FBMail.TitleSend, FBMail.MessageSend, "YOUR_FB_GIFT_OBJECT_ID", string.Empty, userIDs.ToArray());
	}

	/// <summary>
	/// Ignores its argument and ranks Progress.settings.AllFriendsinFB instead.
	/// </summary>
	void OnScoresLoaded(List<Lorvizo.Social.FBUser> list){
		Lorvizo.Social.FBLeaderboard.OnScoresLoaded -= OnScoresLoaded;
		StartCoroutine (Loaded (Progress.settings.AllFriendsinFB));
	}
	/// <summary>
	/// Waits 5 seconds when a box is open, then waits until every profile image has loaded. It
	/// builds the avatar atlas only if none exists yet, then lays out the rows.
	/// </summary>
	IEnumerator Loaded(List<FB_Score> obj){

		if (Progress.game.isOpenBox) {
			yield return new WaitForSeconds (5);
		}
		yield return StartCoroutine (WaitUserImage (obj));
		if (Atlas.instance.atlasesCircle == null) {
			foreach (FB_Score user in obj) {
				Texture2D incomingTexture = AtlasCreator.CalculateTexture (user.GetProfileImage (FB_ProfileImageSize.large).width, user.GetProfileImage (FB_ProfileImageSize.large).height, user.GetProfileImage (FB_ProfileImageSize.large).width / 2, user.GetProfileImage (FB_ProfileImageSize.large).width /2, user.GetProfileImage (FB_ProfileImageSize.large).height / 2, user.GetProfileImage (FB_ProfileImageSize.large));
				incomingTexture.name = user.UserId;
				textures.Add (incomingTexture);
			}
			if (Atlas.instance.atlasesCircle == null) {
				Atlas.instance.atlasesCircle = AtlasCreator.CreateAtlas ("avatarCircle", textures.ToArray (), null);
			}
		}
		UpdateScroll (obj);
	}

	/// <summary>
	/// Hides the loader once Facebook reports a login or rows are shown.
	/// </summary>
	void Update(){
		
		if(Facebook.Unity.FB.IsLoggedIn && Check == false){
			StartCoroutine (Loaded (Progress.settings.AllFriendsinFB));
			Check = true;
			Loader.SetActive (false);
            
        }
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Loader.SetActive(false);
        }

		if (scrollUsers.Count > 0) {
			Loader.SetActive (false);
		}
	}

	/// <summary>
	/// OnScoresLoaded removes itself, so each call to this method handles one scores event.
	/// </summary>
	public void ShowFriens()
	{
		Lorvizo.Social.FBLeaderboard.OnScoresLoaded += OnScoresLoaded;
		Loader.SetActive (true);
	}
		
	/// <summary>
	/// Shows the scroll only when logged in, hides the placeholder and clears old rows. It then
	/// ranks the list and fills pooled rows, and finally places the invite row.
	/// </summary>
	void UpdateScroll(List<FB_Score> list)
	{
		
		if (Lorvizo.Social.FBLeaderboard.IsUserLoggedIn) {
			scroll.SetActive (true);
			scrollResk.enabled = true;
		} else {
			scrollResk.enabled = false;
			scroll.SetActive (false);
		}

		Loader.SetActive (false);
		if(userDafault != null)
			userDafault.SetActive (false);
		ClearUsers ();

		// Adopts FBUser.Tscore as the current user's score when ScoreDistanse rates it above the
		// stored score.
		if (Lorvizo.Social.FBLeaderboard.ScoreDistanse (Lorvizo.Social.FBLeaderboard.CurrentUser.score) < Lorvizo.Social.FBLeaderboard.ScoreDistanse (Lorvizo.Social.FBUser.Tscore)) {
			Lorvizo.Social.FBLeaderboard.CurrentUser.score = Lorvizo.Social.FBUser.Tscore;

		}

		// When the local total distance is lower than the current user's listed value, it
		// overwrites that value and posts the total.
		foreach (FB_Score item in list) {
			if(item.UserId == Lorvizo.Social.FBLeaderboard.CurrentUser.userID){
				if(Progress.game.totalDistance < item.value) {
					item.value = Progress.game.totalDistance;
					CEC3Score.GetInstance().PostScore(Convert.ToInt64(Lorvizo.Social.FBLeaderboard.CurrentUser.userID), Progress.game.totalDistance);
				}
				else{
					item.value = item.value;
				}
			}
			
		}

		// Ascending sort and then Reverse give descending order: 5, 12, 8 becomes 12, 8, 5, and
		// row i shows rank i+1.
		list.Sort((FB_Score u, FB_Score y) => {
            return u.value.CompareTo(y.value);
        });
        list.Reverse();
        float height = 0;
		int max = maxCountFrient;
		int index = 0;
		bool User = false;
		// Runs while either bound holds, and max stops it after maxCountFrient+1 passes. Rows are
		// filled only where both the list and the pool have an entry. With 3 friends and
		// maxCountFrient 30, i runs from 0 to 27 and index ends at 28.
		for (int i = 0; i < list.Count || i < maxCountFrient - 2; i++) {

			if (i < list.Count && i < friensContainer.Count) {
				GameObject go = friensContainer [i];
				FB_Score user = list [i];
				// Keeps only the first word of the name: "Ann Lee" becomes "Ann".
				char[] MyChar = user.UserName.ToCharArray();
				int lenght = MyChar.Length;
				string names = string.Empty;
				for (int j = 0; j < lenght; j++) {
					if (MyChar [j] != ' ') {
						names += MyChar [j];
					} else if (MyChar [j] == ' ') {
						break;
					}

				}
				CEC3Score.GetInstance().GetScore(user.UserId);

				var userInScrollItem = go.GetComponent<FacebookResultPanelItem> ();


				// Only the first entry with the player's id is flagged as self. It shows the local
				// total distance when that exceeds ScoreDistanse of the listed value.
				if (list[i].UserId == Lorvizo.Social.FBLeaderboard.CurrentUser.userID && !User) {

					if(Progress.game.totalDistance > Lorvizo.Social.FBLeaderboard.ScoreDistanse(user.value)){
						userInScrollItem.SetupFriend(user.UserId, (i+1).ToString (), names, Progress.game.totalDistance.ToString (), Atlas.instance.atlasesCircle[0].texture, true, SearshTexture(list[i], Atlas.instance.atlasesCircle));
					}
					else{
						userInScrollItem.SetupFriend(user.UserId, (i+1).ToString (), names, user.value.ToString (), Atlas.instance.atlasesCircle[0].texture, true, SearshTexture(list[i], Atlas.instance.atlasesCircle));
					}
					User = true;
				}

				else if (list[i].UserId != Lorvizo.Social.FBLeaderboard.CurrentUser.userID) {
					userInScrollItem.SetupFriend(user.UserId, (i+1).ToString (), names, user.value.ToString (), Atlas.instance.atlasesCircle[0].texture, false, SearshTexture(list[i], Atlas.instance.atlasesCircle));

					// Each row's button closure captures its own id string.
					string userID = string.Copy(list[i].UserId);
					userInScrollItem.SetSendButton(false, FBMail.CanSendToUser(userID), (tr) => {
						if(requestInProgress)
							return;
						requestInProgress = true;
						
						Lorvizo.Social.FBLeaderboard.SendGift(FBMail.TitleSend, FBMail.MessageSend, "YOUR_FB_GIFT_OBJECT_ID", string.Empty, new string [] { userID });
					});
				}


				var rect = go.GetComponent<RectTransform> ();
				height = rect.sizeDelta.y + 50;
				rect.localPosition = new Vector2 (0, -height * (i + 0));

				go.SetActive (true);
				scrollUsers.Add (new KeyValuePair<FB_Score, GameObject> (list [i], go));

			}
			index++;
			if(--max < 0)
				break;
		}


		if (!Lorvizo.Social.FBLeaderboard.IsUserLoggedIn) {
			return;
		}

		// Reuses the last pooled object as the invite row, placed index pitches down.
		var btnGo = friensContainer [friensContainer.Count - 1];

		var invitBtn = btnGo.GetComponent<FacebookResultPanelItem> ();
		invitBtn.SetupInviteFriends (Lorvizo.Social.FBLeaderboard.AppRequest);
		var btnRect = btnGo.GetComponent<RectTransform> ();
		height = btnRect.sizeDelta.y + 50;
		btnRect.localPosition = new Vector2 (0, -height * index);

		btnGo.SetActive (true);
		scrollUsers.Add (new KeyValuePair<FB_Score, GameObject> (new FB_Score(), btnGo));

	}
	/// <summary>
	/// Searches atl[0]'s uvRects for the entry named with the user's id; the last match wins, and a
	/// default Rect comes back when nothing matches.
	/// </summary>
	private Rect SearshTexture(FB_Score user, AtlasCreator.Atlas[] atl){
		Rect rec = new Rect ();
		for (int i = 0; i < atl.Length; i++) {
			Array.ForEach(atl[0].uvRects, desc => { if(desc.name == user.UserId) rec = desc.uvRect;});
		}
		return rec; 
	}

	/// <summary>
	/// Reopens the gate even when ids is null. For each shown row whose id is in ids, it plays the
	/// sent animation, turns the send button off and records the id with FBMail.
	/// </summary>
	void OnRequestComplete(List<string> ids)
	{
		requestInProgress = false;
		if(ids == null)
			return;

		Audio.PlayAction (Audio.Action.OnMessageSent);
		scrollUsers.ForEach (delegate(KeyValuePair<FB_Score, GameObject> sc) {
			if(ids.Contains(sc.Key.UserId))
			{
				GUIResultView.OnBtnSendClick(sc.Value.gameObject.GetComponent<FacebookResultPanelItem>()._buttonSend.gameObject.transform.parent.gameObject.transform);
				sc.Value.gameObject.GetComponent<FacebookResultPanelItem>().SetSendButton(false, false, null);
				FBMail.SendedTo(sc.Key.UserId);
			}
		});
	}

	/// <summary>
	/// Only hides rows; the objects stay in friensContainer for reuse.
	/// </summary>
	void ClearUsers()
	{
		while(scrollUsers.Count > 0)
		{
			scrollUsers[0].Value.SetActive(false);
			scrollUsers.RemoveAt(0);
		}
	}

	/// <summary>
	/// Puts the player, built from the default name and the best distance, together with the
	/// inspector entries, and orders them by FBUser's own comparison.
	/// </summary>
	List<Lorvizo.Social.FBUser> CreateOfflineUsers()
	{
		List<Lorvizo.Social.FBUser> li = new List<Lorvizo.Social.FBUser> ();
		Lorvizo.Social.FBUser user = new Lorvizo.Social.FBUser () {
			username = Lorvizo.Social.FBLeaderboardSettings.Instance.DefaultPlayerName,
			userIsPlayer = true,
			score = Progress.statistics.distanceMaxReached
		};
		li.Add (user);
		
		foreach (FBScrollPanel.OfflineFBUser fbUser in offlineUsers) {
			user = new Lorvizo.Social.FBUser ();
			user.username = fbUser.name;
			user.userIsPlayer = false;
			user.score = fbUser.score;
			user.image = fbUser.texture;
			li.Add (user);
		}
		li.Sort ();
		
		return li;
		
	}
	
	
	
	/// <summary>
	/// Restarts the fade so only one fade coroutine runs at a time.
	/// </summary>
	public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData){
		if (_hideScroll != null) {
			StopCoroutine (_hideScroll);
			_hideScroll = null;
		}
		
		_hideScroll = HideScrollHandle ();
		StartCoroutine (_hideScroll);
	}
	
	/// <summary>
	/// After one real-time second, the alpha drops by 0.05 per frame from the colour captured at
	/// the start, so a full alpha of 1 fades out in 20 frames.
	/// </summary>
	IEnumerator HideScrollHandle(){
		var color = scrollHandle.color;
		yield return Utilities.WaitForRealSeconds (1f);
		while (scrollHandle.color.a > 0.0f) {
			color.a -= 0.05f;
			scrollHandle.color = color;
			yield return null;
		}
		_hideScroll = null;
	}
	
	public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData){
		scrollHandle.color = new Color (1, 1, 1, 1);
	}
	
	/// <summary>
	/// Shows either the "send_btn" child or the "send_enable" child, never both.
	/// </summary>
	public void SetSendBtn(GameObject go, bool enable){
		go.transform.Find ("send_btn").gameObject.SetActive (enable);
		go.transform.Find ("send_enable").gameObject.SetActive (!enable);
	}
	
	private void SetFbButton(bool isFb){
		if (btnLogin != null)
			btnLogin.gameObject.SetActive (isFb);
		if (btnInvite != null)
			btnInvite.gameObject.SetActive (!isFb);
		
	}
	
	IEnumerator WaitUserImage(List<FB_Score> users)
	{
		
		// Finishes once every user reports a loaded image, at once for an empty list; a null list
		// keeps it waiting.
		while (true) {
			if (users != null) {
				int loadedUsers = 0;
				foreach (FB_Score user in users) {
					if (user.loadImage) {
						loadedUsers++;
					}
				}
				if (users.Count == loadedUsers) {
					yield break;
				}
			}
			yield return null;
		}
	}


}
