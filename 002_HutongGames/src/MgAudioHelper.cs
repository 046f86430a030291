/*
 * Plays UI click sounds and one-off clips through Unity AudioSource components. Click lazily binds
 * one shared click source, taken either from a supplied object or from a persistent
 * "_auto_AudioClick" object that it finds or creates with the clip named in AppSettings.
 * ResetAudioClick clears that binding so the next Click binds again. Play puts a source on a given
 * object or on a new child of the main camera, and can destroy that object once the clip ends.
 */
using System;
using UnityEngine;

public static class MgAudioHelper {
    private const string defAudioObjectName = "_auto_AudioClick";
    private static AudioSource _audioSourceClick;

    private static bool _InitAudioClick(string audioObjectName = defAudioObjectName, string audioClip = "") {
        if (string.IsNullOrEmpty(audioClip)) {
            audioClip = AppSettings.instance.ui.uriClick;
        }

        // GameObject.Find sees only active objects; when one is found, its AudioSource is used as
        // it is, with no clip or settings applied.
        var obj = GameObject.Find(audioObjectName);
        if (obj == null) {
            obj = new GameObject(audioObjectName, typeof(AudioSource));
            UnityEngine.Object.DontDestroyOnLoad(obj);
            _audioSourceClick = obj.GetComponent<AudioSource>();
            _audioSourceClick.playOnAwake = false;
            _audioSourceClick.rolloffMode = AudioRolloffMode.Linear;
            _audioSourceClick.maxDistance = 1000000;
            _audioSourceClick.clip = Resources.Load<AudioClip>(audioClip);
        } else {
            _audioSourceClick = obj.GetComponent<AudioSource>();
        }
        
        return _audioSourceClick != null;
    }

    public static bool InitAudioClick(GameObject audioObject) {
        // Unity's bool conversion makes this false for null or destroyed objects, which fall back
        // to the named shared object.
        if (!!audioObject) {
            _audioSourceClick = audioObject.GetComponent<AudioSource>();
        } else {
            _InitAudioClick();
        }

        return _audioSourceClick != null;
    }

    public static void ResetAudioClick() {
        _audioSourceClick = null;
    }

    public static void Click(float volume = 1f, GameObject audioObject = null){
        bool hasSource = true;
        // Also true when the stored source was destroyed, so a lost source is bound again on the
        // next click.
        if (!_audioSourceClick) {
            hasSource = InitAudioClick(audioObject);
        }

        if (hasSource) {
            _audioSourceClick.volume = volume;
            _audioSourceClick.Play();
        }
    }

    public static AudioSource Play(AudioClip clip, float volume = 1f, bool loop = false, float speed = 1f, bool autoDestroy = true, GameObject audioObject = null, float maxDistance = 1000000f) {
        if (clip == null) {
            return null;
        }

        if (!audioObject) {
            Camera camera = Camera.main;
            if (camera == null) {
                return null;
            }

            audioObject = new GameObject("_auto_audio_" + clip.name);
            audioObject.transform.parent = camera.transform;
            audioObject.transform.localPosition = Vector3.zero;
            audioObject.transform.localScale = Vector3.one;
            audioObject.transform.localRotation = Quaternion.identity;
        }

        var source = audioObject.GetComponent<AudioSource>();
        if (source == null) {
            audioObject.AddComponent<AudioSource>();
            source = audioObject.GetComponent<AudioSource>();
            source.playOnAwake = false;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.maxDistance = maxDistance;
        }

        source.clip = clip;
        source.volume = volume;

        // Pitch scales playback time: a 3 s clip at speed 1.5 lasts 2 s, so the object is
        // destroyed after 2.2 s. This also applies to a caller-supplied audioObject and to a
        // looping source.
        float dt = clip.length / speed;

        source.loop = loop;
        source.pitch = speed;

        if (autoDestroy) {
            UnityEngine.Object.Destroy(audioObject, dt + 0.2f);
        }

        source.Play();

        return source;
    }
}
