/*
 * Plays music and sound effects through an AudioMixer, and Init must run before anything else.
 * Init builds a pool of AudioSources cloned from a prototype and subscribes to the bridge's two
 * play events. Positioned clips each take a pooled source, which goes back to the pool after a
 * realtime wait. Unpositioned clips share the single UI source, so a new one replaces whatever it
 * was playing. The master volume is muted while the application lacks focus and is restored from
 * the master volume setting when focus returns; the playlist repeats without end.
 */
using CALLENEX.Data;
using System.Collections;
using System.Collections.Generic;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Pool;


namespace CALLENEX.Audio
{
    public class AudioManager : MonoBehaviour, IMPTService
    {
        public enum MixerChannel
        {
            None,
            Master,
            Music,
            SFX,
        }

        [SerializeField] private AudioMixer _mixer;

        [Space]
        [SerializeField] private AudioSource _audioSourceProto;

        [Space]
        [SerializeField] private AudioSource _musicSource;
        [SerializeField] private AudioSource _uiSource;

        [Space]
        [SerializeField] private AudioBridge _bridge;
        [SerializeField] private Setting _masterVolumeSetting;

        [Space]
        [SerializeField] private List<AudioClip> _musicPlaylist = new List<AudioClip>();

        [Space]
        [SerializeField] private Transform _poolParent;
        private IObjectPool<AudioSource> _sfxPool;


        public AudioManager Init()
        {
            // maxSize caps how many released sources the pool keeps; Get still creates new sources
            // when the pool is empty.
            _sfxPool = new ObjectPool<AudioSource>(CreatePooledItem, OnTakeFromPool, OnReturnedToPool, maxSize: 10000);
            _bridge.OnClipNeedPlay += OnClipNeedPlay;
            _bridge.OnClipNeedPlayWithPos += OnClipNeedPlayWithPos;

            // Starts muted if the window is already unfocused at init; OnApplicationFocus(true)
            // later restores the level.
            if (!Application.isFocused)
                AdjustVolume(MixerChannel.Master, 0);

            return this;
        }

        private void OnDestroy()
        {
            _bridge.OnClipNeedPlay -= OnClipNeedPlay;
            _bridge.OnClipNeedPlayWithPos -= OnClipNeedPlayWithPos;
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                AdjustVolume(MixerChannel.Master, 0);
                return;
            }

            // Restores from the stored setting rather than from any earlier mixer value.
            AdjustVolume(MixerChannel.Master, _masterVolumeSetting.Value);
        }

        private AudioSource CreatePooledItem()
        {
            return Instantiate(_audioSourceProto, _poolParent);
        }

        private void OnTakeFromPool(AudioSource item)
        {
            item.gameObject.SetActive(true);
        }

        private void OnReturnedToPool(AudioSource item)
        {
            // Resets pitch and position so the next Get starts from defaults.
            item.pitch = 1f;
            item.transform.position = Vector3.zero;
            item.gameObject.SetActive(false);
        }


        public void AdjustVolume(MixerChannel channel, float volume)
        {
            // Volume is on a 0 to 10 scale: volume / 10 is eased and then mapped onto -80 to 0 dB.
            // Mathf.Lerp clamps its factor, so the result stays in that range. For example, 0
            // gives -80 dB and 10 gives a factor of 1 before easing.
            float logVolume = Mathf.Lerp(-80, 0, TokyoEasings.Ease(volume / 10, EaseType.InOutSine));

            switch (channel)
            {
                case MixerChannel.Master: _mixer.SetFloat("VolumeMaster", logVolume); break;
                case MixerChannel.Music: _mixer.SetFloat("VolumeMusic", logVolume); break;
                // The SFX channel drives both the SFX and UI mixer groups; None changes nothing.
                case MixerChannel.SFX: _mixer.SetFloat("VolumeSFX", logVolume); _mixer.SetFloat("VolumeUI", logVolume); break;
            }
        }


        public void PlayMusic()
        {
            StartCoroutine(PlayMusicSequence());
        }

        private IEnumerator PlayMusicSequence()
        {
            // Waits one frame before the first clip.
            yield return null;

            foreach (AudioClip clip in _musicPlaylist)
            {
                _musicSource.clip = clip;
                _musicSource.Play();

                // isPlaying also turns false if the source is stopped or paused elsewhere, which
                // moves on to the next clip. With an empty playlist the sequence only waits a
                // frame and starts again.
                while (_musicSource.isPlaying)
                    yield return null;
            }

            // Starts a fresh run rather than looping, and this run then ends. Each PlayMusic call
            // starts its own sequence on the same source.
            StartCoroutine(PlayMusicSequence());
        }

        private void OnClipNeedPlay(AudioClip clip)
        {
            _uiSource.clip = clip;
            // Random pitch between 0.9 and 1.1 varies repeated sounds.
            _uiSource.pitch = Random.Range(0.9f, 1.1f);
            _uiSource.Play();
        }

        private void OnClipNeedPlayWithPos(AudioClip clip, Vector3 pos)
        {
            var source = _sfxPool.Get();
            source.transform.position = pos;
            source.clip = clip;
            source.pitch = Random.Range(0.9f, 1.1f);
            source.Play();
            // Each source goes back to the pool after its clip has played at its pitch.
            StartCoroutine(OnPlayCompleted(source, () => { _sfxPool.Release(source); }));
        }

        private IEnumerator OnPlayCompleted(AudioSource audioSource, System.Action callback)
        {
            // With no clip or a zero-length clip, the source is released at once.
            if (audioSource.clip == null || audioSource.clip.length == 0)
            {
                callback.Invoke();
                yield break;
            }

            // Realtime wait for the clip played at its pitch: a pitch below one plays it longer.
            yield return new WaitForSecondsRealtime(audioSource.clip.length / audioSource.pitch);

            callback.Invoke();
        }
    }
}
