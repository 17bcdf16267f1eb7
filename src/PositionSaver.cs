/*
 * Restores listed child objects to saved local positions and reactivates them whenever this object
 * is enabled, and hides the whole object once a collectible inside it is picked up.
 */
using UnityEngine;
using System.Collections.Generic;

public class PositionSaver : MonoBehaviour
{
    [System.Serializable]
    public class Part
    {
        public GameObject part;
        public Vector3 localPosition;
    }

    public List<Part> PartsPositions = new List<Part>();

    public void Start()
    {
        //the detection of collection is needed for revokilng the issue with springboard appearing inside level
        CollectibleItem oCollectilbe = gameObject.GetComponentInChildren<CollectibleItem>();
        if (oCollectilbe != null)
        {
            // This is subscribed once in Start, so the handler stays attached across later disable
            // and enable cycles.
            oCollectilbe.OnPickupEvent += () =>
            {
                gameObject.SetActive(false);
            };
        }
    }

    public void OnEnable()
    {
        for (int i = 0; i < PartsPositions.Count; ++i)
        {
            // Each enable resets every listed part, so parts moved or hidden earlier come back in
            // their saved places.
            PartsPositions[i].part.transform.localPosition = PartsPositions[i].localPosition;
            PartsPositions[i].part.SetActive(true);
        }
    }
}
