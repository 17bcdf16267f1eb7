// Stand-in for Unity's UnityEngine.Video.VideoPlayer: no decoding; Prepare makes it prepared at once, Play marks it playing.
namespace UnityEngine.Video
{
	public sealed class VideoPlayer : Behaviour
	{
		Texture m_Texture;

		public string url { get; set; }
		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		public Texture texture { get { return m_Texture; } }

		public void Prepare()
		{
			if (m_Texture == null)
				m_Texture = new Texture2D(1, 1);
			isPrepared = true;
		}

		public void Play()
		{
			Prepare();
			isPlaying = true;
		}
	}
}
