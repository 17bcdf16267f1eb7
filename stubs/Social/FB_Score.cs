// Stand-in for Stan's Assets' FB_Score (a friend's Facebook score): kept in memory; the profile picture is a blank texture. The size is the plugin's FB_ProfileImageSize (src/FB_Utils.cs), taken as an Enum since stubs do not see game code.
using UnityEngine;

public class FB_Score
{
    public string UserId = "";
    public string UserName = "";
    public int value;
    public bool loadImage = true;

    Texture2D image;

    public Texture2D GetProfileImage(System.Enum size)
    {
        if (image == null) image = new Texture2D(50, 50);
        return image;
    }
}
