/*
 * Shows the not-logged-in view when the PlayerPrefs key "fbFirstLogin" is 0 or absent, and the
 * logged-in view otherwise, checking again on each enable.
 */
using UnityEngine;

public class MenuFBButton : MonoBehaviour
{
    public Transform fbLoggen;
    public Transform fbNotLoggedIn;
    public void OnEnable()
    {
        if (PlayerPrefs.GetInt("fbFirstLogin", 0) == 0)
        {
            //show notloggedin
            fbNotLoggedIn.gameObject.SetActive(true);
            fbLoggen.gameObject.SetActive(false);
        }
        else
        {
            //show loggenin
            fbNotLoggedIn.gameObject.SetActive(false);
            fbLoggen.gameObject.SetActive(true);
        }
    }
}
