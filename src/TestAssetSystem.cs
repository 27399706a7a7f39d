/*
 * Exercises the asset loaders in order, first the low-level ones and then App.Asset, waiting on
 * each async load before the next. Resource prefabs are loaded both synchronously and
 * asynchronously. A streaming-assets file and local HTTP GET and POST replies are printed. Each
 * instantiated prefab is named after the call that produced it.
 */
using UnityEngine;
using System.Collections;
using Framework;

public class TestAssetSystem : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return _AssetLoader ();
		yield return _AssetSystem ();
	}

	IEnumerator _AssetLoader()
	{
		{
			GameObject prefab = LoadRes.LoadSync ("test/cube") as GameObject;
			Instantiate (prefab).name = "LoadRes.LoadSync";
		}
		LoadRes loader = new LoadRes("test/cube");
		yield return loader.Load ();
		GameObject prefab1 = loader.LoadedObject as GameObject;
		Instantiate (prefab1).name = "LoadRes.Load";
		{
			var ww = LoadWWW.LoadSync (Application.streamingAssetsPath + "/Test/test.txt");
			print ("test:" + ww.text);
			ww = LoadWWW.LoadSync ("http://localhost:8080/server/get.php?user=jdoe&pwd=123");
			print ("get:" + ww.text);
			var form = new WWWForm ();
			form.AddField ("user", "jdoe");
			form.AddField ("pwd", "123");
			ww = LoadWWW.LoadSync ("http://localhost:8080/server/post.php", form);
			print ("post:" + ww.text);
		}
		string url = "s://Test/test.txt";
		{
			var wwwLoader = new LoadWWW (url);
			yield return wwwLoader.Load ();
			print ("LoadWWW.Load:" + wwwLoader.LoadedText);
		}

		AssetLoader assetLoader = new AssetLoader ();
		{
			var prefab = assetLoader.Load ("res://Test/cube") as GameObject;
			Instantiate (prefab).name = "AssetLoader.Load";
		}
		// The callback receives the finished loader, cast here to LoadWWW to read its text.
		yield return assetLoader.LoadAsync (url, (loaded) => {
			var l = loaded as LoadWWW;
			print ("AssetLoader.LoadAsync:" + l.LoadedText);
		});
	}

	IEnumerator _AssetSystem()
	{
		{
			GameObject prefab = (GameObject)App.Asset.Load ("res://Test/cube");
			Instantiate (prefab).name = "App.Asset.Load";
		}
		yield return App.Asset.LoadAsync ("res://Test/cube");
		// The result is read from App.Asset.LoadedObject right after the yield, before any other
		// coroutine can resume.
		Instantiate (App.Asset.LoadedObject).name = "App.Asset.LoadAsync";

		// Starts five loads without waiting, so they run alongside the next LoadAsync; i % 4 + 1
		// gives p1, p2, p3, p4, p1, so p1 is requested twice here and once more below.
		_AssetSystemMultiLoad();

		yield return App.Asset.LoadAsync ("s://AB/Windows/test12.ab", "p1");
		Object prefab2 = App.Asset.LoadedObject;
		Instantiate (prefab2).name = "App.Asset.LoadAsync test12/b";
	}

	void _AssetSystemMultiLoad()
	{
		for (int i = 0; i < 5; ++i) {
			string name = "p" + ((i % 4) + 1);
			StartCoroutine (_AssetSystemLoad ("s://AB/Windows/test12.ab", name, i));
		}
	}
		
	IEnumerator _AssetSystemLoad(string url, string name, int i)
	{
		yield return App.Asset.LoadAsync (url, name);
		Object prefab = App.Asset.LoadedObject;
		Instantiate (prefab).name = "_AssetSystemLoad " + url + "/" + name + " " + i;
	}
}
