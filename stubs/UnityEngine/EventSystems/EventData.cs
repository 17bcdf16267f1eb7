// Stand-in for Unity's UnityEngine.EventSystems event data, handler interfaces and ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		/// <summary>
		/// Only Left exists here; Unity also has Right and Middle.
		/// </summary>
		public enum InputButton { Left = 0 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			// A mismatched type gives null in this stub, where Unity throws an ArgumentException.
			return data as T;
		}

		public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);

		// Sends the event to every active, enabled component of the target that handles it.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			var handlers = new List<T>();
			foreach (var component in target.GetComponents<Component>())
			{
				var behaviour = component as Behaviour;
				if (component is T handler && (behaviour == null || behaviour.isActiveAndEnabled))
					handlers.Add(handler);
			}
			// A handler that throws ends this loop and the exception reaches the caller here;
			// Unity logs it and goes on.
			foreach (var handler in handlers)
				functor(handler, eventData);
			return handlers.Count > 0;
		}
	}
}
