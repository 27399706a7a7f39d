/*
 * Base component that forwards Unity callbacks to overridable methods: Awake to Init, Start to
 * Active, OnDestroy to Remove, enable and disable to Enable, and the two update loops to their
 * Logic methods. It also offers static format-string logging and an App accessor. Each instance
 * carries its own named event table, where callbacks are registered once and fired in registration
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	public class BaseScript : MonoBehaviour, IEventEmitter
	{
		public static App App {
			get { return Framework.App.Instance; }
		}

		public static void log( string format, params object[] args ) {
			// Uses string.Format, so literal braces in format must be doubled.
			print( string.Format( format, args ) );
		}

		public static void logWarning( string format, params object[] args ) {
			Debug.LogWarning( string.Format( format, args ) );
		}

		public static void logError( string format, params object[] args ) {
			Debug.LogError( string.Format( format, args ) );
		}

		#region Inner Functions

		protected bool __inited;
		protected bool __active = false;
		public bool __Inited {
			get { return __inited; }
		}

		public bool __Active {
			get { return __active; }
		}

		/// <summary>
		/// Overrides should call base so that __Inited becomes true.
		/// </summary>
		protected virtual void Init() {
			__inited = true;
		}

		protected virtual void Active() {
			__active = true;
		}

		protected virtual void Remove() {
		}

		protected virtual void Enable( bool en ) {
		}

		protected virtual void UpdateLogic() {
		}

		protected virtual void FixedUpdateLogic() {
		}

		protected virtual void OnSerialize() {
		}

		protected virtual void OnDeserialize() {
		}

		#endregion

		#region Unity Functions

		void Awake() {
			Init();
		}

		void Start() {
			Active();
		}

		void OnDestroy() {
			Remove();
		}

		void OnEnable() {
			Enable( true );
		}

		void OnDisable() {
			Enable( false );
		}

		void Update() {
			UpdateLogic();
		}

		void FixedUpdate() {
			FixedUpdateLogic();
		}

		#endregion

		#region Event

		/// <summary>
		/// Per-instance table. A list is created the first time a name is subscribed and is kept
		/// even after all callbacks are removed.
		/// </summary>
		protected Dictionary<string, List<EventDelegate>> events = new Dictionary<string, List<EventDelegate>>();

		public void OnEvent( string name, EventDelegate cb ) {
			List<EventDelegate> cbs = null;
			if ( !events.ContainsKey( name ) ) {
				cbs = new List<EventDelegate>( 4 );
				events[name] = cbs;
			} else {
				cbs = events[name];
			}

			// A duplicate registration is ignored, so each callback fires once per emit.
			if ( !cbs.Contains( cb ) ) {
				cbs.Add( cb );
			}
		}

		public void OffEvent( string name, EventDelegate cb ) {
			// Unknown names are a no-op, and the emptied list stays in the table.
			if ( events.ContainsKey( name ) ) {
				List<EventDelegate> cbs = events[name];
				cbs.Remove( cb );
			}
		}

		public void EmitEvent( string name, params object[] args ) {
			if ( events.ContainsKey( name ) ) {
				// A copy is walked, so a callback that removes itself during emit does not make
				// the next callback be skipped.
				List<EventDelegate> cbs = new List<EventDelegate>( events[name] );
				for ( int i = 0; i < cbs.Count; i++ ) {
					EventDelegate cb = cbs[i];
					cb( args );
				}
			}
		}

		public bool IsOnEvent( string name ) {
			if ( events.ContainsKey( name ) ) {
				List<EventDelegate> cbs = events[name];
				// Checks the count because an emptied list can still be present.
				return cbs.Count > 0;
			}

			return false;
		}

		#endregion

		public T GetChild<T>( string name, bool deep = false ) where T : Component {
			return transform.GetChild<T>( name, deep );
		}
	}
}
