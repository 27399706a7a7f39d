/*
 * Frames text messages by CRLF. Pack appends the line ending. Unpack accumulates incoming bytes,
 * splits off every complete line and passes each line to Parse.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace Framework {
public class NetPackingText : NetPacking {
	static string eof = "\r\n";
	static byte[] lineFeed = Encoding.UTF8.GetBytes(eof);
	/// <summary>
	/// Holds a partial line between Unpack calls until its line ending arrives.
	/// </summary>
	BufferBuilder buffer = new BufferBuilder();
	static NetPackingText instance;
	public NetPackingText() {}
	public static NetPackingText Instance {
		get {if(instance == null)
				instance = new NetPackingText();
			return instance;}}

	static List<byte> byteList;
	static List<byte> ByteList {
		get {return byteList != null ? byteList : new List<byte>();}}

	public override byte[] Pack(object data) {
		string value = data.ToString();
		byte[] bytes = Common.String2Bytes(value);
		byte[] encoded = Encode(bytes);
		List<byte> list = ByteList;
		list.Clear ();
		list.AddRange(bytes);
		list.AddRange(lineFeed);
		return list.ToArray();
	}

	public override byte[][] Unpack(byte[] data) {
		buffer.Push(data);
		int pos;
		List<byte[]> packages = null;

		// Example: "ab\r\n\r\ncd" yields "ab", skips the empty line, and keeps "cd" buffered.
		while((pos = buffer.IndexOf(lineFeed)) >= 0) {
			if(pos == 0) {
				buffer.Shift(lineFeed.Length);
				continue;
			}
			byte[] packet = buffer.Shift(pos);
			buffer.Shift(lineFeed.Length);
			if(packages == null)
				packages = new List<byte[]>();
			packages.Add(packet);
		}

		if(packages == null)
			return null;
		var bs = packages.ToArray();
		if(bs != null) {
			for(int i = 0; i < bs.Length; ++i) {
				Parse(bs[i]);
			}
		}
		return bs;
	}

	/// <summary>
	/// NetPackingJson overrides this step to route JSON by id.
	/// </summary>
	protected virtual void Parse(byte[] data) {
		string text = Encoding.UTF8.GetString(data);
		EmitMsg(text);
	}
}}
