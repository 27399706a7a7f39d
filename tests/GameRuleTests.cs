// Rules of the game: event conditions and types, role things and fights, relation feelings. Each test
// puts the player, relations, event state, stats and the log queue back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit makes a new instance for every test, so the constructor records shared game state before
/// each one and Dispose writes it back.
/// </summary>
[Collection("engine")]
public class GameRuleTests : IDisposable
{
    /// <summary>
    /// No Static flag: it reaches private instance fields and methods such as printQueue, DoEvent
    /// and eventLimit.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    readonly GameSmall g;
    /// <summary>
    /// Serialized text of the player, the relations and the event system as the test found them;
    /// Dispose reads each back in.
    /// </summary>
    readonly string player, relations, events;
    /// <summary>
    /// queued is how many log entries were waiting at the start; Dispose keeps only that many from
    /// the front of the queue.
    /// </summary>
    readonly int queued, win, lose;
    Role P => g.player;

    public GameRuleTests()
    {
        InProcess.Frames(() => GameBase.GameStarted);
        g = (GameSmall)GameBase.active;
        player = P.Serialize();
        relations = RelationSystem.active.Serialize();
        events = GameEventSystem.active.Serialize();
        queued = Log().Count;
        win = g.GetStat("win");
        lose = g.GetStat("lose");
    }

    public void Dispose()
    {
        P.things.Clear();
        P.appoints.Clear();
        P.Deserialize(player);
        P.AddPower();
        RelationSystem.active._Stop();
        RelationSystem.active.Deserialize(relations);
        GameEventSystem.active._Stop();
        GameEventSystem.active.Deserialize(events);
        g.SetStat("win", win);
        g.SetStat("lose", lose);
        var q = Log();
        // Entries the test added sit behind the first queued ones, so re-enqueueing just those
        // drops the rest: with 4 at the start and 7 now, entries 5 to 7 go.
        var keep = q.Take(queued).ToList();
        q.Clear();
        keep.ForEach(q.Enqueue);
    }

    /// <summary>
    /// Reads the private print queue of EventLog.Instance; each entry is an object array whose
    /// first item is the log type.
    /// </summary>
    static Queue<object[]> Log() => (Queue<object[]>)typeof(EventLog).GetField("printQueue", Any).GetValue(EventLog.Instance);
    static Type Nested(string n) => typeof(GameEventSystem).GetNestedType(n, BindingFlags.NonPublic);
    /// <summary>
    /// Builds a Condition from the text through its constructor and evaluates it by calling its
    /// conversion to bool, found by the name op_Implicit.
    /// </summary>
    static bool Cond(string c) => (bool)Nested("Condition").GetMethod("op_Implicit").Invoke(null, new[] { Activator.CreateInstance(Nested("Condition"), c) });
    /// <summary>
    /// Builds an EventData with id "0", the base chance, the condition text, the place list and a
    /// last 0, then returns what its Check gives.
    /// </summary>
    static bool Check(string cond, string places, float chance) =>
        (bool)Nested("EventData").GetMethod("Check").Invoke(Activator.CreateInstance(Nested("EventData"), "0", chance, cond, places, 0), null);
    static void Do(string id) => typeof(GameEventSystem).GetMethod("DoEvent", Any).Invoke(GameEventSystem.active, new object[] { id });
    void SetPower(int p) => P.AddPower(p - P.Power);
    /// <summary>
    /// How role of feels about role to, or null when of has no relation record; the tests use "-2"
    /// for the player.
    /// </summary>
    static RoleFeel Feel(string of, string to) => RelationSystem.active.GetRelation(of)?.GetFeel(to);

    [Fact]
    public void Conditions_CompareOperandsFromEachSource()
    {
        Assert.False(Cond("c3>=4"));   // ">=" is found before ">", which would compare 3 with "=4"
        Assert.False(Cond("c3<=2"));
        Assert.False(Cond("c3!=3"));
        // A c operand is the number that follows it, and a bare number works as well.
        Assert.True(Cond("c4>3") && Cond("c2<3") && Cond("c3=3") && Cond("7>6"));
        // The expected results fit a bit test: 6 has the 2 bit and not the 1 bit, and v12, set to
        // 6 below, has the 4 bit.
        Assert.True(Cond("c6:2") && Cond("c6!:1"));
        Assert.False(Cond("c6:1") || Cond("c6!:2"));
        Assert.True(Cond("c2") && !Cond("c0"));
        Assert.True(Cond("p=" + P.Power) && Cond("h=" + P.Health) && Cond("a=" + P.Age));
        P.Money = 123;
        Assert.True(Cond("m=123") && Cond("m5001>=123"));
        P.AddThing("3005", 3);
        Assert.True(Cond("t3005=3") && Cond("t3005") && !Cond("t3006"));
        GameEventSystem.active.SetVar("12", 6);
        Assert.True(Cond("v12:4") && !Cond("v12:1") && !Cond("v13"));
        Assert.True(Cond("d1=0") && Cond("d100<100"));
    }

