/*
 * Once App has started, fetches row id of the config table as a JsonObject and prints the values
 * of field1 and field2.
 */
using UnityEngine;
using System.Collections;
using Framework;

public class TestConfigSystem : MonoBehaviour
{
	public string table = "lang";
	public string id = "1";
	public string field1 = "10";
	public string field2 = "40";

	IEnumerator Start()
	{
		yield return App.WaitStart ();
		JsonObject jsobj = App.Config.GetJson (table, id);
		print (string.Format ("{0}[{1}]: {2}={3}, {4}={5}", table, id, field1, jsobj[field1], field2, jsobj[field2]));
	}
}
