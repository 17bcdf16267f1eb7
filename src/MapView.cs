/*
 * Drives a level map screen. Each time the object is enabled it initializes the sibling MapModel,
 * names the four level points, snaps every level photo to its hidden pose, and subscribes button,
 * login and avatar events, which are removed again on disable. Road and avatar drawing waits until
 * Pack has the square atlases, then asks the model to apply map progress, which calls back into
 * SetProgress and the avatar positioning methods. SetProgress keeps the last level and fraction it
 * drew in static fields. Later calls either redraw at once or pass the old and new values to
 * mapProgressStorage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorvizo.Social;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MapView : MonoBehaviour
{
    #region VARIABLES

    #region Serialize fields
    /// <summary>
    /// Returned by GetContainers and indexed directly by SetItem, so the index must be within the
    /// list.
    /// </summary>
    [SerializeField]
    List<MapContainer> _containers = new List<MapContainer>();

    [SerializeField]
    private Image _frame;

    [SerializeField]
    private Button _buttonMail;
    [SerializeField]
    private GameObject _mailObj;

    [SerializeField]
    private Button _buttonInvite;

    /// <summary>
    /// Owns the roads array that SetProgress and both avatar methods index by level number.
    /// </summary>
    [SerializeField]
    private MapProgressStorage mapProgressStorage;

    /// <summary>
    /// Each level photo is played with clips named "photo_N_show" and "photo_N_hide", where N is
    /// its 1-based position in mapPhotos. isActive records whether the show clip was the last one
    /// started.
    /// </summary>
    [Serializable]
    public class MapPhoto
    {
        public string levelName;
        public Animation photo;
        [HideInInspector]
        public bool isActive;
    }

    [SerializeField]
    private List<MapPhoto> mapPhotos = new List<MapPhoto>();

    /// <summary>
    /// SetupLevelsPoints writes indices 0 to 3, so at least four entries are required.
    /// </summary>
    [SerializeField]
    private List<MapObjectContainer> mapPointsContainers = new List<MapObjectContainer>();

    private MapModel _model;
    #endregion

    [Serializable]
    public class FriendAvatar
    {
        public Transform avatarTransform;
        public RawImage avatarPhoto;
    }
    [SerializeField]
    private FriendAvatar[] friendAvatars;
    [SerializeField]
    private FriendAvatar playerAvatar;

    [SerializeField]
    private Button[] _buttonsToRaceOnMap;

    private List<Texture2D> textures = new List<Texture2D>();

    /// <summary>
    /// Seconds per step. It is passed to mapProgressStorage's road overload and used by
    /// SetProgressAnim for each 0.01 increment.
    /// </summary>
    private float delay = 0.025f;

    /// <summary>
    /// Set the first time Update sees a logged-in user and never cleared, so the delayed packing
    /// starts once per component.
    /// </summary>
    private bool Check;

    /// <summary>
    /// Null until Pack copies Atlas.instance.atlasesSquare. It is passed as-is to the flag and
    /// avatar setup calls.
    /// </summary>
    private AtlasCreator.Atlas[] atlases;

    #endregion

    public static bool startgame;

    /// <summary>
    /// current and prog are static, so they are shared by every MapView and survive disable and
    /// enable. A prog of -1 means nothing has been drawn yet.
    /// </summary>
    public static int current;

    public static float prog = -1;
    private MapFriendContainer playerPoz;

    public List<MapContainer> GetContainers()
    {
        return _containers;
    }

    #region MONO_FUNCTIONS
    /// <summary>
    /// _model must be assigned before AttachEvents, because that method subscribes the model's own
    /// methods. If the user is already logged in, atlas packing starts right away.
    /// </summary>
    public void Init()
    {
        _model = GetComponent<MapModel>();

        _model.Init(this);

        if (FBLeaderboard.IsUserLoggedIn)
        {
            PaclAtlas();
        }

        SetupLevelsPoints();

        AttachEvents();
    }

    public Text days;
    /// <summary>
    /// Runs Init on every enable. OnDisable's RemoveEvents is what keeps repeated enables from
    /// stacking duplicate click handlers.
    /// </summary>
    public void OnEnable()
    {
        Init();
        InterfaceControllersView.OnReset += HideAvatar;
    }

    public void OnDisable()
    {
        RemoveEvents();
        InterfaceControllersView.OnReset -= HideAvatar;
    }
    #endregion

    #region SetupLevelsPoints

    /// <summary>
    /// The level names are fixed as "Level1" to "Level4". For each photo, setting the hide clip's
    /// time to 1 and then calling Play, Sample and Stop poses it at that point without leaving the
    /// clip running. WaitForPhotoToHide then deactivates it on its first check. For i = 0 this uses
    /// "photo_1_hide".
    /// </summary>
    private void SetupLevelsPoints()
    {
        mapPointsContainers[0].currentLevelName = "Level1";
        mapPointsContainers[1].currentLevelName = "Level2";
        mapPointsContainers[2].currentLevelName = "Level3";
        mapPointsContainers[3].currentLevelName = "Level4";

        mapPointsContainers.ForEach(container => { container.SetType(container.currentLevelName); });

        for (int i = 0; i < mapPhotos.Count; i++)
        {
            mapPhotos[i].photo["photo_" + (i + 1) + "_hide"].time = 1;
            mapPhotos[i].photo.Play("photo_" + (i + 1) + "_hide");
            mapPhotos[i].photo.Sample();
            mapPhotos[i].photo.Stop("photo_" + (i + 1) + "_hide");
            mapPhotos[i].isActive = false;

            StartCoroutine(WaitForPhotoToHide(mapPhotos[i].photo));
        }
    }

    #endregion

    #region Friend Avatar
    private void AttachEvents()
    {
        for (int i = 0; i < _buttonsToRaceOnMap.Length; i++)
        {
            // Each lambda captures its own copy of index, so every button reports its own
            // position.
            int index = i;
            _buttonsToRaceOnMap[i].onClick.AddListener(() =>
            {
                _model.OnButtonToRaceOnMapClick(index);
            });
        }

        if (_buttonMail)
            _buttonMail.onClick.AddListener(_model.OnMailButtonClick);
        if (_buttonInvite)
            _buttonInvite.onClick.AddListener(_model.OnInviteButtonClick);

        FBLeaderboard.OnUserLoggedIn += FBlogin;
        MapProgressStorage.ShowPlayerAvatar += _model.SetFriensProgress;
        days.text = Progress.statistics.days.ToString();

    }

    private void RemoveEvents()
    {
        foreach (var buttonToRace in _buttonsToRaceOnMap)
        {
            // RemoveAllListeners clears every listener on these buttons, including ones not added
            // by AttachEvents.
            buttonToRace.onClick.RemoveAllListeners();
        }

        if (_buttonMail)
            _buttonMail.onClick.RemoveAllListeners();
        if (_buttonInvite)
            _buttonInvite.onClick.RemoveAllListeners();

        FBLeaderboard.OnUserLoggedIn -= FBlogin;
        MapProgressStorage.ShowPlayerAvatar -= _model.SetFriensProgress;
    }

    private void FBlogin(bool obj)
    {
        if (obj)
        {
            StartCoroutine(WaitUserImage());
        }
    }

    /// <summary>
    /// Polls once per frame. The counter restarts on each pass and is compared after every user, so
    /// packing fires only when every entry has loadImage set. For example, three users with all
    /// images loaded bring a to 3 on the third and trigger PaclAtlas. With an empty list the check
    /// never runs, so the loop keeps waiting.
    /// </summary>
    IEnumerator WaitUserImage()
    {
        while (true)
        {
            if (FBLeaderboard.users != null)
            {
                int a = 0;
                foreach (var user in FBLeaderboard.users)
                {
                    if (user.loadImage) a++;
                    if (FBLeaderboard.users.Count == a)
                    {
                        PaclAtlas();
                        yield break;
                    }
                }
            }
            yield return null;
        }
    }
    #endregion

    #region Metods
    public void PaclAtlas()
    {
        StartCoroutine(Pack());
    }

    /// <summary>
    /// Waits frame by frame for Atlas.instance.atlasesSquare. atlases is stored before
    /// SetMapProgress, which is only called when the model's load_game is set. Init, Delay and
    /// WaitUserImage can each start this coroutine.
    /// </summary>
    IEnumerator Pack()
    {
        while (true)
        {
            if (Atlas.instance.atlasesSquare != null)
            {
                atlases = Atlas.instance.atlasesSquare;
            }
            else
            {
                yield return 0; continue;
            }
            if (_model.load_game)
            {
                _model.SetMapProgress();
            }
            break;
        }
    }

    /// <summary>
    /// Flips the container's description object between shown and hidden.
    /// </summary>
    public void ChangeDescription(MapContainer container, string type)
    {
        container.description.SetActive(!container.description.activeSelf);
    }

    public static void OnSomethingClicked()
    {
        MapModel.OnSomethingClickedAct();
    }

    #endregion
    /// <summary>
    /// The item is set up as active only when type equals Progress.game.activeLevel.
    /// </summary>
    public void SetItem(int index, string type, MapModel model)
    {
        _containers[index].SetItemType(type);
        _containers[index].SetupItem(type, Progress.game.activeLevel == type, model);
    }

    void OnRequestsLoaded(List<FBRequest> list)
    {
        UpdateMail();
    }

    /// <summary>
    /// After login is first seen, packing is retried once, one second later.
    /// </summary>
    void Update()
    {
        if (FBLeaderboard.IsUserLoggedIn && !Check)
        {
            Check = true;
            StartCoroutine(Delay());
        }

    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(1);
        PaclAtlas();
    }

    /// <summary>
    /// Counts unique asks plus unique sends. Only a positive total enables the "Mail" button and
    /// shows the "Counter 1" badge. The badge text is written in both branches, and all children
    /// are found by name under _mailObj.
    /// </summary>
    public void UpdateMail()
    {
        var mail = FBMail.GetUniqueAsks().Count + FBMail.GetUniqueSends().Count;
        if (mail > 0)
        {
            _mailObj.transform.Find("Mail").GetComponent<Button>().enabled = true;
            _mailObj.transform.Find("Counter 1").gameObject.SetActive(true);
            _mailObj.transform.Find("Counter 1").Find("Marker").Find("Text").GetComponent<Text>().text = mail.ToString();
        }
        else
        {
            _mailObj.transform.Find("Mail").GetComponent<Button>().enabled = false;
            _mailObj.transform.Find("Counter 1").gameObject.SetActive(false);
            _mailObj.transform.Find("Counter 1").Find("Marker").Find("Text").GetComponent<Text>().text = mail.ToString();
        }
    }

    /// <summary>
    /// The first pass hides every photo whose levelName is not in types. A shown photo plays its
    /// hide clip and is deactivated when that clip ends, while a hidden one is snapped to its end
    /// pose. The second pass activates and plays the show clip for each matching photo that is not
    /// already shown. For example, with types {"Level2"} and photo 1 shown, photo 1 plays
    /// "photo_1_hide" and photo 2 plays "photo_2_show".
    /// </summary>
    public void ActivatePhoto(params string[] types)
    {
        for (int i = 0; i < mapPhotos.Count; i++)
        {
            if (!types.Any(type => mapPhotos[i].levelName == type))
            {
                if (mapPhotos[i].isActive)
                {
                    mapPhotos[i].photo.Play("photo_" + (i + 1) + "_hide");
                    StartCoroutine(WaitForPhotoToHide(mapPhotos[i].photo));
                }
                else
                {
                    mapPhotos[i].photo["photo_" + (i + 1) + "_hide"].time = 1;
                    mapPhotos[i].photo.Play("photo_" + (i + 1) + "_hide");
                    mapPhotos[i].photo.Sample();
                    mapPhotos[i].photo.Stop("photo_" + (i + 1) + "_hide");

                    StartCoroutine(WaitForPhotoToHide(mapPhotos[i].photo));
                }
                mapPhotos[i].isActive = false;
            }
        }

        for (int i = 0; i < mapPhotos.Count; i++)
        {

            foreach (var type in types.Where(type => mapPhotos[i].levelName == type))
            {
                if (!mapPhotos[i].isActive)
                {
                    mapPhotos[i].photo.gameObject.SetActive(true);
                    mapPhotos[i].isActive = true;

                    mapPhotos[i].photo.Play("photo_" + (i + 1) + "_show");
                }
            }
        }
    }

    /// <summary>
    /// Checks once per frame and deactivates the photo's object as soon as its Animation stops
    /// playing.
    /// </summary>
    IEnumerator WaitForPhotoToHide(Animation photo)
    {
        while (true)
        {
            if (!photo.isPlaying)
            {
                photo.gameObject.SetActive(false);
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Only points whose currentLevelName equals type get focus; all others lose it.
    /// </summary>
    public void ActivateMapObject(string type)
    {
        foreach (var container in mapPointsContainers)
        {
            container.SetFocus(container.currentLevelName == type);
        }
    }

    /// <summary>
    /// Level numbers are 1-based here, since roads are indexed at level minus 1. The first branch
    /// runs on the first call, or when neither the fraction nor the level is ahead of the stored
    /// values, and draws directly. For level 3 at 0.4, roads[0] and roads[1] are set to 1, roads[2]
    /// to 0.4, and the flag is placed there. Level 4 fills roads 0 to 2 and puts the flag on
    /// roads[2] at 0.99.
    /// </summary>
    public void SetProgress(int currentLevelTrying, float progress)
    {
        mapProgressStorage.HideAvatar();
        Progress.statistics.maxDistancePercentOnLevelShownOnMap = progress;
        if ((prog == -1)
            || ((prog >= progress) && current >= currentLevelTrying))
        {
            for (int i = 0; i < currentLevelTrying - 1; i++)
            {
               
                mapProgressStorage.SetRoadProgress(mapProgressStorage.roads[i], 1f);
            }
            if(currentLevelTrying != 4)
               mapProgressStorage.SetRoadProgress(mapProgressStorage.roads[currentLevelTrying - 1], progress);

            if (FBLeaderboard.IsUserLoggedIn)
                if (currentLevelTrying == 4)
                    mapProgressStorage.setFlag(mapProgressStorage.roads[2], 0.99f, FBLeaderboard.CurrentUser, atlases);
                else
                    mapProgressStorage.setFlag(mapProgressStorage.roads[currentLevelTrying - 1], progress, FBLeaderboard.CurrentUser, atlases);
            else
                if (currentLevelTrying == 4)
                    mapProgressStorage.setFlag(mapProgressStorage.roads[2], 0.99f, null, null);
                else
                    mapProgressStorage.setFlag(mapProgressStorage.roads[currentLevelTrying - 1], progress, null, null);

            prog = progress;
            current = currentLevelTrying;
            if (currentLevelTrying == Progress.game.gameLevels.list.Count)
            {
                return;
            }
        }
        else if (prog != -1)
        {
            // Here either the fraction or the level moved ahead. The stored state is redrawn
            // first, then the old and new values go to the delayed overload. For example, stored
            // level 2 at 0.8 and a new call for level 3 at 0.3 land here because the level grew.
            if (prog < progress || current < currentLevelTrying)
            {
                if ((current - 1) >= 0)
                {
                    for (int i = 0; i < (current - 1); i++)
                    {
                        mapProgressStorage.SetRoadProgress(mapProgressStorage.roads[i], 1f);
                    }
                    if(current != 4)
                        mapProgressStorage.SetRoadProgress(mapProgressStorage.roads[current - 1], prog);
                }

                if (FBLeaderboard.IsUserLoggedIn)
                    mapProgressStorage.SetRoadProgress(current, currentLevelTrying, prog, progress, delay, FBLeaderboard.CurrentUser, atlases);
                else
                    mapProgressStorage.SetRoadProgress(current, currentLevelTrying, prog, progress, delay, (FBUser)null, (AtlasCreator.Atlas[])null);

                prog = progress;
                current = currentLevelTrying;
            }
        }
    }

    /// <summary>
    /// Raises progressBar.progress from 0 in steps of 0.01, one step every delay seconds. At 0.025
    /// s, a target of 0.5 takes about 50 steps, or roughly 1.25 s. The last value written is the
    /// largest step still below the target.
    /// </summary>
    IEnumerator SetProgressAnim(BezierProgressBar progressBar, float progress)
    {
        float i = 0.0f;

        while (i < progress)
        {
            progressBar.progress = i;
            i += 0.01f;
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Runs on InterfaceControllersView.OnReset. It clears the avatars and point focus, then has
    /// the model reapply progress and refreshes the day count.
    /// </summary>
    void HideAvatar()
    {
        mapProgressStorage.HideAvatar();

        foreach (var cont in mapPointsContainers)
        {
            cont.Off();
        }

        _model.SetMapProgress();

        days.text = Progress.statistics.days.ToString();
    }

    /// <summary>
    /// Level 4 is skipped. Progress of 1 or more is clamped to 0.99 so a container point on
    /// roads[level - 1] is still found. The container is only set up when a score entry is given.
    /// </summary>
    public void SetFriendAvatarPosition(long currentLevelTrying, float progress, FB_Score user = null, float i = 0f)
    {
        if (currentLevelTrying == 4) return;
        MapFriendContainer container;
        if (progress >= 1)
        {
            container = mapProgressStorage.GetContainerInThatPoint(mapProgressStorage.roads[currentLevelTrying - 1], 0.99f);
        }
        else
        {
            container = mapProgressStorage.GetContainerInThatPoint(mapProgressStorage.roads[currentLevelTrying - 1], progress);
        }
        if (user != null) container.Setup(false, true, null, atlases, false, user);
    }

    /// <summary>
    /// Indexes roads directly by currentLevelTrying and returns for 3. With a user, the container
    /// is kept in playerPoz and set up with that user and the atlases. Without a user, it is set up
    /// with its second flag false.
    /// </summary>
    public void SetPlayerAvatarPosition(int currentLevelTrying, float progress, FBUser user = null)
    {
        if (currentLevelTrying == 3)
            return;
        MapFriendContainer container = mapProgressStorage.GetContainerInThatPoint(mapProgressStorage.roads[currentLevelTrying], progress);
        if (user != null)
        {
            playerPoz = container;
            container.Setup(true, true, user, atlases, false, null);
        }
        else
        {
            container.Setup(true, false, null, null, false, null);
        }
    }
}