    [Fact]
    public void EventChecks_AllConditionsMustHoldAndPlaceChanceReplacesBase()
    {
        string here = g.PlaceId, other = here == "1" ? "2" : "1";
        Assert.True(Check("", "", 100) && Check("c1;c2", "", 100));
        Assert.False(Check("c1;c0", "", 100));
        // The place chance replaces the base: the current place at 100 passes with a base of 0.
        Assert.True(Check("", here + "-100", 0));
        // Being in none of the listed places fails whatever the chances.
        Assert.False(Check("", other + "-100", 0));
        // Places are split by ';', each as id-chance; the current place's 0 wins over the base
        // 100.
        Assert.False(Check("", here + "-0;" + other + "-100", 100));
    }

    [Fact]
    public void EventThings_AddTakePercentAndTakeFromListedRoles()
    {
        P.Money = 100;
        Do("28");
        Assert.Equal(115, P.Money);
        P.Money = 100;
        Do("12");                      // -30 percent of the money
        Assert.Equal(70, P.Money);

        // 107 takes a 3001 from role 108 (param6), not from the player, capped by the player's count.
        P.RemoveThing("3001", 99);
        // Removing 99 first leaves the player with none, so the count starts at exactly 2.
        P.AddThing("3001", 2);
        Role r = RoleSystem.active.GetRole("108");
        // Role 108 is shared game state outside the Dispose snapshot, so the test notes its count
        // and adds the 3001 back at the end.
        int had = r.GetThingCount("3001");
        Do("107");
        Assert.Equal(2, P.GetThingCount("3001"));
        Assert.Equal(had - 1, r.GetThingCount("3001"));
        Do("27"); Do("27"); Do("27"); // three takes of one from two: the count stops at 0
        Assert.Null(P.GetThing("3001"));
        // With the player holding none, the cap is 0 and role 108 keeps its count.
        Do("107");
        Assert.Equal(had - 1, r.GetThingCount("3001"));
        r.AddThing("3001", 1);
    }

    [Fact]
    public void EventTypes_PropsAppointsChoicesSubEventsAndVariables()
    {
        P.Money = 100;
        Do("205");                     // money +10 percent
        Assert.Equal(110, P.Money);
        int p0 = P.Power;
        Do("14");
        Assert.InRange(P.Power - p0, 5, 10);

        int n = P.appoints.Count;
        Do("301");
        Do("302");
        Assert.Equal(g.round + 3, P.appoints[n].round);
        Assert.Contains(P.appoints[n].tid, new[] { "101", "102", "105" });
        // 302's appointment carries int.MaxValue as its round instead of a round number.
        Assert.Equal(int.MaxValue, P.appoints[n + 1].round);
        Assert.Contains(P.appoints[n + 1].tid, new[] { "103", "109" });

        // Choice 401: the first button runs one of 11 (+30..80) and 12 (-30 %) by weight.
        P.Money = 1000;
        Do("401");
        Assert.Equal("401", GameEventSystem.active.ChoiceEvent);
        // The choice's buttons travel with the last Warn entry of the log queue; item 4 is the
        // first button's callback.
        var warn = Log().Last(e => (EventLog.LogType)e[0] == EventLog.LogType.Warn);
        ((Delegate)warn[4]).DynamicInvoke();
        Assert.Equal("", GameEventSystem.active.ChoiceEvent);
        // From 1000, event 12 leaves 700 and event 11 gives 1030 to 1080.
        Assert.True(P.Money == 700 || P.Money >= 1030 && P.Money <= 1080, "money " + P.Money);

        // Type 6: no condition runs all sub-events (21, 22); "p>=150" picks 23 (a thing) or 24 (health).
        int m0 = P.Money;
        p0 = P.Power;
        Do("601");
        Assert.InRange(P.Money - m0, 20, 50);
        Assert.InRange(P.Power - p0, 2, 6);
        // 200 meets p>=150, so 602 picks sub-event 23; at 100 below, it picks 24.
        SetPower(200);
        int things = P.GetThingCount("3004") + P.GetThingCount("2003"), h0 = P.Health;
        Do("602");
        Assert.Equal(things + 1, P.GetThingCount("3004") + P.GetThingCount("2003"));
        SetPower(100);
        Do("602");
        Assert.InRange(h0 - P.Health, 3, 8);

        var limits = (Dictionary<string, int>)typeof(GameEventSystem).GetField("eventLimit", Any).GetValue(GameEventSystem.active);
        int fired = limits.GetValueOrDefault("703");
        Do("703");                     // type 7 sets variable 12 to 4, counted against its limit
        Assert.Equal(4, GameEventSystem.active.GetVar("12"));
        Assert.Equal(fired + 1, limits["703"]);
    }

