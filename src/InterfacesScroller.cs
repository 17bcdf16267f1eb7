/*
 * Switches between four interface scenes by delegating to the InterfacePointerScroll found in the
 * scene, and copies this object's local position onto backCanvasStorage whenever it changes. Start
 * waits one frame, sets scene 0 and a DPI-based screen width, then reports the first swipe end.
 * GoToScene locks dragging and announces the swipe start, then asks the scroller to force-scroll.
 * Its completion callback clears the static swipeIsInProcess flag, reports the end and re-enables
 * dragging after 0.5 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InterfacesScroller : MonoBehaviour {

    public GameObject backCanvasStorage;
    public GameObject frontCanvasStorage;
    public int currentIndex = -1;

    public int singleObjectLength;
    public GameObject[] scenes;
    public AnimationCurve moveCurve;
    public float moveDistanceMultiplier;
    public double cumulativeDistanceLimit;
    private Coroutine _moveToSceneCoroutine;
    /// <summary>
    /// Static so other views can query it through ButtonClickIsBlocked; true from GoToScene until
    /// the scroll's completion callback.
    /// </summary>
    public static bool swipeIsInProcess;
    private float _screenDpi;
    private float _screenWidthModifiedByDpi;
    private Vector2 _firstPressPos;
    private Vector2 _secondPressPos;
    private Vector2 _currentSwipe;
    private Transform _myTransform;
    private Vector3 _prevTransformPosition;
    private bool _isTouching;
    private float cumulativeDistance;
    private Vector3 _prevMousePosition;
    private bool _hasInited;

    private InterfacePointerScroll pointerScroll;

#region Start Update Awake
    
	void Update()
	{
		if (_hasInited == false)
			return;

		// Copies the position only on frames where it changed.
		if (_prevTransformPosition == _myTransform.localPosition)
			return;
		_prevTransformPosition = _myTransform.localPosition;
		backCanvasStorage.transform.localPosition = transform.localPosition;
    }

    // Use this for initialization
    IEnumerator Start ()
    {
        yield return 0;
		_myTransform = transform;
		currentIndex = 0;
        _prevTransformPosition = _myTransform.localPosition;
        _myTransform.position = new Vector2(currentIndex * -singleObjectLength, _myTransform.localPosition.y);
	    swipeIsInProcess = false;
        _isTouching = false;
        _screenDpi = Screen.dpi;
        _screenWidthModifiedByDpi = (Screen.width / _screenDpi);
		_hasInited = true;

        InterfaceControllersView.OnSwipeEndAct(currentIndex);

    }

    public static bool ButtonClickIsBlocked()
    {
        // Each view is notified before the flag is returned, whether or not the click ends up
        // blocked.
        MapView.OnSomethingClicked();
        NewGarageView.OnSomethingClicked();
        OfficeView.OnSomethingClicked();
        PlayroomView.OnSomethingClicked();

        return swipeIsInProcess;
    }
	#endregion

#region Scene Move
    public void GoToScene(int index, bool comingBack = false)
    {
        if (pointerScroll == null)
            pointerScroll = FindObjectOfType<InterfacePointerScroll>();

        // A request is dropped during a drag or a swipe, and when the index falls outside 0..3.
        if (pointerScroll.IsDragging)
            return;

        if (swipeIsInProcess || index < 0 || index > 3)
            return;

        // Only a real scene change locks dragging and announces the start; a comingBack call also
        // suppresses the end notification.
        if (!comingBack && index != currentIndex)
        {
            pointerScroll.SetCanMove(false);
            InterfaceControllersView.OnSwipeStartAct(currentIndex);
        }

        currentIndex = index;
        swipeIsInProcess = true;
        // Page index and scene index are the same number here.
        pointerScroll.ForceScrollToPage(index, () =>
        {
            swipeIsInProcess = false;
            if (!comingBack)
                InterfaceControllersView.OnSwipeEndAct(currentIndex);

            pointerScroll.SetCanMove(true, 0.5f);
        });
    }
    private IEnumerator SmoothGoToScene(int index, bool comingBack = false)
    {
        yield return null;
        swipeIsInProcess = true;
        var currentX = _myTransform.localPosition.x;
        var toX = -scenes[index].transform.localPosition.x;
        var distance = toX - currentX;
        var elapsedTime = 0f;

        // A zero distance would divide by zero in the progress formula, so the move finishes at
        // once.
        if (distance == 0)
        {
            swipeIsInProcess = false;
            if (!comingBack)
                InterfaceControllersView.OnSwipeEndAct(currentIndex);

            FindObjectOfType<InterfacePointerScroll>().SetCanMove(true);

            yield break;
        }

        while (true)
        {
            // Fraction of the distance already covered; going from 0 to -800, an x of -200 gives
            // 0.25, which then scales the time step through moveCurve.
            var distanceF = 1 - (toX - _myTransform.localPosition.x) / distance;
            distanceF = Mathf.Clamp(distanceF, 0, 1);

            var multiplier = moveCurve.Evaluate(distanceF);

            elapsedTime += Time.deltaTime * multiplier;
            var newX = Mathf.Lerp(currentX, toX, elapsedTime);

			// Lerp reaches the target when elapsedTime hits 1; the extra 0.3 holds it there before
			// the flag clears and dragging is re-enabled.
			if(elapsedTime >= 1.3f)
			{
			    swipeIsInProcess = false;
                if (!comingBack)
                    InterfaceControllersView.OnSwipeEndAct(currentIndex);

                FindObjectOfType<InterfacePointerScroll>().SetCanMove(true);

				break;
			}
			
			_myTransform.localPosition = new Vector3(newX, _myTransform.localPosition.y);

            yield return 0;
        }
    }
#endregion

#region SwipeMove

    private void SharedSwipe()
    {
    }

    private void CheckForInertiaMoveToScene(float offset = 0)
    {
        if (swipeIsInProcess)
            return;

        float myPosition = _myTransform.position.x;
        // Rest x of the current scene, for example -800 for scene 1 when singleObjectLength is
        // 800.
        int scenesPosition = singleObjectLength * -currentIndex;
        float offsetFromScenes = myPosition - scenesPosition;
        int nextScene = (offset < 0) ? currentIndex - 1 : currentIndex + 1;

        // Moving more than a quarter of a scene goes to the neighbour in offset's direction,
        // otherwise back to the current scene; with length 800 and scene 1 at -800, an x of -1050
        // is 250 off and moves on.
        if (Mathf.Abs(offsetFromScenes) > singleObjectLength * 0.25f)
            GoToScene(nextScene);
        else
            GoToScene(currentIndex, true);
    }

    private void moveScroll(float right)
    {
        // Keeps x within (-3·singleObjectLength, 0], the span of four scenes; a step that would
        // leave that range is ignored entirely.
        if (_myTransform.localPosition.x + right > 0 || _myTransform.localPosition.x + right <= singleObjectLength*-3)
            return;

        _myTransform.position += new Vector3(right, 0, 0);
    }

#endregion
}
