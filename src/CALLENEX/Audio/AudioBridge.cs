/*
 * Holds the game's sound clips in a shared asset and passes play requests along. A caller hands a
 * clip, and optionally a world position, to Play, and whatever code has subscribed to the matching
 * delegate does the actual playback.
 */
using System;
using UnityEngine;

namespace CALLENEX.Audio
{
    [CreateAssetMenu(fileName = "AudioBridge", menuName = "CALLENEX/Data/AudioBridge", order = 200)]
    public class AudioBridge : ScriptableObject
    {
        [field:SerializeField] public AudioClip SFX_NodeMouseDown { get; private set; }
        [field:SerializeField] public AudioClip SFX_NodeMouseUp { get; private set; }
        [field:SerializeField] public AudioClip SFX_NodeLinkSpawn { get; private set; }
        [field:SerializeField] public AudioClip SFX_NodeLinkConnected { get; private set; }
        [field:SerializeField] public AudioClip SFX_NodeLinkDestroy { get; private set; }
        [field:SerializeField] public AudioClip UI_WindowOpen { get; private set; }
        [field:SerializeField] public AudioClip UI_Notification { get; private set; }
        
        /// <summary>
        /// These are plain public delegates, not events. Assigning with = replaces every earlier
        /// subscriber, and with none attached Play does nothing.
        /// </summary>
        public Action<AudioClip> OnClipNeedPlay;
        public Action<AudioClip, Vector3> OnClipNeedPlayWithPos;
        public void Play(AudioClip clip) => OnClipNeedPlay?.Invoke(clip);
        public void Play(AudioClip clip, Vector3 pos) => OnClipNeedPlayWithPos?.Invoke(clip, pos);
    }
}
