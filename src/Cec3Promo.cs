/*
 * Logs a cross-promotion analytics event, then opens a store page for another app.
 */
using Lorvizo.Analytics;
using UnityEngine;

public class Cec3Promo : MonoBehaviour
{
    public void CEC3()
    {
        AnalyticsManager.Log_Event("crosspromo", "result", "careatscar3");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.lorvizo.careatscar3");
    }
}
