using System;

namespace Lorvizo.DebugModule
{
    /// <summary>
    /// Entry to the debug menu. Only a debug build has it; the program as shipped is a release
    /// build, so isDebug is false and Init opens nothing.
    /// </summary>
    public static class DebugFacade
    {
        public static readonly bool isDebug = false;

        /// <summary>
        /// The game's own entry of the debug menu (its cheats window).
        /// </summary>
        public static Action CustomAction;

        public static void Init()
        {
            if (!isDebug)
                return;
            if (CustomAction != null)
                CustomAction();
        }
    }
}
