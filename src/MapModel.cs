/*
 * Runs the level map screen. It keeps four slot indexes that rotate together over four level types
 * and hands each slot's level name to the view. It also handles the choose, description and race
 * clicks, and reports overall progress and friends' positions. Init must run first, because it
 * stores the view and fills the index list that ChangeIndexes reads. While enabled, it listens to
 * its own static events and to InterfaceControllersView's scene-loaded and reset events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lorvizo.Social;

public class MapModel : MonoBehaviour
{
   private MapView _view;
    public bool load_game = false;
    private int _currentLocation = -1;
    /// <summary>
    /// _indexes[i] is the level index shown in slot i; with four slots and four types, every level
    /// appears once, in shifted order.
    /// </summary>
    private List<int> _indexes = new List<int>();
    private int _countOfItems = 4;
    private int _countOfTypes = 4;

    /// <summary>
    /// Starting from an empty delegate means these actions can be invoked with no subscribers
    /// without a null check.
    /// </summary>
    public static System.Action OnSomethingClickedAct = delegate () { };
    public static System.Action OnCheatLevelsOpened = delegate () { };

    private void OnEnable()
    {
        OnSomethingClickedAct += ClearDescriptionsAndPreviews;
        OnCheatLevelsOpened += OpenLevels;
        InterfaceControllersView.OnSceneLoaded += OnSceneLoaded;
        InterfaceControllersView.OnReset += OnReset;
    }

    private void OnReset()
    {
        OpenLevels();

        SetMapProgress();
    }

    void OpenLevels()
    {
        ChangeIndexes(0);
    }


    private void OnDisable()
    {
        OnSomethingClickedAct -= ClearDescriptionsAndPreviews;
        OnCheatLevelsOpened -= OpenLevels;

        InterfaceControllersView.OnSceneLoaded -= OnSceneLoaded;
        InterfaceControllersView.OnReset -= OnReset;
    }

    public void Init(MapView view)
    {

        _view = view;

        if (FBLeaderboard.IsUserLoggedIn)
        {
            _view.PaclAtlas();
        }
        
        // Fills the slots with levels 0 to 3 before the first render.
        for (int i = 0; i < _countOfItems; i++)
        {
            _indexes.Add(i);
        }
        // A difference of 0 re-renders the slots without rotating them.
        ChangeIndexes(0);

        SetMap();
    }

    public void OnSceneLoaded()
    {
        load_game = true;
        SetMapProgress();
    }



    public void SetMap()
    {
        _view.ActivateMapObject(Progress.game.activeLevel);
    }

    public void OnButtonNextClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        ChangeIndexes(1);
    }

    public void OnButtonPreviousClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        ChangeIndexes(-1);
    }

    public void ChangeIndexes(int difference)
    {
        for (int i = 0; i < _countOfItems; i++)
        {
            // The wrap is correct only for steps of -1, 0 or +1: 3 + 1 = 4 becomes 0 and 0 - 1 =
            // -1 becomes 3, but a step of 2 from 3 gives 5, which is not wrapped.
            _indexes[i] += difference;
            if (_indexes[i] == -1)
            {
                _indexes[i] = _countOfTypes - 1;
            }
            if (_indexes[i] == _countOfTypes)
            {
                _indexes[i] = 0;
            }
        }

        for (int i = 0; i < _countOfItems; i++)
        {
            var type = ShopManager.instance.levels[_indexes[i]].name;

            _view.SetItem(i ,type, this);
        }

        // Any open description closes after the slots change.
        ClearDescriptionsAndPreviews();
    }

    public bool CheckIfCanRace()
    {
        // Locations 0 and 1 allow racing and anything else does not; _currentLocation starts at
        // -1, so this returns false until it is set.
        switch (_currentLocation)
        {
            case 0:
                return true;
            case 1:
                return true;
            case 2:
                return false;
            default:
                return false;
        }
    }

    public void OnMailButtonClick()
    {

    }

    public void OnInviteButtonClick()
    {

    }

  
    public void ClearDescriptionsAndPreviews()
    {
        HideAllDescriptions();
    }

    public void HideAllDescriptions(MapContainer exclude = null)
    {
        for (int u = 0; u < _countOfItems; u++)
        
        {
            // Shows only the container passed as exclude; with the default null, every description
            // is hidden.
            _view.GetContainers()[u].description.SetActive(_view.GetContainers()[u] == exclude);
        }

        // The photo falls back to the active level alone.
        _view.ActivatePhoto(new string[] { Progress.game.activeLevel });
    }

    public void OnButtonDescriptionClick(MapContainer container, string type)
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _view.ChangeDescription(container, type);

        // After the view has updated this container's description, its visibility decides the
        // result: if it is shown, the others close and the photo shows the active level plus this
        // type; otherwise only the active level is shown.
        if (container.description.activeSelf)
        {
            HideAllDescriptions(container);
            _view.ActivatePhoto(new string[] { Progress.game.activeLevel, type });

        }
        else
        {
            _view.ActivatePhoto(new string[] { Progress.game.activeLevel });
        }

    }

    public void OnButtonToRaceOnMapClick(int index)
    {
        // The index is zero-based, so index 0 maps to "Level1"; the race starts only if that level
        // is the active one.
        var type = "Level" + (index+1);
        if(Progress.game.activeLevel == type)
        {
            InterfaceControllersModel.OnRaceClickAct();
        }
    }

    public void OnButtonRaceClick(MapContainer mapContainer, string type)
    {
        InterfaceControllersModel.OnRaceClickAct();
    }


    public void OnButtonChooseClick(MapContainer mapContainer, string type)
    {
        _view.ActivatePhoto(new string[] { Progress.game.activeLevel });
        Audio.PlayAction(Audio.Action.OnClick);

        // SetMap and ChangeIndexes(0) then re-render, so the newly chosen slot switches to its
        // active-object state.
        Progress.game.activeLevel = type;

        SetMap();
        ChangeIndexes(0);
    }

    public void SetFriensProgress(float i)
    {
        StartCoroutine(SFP(i));
    }
    /// <summary>
    /// Requests a score for every friend, waits one second, and then places avatars from whatever
    /// values are stored by then. The current user and friends with a value of 0 are skipped, and i
    /// is passed through to the view unchanged.
    /// </summary>
    IEnumerator SFP(float i)
    {
        if(FBLeaderboard.IsUserLoggedIn)
        
        {
            foreach (var item in Progress.settings.AllFriendsinFB)
            {
                CEC3Score.GetInstance().GetScore(item.UserId);
            }

            yield return new WaitForSeconds(1.0f);

            foreach (var item in Progress.settings.AllFriendsinFB)
            {

                if(item.UserId ==Lorvizo.Social.FBLeaderboard.CurrentUser.userID)
                {
                    
                    continue;
                }

                if (item.value == 0)
                {
                    continue;
                }

     
                _view.SetFriendAvatarPosition(FBLeaderboard.ScoreLevel(item.value), FBLeaderboard.ScorePercent(item.value), item, i);
            }

           
        }
    }

    public void SetMapProgress()
    {
        // Counts the levels whose gameLevels flag is true.
        var allLevelsCompleteCount = ShopManager.instance.levels.Count(level => Progress.game.gameLevels[level.name]);
        var maxDist = Progress.statistics.maxDistancePercentOnLevel;
        // The clamp keeps the value between 0 and 0.999, and anything above 0.99 becomes 0.999.
        // For example, 1.2 and 0.995 both give 0.999, -0.1 gives 0, and 0.5 stays 0.5.
        maxDist = Mathf.Clamp(maxDist, 0, 0.999f);
        if(maxDist>0.99f)
        {
            maxDist = 0.999f;
        }

        _view.SetProgress(allLevelsCompleteCount, maxDist);
    }

    private void SetupFriendsOnMap()
    {
    }
}
