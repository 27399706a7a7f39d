/*
 * Plays and stops music and effects. Play looks up the clip path for a "sound" config id, reuses a
 * scene AudioSource whose name starts with prefix or instantiates one from the prefab, tags its
 * name with a category suffix ("m", "e" or "def"), and hands playback to a SoundPlayer. Stopping
 * by category matches that suffix across all scene sources. Only sources this system instantiated
 * are tracked and destroyed on stop. The enable flags are saved in Record and loaded in Prepare.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	public class SoundSystem : AssetBasedSystem<AudioClip>
	{
		public GameObject prefabAudioSource;
		public string clickEffectId = "1";

		protected bool musicEnabled = true;
		protected bool effectEnabled = true;

		protected List<AudioSource> playingSounds = new List<AudioSource>();

		public bool MusicEnabled {
			get { return musicEnabled; }
			set { EnableMusic( value ); }
		}

		public bool EffectEnabled {
			get { return effectEnabled; }
			set { EnableEffect( value ); }
		}

		public bool Enabled {
			get { return musicEnabled || effectEnabled; }
			set { MusicEnabled = value; EffectEnabled = value; }
		}

		public AudioSource Bgm {
			get { return GetAudioSource( "bgm" ); }
		}

		/// <summary>
		/// A null prefix always creates a new tracked source that destroys itself when done.
		/// </summary>
		public AudioSource Play( string id, string prefix = null, string category = "def" ) {
			JsonObject jo = App.Config.GetJson( "sound", id );
			AudioClip clip = GetPrefab( jo["path"].AsString() );
			bool destroy = false;

			AudioSource src = GetAudioSource( prefix );
			if ( !src ) {
				GameObject go = GameObject.Instantiate( prefabAudioSource );
				src = go.GetComponent<AudioSource>();
				destroy = true;
				playingSounds.Add( src );
			}

			string postFix = category;
			// The suffix is added once. For example, a reused source named "bgm" played as music
			// becomes "bgmm", which Stop("m") later matches.
			if ( !src.name.EndsWith( postFix ) ) {
				src.name += postFix;
			}

			src.clip = clip;
			SoundPlayer player = src.gameObject.GetAddComponent<SoundPlayer>();
			player.id = id;
			player.AutoDestroy = destroy;
			player.Play();
			return src;
		}

		public AudioSource PlayMusic( string id, string prefix = null ) {
			if ( MusicEnabled ) {
				return Play( id, prefix, "m" );
			}
			return null;
		}

		public AudioSource PlayMusic( int id, string prefix = null ) {
			return PlayMusic( id.ToString(), prefix );
		}

		public AudioSource PlayEffect( string id, string prefix = null ) {
			if ( EffectEnabled ) {
				return Play( id, prefix, "e" );
			}
			return null;
		}

		public AudioSource PlayEffect( int id, string prefix = null ) {
			return PlayEffect( id.ToString(), prefix );
		}

		public AudioSource Click() {
			return PlayEffect( clickEffectId );
		}

		public void Stop( AudioSource src ) {
			// Every source is stopped, but only instances created by Play are removed from
			// tracking and destroyed; reused scene sources survive.
			if ( src ) {
				src.Stop();
				// Find its proper wrapper and destroy it
				for ( int i = 0; i < playingSounds.Count; i++ ) {
					AudioSource src2 = playingSounds[i];
					if ( src2 == src ) {
						playingSounds.RemoveAt( i );
						GameObject.Destroy( src.gameObject );
						break;
					}
				}
			}
		}

		public void Stop() {
			StopMusic();
			StopEffect();
		}

		public void Stop( string category ) {
			// Searches every AudioSource in the scene, not just the tracked ones.
			AudioSource[] srcs = GameObject.FindObjectsOfType <AudioSource>();
			foreach ( AudioSource src in srcs ) {
				if ( src.name.EndsWith( category ) ) {
					Stop( src );
				}
			}
		}

		public void StopMusic() {
			Stop( "m" );
		}

		public void StopEffect() {
			Stop( "e" );
		}

		public void StopMusic( AudioSource src ) {
			Stop( src );
		}

		public void StopEffect( AudioSource src ) {
			Stop( src );
		}

		public void Pause() {
			SoundPlayer[] ps = GameObject.FindObjectsOfType<SoundPlayer>();
			for ( int i = 0; i < ps.Length; i++ ) {
				ps[i].Pause();
			}
		}

		public void Resume() {
			SoundPlayer[] ps = GameObject.FindObjectsOfType<SoundPlayer>();
			for ( int i = 0; i < ps.Length; i++ ) {
				ps[i].Resume();
			}
		}

		public virtual AudioSource GetAudioSource( string prefix = "bgm" ) {
			// loop check
			if ( prefix != null ) {
				AudioSource[] ass = GameObject.FindObjectsOfType<AudioSource>();
				for ( int i = 0; i < ass.Length; i++ ) {
					if ( ass[i].name.StartsWith( prefix ) ) {
						return ass[i];
					}
				}
			}

			return null;
		}

		public void OnAudioSourceDestroy( AudioSource src ) {
			if ( playingSounds.Contains( src ) ) {
				playingSounds.Remove( src );
			}
		}

		public override IEnumerator Prepare() {
			// Both flags default to on when nothing is saved.
			musicEnabled = Record.Get( "music_en", 1 ) == 1;
			effectEnabled = Record.Get( "effect_en", 1 ) == 1;

			if ( !prefabAudioSource ) {
				yield return LoadPrefabAsync( "AudioSource" );
				prefabAudioSource = asyncObject as GameObject;
			}
			yield return PreloadPrefabs();
			base.Prepare();
		}

		#region Properties
		private void EnableMusic( bool b ) {
			// The change is saved, and turning music off also stops music that is already playing.
			if ( musicEnabled != b ) {
				musicEnabled = b;
				Record.Set( "music_en", b ? 1 : 0 );

				if ( !b ) {
					StopMusic();
				}
			}
		}

		private void EnableEffect( bool b ) {
			if ( effectEnabled != b ) {
				effectEnabled = b;
				Record.Set( "effect_en", b ? 1 : 0 );

				if ( !b ) {
					StopEffect();
				}
			}
		}
		#endregion
	}

}
