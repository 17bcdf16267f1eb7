/*
 * A MonoBehaviour whose Start and Update both do nothing.
 */
using UnityEngine;

public class MapFBavatarView : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