    [Fact]
    public void RoleThings_StackUniqueSpecialEquipAndUse()
    {
        Role r = BaseObject.Create<Role>("101");
        r.Money = 77;
        Assert.Equal(77, r.Money);
        r.AddThing("3001", 2);
        Assert.Equal(3, r.GetThing("3001").count);

        r.AddThing("2002", 2);         // unique: one instance each, under negative ids
        var u = r.GetThings("2002");
        Assert.Equal(2, u.Count);
        Assert.True(u.All(t => t.id.StartsWith("-")) && u[0].id != u[1].id);
        Assert.Equal("2002", r.GetThingByTid("2002").tid);
        r.RemoveThing("2002", 1);
        Assert.Single(r.GetThings("2002"));

        r.RemoveThing("5001", 100);    // special things stay and go below zero
        // 77 money minus 100 leaves −23, so money is the count of thing 5001.
        Assert.Equal(-23, r.Money);

        var fights = App.UI.GetWindow("UIGame", false).transform.Find("fights");
        fights.gameObject.SetActive(true);
        Text shown = fights.Find("power").GetComponent<Text>();
        int p0 = P.Power;
        P.AddThing("4001");            // a pet's power shows as soon as it is added
        Assert.Equal("My power " + (p0 + 10), shown.text);
        P.RemoveThing("4001", 1);
        Assert.Equal("My power " + p0, shown.text);
        fights.gameObject.SetActive(false);

        p0 = r.Power;
        r.AddThing("2001");
        r.Equip("2001");
        // 2001 adds 15; 2002 in the same slot then gives 40 with 2001 off, and removing it brings
        // the power back to p0.
        Assert.Equal(p0 + 15, r.Power);
        // Of the two 2002s only one is left, under its negative id, and Equip takes that id.
        string id = r.GetThingByTid("2002").id;
        r.Equip(id);                   // same slot: 2001 comes off
        Assert.False(((Equipment)r.GetThing("2001")).IsOn);
        Assert.Equal(p0 + 40, r.Power);
        r.RemoveThing(id);
        Assert.Equal(p0, r.Power);

        r.health = 50;
        r.GetThing("3001").Use(r);     // +20 health, one used
        Assert.Equal(70, r.Health);
        Assert.Equal(2, r.GetThingCount("3001"));
        r.AddThing("6001", 1);
        r.AddThing("3003", 1);
        r.GetThing("3003").Use(r);     // takes one 6001
        Assert.Equal(0, r.GetThingCount("6001") + r.GetThingCount("3003"));
        r.AddThing("6001", 1);
        ThingFactory.Create("3003").Use(r);   // a thing of no role's takes from the role it is used for
        Assert.Equal(0, r.GetThingCount("6001"));
        r.RemoveThing("3001", 5);
        Assert.Null(r.GetThing("3001"));
    }

