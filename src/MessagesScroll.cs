/*
 * Shows the pending gift and ask requests from FBMail as checkable rows in a scroll view and acts
 * on the checked ones. OnEnable subscribes to FBLeaderboard.OnRequestComplete, builds the rows and
 * hooks the two buttons; OnDisable undoes each of these and destroys finished rows. Rows stay in
 * allRequests while they can still be acted on. Once handled, they move to destroyOnDisable, stay
 * visible with a check mark, and are destroyed when the view is disabled. When allRequests
 * empties, the Messages panel of the DialogWindowView is closed. Dragging shows the scroll handle,
 * and ending a drag fades it out.
 */
using Lorvizo.Social;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MessagesScroll : MonoBehaviour, IEndDragHandler, IDragHandler
{
    public GameObject content;
    public GameObject messagePrefab;
    public Image scrollHandle;

    [SerializeField]
    private Button _pMessageBtnCheckAll;

    [SerializeField]
    private Button _pMessageBtnAccept;

    private AudioAction snd_click;

    /// <summary>
    /// The running fade coroutine, kept so that a new drag end can stop it before starting another.
    /// </summary>
    private IEnumerator _hideScroll;

    /// <summary>
    /// Rows that can still be checked and accepted. OnMessageClick acts only on rows found here.
    /// </summary>
    private List<ReqGOCheck> allRequests = new List<ReqGOCheck>();

    /// <summary>
    /// Handled rows. They are removed from allRequests, so ClearRequests no longer reaches them,
    /// and OnDisable destroys them instead.
    /// </summary>
    private List<GameObject> destroyOnDisable = new List<GameObject>();

    private void OnEnable()
    {
        this.snd_click = Audio.GetAction(Audio.Action.OnChooseLetter);
        FBLeaderboard.OnRequestComplete += new Action<List<string>>(this.OnRequestComplete);
        // UpdateScroll clears again, so rows left from an earlier enable are destroyed either way.
        this.ClearRequests();
        this.UpdateScroll(this.GetUniqueRequests());
        if (this._pMessageBtnCheckAll != null)
        {
            this._pMessageBtnCheckAll.onClick.AddListener(new UnityAction(this.ClickCheckAll));
        }
        if (this._pMessageBtnAccept != null)
        {
            this._pMessageBtnAccept.onClick.AddListener(new UnityAction(this.ClickAccept));
        }
    }

    private void OnDisable()
    {
        // A new delegate unsubscribes the earlier one, because delegates compare equal by target
        // and method.
        FBLeaderboard.OnRequestComplete -= new Action<List<string>>(this.OnRequestComplete);
        this.ClearRequests();
        while (this.destroyOnDisable.Count > 0)
        {
            UnityEngine.Object.Destroy(this.destroyOnDisable[0]);
            this.destroyOnDisable.RemoveAt(0);
        }
        if (this._pMessageBtnCheckAll != null)
        {
            // RemoveAllListeners drops the listeners added from code, which is how OnEnable added
            // them, so a re-enable does not add them twice.
            this._pMessageBtnCheckAll.onClick.RemoveAllListeners();
        }
        if (this._pMessageBtnAccept != null)
        {
            this._pMessageBtnAccept.onClick.RemoveAllListeners();
        }
    }

    private void Update()
    {
        // Re-evaluated every frame: the accept button is usable while at least one row is checked.
        this._pMessageBtnAccept.interactable = (this.allRequests.FindAll((ReqGOCheck r) => r.isChecked).Count > 0);
    }

    private List<FBRequest> GetUniqueRequests()
    {
        List<FBRequest> list = new List<FBRequest>();
        list.AddRange(FBMail.GetUniqueAsks());
        list.AddRange(FBMail.GetUniqueSends());
        return list;
    }

    /// <summary>
    /// Toggling only the unchecked rows checks every row. When all rows are already checked,
    /// toggling every row clears them, so repeated clicks alternate between all and none.
    /// </summary>
    private void ClickCheckAll()
    {
        List<ReqGOCheck> source = this.allRequests.FindAll((ReqGOCheck r) => !r.isChecked);
        if (source.Count > 0)
        {
            source.ForEach(delegate (ReqGOCheck r)
            {
                this.OnMessageClick(r.gameObject);
            });
        }
        else
        {
            this.allRequests.ForEach(delegate (ReqGOCheck r)
            {
                this.OnMessageClick(r.gameObject);
            });
        }
    }

    /// <summary>
    /// Checked gifts are applied and dropped at once. Checked asks are removed from the mail and
    /// answered with one SendGift call, and their rows stay in allRequests until OnRequestComplete
    /// reports their ids.
    /// </summary>
    private void ClickAccept()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        List<string> list = new List<string>();
        bool increaseFuel = false;
        foreach (ReqGOCheck current in this.allRequests)
        {
            bool isChecked = current.isChecked;
            if (isChecked)
            {
                FBRequest.FBRequestActionType actionType = current.request.ActionType;
                if (actionType != FBRequest.FBRequestActionType.AskFor)
                {
                    if (actionType == FBRequest.FBRequestActionType.Send)
                    {
                        increaseFuel = true;
                        FBMail.RemoveRequest(current.request);
                        // Each checked gift adds 3 fuel, and its row switches to the done look:
                        // Check shown, Toggle hidden.
                        GameEnergy.AddFuel(3);
                        current.gameObject.transform.Find("Check").gameObject.SetActive(true);
                        current.gameObject.transform.Find("Toggle").gameObject.SetActive(false);
                    }
                }
                else
                {
                    list.Add(current.request.FromId);
                    FBMail.RemoveRequest(current.request);
                }
            }
        }
        // The fuel sound plays once, however many gifts were accepted.
        if (increaseFuel)
        {
            Audio.PlayAction(Audio.Action.OnFuelPurchase);
        }
        if (list.Count > 0)
        {
            // One call answers every checked ask, with the senders' ids as recipients.
            FBLeaderboard.SendGift(FBMail.TitleSend, FBMail.MessageSend, "YOUR_FACEBOOK_OBJECT_ID", string.Empty, list.ToArray());
        }
        // Accepted gift rows stay on screen until disable and leave the checkable list now.
        this.allRequests.ForEach(delegate (ReqGOCheck r)
        {
            if (r.isChecked && r.request.ActionType == FBRequest.FBRequestActionType.Send)
            {
                this.destroyOnDisable.Add(r.gameObject);
            }
        });
        this.allRequests.RemoveAll((ReqGOCheck r) => r.isChecked && r.request.ActionType == FBRequest.FBRequestActionType.Send);
        // Only gift rows leave here. If any ask was accepted, the panel stays open until
        // OnRequestComplete empties the list.
        if (this.allRequests.Count == 0)
        {
            DialogWindowView dialogWindowView = UnityEngine.Object.FindObjectOfType<DialogWindowView>();
            if (dialogWindowView != null)
            {
                dialogWindowView.SetPanel(DialogWindowModel.DialogType.Messages, false);
            }
        }
    }

    private void OnRequestComplete(List<string> ids)
    {
        // A null list does nothing, and the rows stay as they are.
        if (ids != null)
        {
            // Matches every ask row whose sender id is in ids, checked or not. Gift rows never
            // match.
            List<ReqGOCheck> reqs = this.allRequests.FindAll((ReqGOCheck r) => ids.Contains(r.request.FromId) && r.request.ActionType == FBRequest.FBRequestActionType.AskFor);
            foreach (ReqGOCheck current in reqs)
            {
                current.gameObject.transform.Find("Check").gameObject.SetActive(true);
                current.gameObject.transform.Find("Toggle").gameObject.SetActive(false);
            }
            this.allRequests.ForEach(delegate (ReqGOCheck r)
            {
                if (reqs.Contains(r))
                {
                    this.destroyOnDisable.Add(r.gameObject);
                }
            });
            this.allRequests.RemoveAll((ReqGOCheck r) => reqs.Contains(r));
            if (this.allRequests.Count == 0)
            {
                DialogWindowView dialogWindowView = UnityEngine.Object.FindObjectOfType<DialogWindowView>();
                if (dialogWindowView != null)
                {
                    dialogWindowView.SetPanel(DialogWindowModel.DialogType.Messages, false);
                }
            }
        }
    }

    /// <summary>
    /// Destroys only the rows still in allRequests; handled rows wait in destroyOnDisable.
    /// </summary>
    private void ClearRequests()
    {
        foreach (ReqGOCheck current in this.allRequests)
        {
            UnityEngine.Object.Destroy(current.gameObject);
        }
        this.allRequests.Clear();
    }

    private void UpdateScroll(List<FBRequest> list)
    {
        this.ClearRequests();
        float rowStep = 0f;
        for (int i = 0; i < list.Count; i++)
        {
            // Deleted requests get no row.
            if (list[i].State != FBRequest.FBRequestState.Deleted)
            {
                GameObject go = UnityEngine.Object.Instantiate<GameObject>(this.messagePrefab);
                go.transform.SetParent(this.content.transform);
                // go is declared inside the loop, so each listener toggles its own row.
                go.GetComponent<Button>().onClick.AddListener(delegate
                {
                    this.OnMessageClick(go);
                });
                this.MarkAs(go, list[i]);
                go.transform.localScale = new Vector3(1f, 1f, 1f);
                RectTransform rowRect = go.GetComponent<RectTransform>();
                // The row step is the prefab height plus a 5-unit gap. A 60-high row puts row i at
                // -65·i. If no row is built, rowStep stays 0 and the content height becomes 0.
                rowStep = rowRect.sizeDelta.y + 5f;
                rowRect.localPosition = new Vector2(0f, -rowStep * i);
                this.allRequests.Add(new ReqGOCheck
                {
                    gameObject = go,
                    request = list[i],
                    isChecked = false
                });
            }
        }
        RectTransform contentRect = this.content.GetComponent<RectTransform>();
        // The content width follows this object's width.
        contentRect.sizeDelta = new Vector2(base.GetComponent<RectTransform>().sizeDelta.x, rowStep * list.Count);
    }

    /// <summary>
    /// Colors and titles the row by request type; other types keep the prefab's title and color.
    /// The avatar is filled only when FBLeaderboard.users holds a user with the sender's id.
    /// </summary>
    private void MarkAs(GameObject go, FBRequest req)
    {
        FBRequest.FBRequestActionType actionType = req.ActionType;
        if (actionType != FBRequest.FBRequestActionType.AskFor)
        {
            if (actionType == FBRequest.FBRequestActionType.Send)
            {
                go.GetComponent<Image>().color = new Color32(44, 188, 41, 120);
                go.transform.Find("Title").GetComponent<Text>().text = "YOU GOT A GIFT";
            }
        }
        else
        {
            go.GetComponent<Image>().color = new Color32(255, 85, 49, 120);
            go.transform.Find("Title").GetComponent<Text>().text = "YOUR FRIEND ASKS A GIFT";
        }
        go.transform.Find("Text").GetComponent<Text>().text = req.FromName;
        FBUser fBUser = FBLeaderboard.users.Find((FBUser fbu) => fbu.userID.Equals(req.FromId));
        if (fBUser != null)
        {
            go.transform.Find("mask").Find("Avatar").GetComponent<RawImage>().texture = fBUser.image;
        }
    }

    private void OnMessageClick(GameObject go)
    {
        this.snd_click.StopAndPlay();
        // Handled rows are no longer in allRequests, so clicking one only plays the sound.
        ReqGOCheck reqGOCheck = this.allRequests.Find((ReqGOCheck r) => go == r.gameObject);
        if (reqGOCheck != null)
        {
            Toggle componentInChildren = reqGOCheck.gameObject.GetComponentInChildren<Toggle>();
            // After the flip, isChecked and the check mark under Toggle both follow the Toggle's
            // new state.
            componentInChildren.isOn = !componentInChildren.isOn;
            this.SetChekMark(reqGOCheck.gameObject, componentInChildren.isOn);
            reqGOCheck.isChecked = componentInChildren.isOn;
        }
    }

    private void SetChekMark(GameObject go, bool enable)
    {
        go.transform.Find("Toggle").Find("Check").gameObject.SetActive(enable);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (this._hideScroll != null)
        {
            base.StopCoroutine(this._hideScroll);
            this._hideScroll = null;
        }
        this._hideScroll = this.HideScrollHandle();
        base.StartCoroutine(this._hideScroll);
    }

    /// <summary>
    /// Works on a copy of the color taken at the start. After a 1 s wait it lowers alpha by 0.05
    /// per frame, about 20 frames from opaque, and stops once alpha is at or below 0.
    /// </summary>
    private IEnumerator HideScrollHandle()
    {
        Color color = this.scrollHandle.color;
        yield return Utilities.WaitForRealSeconds(1f);
        while (this.scrollHandle.color.a > 0f)
        {
            color.a -= 0.05f;
            this.scrollHandle.color = color;
            yield return null;
        }
        this._hideScroll = null;
        yield break;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!this.scrollHandle.enabled)
        {
            this.scrollHandle.enabled = true;
        }
        // Dragging makes the handle fully opaque white.
        this.scrollHandle.color = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Ties a row to its request and its checked state.
    /// </summary>
    private class ReqGOCheck
    {
        public GameObject gameObject;

        public FBRequest request;

        public bool isChecked;
    }
}
