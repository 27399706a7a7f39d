/*
 * TestApp waits for App to start and then prints the results of framework utilities. It builds a
 * JsonObject, serializes it and parses it back. It also shows JsonUtility reading quoted values
 * into TestJson's typed fields, AES-256-CBC encryption, a SHA-256 hash in hex and Base64, and a
 * static field read through TypeCache.
 */
using UnityEngine;
using System.Collections;
using Framework;

public class TestJson
{
	public int i;
	public bool b;
	public string s;
	public float f;

	public static int x = 1000;
}

public class TestApp : MonoBehaviour
{
	public RectTransform rt;

	IEnumerator Start()
	{
		yield return App.WaitStart ();
        
		JsonObject obj = new JsonObject();
		obj.Add ("2", "中国人");
		obj["3"] = "这个";
		obj["age"] = 1;
		print (obj.ToString ());
		JsonObject jsobj = JSON.DeserializeObject<JsonObject>(obj.ToString ());
		print (jsobj.GetType ());
		print (jsobj["2"]);
		int age = (int)obj["age"];
		print ("age:" + age);

		TestJson tj = JsonUtility.FromJson<TestJson>("{\"i\": \"1\", \"b\":\"2\", \"s\":\"3\", \"f\":\"4.2\"}");
		print (string.Format ("{0} {1} {2} {3}", tj.i, tj.b, tj.s, tj.f));
		print (JsonUtility.ToJson (tj, true));
		System.Collections.Generic.Dictionary<string, string> d = new System.Collections.Generic.Dictionary<string, string> ();
		d.Add ("a", "445");
		d.Add ("1", "afsdaf");
		// JsonUtility writes only fields of serializable classes and structs, so the Dictionary's
		// pairs are not written out.
		print (JsonUtility.ToJson (d, true));

		byte[] input = Common.String2Bytes ("this is jdoe");
		byte[] key = Common.String2Bytes ("12345678901234567890123456789012");
		byte[] iv = Common.String2Bytes ("1234567890123456");
		BaseCrypt aes = CryptFactory.Create ("aes-256-cbc", key, iv);
		byte[] data = aes.Encrypt (input);
		print (System.BitConverter.ToString (data));

		string type = "sha256";
		data = HashFactory.Create (type).ComputeHash (input);
		print (data.Length.ToString ());
		print (System.BitConverter.ToString (data));
		print (CryptoUtility.ToBase64 (data));

		var m = TypeCache.Get (typeof(TestJson)).GetMember ("x");
		// FieldInfo.GetValue ignores its object argument for a static field, so passing the
		// declaring Type still reads x, which is 1000.
		print ("v:" + ((System.Reflection.FieldInfo)m).GetValue (m.DeclaringType));
		Debug.Log ("decl:" + m.DeclaringType);
	}

	void Update()
	{
	}
}
