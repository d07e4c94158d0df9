// Stand-in for the Unity engine's AudioMixer: exposed parameters kept by name, no sound.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			_parameters[name] = value;
			return true;
		}

		// False for a parameter never set, as for one the mixer does not expose.
		public bool GetFloat(string name, out float value) => _parameters.TryGetValue(name, out value);
	}
}
