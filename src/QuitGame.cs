using System;

/// <summary>
/// Called when the player asks to quit, so open windows can close first.
/// </summary>
public static class QuitGame
{
    public static Action OnQuitAction;
}
