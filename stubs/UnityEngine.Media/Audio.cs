// Stand-in for UnityEngine.AudioClip and AudioSource (Unity engine): silent, with play state; every clip lasts 1 s.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Playback is only a timer, advanced on Engine.Updating for sources in the static playing
    /// list; a looping clip keeps its overshoot, so 1.02 s becomes 0.02.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();
        public AudioClip clip;
        public bool loop;
        float time;
        bool paused;

        static AudioSource()
        {
            Engine.Updating += Advance;
        }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            Stop();
            if (clip == null)
                return;
            isPlaying = true;
            playing.Add(this);
        }

        public void Stop()
        {
            isPlaying = false;
            paused = false;
            time = 0;
            playing.Remove(this);
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                isPlaying = true;
            }
        }

        // Sound plays in real time: the clip ends after its length unless it loops.
        static void Advance()
        {
            foreach (AudioSource s in playing.ToArray())
            {
                if (!s)
                    playing.Remove(s);
                else if (s.isPlaying)
                {
                    s.time += Time.unscaledDeltaTime;
                    if (s.time >= s.clip.length)
                    {
                        if (s.loop)
                            s.time -= s.clip.length;
                        else
                            s.Stop();
                    }
                }
            }
        }
    }
}
