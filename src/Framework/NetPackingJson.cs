/*
 * Frames JSON messages as lines over NetPackingText. Outgoing objects are serialized to JSON,
 * while strings pass through unchanged. Each incoming line is parsed as an object whose "_id"
 * picks either a registered package type or an EmitMsg handler.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Framework {
public class NetPackingJson : NetPackingText {
	/// <summary>
	/// The heartbeat is already terminated with the line ending that Unpack splits on.
	/// </summary>
	private static byte[] heartbeat = Encoding.UTF8.GetBytes("{\"_id\":\"hb\"}\r\n");
	static NetPackingJson instance;
	public NetPackingJson() {}
	public static NetPackingJson Instance {
		get {if(instance == null)
				instance = new NetPackingJson();
			return instance;}}
	public override byte[] MsgHeartBeat {
		get {return heartbeat;}}

	public override byte[] Pack(object data) {
		string str = data is string ? (string)data : JSON.SerializeObject(data);
		return base.Pack(str);
	}

	protected override void Parse(byte[] data) {
		try {
			string json = Encoding.UTF8.GetString(data);
			JsonObject dict = (JsonObject)JSON.DeserializeObject(json);
			string id = dict["_id"].ToString();

			Type pkgType;
			if(msgPackages.TryGetValue(id, out pkgType)) {// parse as package
				// Registered ids are deserialized into their package type and then handle
				// themselves.
				NetPackage pkg = JsonUtility.FromJson(json, pkgType) as NetPackage;
				pkg.Handle();
			}
			else if(EmitMsg(id, dict) == false) {
				Debug.LogWarning("NetPackingJson parse error: no handler for " + id);
			}
		}
		catch(Exception err) {
			// Any parse failure is logged together with the raw bytes in hex instead of
			// propagating.
			Debug.LogError(string.Format("NetPackingJson parse error: {0}, {1}", err.Message, BitConverter.ToString(data)));
		}
	}
}}
