/*
 * Wraps the AudioSource on the same object, found lazily through Source. Play, Pause and Resume
 * keep a paused flag. With AutoDestroy set, UpdateLogic uses that flag to remove the object only
 * after the clip stops by itself, not while it is paused. Remove then tells App.Sound the source
 * is going, but only once App has started.
 */
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Plays the AudioSource on its object; an auto-destroyed one goes when its clip has played.
    /// </summary>
    public class SoundPlayer : BaseScript
    {
        public string id;
        private bool autoDestroy = false;
        private bool paused = false;
        private AudioSource source;

        public bool AutoDestroy
        {
            get { return autoDestroy; }
            set { autoDestroy = value; }
        }

        public void Play()
        {
            paused = false;
            Source.Play();
        }

        public void Pause()
        {
            paused = true;
            Source.Pause();
        }

        public void Resume()
        {
            paused = false;
            Source.UnPause();
        }

        private AudioSource Source
        {
            get
            {
                if (!source)
                    source = GetComponent<AudioSource>();
                return source;
            }
        }

        protected override void UpdateLogic()
        {
            base.UpdateLogic();
            // A paused source also reports isPlaying as false, which is why the paused flag is
            // checked here.
            if (autoDestroy && !paused && !Source.isPlaying)
            {
                Destroy(gameObject);
            }
        }

        protected override void Remove()
        {
            base.Remove();
            if (App.Started)
            {
                App.Sound.OnAudioSourceDestroy(Source);
            }
        }
    }
}
