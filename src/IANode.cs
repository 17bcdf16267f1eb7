using UnityEngine;

// Basic Node
public interface IANode 
{
	/// <summary>
	/// Settable, unlike Component.gameObject, so implementers must provide a setter.
	/// </summary>
	GameObject gameObject { get; set; }
}
