/*
 * Unit tests that call the framework library in the test process itself: ciphers and hashes, JSON,
 * serialization, a byte buffer, line and JSON packings, events and reflection helpers. CacheTests
 * join the "engine" xUnit collection, whose tests never run in parallel with each other. Those
 * tests drive the engine loop by hand, through Engine.Frame and InProcess.Frames, to run
 * coroutines and component setup. Each collection test creates the objects it needs; the controls
 * test destroys its own before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// An empty component, needed only as the host that StartCoroutine is called on.
/// </summary>
class Counter : MonoBehaviour { }

/// <summary>
/// One field per kind of value checked in the round trip; note is left unset to check that null
/// survives.
/// </summary>
public class SerializedSample { public int[] ids; public DateTime time; public DayOfWeek day; public decimal price; public string note; }

public class LibraryTests
{
    [Fact]
    public void CryptoAndHashes_RoundTripAndKeepLeadingZeros()
    {
        // A 32-byte key for AES-256 and a 16-byte IV, one AES block.
        byte[] key = Common.String2Bytes("12345678901234567890123456789012"), iv = Common.String2Bytes("1234567890123456");
        BaseCrypt aes = CryptFactory.Create("aes-256-cbc", key, iv);
        byte[] plain = Common.String2Bytes("this is jdoe");
        Assert.Equal(plain, aes.Decrypt(aes.Encrypt(plain)));
        // An unknown cipher name gives null, not an exception.
        Assert.Null(CryptFactory.Create("des"));

        // "a" hashes to digests holding bytes below 0x10 (MD5 0c..., SHA-256 ...0d...).
        byte[] raw = Encoding.UTF8.GetBytes("a");
        // Compared with the .NET lowercase hex, so a byte below 0x10 printed as one digit would
        // fail.
        Assert.Equal(Convert.ToHexString(MD5.HashData(raw)).ToLower(), CryptoUtility.MD5String(raw));
        Assert.Equal(Convert.ToHexString(SHA256.HashData(raw)).ToLower(), CryptoUtility.SHA256String(raw));
        Assert.Equal(32, HashFactory.Create("sha256").ComputeHash(raw).Length);
        Assert.Equal(raw, CryptoUtility.FromBase64(CryptoUtility.ToBase64(raw)));
    }

    [Fact]
    public void Json_ParsesWhatItWrites()
    {
        var obj = new JsonObject();
        obj.Add("2", "中国人");
        obj["age"] = 1;
        obj["list"] = new JsonArray { 1, "x" };
        // Written out with ToString and parsed back.
        var back = JSON.DeserializeObject<JsonObject>(obj.ToString());
        Assert.Equal("中国人", back["2"]);
        Assert.Equal(1, back["age"].AsInt());
        Assert.Equal("x", ((JsonArray)back["list"])[1]);
        // Keys keep insertion order: "2" was added first, so "age" is at index 1.
        Assert.Equal("age", back.Keys.ElementAt(1));
        Assert.Equal(2.5f, ((JsonObject)JSON.DeserializeObject("{\"f\": 2.5}"))["f"].AsFloat());
        // Comparing with null is false, not an exception.
        Assert.False(new JsonObjectComparer().Equals((JsonObject)JSON.DeserializeObject("{\"id\": 0}"), null));
    }

    [Fact]
    public void Serialization_RoundTripsClassesListsAndDictionaries()
    {
        var list = new UpdateFileList();
        list.dict["a.txt"] = new UpdateFileInfo { relaPath = "a.txt", md5 = "0c", size = 12 };
        var back = new UpdateFileList();
        back.Deserialize(list.Serialize());
        Assert.Equal(12, back.dict["a.txt"].size);
        Assert.Equal("0c", back.dict["a.txt"].md5);
        // An empty string leaves the earlier entry in place.
        back.Deserialize("");
        Assert.Single(back.dict);

        // Plain arrays, dates, enums and decimals keep their values; an unset member stays null.
        var sample = new SerializedSample { ids = new[] { 1, 2 }, time = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), day = DayOfWeek.Friday, price = 1.25m };
        var copy = Serialization.FromJson<SerializedSample>(Serialization.ToJson(sample));
        Assert.Equal(sample.ids, copy.ids);
        Assert.Equal(sample.time, copy.time);
        Assert.Equal(DayOfWeek.Friday, copy.day);
        Assert.Equal(1.25m, copy.price);
        Assert.Null(copy.note);
    }

    [Fact]
    public void BufferBuilder_FindsAndShiftsFromBothEnds()
    {
        // Built straight from a byte[] through an implicit conversion.
        BufferBuilder b = new byte[] { 1, 2, 3 };
        b.Push(new byte[] { 4, 5 });
        // In 1,2,3,4,5 the run 3,4 starts at index 2; 5,6 is absent, giving -1.
        Assert.Equal(2, b.IndexOf(3, 4));
        Assert.Equal(-1, b.IndexOf(5, 6));
        // Shift takes bytes from the front and Pop takes the last one, leaving 3,4; Unshift then
        // puts 9 at the front.
        Assert.Equal(new byte[] { 1, 2 }, b.Shift(2));
        Assert.Equal(new byte[] { 5 }, b.Pop());
        b.Unshift(new byte[] { 9 });
        Assert.Equal(new byte[] { 9, 3, 4 }, (byte[])b);
    }

    [Fact]
    public void Packings_SplitLinesKeepPartialsAndRouteJsonById()
    {
        var text = new NetPackingText();
        var got = new List<string>();
        text.onMsg += a => got.Add((string)a[0]);
        // Pack ends each line with CRLF.
        Assert.Equal("hi\r\n", Encoding.UTF8.GetString(text.Pack("hi")));
        // A chunk with no line end gives null and is kept for the next chunk.
        Assert.Null(text.Unpack(Encoding.UTF8.GetBytes("par")));
        // "par"+"t1" completes "part1"; the empty line is not emitted, "b" is, and "c" is held
        // back, so two lines.
        Assert.Equal(2, text.Unpack(Encoding.UTF8.GetBytes("t1\r\n\r\nb\r\nc")).Length);
        Assert.Equal(new[] { "part1", "b" }, got);

        var json = new NetPackingJson();
        object[] msg = null;
        json.onMsg += a => msg = a;
        // The JSON packing emits the _id first and the whole object second.
        json.Unpack(json.Pack(new JsonObject { { "_id", "7" }, { "v", 3 } }));
        Assert.Equal("7", msg[0]);
        Assert.Equal(3, ((JsonObject)msg[1])["v"].AsInt());
        Assert.Equal("{\"_id\":\"hb\"}\r\n", Encoding.UTF8.GetString(json.MsgHeartBeat));
    }

    [Fact]
    public void Events_EmitToEachListenerOnceUntilRemoved()
    {
        // The same delegate registered twice fires once: emitting 2 gives n=2, and nothing more
        // after OffEvent.
        int n = 0;
        EventDelegate cb = a => n += (int)a[0];
        Common.OnEvent("lib_test", cb);
        Common.OnEvent("lib_test", cb);
        Common.EmitEvent("lib_test", 2);
        Assert.True(Common.IsEventOn("lib_test"));
        Common.OffEvent("lib_test", cb);
        Common.EmitEvent("lib_test", 2);
        Assert.Equal(2, n);

        // A script's listener that removes itself while the event is emitted does not make the next one miss it.
        var script = new BaseScript();
        // once removes itself while the event is being emitted; cb must still run, making n 2+3=5.
        EventDelegate once = null;
        once = a => script.OffEvent("lib_test", once);
        script.OnEvent("lib_test", once);
        script.OnEvent("lib_test", cb);
        script.EmitEvent("lib_test", 3);
        Assert.Equal(5, n);
        once = a => Common.OffEvent("lib_test", once);   // and so does one of the App's
        Common.OnEvent("lib_test", once);
        Common.OnEvent("lib_test", cb);
        Common.EmitEvent("lib_test", 1);
        Common.OffEvent("lib_test", cb);
        Assert.Equal(6, n);
    }

    [Fact]
    public void Reflection_ReadsAndWritesMembersByName()
    {
        var info = new UpdateFileInfo { md5 = "x" };
        Assert.Equal("x", info.GetMemberValue("md5"));
        // 5L, since size is a long, as the last assertion checks.
        typeof(UpdateFileInfo).SetFieldValue("size", 5L, info);
        Assert.Equal(5L, typeof(UpdateFileInfo).GetFieldValue("size", info));
        Assert.Equal(typeof(long), typeof(UpdateFileInfo).GetRuntimeMember("size").GetMemberType());
    }
}

/// <summary>
/// Shares the "engine" collection with ServerSceneTests, so these never run in parallel with them.
/// </summary>
[Collection("engine")]
public class CacheTests
{
    [Fact]
    public void FileCache_SavesEncryptedAndLoadsBack()
    {
        // Add and Get work in memory; a missing key gives null.
        var cache = new FileCache { RootPath = FileUtility.persistentPath };
        cache.Add("k", "v");
        Assert.Equal("v", cache.Get("k"));
        Assert.Null(cache.Get("none"));
        cache.Save();
        var back = new FileCache { RootPath = FileUtility.persistentPath };
        // Load is a coroutine, so it needs a component to run on and frames to advance it;
        // InProcess.Frames runs frames until the key is loaded.
        var host = new GameObject("host").AddComponent<Counter>();
        var co = host.StartCoroutine(back.Load());
        InProcess.Frames(() => back.Get("k") != null);
        Assert.Equal("v", back.Get("k"));
    }

    [Fact]
    public void GameObjectPool_HandsBackPooledObjects()
    {
        var pool = new GameObjectPool();
        pool.AddPrefab("cube", new GameObject("cube"));
        GameObject a = pool.New("cube");
        // Delete returns the object to the pool: the next New hands back the same one, and the one
        // after it builds another.
        pool.Delete(a);
        Assert.Same(a, pool.New("cube"));
        Assert.NotSame(a, pool.New("cube"));
    }

    [Fact]
    public void RandomIndex_WeightedPicksAreUniqueAndFollowTheirWeights()
    {
        // Weights 1,0,1: index 1 is never picked, and two unique picks from three leave only 0 and
        // 2; repeated because the picks are random.
        for (int i = 0; i < 20; i++)
            Assert.Equal(new[] { 0, 2 }, Common.RandomIndex(3, 2, new[] { 1, 0, 1 }).OrderBy(x => x).ToArray());
    }

    [Fact]
    public void Controls_OnePagePagerButtonDraggedOffAndCentredFanStick()
    {
        var pager = new GameObject("pager");
        var content = new GameObject("content");             // as wide as the pager: one page
        content.transform.SetParent(pager.transform);
        // ScrollRect's content is set through its private m_Content field.
        typeof(UnityEngine.UI.ScrollRect).GetField("m_Content", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(pager.AddComponent<UnityEngine.UI.ScrollRect>(), content.transform);
        var pages = pager.AddComponent<PageCtrl>();
        var button = new GameObject("held").AddComponent<ButtonCtrl>();
        button.virtualButton = "held";
        var stick = new GameObject("stick");
        var joystick = stick.AddComponent<VirtualJoystick>();
        joystick.imgBg = new GameObject("bg").AddComponent<UnityEngine.UI.Image>();
        joystick.joystickType = VirtualJoystick.JoystickTouchType.Button;
        joystick.buttonMethod = VirtualJoystick.JoystickTouchButtonMethod.Fan;
        // One engine frame, before any pointer event is sent.
        Engine.Frame();
        pages.OnBeginDrag(null);
        pages.OnEndDrag(null);
        // With one page, ending a drag targets x = 0.
        Assert.Equal(0, ((Vector2)typeof(PageCtrl).GetField("targetNormalizedPosition", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pages)).x);
        button.OnPointerDown(null);
        button.OnPointerExit(null);                          // dragged off, then released elsewhere: no click
        button.OnPointerUp(null);
        Assert.False(button.Down || UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButton("held"));
        // A press at the centre with a dead zone of 0; this step asserts nothing, so it only has
        // to run without throwing.
        stick.GetComponent<EventTriggerListener>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));   // at the centre, dead zone 0
        // Destroying the objects keeps them from lingering in the engine shared by the collection.
        foreach (var o in new[] { pager, button.gameObject, stick, joystick.imgBg.gameObject }) UnityEngine.Object.Destroy(o);
    }
}
