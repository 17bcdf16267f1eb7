/*
 * Holds no behaviour, since OnEnable and Init both have empty bodies.
 */
using UnityEngine;

public class PortalEvent : MonoBehaviour
{
    private void OnEnable()
    {
    }

    public void Init()
    {
    }
}
