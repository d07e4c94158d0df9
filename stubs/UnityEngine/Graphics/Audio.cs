// Stand-in for the Unity engine's AudioSource and AudioClip: no sound, only the playback state.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; a placeholder clip has none unless its data gives "length".
		[field: SerializeField] public float length { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_Pitch = 1f;
		[NonSerialized] private bool _isPlaying;
		[NonSerialized] private float _playStartTime;

		public AudioClip clip { get => m_Clip; set => m_Clip = value; }
		public float pitch { get => m_Pitch; set => m_Pitch = value; }

		// A clip with a length ends once that much real time has passed; a placeholder without one plays on.
		public bool isPlaying => _isPlaying && m_Clip != null && (m_Clip.length <= 0f || Time.unscaledTime - _playStartTime < m_Clip.length);

		public void Play()
		{
			_isPlaying = true;
			_playStartTime = Time.unscaledTime;
		}
	}
}
