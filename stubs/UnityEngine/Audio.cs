// Stand-in for Unity's audio and animation classes: they keep what is set, log what would play, and play nothing (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// This stub lets a script set the length; in Unity, length is read-only and comes from the
        /// loaded audio data.
        /// </summary>
        public float length { get; set; }
    }

    public enum AudioSpeakerMode { Raw, Mono, Stereo, Quad, Surround, Mode5point1, Mode7point1, Prologic }

    public static class AudioSettings
    {
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
        public static int outputSampleRate { get; set; } = 44100;
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing_;
        bool paused_;
        double started_at_;
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool loop;
        public int priority = 128;
        public float minDistance = 1f;

        // Playing from Play until the clip's length has passed (forever when looping), on the unscaled clock.
        public bool isPlaying
        {
            get
            {
                if (!playing_ || paused_ || clip == null) return false;
                if (!loop && Time.realtime_ - started_at_ >= clip.length / Math.Max(Math.Abs(pitch), 1e-6f)) playing_ = false;
                return playing_;
            }
        }

        public void Play()
        {
            if (paused_ && playing_) { paused_ = false; return; }
            playing_ = true;
            paused_ = false;
            started_at_ = Time.realtime_;
            Console.Out.WriteLine("AudioSource " + gameObject.name + ": play " + (clip != null ? clip.name : "(no clip)"));
        }
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            Console.Out.WriteLine("AudioSource " + gameObject.name + ": play " + (c != null ? c.name : "(no clip)"));
        }
        public void Stop() { playing_ = false; paused_ = false; }
        public void Pause() { if (playing_) paused_ = true; }
        public void UnPause() { paused_ = false; }
    }

    public sealed class Animator : Behaviour
    {
        Dictionary<string, object> params_ = new Dictionary<string, object>();
        Dictionary<int, float> layer_weights_ = new Dictionary<int, float>();
        List<string> layers_ = new List<string> { "Base Layer" };
        string state_;

        internal override void ResetClone()
        {
            params_ = new Dictionary<string, object>(params_);
            layer_weights_ = new Dictionary<int, float>(layer_weights_);
            layers_ = new List<string>(layers_);
        }
        /// <summary>
        /// This stub only records the state name; Unity's Animator switches to that state and
        /// starts playing it.
        /// </summary>
        public void Play(string stateName) { state_ = stateName; }
        // The art's controller is not here: a layer gets an index the first time its name is asked for.
        public int GetLayerIndex(string layerName)
        {
            // Unity gives -1 for a layer name that its controller lacks, but this stub gives such
            // a name the next free index instead.
            int i = layers_.IndexOf(layerName);
            if (i >= 0) return i;
            layers_.Add(layerName);
            return layers_.Count - 1;
        }
        public void SetFloat(string name, float value) { params_[name] = value; }
        public void SetBool(string name, bool value) { params_[name] = value; }
        public void SetInteger(string name, int value) { params_[name] = value; }
        public void SetLayerWeight(int layerIndex, float weight) { layer_weights_[layerIndex] = weight; }
    }
}
