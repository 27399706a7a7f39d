/*
 * Exercises networking against a local server. Start waits for App, overrides the host and port,
 * and runs _NetSystem, which registers App.Net handlers and connects. The other helpers drive a
 * raw TcpClientConnector and a NetRequest sending JSON text, alongside typed packets. CTest
 * carries sample data, and STest prints itself when handled.
 */
using UnityEngine;
using System.Collections;
using Framework;

public class TestNetSystem : BaseScript
{
	public string remoteHost = "localhost";
	public int remotePort = 9191;

	IEnumerator Start()
	{
		yield return App.WaitStart();
		// These assignments replace whatever host and port were set in the inspector.
		remoteHost = "127.0.0.1";
		remotePort = 9191;
		_NetSystem ();
	}

	TcpClientConnector tcpConnector = new TcpClientConnector();
	void _TcpConnector()
	{
		// Sends 100 numbered UTF-8 messages as soon as the connection opens.
		tcpConnector.onConnect += () => {
			print("on connect");
			for(int i = 0; i < 100; i++)
				tcpConnector.Send(System.Text.Encoding.UTF8.GetBytes("Hello, this is 中国!" + i));
		};
		tcpConnector.onClose += (err) => {
			print("on close:" + err);
		};
		tcpConnector.onData += (data) => {
			print("on data:" + System.Text.Encoding.UTF8.GetString(data));
		};
		tcpConnector.Connect(remoteHost, remotePort);
	}

	NetRequest netRequest = new NetRequest("json","socket");
	void _NetRequestSend()
	{
		var jsobj = new JsonObject();
		jsobj["_id"] = "9999";
		for (int i = 0; i < 5; i++) {
			netRequest.Send (jsobj.ToString ());
		}
	}
	void _NetRequest()
	{
		netRequest.Host = remoteHost;
		netRequest.Port = remotePort;
		netRequest.onConnect += () => {
			print("on connect");
		};
		netRequest.onClose += (err) => {
			print("on close:" + err);
		};
		netRequest.onMsg += (args) => {
			print("on msg:" + args[0] + ", " + args[1]);
		};
        
		_NetRequestSend ();
	}

	class CTest : PJson
	{
		public static string sid = "9999";
		public System.Collections.Generic.Dictionary<string, string> dict;
		public System.Collections.Generic.List<int> list;
		public string a;
		public float f;

		/// <summary>
		/// Fills every field with sample values so a sent CTest carries a dictionary, a list, a
		/// string and a float.
		/// </summary>
		public CTest ()
		{
			var d = new System.Collections.Generic.Dictionary<string, string>();
			d.Add ("1", "1");
			d.Add ("2", "2");
			dict = d;
			var l = new System.Collections.Generic.List<int> ();
			l.Add (1);
			l.Add (2);
			l.Add (3);
			list = l;
			a = "a";
			f = 12.34f;
		}
	}

	class STest : PJsonRet
	{
		public System.Collections.Generic.List<string> serverlist;

		public override void Handle ()
		{
			print ("TestPackage Handle:" + JSON.SerializeObject(this));
		}
	}

	void _NetSystem()
	{
		App.Net.host = remoteHost;
		App.Net.port = remotePort;
		App.Net.OnEvent ("1", (args) => {
			print("handle msg 1:" + args[0]);
		});
		// CTest is sent from the connected event, so it goes out only once App.Net reports a
		// connection.
		App.Net.OnEvent ("connected", (args) => {
			var c = new CTest();
			c.Send();
		});
		App.Net.Connect ();
	}

	void _NetSystemDelay()
	{
		var c = new CTest();
		c.Send();
	}
}
