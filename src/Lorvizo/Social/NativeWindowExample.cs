/*
 * Shows a native two-button window with a fixed title and message, and logs whether Yes or No was
 * clicked.
 */
using UnityEngine;
using UnityEngine.Events;

using Lorvizo.Native;

namespace Lorvizo.Social
{
    public class NativeWindowExample
    {
        static UnityAction EventYes = () => { Debug.Log("Clicked YES on native window"); };
        static UnityAction EventNo = () => { Debug.Log("Clicked NO on native window"); };

        public static void Show()
        {
            var title = "Native Window Title";
            var message = "Native Window Message!";
            var window = new Lorvizo.Native.Windows(title, message, "Yes", "No");
            window.Show(EventYes, EventNo);
        }
    }
}
