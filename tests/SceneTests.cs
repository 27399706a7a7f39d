// The framework's test scenes (shared/JOBS.md 18-30), each started by name with typed commands.
using System;
using System.Linq;
using Framework;
using Xunit;

/// <summary>
/// Class fixture: starts the web and net servers once for all tests in ServerSceneTests and stops
/// them after the last one.
/// </summary>
public class RunningServers : IDisposable
{
    readonly global::Servers.WebServer web = new global::Servers.WebServer();
    readonly global::Servers.NetServer net = new global::Servers.NetServer();
    public RunningServers() { web.Start(); net.Start(); }
    public void Dispose() { web.Stop(); net.Stop(); }
}

/// <summary>
/// In the "engine" collection, so no other test in it runs while these drive frames against the
/// servers.
/// </summary>
[Collection("engine")]
public class ServerSceneTests : IClassFixture<RunningServers>
{
    [Fact]
    public void NetRequest_OverTcpClientEchoesLinesAndCarriesTheHeartbeat()
    {
        // JSON packing over the socket connector, to the loopback port the fixture's net server
        // answers on.
        var json = new NetRequest("json", "socket") { Host = "127.0.0.1", Port = 9191 };
        // The connector sends the same heartbeat bytes the packing defines.
        Assert.Equal(json.NetPacking.MsgHeartBeat, json.Connector.MsgHeartbeat);
        var replies = new System.Collections.Concurrent.ConcurrentQueue<string>();
        EventDelegate onReply = a => replies.Enqueue(a[1].ToString());
        json.onMsg += onReply;
        var closes = new System.Collections.Concurrent.ConcurrentQueue<string>();
        json.onClose += e => closes.Enqueue(e);
        // HEARTBEAT_TIMEOUT is static and shared; it is shortened so the three 60 ms frames below
        // pass it, and restored in finally.
        int beat = NetConnector.HEARTBEAT_TIMEOUT;
        NetConnector.HEARTBEAT_TIMEOUT = 50;
        try
        {
            json.Connect();
            InProcess.Frames(() => json.Connected, 10);
            // No close must be reported while the connect is still under way.
            Assert.Empty(closes);                    // the connect under way is not closed
            for (int i = 0; i < 3; i++) { System.Threading.Thread.Sleep(60); UnityEngine.Engine.Frame(); }
            json.Send("{\"_id\":\"after-beat\"}");    // a package after the heartbeat is still answered
            InProcess.Frames(() => replies.Any(r => r.Contains("after-beat")), 10);
        }
        finally
        {
            NetConnector.HEARTBEAT_TIMEOUT = beat;
            json.onMsg -= onReply;
            json.Close();
        }
        // After Close, Connect must work again on the same request.
        json.Connect();                              // a closed connector connects again
        InProcess.Frames(() => json.Connected, 10);
        json.Close();
        // The text packing over the TCP client connector; the line must come back unchanged,
        // non-ASCII included.
        var text = new NetRequest("text", "tcpclient") { Host = "127.0.0.1", Port = 9191 };
        var got = new System.Collections.Concurrent.ConcurrentQueue<object>();
        text.onMsg += a => got.Enqueue(a[0]);
        text.Send("hello 中国");
        InProcess.Frames(() => got.Count > 0, 10);
        Assert.Equal("hello 中国", got.ToArray()[0]);

        // A peer that resets the connection closes the TCP client connector.
        var peer = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        peer.Start();
        var tcp = new TcpClientConnector();
        string closed = null;
        tcp.onClose += e => closed = e;
        tcp.Connect("127.0.0.1", ((System.Net.IPEndPoint)peer.LocalEndpoint).Port);
        // Blocks until the connector's connect arrives.
        var accepted = peer.AcceptTcpClient();
        InProcess.Frames(() => tcp.Connected, 10);
        accepted.Client.Close(0);                    // closed at once: a reset
        peer.Stop();
        // The connector must notice the reset and report the close.
        InProcess.Frames(() => closed != null, 10);
        Assert.False(tcp.Connected);
    }

