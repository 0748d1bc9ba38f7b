// Stand-in for Unity's AudioClip, AudioSource, FFTWindow and AudioListener: nothing is heard. Clips are blank
// placeholders with a length, a frequency and a sample count; a source plays its clip with its position (time,
// timeSamples) advancing with game time at its pitch, stops at the end of a clip or wraps when looping; the
// spectrum of a placeholder clip is silence.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A placeholder for missing sound: two minutes of stereo at 44100 Hz.
        AudioClip() : this("", 120 * 44100, 2, 44100) { }
        AudioClip(string name, int samples, int channels, int frequency)
        {
            m_name = name ?? "";
            this.samples = Math.Max(0, samples);
            this.channels = channels;
            this.frequency = Math.Max(1, frequency);
        }

        public int samples { get; }
        public int channels { get; }
        public int frequency { get; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip(name, lengthSamples, channels, frequency);
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_clip;
        double position;
        bool playing;
        float m_volume = 1f, m_pitch = 1f;

        // A new clip stops what was playing, as in Unity.
        public AudioClip clip
        {
            get { return m_clip; }
            set
            {
                if (ReferenceEquals(value, m_clip)) return;
                m_clip = value;
                playing = false;
                position = 0;
            }
        }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_pitch; } set { m_pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }
        public bool isPlaying => playing && m_clip != null;

        public float time
        {
            get { return (float)position; }
            set { position = m_clip == null ? 0 : Math.Max(0, Math.Min(value, m_clip.length)); }
        }
        public int timeSamples
        {
            get { return m_clip == null ? 0 : (int)(position * m_clip.frequency); }
            set { position = m_clip == null ? 0 : Math.Max(0, Math.Min(value, m_clip.samples)) / (double)m_clip.frequency; }
        }

        // Plays from the position set before; a source that is playing starts over.
        public void Play()
        {
            if (m_clip == null) return;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (playing) position = 0;
            playing = true;
        }
        public void Pause() { playing = false; }
        public void UnPause() { if (m_clip != null && isActiveAndEnabled) playing = true; }
        public void Stop()
        {
            playing = false;
            position = 0;
        }

        // The spectrum of what plays now, one value per band: the placeholder clips hold no sound, so every
        // band is silent, playing or not.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
        }

        internal override void DeactivateComponent() { Stop(); }

        internal override void EngineFrame()
        {
            if (!isPlaying) return;
            double len = m_clip.length;
            position += Time.deltaTime * m_pitch;
            if (position < len && position >= 0) return;
            if (loop && len > 0) position = ((position % len) + len) % len;
            else Stop();
        }
    }

    public enum FFTWindow { Blackman }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
