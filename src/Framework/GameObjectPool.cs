/*
 * Pool of GameObjects keyed by name. Prefabs are cached per key and loaded lazily from prefabDir
 * through the asset system when not registered. Each created object is renamed to its key, which
 * is how the base pool files it on return. Released objects are parented under Container, and
 * reused ones are detached to the scene root.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	public class GameObjectPool : ObjectPool<string, GameObject>
	{
		public string prefabDir = "res://";
		private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		private Transform container;
		public Transform Container {
			get {
				// Created on demand, named after the pool type, whenever no container is set or
				// the old one was destroyed.
				if ( !container ) {
					GameObject go = new GameObject( GetType().ToShortString() );
					container = go.transform;
				}
				return container;
			}
			set {
				container = value;
			}
		}

		public GameObject GetPrefab( string k ) {
			if ( prefabs.ContainsKey( k ) ) {
				return prefabs[k];
			}

			// Attempt to load from asset
			string[] urlpack = FileUtility.AssetPathToUrl( k, prefabDir );
			// The load result is cached even when it is not a GameObject, so later calls return
			// the cached null without reloading.
			return prefabs[k] = App.Asset.Load( urlpack ) as GameObject;
		}

		public void AddPrefab( string k, GameObject v ) {
			prefabs[k] = v;
		}

		public override GameObject CreateObject( string k ) {
			GameObject prefab = GetPrefab( k );
			return GameObject.Instantiate( prefab );
		}

		protected override IObjectPoolEntity GetObjectEntity( GameObject v ) {
			return v.GetComponent<IObjectPoolEntity>();
		}

		protected override void SetObjectKey( GameObject v, string k ) {
			v.name = k;
		}

		protected override string GetObjectKey( GameObject v ) {
			return v.name;
		}

		protected override void RemoveObject( GameObject v ) {
			// Parenting under the container hides released objects when the container is inactive,
			// as GameBase sets it up.
			v.transform.SetParent( Container );
			base.RemoveObject( v );
		}

		protected override void InitObject( GameObject v ) {
			v.transform.SetParent( null );
			base.InitObject( v );
		}
	}
}
