/*
 * Serializable level made of an ordered list of pattern names.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameNode
{
    [System.Serializable]
    public class LevelNode
    {
        /// <summary>
        /// Level Pattern names
        /// </summary>
        public List<string> patternNames = new List<string>();
    }
}