    [Fact]
    public void AssetSystem_LoadsResourcesFilesWebAndBundles()
    {
        // The second argument starts the named scene instead of the game.
        string o = Play.Run("wait 3", "TestAssetSystem");
        Assert.Contains("test:test text", o);
        // The web server's reply holds the request method, the path and the parameters.
        Assert.Contains("get:GET /server/get.php user=jdoe&pwd=123", o);
        Assert.Contains("post:POST /server/post.php user=jdoe&pwd=123", o);
        Assert.Contains("LoadWWW.Load:test text", o);
        Assert.Contains("AssetLoader.LoadAsync:test text", o);
        Assert.DoesNotContain("[Error]", o);
    }

    [Fact]
    public void NetSystem_SendsOnConnectAndHandlesTheReply()
    {
        string o = Play.Run("wait 1.5", "TestNetSystem");
        // Reply to message id 1, plus the heartbeat id.
        Assert.Contains("handle msg 1:{\"_id\":\"1\",\"data\":{", o);
        Assert.Contains("\"_id\":\"9999\"", o);
    }
}

public class SceneTests
{
    [Fact]
    public void App_JsonCryptoAndTypeCache()
    {
        // The expected JSON, value lines and digest strings are fixed outputs of the scene,
        // compared as literals.
        string o = Play.Run("wait 0.5", "TestApp");
        Assert.Contains("{\"2\":\"中国人\",\"3\":\"这个\",\"age\":1}", o);
        Assert.Contains("age:1", o);
        Assert.Contains("1 False 3 4.2", o);
        Assert.Contains("[Log] {}", o);
        Assert.Contains("B0-C2-FA-24-89-2C-CD-1D-18-B4-48-23-9C-B9-4E-92", o);
        Assert.Contains("STdSdrjFbJREc9uQ98Y8tTU5E4MMIuXwVstZS5XbgfY=", o);
        Assert.Contains("v:1000", o);
    }

    [Fact]
    public void ConfigSystem_PrintsARowsColumns()
    {
        // Row 1 of the lang table, with its two text columns.
        Assert.Contains("lang[1]: 10=Hello, 40=你好", Play.Run("wait 0.5", "TestConfigSystem"));
    }

    [Fact]
    public void UISystem_DebugPanelShowsTheLog()
    {
        string o = Play.Run("wait 0.1;screen", "TestUISystem");
        Assert.Contains("Log: this is log!", o);
        Assert.Contains("Warning: this is warning!", o);
        Assert.Contains("Error: this is error!", o);
    }

    [Fact]
    public void ListCtrl_AddsRemovesRebindsAndItemButtonsWork()
    {
        // p[0] is the first list; p[1] is after the first item's update and insert buttons; p[2]
        // is after the second item's remove.
        string[] p = Play.Parts(Play.Run("wait 0.5;screen;|;click btnUpdate[0];wait 0.1;click btnInsert[0];wait 0.1;screen;|;click btnRemove[1];wait 0.1;screen", "TestListCtrl"));
        Assert.Contains("TestListCtrlItem[19] OnInit", p[0]);
        Assert.Contains("this is adfan", p[0]);
        Assert.Contains("this is mario", p[0]);
        Assert.Contains("OnUpdate", p[1]);
        Assert.Contains("Updated!", p[1]);
        // Split into 3 pieces means two "this is joy" rows after the insert; 2 pieces after the
        // remove means one.
        Assert.Equal(3, p[1].Split("this is joy").Length);
        Assert.Equal(2, p[2].Split("this is joy").Length);
    }

    [Fact]
    public void TabCtrl_SelectingATabShowsItsPage()
    {
        // "click 2" selects tab 2, which must show its page and hide page 0.
        string[] p = Play.Parts(Play.Run("wait 0.1;screen;|;click 2;wait 0.1;screen", "TestTabCtrl"));
        Assert.Contains("page 0", p[0]);
        Assert.Contains("(x) 2", p[1]);
        Assert.Contains("page 2", p[1]);
        Assert.DoesNotContain("page 0", p[1]);
    }

