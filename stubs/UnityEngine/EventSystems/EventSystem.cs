// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem, input modules): no device input, selection kept.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();
		GameObject m_CurrentSelected;

		public static EventSystem current
		{
			get
			{
				m_EventSystems.RemoveAll(e => e == null);
				return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
			}
		}

		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

		public void SetSelectedGameObject(GameObject selected)
		{
			m_CurrentSelected = selected;
		}

		protected override void OnEnable()
		{
			m_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			m_EventSystems.Remove(this);
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

		public abstract void Process();
	}

	public abstract class PointerInputModule : BaseInputModule
	{
	}

	// Reads no device here; the host delivers pointer events through ExecuteEvents.
	public class StandaloneInputModule : PointerInputModule
	{
		public override void Process() { }
	}

	public class TouchInputModule : PointerInputModule
	{
		public override void Process() { }
	}
}
