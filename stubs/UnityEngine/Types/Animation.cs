// Stand-in for Unity's legacy Animation (with AnimationState, AnimationClip), Animator and AnimatorStateInfo: records what is played and the parameters set; clips have no length, so nothing is ever playing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length => 0f;
    }

    [Serializable]
    public class AnimationState
    {
        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public float length => 0f;
    }

    public class Animation : Behaviour
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; } = new AnimationClip();
        public bool isPlaying => false;

        public AnimationState this[string name]
        {
            get
            {
                name ??= "";
                var s = states.FirstOrDefault(x => x.name == name);
                if (s == null) states.Add(s = new AnimationState { name = name });
                return s;
            }
        }

        // Clips have no length, so a play ends at once; the state stays enabled as the record that it was played.
        public bool Play(string animation)
        {
            var s = this[animation];
            s.enabled = true;
            s.time = 0f;
            s.weight = 1f;
            return true;
        }

        public bool Play() => Play(clip != null ? clip.name : "");
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; s.enabled = false; s.time = 0f; }
        public void Rewind() { foreach (var s in states) s.time = 0f; }
        public void Sample() { }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime => 0f;
    }

    public class Animator : Behaviour
    {
        // Parameter ids and values (kept in lists so that a clone gets its own copy).
        List<int> ids = new List<int>();
        List<object> values = new List<object>();

        // FNV-1a: the same name always gives the same id.
        public static int StringToHash(string name)
        {
            unchecked
            {
                var h = (int)2166136261;
                foreach (var c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        void Set(int id, object value)
        {
            var i = ids.IndexOf(id);
            if (i >= 0) values[i] = value; else { ids.Add(id); values.Add(value); }
        }

        public void SetBool(string name, bool value) { Set(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Set(id, value); }
        public void SetFloat(string name, float value) { Set(StringToHash(name), value); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
    }
}
