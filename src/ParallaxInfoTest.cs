/*
 * Holds an inspector-editable list of ParallaxTest.DecorPart entries, with no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParallaxInfoTest : MonoBehaviour
{
    public List<ParallaxTest.DecorPart> LocationComponent = new List<ParallaxTest.DecorPart>();
}
