using System;

/// <summary>
/// One button of a ModalWindow dialog: its caption, what a click does, and its width (-1 keeps
/// the dialog's own width).
/// </summary>
public class ButtonInfo
{
    public string text;
    public Action action;
    public int width;

    public ButtonInfo(string text, Action action, int width = -1)
    {
        this.text = text;
        this.action = action;
        this.width = width;
    }
}
