using UnityEngine;
using UnityEngine.UI;

public class PlayroomView : MonoBehaviour
{
    /// <summary>
    /// Containers of the items (*PlayroomItemController[]*)
    /// </summary>
    [SerializeField] private PlayroomItemController[] _containers;

    private PlayroomModel _model;
    private FortuneView _fortuneView;

    public PlayroomItemController[] GetContainers()
    {
        return _containers;
    }

    private void OnEnable()
    {
        this.Init();
    }

    private void OnDisable()
    {
        this.RemoveEvents();
    }
	
	/// <summary>
	/// Initializes view (*void*)
	/// </summary>
	public void Init()
	{
		this._model = this.GetComponent<PlayroomModel>();
		this._model.Init(this);
		this.AttachEvents();
	}
	
	/// <summary>
	/// Sets certain item at the view (*void*)
	/// </summary>
	/// <param name="index"></param>
	/// <param name="type"></param>
	public void SetItem(int index, string type, PlayroomModel model)
	{
        this._containers[index].SetItemType(type);
        this._containers[index].SetupItem(type, model);
    }

    /// <summary>
    /// Attaches events (*void*)
    /// </summary>
    private void AttachEvents()
    {

    }

    /// <summary>
    /// Removes all events (*void*)
    /// </summary>
    private void RemoveEvents()
    {
        
    }

    /// <summary>
    /// Changes description parameters (*void*)
    /// </summary>
    public void ChangeDescription(PlayroomItemController container, string type)
    {
        container.description.SetActive(!container.description.activeSelf);
    }

	public void HidePanel()
	{
		// Index 3 is the playroom's slot in the interface swipe events, and ShowPanel must pass
		// the same value.
		InterfaceControllersView.OnSwipeStartAct(3);
	}
	
	public void ShowPanel()
	{
		InterfaceControllersView.OnSwipeEndAct(3);
	}

    public static void OnSomethingClicked()
    {
        // Clears all open descriptions through the static event. It does nothing when no model is
        // enabled.
        PlayroomModel.OnSomethingClickedAct();
    }
}
