// Stand-in for Unity's legacy UnityEngine.WWW: there is no network here, so every request is done at once with the error "offline".
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { this.url = url; }

        public string url { get; }
        public string error => "offline";
        public Texture2D texture => new Texture2D(8, 8);
        public override bool keepWaiting => false;

        public void LoadImageIntoTexture(Texture2D texture) { }
        public void Dispose() { }
    }
}
