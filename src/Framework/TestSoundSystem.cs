/*
 * Keyboard test for the sound service, in which number keys 1 to 6 play or stop an effect, play or
 * stop music, and pause or resume the service. The handles returned by the play calls are kept in
 * fields, so the matching stop key targets the most recently started instance.
 */
using UnityEngine;
using System.Collections;

namespace Framework
{
    public class TestSoundSystem : MonoBehaviour
    {
        private AudioSource effect;
        private AudioSource music;

        // Use this for initialization
        IEnumerator Start()
        {
            // Start only waits for the app to finish starting and does no setup of its own.
            yield return App.WaitStart();
        }

        void Play()
        {
            App.Sound.PlayEffect( "1" );
        }
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                effect = App.Sound.PlayEffect("1");
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                // Pressing 2 before 1 passes a null handle, because effect has not been assigned
                // yet.
                App.Sound.StopEffect(effect);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                music = App.Sound.PlayMusic("2");
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                App.Sound.StopMusic(music);
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                App.Sound.Pause();
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                App.Sound.Resume();
            }
        }
    }
}
