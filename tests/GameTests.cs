// The game's jobs (shared/JOBS.md 1-17), each played from the program with typed commands.
using System.Text.Json;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Saved prefs with the guide value 4, the start of most tests below; from an empty data
    /// directory the profile dialog and the guide appear instead, as FirstRun shows.
    /// </summary>
    const string Guided = "{\"guide\":4}";

    /// <summary>
    /// The "rec0" pref is a string that itself holds JSON, so it is parsed a second time before
    /// player.age is read; an empty record makes the parse throw.
    /// </summary>
    static int Age(string data)
    {
        return JsonDocument.Parse(Play.Prefs(data).GetProperty("rec0").GetString()).RootElement.GetProperty("player").GetProperty("age").GetInt32();
    }

    [Fact]
    public void Launch_PreparesSystemsInOrderAndOpensMain()
    {
        string o = Play.Run("wait 0.5;screen");
        Assert.Contains("app inited.", o);
        // IndexOf gives -1 for a missing line.
        int config = o.IndexOf("ConfigSystem prepare ok"), ui = o.IndexOf("UISystem prepare ok");
        // So this needs both lines present, with ConfigSystem's prepare printed before UISystem's.
        Assert.True(config > 0 && ui > config);
        Assert.Contains("app started.", o);
        Assert.Contains("-- UIGame --", o);
        Assert.Contains("[place3] Forest", o);
    }

    [Fact]
    public void FirstRun_ProfileIsSavedAndTheGuideShown()
    {
        // A fresh directory with no PlayerPrefs.json, so the program sees a first run.
        string d = Play.NewData();
        // Each typed "|" is echoed as an unknown command, and Play.Parts splits there: p[0] after
        // 1 s, p[1] after 0.5 s more, p[2] after the profile is entered and pause is clicked, p[3]
        // after the guide is skipped.
        string[] p = Play.Parts(Play.Run("wait 1;screen;|;wait 0.5;screen;|;click btnRandomName;choose sex 1;type name Ann;click btnConfirm;wait 0.1;click pause;screen;|;" +
            "click UIGuide/tabs/3;wait 0.1;click btnSkip;wait 0.1;screen", data: d));
        // The profile dialog is not up at 1 s but is up by 1.5 s, as the next assertion shows.
        Assert.DoesNotContain("UIDialogUserEdit", p[0]);
        Assert.Contains("-- UIDialogUserEdit --", p[1]);
        Assert.Contains("-- UIGuide --", p[2]);
        // Pause clicked while the guide is up must not open UIPause.
        Assert.DoesNotContain("UIPause", p[2]);
        Assert.DoesNotContain("UIGuide", p[3]);
        JsonElement prefs = Play.Prefs(d);
        Assert.Equal("Ann", prefs.GetProperty("name").GetString());
        Assert.Equal(1, prefs.GetProperty("sex").GetInt32());
        Assert.True(prefs.GetProperty("guide").GetInt32() >= 2);
        // The icon was never chosen by a command, yet it is saved non-empty.
        Assert.NotEqual("", prefs.GetProperty("icon").GetString());
    }

    [Fact]
    public void Round_AgesThePlayerAndLogsThePlace()
    {
        string d = Play.Saved(Guided);
        // One trip: btnNeutral first, then a place, then a screen dump while the dialog is still
        // open.
        string o = Play.Run("wait 1;click btnNeutral;click place2;wait 0.2;screen;wait 2", data: d);
        Assert.Contains("[Travel]You came to Market.", o);
        Assert.Contains("-- UIDialog", o);
        // The age is read from the saved record; SaveAndLoad reaches 18 after two trips, so each
        // trip adds one year from 16.
        Assert.Equal(17, Age(d));
    }

    [Fact]
    public void Events_OfEachKindAppearOverALife()
    {
        string c = "wait 1";
        // Twenty rounds cycle through place1..place9 (i % 9 + 1: i=8 gives place9, i=9 gives
        // place1 again), each followed by clicks that answer the dialogs.
        for (int i = 0; i < 20; i++) c += ";click place" + (i % 9 + 1) + ";wait 0.1;click btnNeutral;click btnPositive;click btnNeutral;click btnNeutral;click btnNeutral";
        // Seed 5 fixes the random events, so this run is expected to show every kind.
        string o = Play.Run(c + ";screen", data: Play.Saved(Guided), seed: 5);
        foreach (string kind in new[] { "[Things]", "[Status]", "[Appointment]", "[Choice]", "[Relation]", "[Event]" })
            Assert.Contains(kind, o);
    }

    [Fact]
    public void Fight_IsListedThenFoughtWhenDue()
    {
        // p[0] is the fight tab after one round, with the fight 2 rounds away; p[1] is after two
        // more rounds at place2, when the fight is due and has been fought.
        string[] p = Play.Parts(Play.Run("wait 1;click btnNeutral;click place1;wait 0.2;click btnNeutral;click tab/2;wait 0.1;screen;|;" +
            "click tab/0;click place2;wait 0.2;click btnNeutral;click place2;wait 0.2;click btnNeutral;click tab/2;wait 0.1;screen", data: Play.Saved(Guided)));
        Assert.Contains("My power", p[0]);
        Assert.Contains("In 2 rounds", p[0]);
        Assert.Contains("[fight] Fight", p[0]);
        Assert.Contains("You beat Tom Reed. Got: Money*20", p[1]);
        Assert.Contains("Fought", p[1]);
    }

    [Fact]
    public void FightButton_AsksThenFights()
    {
        // The fight button asks first through UIDialogAppoint; its positive button starts the
        // fight.
        string o = Play.Run("wait 1;click btnNeutral;click place1;wait 0.2;click btnNeutral;click tab/2;wait 0.1;click fight;wait 0.1;screen;click UIDialogAppoint/btnPositive;wait 0.3;screen", data: Play.Saved(Guided));
        Assert.Contains("-- UIDialogAppoint --", o);
        Assert.Contains("You beat Tom Reed", o);
    }

    [Fact]
    public void Bag_UsesItemsAndEquipsGear()
    {
        // use[0] buys the first shop item; bag tab 1 lists the sword, use equips it (p[1]), then
        // bag tab 2's use spends an item (p[2]).
        string[] p = Play.Parts(Play.Run("wait 1;click btnNeutral;click shop;wait 0.1;click use[0];wait 0.1;click UIShop/btnClose;click tab/1;click bagTab/1;wait 0.1;screen;|;" +
            "click use;wait 0.1;screen;|;click bagTab/2;wait 0.1;click use;wait 0.2;screen", data: Play.Saved(Guided)));
        Assert.Contains("Wooden sword", p[0]);
        Assert.Contains("[use] Equip", p[0]);
        Assert.Contains("[use] Unequip", p[1]);
        Assert.Contains("Equipped. Power +15.", p[1]);
        Assert.Contains("x1", p[2]);
        Assert.Contains("[Item]", p[2]);
    }

    [Fact]
    public void Shop_BuysOneOrAnAmountClampedToMoney()
    {
        // use[3] costs more than the money held; use[9] opens an amount input at 1, two btnAdd
        // make 3, and "abc" is ignored, leaving 3.
        string[] p = Play.Parts(Play.Run("wait 1;click btnNeutral;click shop;wait 0.1;click use[3];wait 0.1;screen;|;click use[9];wait 0.1;click btnAdd;click btnAdd;type input abc;screen;|;" +
            "type input 99999;screen;|;click btnPositive;wait 0.2;click UIShop/btnClose;click tab/1;wait 0.1;screen", data: Play.Saved(Guided)));
        Assert.Contains("Not enough money", p[0]);
        Assert.Contains("input: 3", p[1]);
        // 99999 is clamped down to 11, the most the money pays for.
        Assert.Contains("input: 11", p[2]);
        Assert.Contains("Bought Big ticket x11.", p[3]);
        Assert.Contains("x4", p[3]);
        Assert.Contains("[Item]", p[3]);
    }

    [Fact]
    public void SavedMoney_MovesIntoThisLifeClamped()
    {
        string d = Play.Saved("{\"guide\":4,\"money\":500}");
        // The move dialog opens at the full 500; btnSub steps down by 10 to 490, and "x" is
        // ignored.
        string[] p = Play.Parts(Play.Run("wait 1;click btnNeutral;click tab/3;wait 0.1;click money/use;wait 0.1;click btnSub;type input x;screen;|;type input 100000;click btnPositive;wait 0.3;click tab/1;wait 0.1;screen", data: d));
        Assert.Contains("input: 490", p[0]);
        // 100000 is clamped to the 500 saved, and the saved amount drops to 0.
        Assert.Contains("Moved 500 saved money into this life.", p[1]);
        Assert.Contains("x724", p[1]);                 // the bag's money row: 224 in this life, and 500 moved in
        Assert.Equal(0, Play.Prefs(d).GetProperty("money").GetInt32());
    }

    [Fact]
    public void AdReward_SpendsAUseAndGrantsAnEntry()
    {
        string d = Play.Saved(Guided);
        // p[0] is one rewarded video; p[1] is an interstitial paid when clicked; the last
        // interstitial is closed without a click.
        string[] p = Play.Parts(Play.Run("wait 1;click btnNeutral;click tab/3;wait 0.1;click adsVideo/use;wait 0.3;screen;|;" +
            "click btnNeutral;click adsInter/use;wait 0.1;click ad;wait 0.1;screen;|;click adsInter/use;wait 0.1;click ad/close;wait 0.1", data: d));
        Assert.Contains("[Watch ad]You got", p[0]);
        Assert.Contains("Left: 2", p[0]);
        // The use counters are read straight from the saved prefs after the run.
        Assert.Equal(2, Play.Prefs(d).GetProperty("ads_times2").GetInt32());
        Assert.Contains("[Free gift]You got", p[1]);   // the interstitial pays on click, not on close
        Assert.Equal(2, Play.Prefs(d).GetProperty("ads_times1").GetInt32());
    }

    [Fact]
    public void Settings_TurnSoundOffAndSaveIt()
    {
        string d = Play.Saved(Guided);
        // btnSound is clicked three times: off (p[0]), on (p[1]), off again (p[2]).
        string[] p = Play.Parts(Play.Run("wait 1;click settings;wait 0.1;click btnSound;wait 0.1;screen;|;click btnSound;screen;|;click btnSound;screen", data: d));
        Assert.Contains("Sound off", p[0]);
        Assert.Contains("sound bgm", p[1]);            // on: the music plays again
        Assert.DoesNotContain(" playing", p[2]);       // off: it stops
        // An odd number of clicks leaves both music and effects saved as off.
        Assert.Equal(0, Play.Prefs(d).GetProperty("music_en").GetInt32());
        Assert.Equal(0, Play.Prefs(d).GetProperty("effect_en").GetInt32());
    }

    [Fact]
    public void SaveAndLoad_ContinueTheLifeOrStartAfreshFromADamagedRecord()
    {
        string d = Play.Saved(Guided);
        // Two trips, then 2.5 s for the record to be saved at age 18.
        Play.Run("wait 1;click btnNeutral;click place2;wait 0.2;click btnNeutral;click place3;wait 2.5", data: d);
        Assert.Equal(18, Age(d));
        // A second run that only waits loads the life and must not age it.
        Play.Run("wait 2.5", data: d);
        Assert.Equal(18, Age(d));
        // Each damaged record is written as the string value of rec0, so its quotes and
        // backslashes are escaped here.
        foreach (string rec in new[] { "{broken", "\\\"\\\\u{ab}\\\"" })   // the second one's error message holds braces
            Assert.Contains("Your save was damaged. A new life starts with 10000 bonus money.", Play.Run("wait 1;screen", data: Play.Saved("{\"guide\":4,\"rec0\":\"" + rec + "\"}")));
    }

    [Fact]
    public void GameOver_ShowsTheSummaryClearsTheRecordAndReplays()
    {
        string d = Play.Saved(Guided);
        string c = "wait 1";
        // Forty rounds that answer btnNegative, cycling the nine places as in the events test, end
        // the life.
        for (int i = 0; i < 40; i++) c += ";click place" + (i % 9 + 1) + ";wait 0.2;click btnNegative;click btnNeutral;click btnNeutral";
        // p[0] is the result screen; p[1] is after waiting 2 s and pressing replay.
        string[] p = Play.Parts(Play.Run(c + ";wait 0.2;screen;|;wait 2;click UIResult/btnReplay;wait 0.5;screen", data: d));
        Assert.Contains("-- UIResult --", p[0]);
        Assert.Contains("Wins ", p[0]);
        // Game over saves rec0 as an empty string.
        Assert.Equal("", Play.Prefs(d).GetProperty("rec0").GetString());
        Assert.DoesNotContain("UIResult", p[1]);
        Assert.Contains("[Travel]", p[1]);
    }

    [Fact]
    public void Pause_ResumesAndEscapeAsksToQuit()
    {
        // Escape opens the quit question and btnPositive quits, so the final "screen" is never
        // run.
        string[] p = Play.Parts(Play.Run("wait 1;click pause;wait 0.1;screen;|;click btnResume;wait 0.1;screen;|;key Escape;wait 0.1;screen;|;click btnPositive;wait 0.1;screen", data: Play.Saved(Guided)));
        Assert.Contains("-- UIPause --", p[0]);
        Assert.DoesNotContain("UIPause", p[1]);
        Assert.Contains("Quit the game?", p[2]);
        // Three "|" echoes give four parts; the last holds no screen dump, so no "--" header.
        Assert.True(p.Length == 4 && !p[3].Contains("--"));
    }

    [Fact]
    public void LevelSelect_PagesWrapAndTheLastLevelStarts()
    {
        // With score_0 saved as 9, back opens level select; next and prev turn pages, then level1
        // starts a game.
        string[] p = Play.Parts(Play.Run("wait 1;click btnNeutral;click back;wait 0.1;screen;|;click next;wait 0.1;screen;|;" +
            "click prev;wait 0.1;screen;|;click level1;wait 0.5;screen", data: Play.Saved("{\"guide\":4,\"score_0\":9}")));
        Assert.Contains("[level1] 10", p[0]);
        Assert.Contains("[level3] 4", p[1]);
        Assert.Contains("[level1] 10", p[2]);
        Assert.DoesNotContain("UILevel", p[3]);
        Assert.Contains("-- UIGame --", p[3]);
    }
}
