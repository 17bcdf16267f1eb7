// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): runtime listeners only, invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Listeners added from code are not serialized, so a copied event starts without them.
		[NonSerialized] List<Delegate> m_Calls;

		internal List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		public void RemoveAllListeners()
		{
			Calls.Clear();
		}

		// Invokes over a snapshot, so a listener may add or remove listeners while it runs.
		internal Delegate[] Snapshot()
		{
			return Calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Calls.Add(call); }
		public void RemoveListener(UnityAction call) { Calls.RemoveAll(c => c.Equals(call)); }

		public void Invoke()
		{
			foreach (var call in Snapshot())
				((UnityAction)call)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Calls.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var call in Snapshot())
				((UnityAction<T0>)call)(arg0);
		}
	}
}
