/*
 * Unity component whose OnEnable and Update bodies are empty, so it adds no behaviour.
 */
using UnityEngine;

public class HiddenTaskedItemController : MonoBehaviour
{
    void OnEnable()
    {
    }

    void Update()
    {
    }
}
