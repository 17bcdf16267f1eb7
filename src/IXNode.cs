using UnityEngine;

/// <summary>
/// A node of level data. Generators queue nodes by the x of Position.
/// </summary>
public interface IXNode
{
    Vector3 Position { get; }
}
