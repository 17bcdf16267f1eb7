using System;

public static class SettingsWindowModel
{
    /// <summary>
    /// Called after the player picks another language.
    /// </summary>
    public static Action changeLanguage;
}
