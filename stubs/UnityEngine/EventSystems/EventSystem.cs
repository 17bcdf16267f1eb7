// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem, input modules): no device input.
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

		public static EventSystem current
		{
			get
			{
				m_EventSystems.RemoveAll(e => e == null);
				return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
			}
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
	}

	public abstract class PointerInputModule : BaseInputModule
	{
	}

	// Reads no device here; the host delivers pointer events through ExecuteEvents.
	public class StandaloneInputModule : PointerInputModule
	{
	}

	public class TouchInputModule : PointerInputModule
	{
	}
}