    [Fact]
    public void Fights_WinTakesDropsLossCostsPowerTieLoses()
    {
        Role a = BaseObject.Create<Role>("136"), b = BaseObject.Create<Role>("124");
        b.AddThing("1004", 1);         // listed in 124's drop at 0 percent
        b.AddThing("6001", 1);         // role states never drop
        // Fight gives 0 when the caller wins and 1 when it loses, as these assertions expect.
        Assert.Equal(0, a.Fight(b));
        Assert.Equal(2900, a.Money);
        Assert.Equal(1, a.GetThingCount("4001"));
        Assert.Equal(2, a.GetThings("2002").Count);
        Assert.Equal(1, a.GetThingCount("1004"));
        Assert.Equal(0, a.GetThingCount("6001"));
        Assert.Equal(400, b.Money);
        Assert.Equal(1, b.GetThingCount("4001"));
        Assert.Equal(win + 1, g.GetStat("win"));

        Role c = BaseObject.Create<Role>("101");
        int p0 = c.Power;
        Assert.Equal(1, c.Fight(a));
        // The loss is 1 to 9 percent of the winner's power in integer division: at 500 that is 5
        // to 45.
        Assert.InRange(p0 - c.Power, a.Power / 100, a.Power * 9 / 100);
        Assert.True(c.Health < 100);
        // Two equal 101s tie, and the caller loses; with c's loss that makes lose + 2.
        Assert.Equal(1, BaseObject.Create<Role>("101").Fight(BaseObject.Create<Role>("101")));
        Assert.Equal(lose + 2, g.GetStat("lose"));
    }

    [Fact]
    public void Relations_PlayerFightsMoveFeelingsOfTheTargetAndWeakerRolesThere()
    {
        RelationSystem.active._Stop();
        SetPower(1000);
        Do("701");                     // type 7 fight with 105, the weakest of place 2
        Assert.Equal(-200, Feel("105", "-2").feel);
        // 105 is the weakest there, so no weaker role is moved and 106 gets no relation record at
        // all.
        Assert.Null(RelationSystem.active.GetRelation("106"));

        SetPower(100);
        // At 100 the player loses to 108, and feelings still move: 50 for 108, 25 for 107, 14 to
        // 15 for 106, and 4 to 5 up from 105's −200.
        Assert.Equal(1, P.Fight("108"));
        Assert.Equal(50, Feel("108", "-2").feel);
        Assert.Equal(25, Feel("107", "-2").feel);
        Assert.InRange(Feel("106", "-2").feel, 14, 15);
        Assert.InRange(Feel("105", "-2").feel, -196, -195);
    }

    [Fact]
    public void Relations_FlagsGrantAndTakeBuffersAndGrudgesStrike()
    {
        RelationSystem.active._Stop();
        int p0 = P.Power;
        Do("501");                     // the player becomes 114's Master (2); 114's feel +100
        Assert.Equal(RoleFeel.SpeicialRelationType.Master, Feel("-2", "114").Relation);
        Assert.Equal(100, Feel("114", "-2").feel);
        var buff = Assert.Single(P.GetThings("6101"));
        Assert.Equal("114", buff.param1);
        Assert.Equal("2", buff.param2);
        Assert.True(P.Power > p0);
        Assert.True(Cond("r114:2") && !Cond("r114:4") && Cond("n2=1"));
        RelationSystem.active.GetRelation("-2").SetFeel("114", 30);
        Assert.True(Cond("f114=30"));
        Do("505");                     // removes flag 2 and its buffer
        Assert.Equal(RoleFeel.SpeicialRelationType.None, Feel("-2", "114").Relation);
        Assert.Empty(P.GetThings("6101"));
        Assert.Equal(p0, P.Power);

        // A deep grudge appoints a fight in 3 + 12 * ratio / 5 rounds (power ratio at most 5), feel reset.
        RelationSystem.active._Stop();
        SetPower(100);
        // With true, GetRelation returns a record for 136 that SetFeel is called on; SetFeel
        // returns the feel toward the player, kept as grudge.
        var grudge = RelationSystem.active.GetRelation("136", true).SetFeel("-2", -50500);
        RelationSystem.active._UpdateRound();
        // At 100 power the ratio is capped at 5: 3 + 12 × 5 / 5 = 15 rounds ahead.
        Assert.NotNull(P.GetAppoint("136", g.round + 15));
        Assert.Equal(0, grudge.feel);
        // When that appointment can't be made again, it costs 20 health or half the money.
        grudge.Feel = -60200;
        P.Money = 1000;
        int h0 = P.Health;
        RelationSystem.active._UpdateRound();
        Assert.True(P.Health == h0 - 20 && P.Money == 1000 || P.Health == h0 && P.Money == 500, P.Health + " " + P.Money);
        Assert.Equal(-60200, grudge.feel);
    }
}
