// Stand-in for Unity's engine API (UnityEngine, .Video, .Audio): audio, particles, Animator, VideoPlayer, webcam.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }
        public bool SetData(float[] values, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(values, 0, data, start, Math.Max(0, Math.Min(values.Length, data.Length - start)));
            return true;
        }
    }

    // Plays for the clip's length of simulated time (or forever when looping).
    public sealed class AudioSource : Behaviour
    {
        bool playing;
        double startTime;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Engine.now - startTime < clip.length / Math.Max(Math.Abs(pitch), 0.01f)); }
        }
        public void Play() { playing = true; startTime = Engine.now; }
        public void Stop() { playing = false; }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        /// <summary>
        /// Both arguments are ignored; Unity stops child systems too when withChildren is true.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { isPlaying = false; }
    }

    public class AnimationClip : Object
    {
        public float length { get; private set; }
        // Stand-in extra: a clip of that name and length.
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
    }

    // States by name. SetTrigger("sceneXTrigger") enters "SceneX"; CrossFade/Play enter the named state;
    // timed transitions (AddTimedTransition) move on after some seconds in a state.
    public class Animator : Behaviour
    {
        List<(string from, string to, float seconds)> timed = new List<(string, string, float)>();
        double enteredAt;

        public string currentState { get; private set; } = "";
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        // Stand-in extra: raised with the state's name whenever a state is entered.
        public event Action<string> stateEntered;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        // Stand-in extras for the scene builder.
        public void AddTimedTransition(string from, string to, float seconds) { timed.Add((from, to, seconds)); }
        public void AddClip(string name, float length)
        {
            runtimeAnimatorController.animationClips = runtimeAnimatorController.animationClips.Append(new AnimationClip(name, length)).ToArray();
        }

        public void Play(string stateName) { Enter(stateName); }
        /// <summary>
        /// Switches at once; Unity blends into the state over the given duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Enter(stateName); }
        public void SetTrigger(string name)
        {
            string s = name.EndsWith("Trigger") ? name.Substring(0, name.Length - "Trigger".Length) : name;
            if (s.Length > 0) Enter(char.ToUpperInvariant(s[0]) + s.Substring(1));
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { shortNameHash = StringToHash(currentState) };
        }

        void Enter(string state)
        {
            currentState = state;
            enteredAt = Engine.now;
            stateEntered?.Invoke(state);
        }
        internal void Tick(float dt)
        {
            foreach (var t in timed)
                if (t.from == currentState && Engine.now - enteredAt >= t.seconds - 1e-6) { Enter(t.to); break; }
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    // Before Play the size is 16x16; once played it is the requested size.
    public sealed class WebCamTexture : Texture
    {
        bool played;
        public static WebCamDevice[] devices
        {
            // Always these two devices; Unity lists the cameras actually present.
            get { return new[] { new WebCamDevice { name = "Back Camera" }, new WebCamDevice { name = "Front Camera", isFrontFacing = true } }; }
        }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.requestedWidth = requestedWidth; this.requestedHeight = requestedHeight;
        }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public bool isPlaying { get; private set; }
        public override int width { get { return played ? requestedWidth : 16; } }
        public override int height { get { return played ? requestedHeight : 16; } }
        public void Play() { isPlaying = played = true; }
        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine.Video
{
    // A video plays for 3 simulated seconds, then raises loopPointReached once and stops.
    public sealed class VideoPlayer : Behaviour
    {
        public const float playSeconds = 3f;
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;
        double startTime;

        public string url { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public void Prepare()
        {
            // Ready at once, raising prepareCompleted inside this call; Unity prepares
            // asynchronously and raises it later.
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }
        public void Play()
        {
            isPrepared = isPlaying = true;
            startTime = Engine.now;
            if (!Engine.videos.Any(v => ReferenceEquals(v, this))) Engine.videos.Add(this);
            Engine.Log("video " + url);
        }
        public void Stop()
        {
            isPlaying = isPrepared = false;
            Engine.videos.RemoveAll(v => ReferenceEquals(v, this));
        }
        /// <summary>
        /// Does nothing; Unity sends the track's audio to the given source.
        /// </summary>
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
        internal void Tick()
        {
            if (destroyed || !isPlaying) { Engine.videos.RemoveAll(v => ReferenceEquals(v, this)); return; }
            if (Engine.now - startTime < playSeconds - 1e-6) return;
            Stop();
            Engine.Log("video end " + url);
            loopPointReached?.Invoke(this);
        }
    }
}

namespace UnityEngine.Audio
{
    // Only so that `using UnityEngine.Audio;` compiles.
    public class AudioMixer : Object { }
}

namespace UnityEngine.Networking
{
    // Only so that `using UnityEngine.Networking;` compiles.
    public class UnityWebRequest { }
}

namespace UnityEngine.iOS
{
    // Only so that `using UnityEngine.iOS;` compiles.
    public static class Device { }
}
