using UnityEngine;
using System.Collections.Generic;

namespace GameNode
{
/// <summary>
/// Endless AI type settings
/// </summary>
[System.Serializable]
public class EndlessAISettings
{
    /// <summary>
    /// AI Name
    /// </summary>
    public string AIName = "Name";

    /// <summary>
    /// Area of appearance
    /// </summary>
    public Vector2 Area = Vector2.zero;

    /// <summary>
    /// Health multiplier
    /// </summary>
    public float HealthMultiplier = 1f;

    /// <summary>
    /// Damage multiplier
    /// </summary>
    public float DamageMultiplier = 1f;

    /// <summary>
    /// Appearance probability
    /// </summary>
    public float AppearenceProbability = 0.5f;
}

/// <summary>
/// Maximum number of AI instances on distance
/// </summary>
[System.Serializable]
public class EndlessAIMaxPerDistance
{
    /// <summary>
    /// Computing area
    /// </summary>
    public Vector2 Area = Vector2.zero;

    /// <summary>
    /// Maximal count in area
    /// </summary>
    public int MaxCount = 1;
}

/// <summary>
/// Class with AI settings for endless gameplay
/// </summary>
[System.Serializable]
public class EndlessAIs
{
    /// <summary>
    /// AI Setting list
    /// </summary>
    public List<EndlessAISettings> settings = new List<EndlessAISettings>();

    /// <summary>
    /// List of maximum AI instances on distance
    /// </summary>
    public List<EndlessAIMaxPerDistance> maxPerDistance = new List<EndlessAIMaxPerDistance>();
}
}
