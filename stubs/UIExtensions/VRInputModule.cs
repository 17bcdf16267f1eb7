// Stand-in for Unity UI Extensions' VRInputModule: sends the VR cursor's enter/exit/submit to the UI object under it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : BaseInputModule
    {
        public static GameObject targetObject;
        public static Vector3 cursorPosition;

        public static void PointerEnter(GameObject obj)
        {
            targetObject = obj;
            ExecuteEvents.Execute(obj, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        }

        public static void PointerExit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            targetObject = null;
        }

        public static void PointerSubmit(GameObject obj)
        {
            targetObject = obj;
            ExecuteEvents.Execute(obj, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
    }
}
