/*
 * Declares a debug scene's use flag, version state and a callback-driven node update.
 */
using System;
using UnityEngine;

public interface DebugSceneInterface
{
    bool isUse { get; set; }
    bool hasNewVersion { get; }
    string currentVersion { get; }
    void UpdateNode(Action<bool> callbaсk);
}
