/*
 * Turns raw touches into a three-state button (normal, pressed, disabled) that calls the on and
 * off actions assigned by its owner. Each frame, Update checks whether any touch lies in this
 * button's screen region and calls onPress or onRelease. Set lets the owner force a state. A
 * disable requested during a press is held until the press ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class IGUIControllsButton : MonoBehaviour {

    public Button btn;
    public bool isButtonJump;
    public Action on, off;

    [HideInInspector]
    public Type type = Type.Normal;

    private Vector3 pressedScale = new Vector3(0.9f, 0.9f);
    
    /// <summary>
    /// Marks a disable that arrived while the button was pressed; the next release or drag-out
    /// applies it instead of returning to normal.
    /// </summary>
    private bool isLateDisable = false;

    public bool onlyClick = false;

    public void onPress() {
        // Repeated calls do nothing while pressed, so on fires once per press. A disabled button
        // ignores touches until Set(Normal).
        if (type != Type.Pressed && type != Type.Disabled) {
            Set(IGUIControllsButton.Type.Pressed);
        }
    }

    public void onRelease() {
        if (type != Type.Normal && type != Type.Disabled) {
            if (isLateDisable) {
                isLateDisable = false;
                Dis();
                return;
            }

            Set(IGUIControllsButton.Type.Normal);
        }
    }

    public void onDragOver() {
        if (type != Type.Pressed && type != Type.Disabled) {
            Set(IGUIControllsButton.Type.Pressed);
        }
    }

    public void onDragOut() {
        if (type != Type.Normal && type != Type.Disabled) {
            if (isLateDisable) {
                isLateDisable = false;
                Dis();
                return;
            }

            Set(IGUIControllsButton.Type.Normal);
        }
    }

    public void Set(Type btype) {
        switch (btype) {
            case Type.Normal:
                isLateDisable = false;
                type = Type.Normal;
                if (off != null) off();
                break;

            case Type.Pressed:
                type = Type.Pressed;
                if (on != null) on();
                break;

            case Type.Disabled:
                // The first disable during a press is deferred. A second disable request, or one
                // made while not pressed, disables at once and calls off.
                if (type == Type.Pressed && !isLateDisable) {
                    isLateDisable = true;
                    return;
                }
                Dis();
                break;
        }
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    private void Dis() {
        type = Type.Disabled;
        if (off != null) off();
    }

    /// <summary>
    /// Resets a button that is not disabled about three frames (3 × 0.0167 s ≈ 0.05 s) after enabling, calling off
    /// twice in total, so no press survives re-activation.
    /// </summary>
    IEnumerator TMP() {
        yield return new WaitForSeconds(0.0167f * 3);
        if (isLateDisable) {
            isLateDisable = false;
            Dis();
            yield break;
        }
        if (type == Type.Disabled) yield break;
        Set(Type.Normal);
        if (off != null) off();
    }

    private void OnEnable() {
        StartCoroutine(TMP());
    }

    void OnDisable() {
    }

    /// <summary>
    /// Touch positions count from the bottom-left corner. The jump button reacts to the left half
    /// of the screen and the other button to the right half, both within the lower three quarters.
    /// On a 1920×1080 screen a touch at (500, 300) presses the jump button. With no touch in the
    /// region onRelease runs, which does nothing once the button is already normal.
    /// </summary>
    private void Update() {
        bool isDown = false;

        int sw = Screen.width;
        int sh = Screen.height;

        var count = Input.touches;

        foreach (var item in count) {
            var p = item.position;
            if ( isButtonJump && p.x >= 0 && p.x < sw * 0.5f && p.y >= 0 && p.y < sh * 0.75f ) {
                isDown = true;
            }
            else if (!isButtonJump && p.x > sw * 0.5f && p.x <= sw && p.y >= 0 && p.y < sh * 0.75f)
            {
                isDown = true;
            }
        }


        if (isDown) {
            onPress();
        } else {
            onRelease();
        }
    }
    public enum Type {
        Normal = 1, Pressed = 2, Disabled = 3
    }
}
