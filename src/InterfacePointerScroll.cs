/*
 * Turns pointer drags on a UI Image into horizontal paging of a content RectTransform across a set
 * of page rects. OnDrag moves the content by the pointer delta converted to canvas units and
 * records a peak drag speed, which Update decays while the pointer is held. OnPointerUp picks the
 * target page from that speed or from how far the content sits from the current page, then starts
 * the ScrollToPage coroutine. That coroutine animates to the page, raises OnBeginScroll and
 * OnEndScroll when the page changes, and locks input through isScrolling and canMove. Start must
 * finish its one-frame wait before sizeOfPage and the screen-to-canvas factor hold real values.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class InterfacePointerScroll : MonoBehaviour,  IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler {


    [SpaceAttribute(20)]
    [HeaderAttribute("Debug. Don't touch below")]
    [SerializeField] private int currentPage;
    [SerializeField] private float sizeOfPage;
    /// <summary>
    /// Signed pointer speed in screen pixels per drag event; positive means dragging right, toward
    /// the previous page.
    /// </summary>
    [SerializeField] private float dragSpeed;
    /// <summary>
    /// A release with an absolute dragSpeed at or above this value moves one page, however short
    /// the drag was.
    /// </summary>
    public float dragToPageForce = 30;
    [RangeAttribute(0.01f,5)]
    public float ScrollToPageSpeed = 3;
    /// <summary>
    /// Screen pixels per reference-canvas unit; for example, a 1920-pixel screen with a 1080-wide
    /// reference gives about 1.78, and pointer deltas are divided by it.
    /// </summary>
    [SerializeField] private float kAspectScreenCanvas;
    [SerializeField] private bool isDragging;
    [SerializeField] private bool isScrolling;

	public bool blockMovesOverPages = true;
    [SerializeField] private bool canMove = true;
    /// <summary>
    /// Incremented on every SetCanMove call; pending delayed requests and ScrollToPage compare
    /// against it, so a newer call overrides older ones.
    /// </summary>
    private int canMoveRequest;

	public CanvasScaler canvasScaler;
	public RectTransform rectToScroll;
	public RectTransform[] scrollPages;
    [SerializeField]
    private float coefficient;

    public delegate void ActionScrollToPage(int page);

    public event ActionScrollToPage OnBeginScroll = delegate (int a) { };
    public event ActionScrollToPage OnEndScroll = delegate (int a) { };

    public bool IsDragging { get { return isDragging; } }

        // Use this for initialization
        IEnumerator Start () {
		
		// Missing references or fewer than two pages disable the component, because sizeOfPage is
		// read from the second page.
		if(canvasScaler == null){
            enabled = false;
			yield break;
		}
		
		if(rectToScroll == null){
			enabled = false;
			yield break;
		}
		
		if(scrollPages == null || scrollPages.Length<2){
			enabled = false;
			yield break;
		}
		
		// Need to know actual resolution to get correct size of page.
		// It will change after 1 frame.
		yield return null;
        kAspectScreenCanvas = Screen.width / canvasScaler.referenceResolution.x;

		// Second page's x corrected by the content's current offset, which equals the page spacing
		// while the content rests at x 0.
		sizeOfPage = rectToScroll.anchoredPosition.x + scrollPages[1].anchoredPosition.x;
	}

    public void SetPageIndex(int newPageIndex)
    {
        currentPage = Mathf.Clamp(newPageIndex, 0, scrollPages.Length - 1);
    }

    public void SetCanMove(bool canMove, float waitTime = 0.0f)
    {
        int request = ++canMoveRequest;
        if (waitTime > 0.0f)
        {
            // The closure keeps this call's request number and applies only if no SetCanMove came
            // later; SetCanMove(true, 0.5f) followed by SetCanMove(false) leaves canMove false.
            StartCoroutine(WaitAndCall(waitTime, () => { if (request == canMoveRequest) this.canMove = canMove; }));
            return;
        }

        this.canMove = canMove;
    }

    IEnumerator WaitAndCall(float dt, System.Action callback)
    {
        while (dt > 0.0f)
        {
            // Unscaled time lets the delay run out even when Time.timeScale is 0.
            dt -= Time.unscaledDeltaTime;
            yield return null;
        }

        if (callback != null)
            callback();
    }

    void Update()
    {
        // Speed moves 2 toward zero each frame while dragging, so a slow finish after a flick can
        // drop below dragToPageForce.
        if (isDragging)
        {
            if (dragSpeed > 0)
                dragSpeed += -2;
            else
                dragSpeed += 2;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isScrolling || !canMove)
			return;
		
		int fromPage = currentPage;
			
        // A fast release moves against the drag sign: dragging left gives negative speed and
        // advances to the next page.
        if(Mathf.Abs(dragSpeed) >= dragToPageForce){
			currentPage -= (int)Mathf.Sign(dragSpeed);
		}
		else{
			// dist is positive when dragged toward the next page and negative toward the previous one.
			float dist = -( rectToScroll.anchoredPosition.x + scrollPages[currentPage].anchoredPosition.x);
			// More than half a page from the current page's rest position snaps to the neighbour;
			// with sizeOfPage 800, a dist of 450 advances and 300 stays.
			if(dist > sizeOfPage/2){
				currentPage++;
			}
			else if(dist < -sizeOfPage/2){
				currentPage--;
			}
		}
		
		currentPage = Mathf.Clamp(currentPage, 0, scrollPages.Length -1);

		// Runs even when the page is unchanged, so the content settles back onto the current page.
		StartCoroutine(ScrollToPage(fromPage, currentPage));
    }
	
	public void OnDrag(PointerEventData eventData){
		if(isScrolling || !canMove)
			return;

        float addMovementCoefficient = 1;

        // With blocking on, a drag past the first page's right edge or the last page's left edge
        // pins the content to that page's rest position and skips the speed update.
        if (blockMovesOverPages)
        {
            if (currentPage == 0)
            {
                if (eventData.delta.x > 0)
                {
                    if (rectToScroll.anchoredPosition.x < 0)
                    {
                        // Pins only when this step would cross 0; smaller steps fall through to
                        // normal movement.
                        if (rectToScroll.anchoredPosition.x + eventData.delta.x / kAspectScreenCanvas > 0)
                        {
                            rectToScroll.anchoredPosition = Vector2.zero;
                            return;
                        }
                    }
                    else
                    {
                        rectToScroll.anchoredPosition = Vector2.zero;
                        return;
                    }
                }
            }
            else if (currentPage == scrollPages.Length - 1)
            {
                if (eventData.delta.x < 0)
                {
                    if (-rectToScroll.anchoredPosition.x < scrollPages[scrollPages.Length - 1].anchoredPosition.x)
                    {
                        // Mirror of the first-page case: pins only when this step would pass the
                        // last page's rest position.
                        if (-rectToScroll.anchoredPosition.x + eventData.delta.x / kAspectScreenCanvas > scrollPages[scrollPages.Length - 1].anchoredPosition.x)
                        {
                            rectToScroll.anchoredPosition = -scrollPages[scrollPages.Length - 1].anchoredPosition;
                            return;
                        }
                    }
                    else
                    {
                        rectToScroll.anchoredPosition = -scrollPages[scrollPages.Length - 1].anchoredPosition;
                        return;
                    }
                }
            }
        }
        else if (currentPage == 0)
        {
            if (eventData.delta.x > 0)
                addMovementCoefficient -= 1 - coefficient;
        }
        else if (currentPage == scrollPages.Length - 1)
        {
            if (eventData.delta.x < 0)
                addMovementCoefficient -= 1 - coefficient;
        }

        // Keeps the largest magnitude seen so far, after Update's decay, with the sign of the
        // newest delta; a previous 40 with a delta of -10 gives -40.
        dragSpeed = Mathf.Max(Mathf.Abs(eventData.delta.x), Mathf.Abs(dragSpeed)) * Mathf.Sign(eventData.delta.x);
		rectToScroll.anchoredPosition += Vector2.right*eventData.delta.x * addMovementCoefficient / kAspectScreenCanvas;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Set only when movement is allowed at drag start; it gates Update's decay and the
        // IsDragging check in InterfacesScroller.
        if(canMove)
            isDragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
    }

    /// <summary>
    /// Empty, but Unity's event system sends pointer-up only to objects that also handle
    /// pointer-down.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }
	
    /// <summary>
    /// Programmatic page change that ignores canMove and isScrolling; EndCallback runs once the
    /// content arrives, including on the near-snap path.
    /// </summary>
    public void ForceScrollToPage(int toPage, System.Action EndCallback = null)
    {
        int fromPage = currentPage;

		currentPage = Mathf.Clamp(toPage, 0, scrollPages.Length -1);

		StartCoroutine(ScrollToPage(fromPage, currentPage, EndCallback));
	}
	
	IEnumerator ScrollToPage(int fromPage, int toPage, System.Action EndCallBack = null){

        // Cleared so leftover speed does not carry into the next release.
        dragSpeed = 0;

        Vector2 from = rectToScroll.anchoredPosition;
		Vector2 to = -Vector2.right * scrollPages[toPage].anchoredPosition.x;

		// Within 5 units of the target, compared by absolute x, the content snaps straight there
		// with no events and no input lock; only the callback runs.
		if(Mathf.Abs(Mathf.Abs(from.x)-Mathf.Abs(to.x)) < 5){
			rectToScroll.anchoredPosition = to;
			if(EndCallBack != null)
				EndCallBack();
			yield break;
		}

        isScrolling = true;
        canMove = false;
        // Stores the request count so the re-enable at the end is skipped if SetCanMove was called
        // during the scroll.
        int moveRequest = canMoveRequest;

        if (fromPage != toPage)
            OnBeginScroll(fromPage);


        // t runs from 1 to 0 and the content lerps by 1-t. Speed grows 10% a frame in the first
        // half and shrinks 17% a frame in the second, which eases in and then out.
        float t = 1;
		float correctSpeed = ScrollToPageSpeed;
		
		while(t>0){
			rectToScroll.anchoredPosition = Vector2.Lerp(from, to, 1-t);
			yield return null;
			t -= Time.unscaledDeltaTime * correctSpeed;

			if(t>0.5f){
				correctSpeed *= 1.1f;
			}
			else{
				correctSpeed *= 0.83f;
			}
			
			// If the decay drives speed below 0.005, it resets to the base speed so the loop still
			// finishes.
			if(correctSpeed < 0.005f){
				correctSpeed = ScrollToPageSpeed;
			}
		}

        rectToScroll.anchoredPosition = to;
        isScrolling = false;

        if (fromPage != toPage)
            OnEndScroll(toPage);

        if (EndCallBack != null)
            EndCallBack();

        // Input reopens half a second after arrival unless a newer SetCanMove has taken over.
        if (moveRequest == canMoveRequest)
            SetCanMove(true, 0.5f);
		yield break;
	}
}