    [Fact]
    public void SlideCtrl_ReportsDoubleClickAndSlide()
    {
        // Two clicks close together count as a double click; a drag of -50 in x reads as a slide
        // Left.
        string[] p = Play.Parts(Play.Run("wait 0.5;click slide;click slide;screen;|;down slide;drag slide -50 0;up slide;wait 0.1;screen", "Framework.TestSlideCtrl"));
        Assert.Contains("Flag0: double click", p[0]);
        Assert.Contains("Flag0: Left", p[1]);
    }

    [Fact]
    public void SoundSystem_KeysPlayPauseAndResume()
    {
        // Alpha1 and Alpha3 start the click sound and the music; Alpha5 pauses, Alpha6 resumes,
        // and after Alpha4 no music line is shown.
        string[] p = Play.Parts(Play.Run("wait 1;key Alpha1;key Alpha3;wait 0.1;screen;|;key Alpha5;screen;|;key Alpha6;screen;|;key Alpha4;screen", "Framework.TestSoundSystem"));
        Assert.Contains("sound click playing", p[0]);
        Assert.Contains("sound music playing", p[0]);
        Assert.Contains("sound music not playing", p[1]);
        Assert.Contains("sound music playing", p[2]);
        Assert.DoesNotContain("sound music", p[3]);
    }

    [Fact]
    public void Dialogs_ChainAndTips()
    {
        string[] p = Play.Parts(Play.Run("wait 0.5;screen;|;click btnNeutral;wait 0.1;screen;|;click btnPositive;wait 0.1;screen", "Framework.TestUIDialog"));
        Assert.Contains("test ShowDialog1", p[0]);
        Assert.Contains("test ShowDialog2", p[1]);
        Assert.Contains("this is a test!", p[1]);
        Assert.Contains("this is an ok!", p[2]);
        Assert.Contains("this is tip!", Play.Run("wait 0.3;click btnTip;screen", "Framework.TestUITip"));
    }

    [Fact]
    public void Joystick_MovesAxesAndSwitches()
    {
        // A 30,40 drag gives axes 0.6 and 0.8, the ratios 30/50 and 40/50; after the switch, -40,5
        // drives Horizontal to -1.
        string o = Play.Run("wait 0.3;down joystick0;drag joystick0 30 40;up joystick0;click btnSwitch;drag joystick1 -40 5", "Framework.TestJoystick");
        Assert.Contains("VirtualAxis Horizontal = 0.6", o);
        Assert.Contains("VirtualAxis Vertical = 0.8", o);
        Assert.Contains("VirtualAxis Horizontal = -1", o);
    }

    [Fact]
    public void AnimatorOpenTogglesWithSpace()
    {
        string o = Play.Run("wait 0.3;key Space;key Space", "Framework.TestUISystem");
        // Contains guards the IndexOf test, which -1 for a missing "open = True" would otherwise
        // pass.
        Assert.True(o.IndexOf("open = True") < o.IndexOf("open = False") && o.Contains("open = True"));
    }

    [Fact]
    public void ButtonCtrlReportsTheSelectionAndFire1()
    {
        // Both a button's own handler and the Fire1 virtual button must report.
        string o = Play.Run("wait 0.5;click ButtonCtrl;click Fire1;wait 0.1", "UITestCtrl");
        Assert.Contains("this is ButtonCtrl", o);
        Assert.Contains("Fire1 down", o);
        // btnOK must close the UITestFramework panel.
        string[] p = Play.Parts(Play.Run("wait 0.3;screen;|;click btnOK;wait 0.1;screen", "UITestFramework"));
        Assert.Contains("-- UITestFramework --", p[0]);
        Assert.DoesNotContain("UITestFramework", p[1]);
    }
}
