// Stand-in for Lorvizo.Native.Windows (a native two-button dialog): nobody presses a button unless a test sets TestAnswer; shown dialogs are recorded.
using System.Collections.Generic;
using UnityEngine.Events;

namespace Lorvizo.Native
{
    public class Windows
    {
        // Test switch: true presses the first (yes) button, false the second; null leaves the dialog unanswered.
        public static bool? TestAnswer;
        public static readonly List<Windows> Shown = new List<Windows>();

        public readonly string Title, Message, YesText, NoText;

        public Windows(string title, string message, string yesText, string noText)
        {
            Title = title; Message = message; YesText = yesText; NoText = noText;
        }

        public void Show(UnityAction onYes, UnityAction onNo)
        {
            Shown.Add(this);
            if (TestAnswer == true && onYes != null) onYes();
            else if (TestAnswer == false && onNo != null) onNo();
        }
    }
}
