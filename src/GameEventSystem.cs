/*
 * Drives random, condition-gated game events each round and carries out their effects. Init loads
 * the eligible rows of the "event" config into EventData entries. Each round CheckEvent shuffles
 * those entries and filters them by per-id fire limits and by any pending choice. For each entry
 * whose Condition list and chance roll pass, it calls DoEvent. DoEvent switches on the row's type
 * to change things, role properties, appointments, relations or variables, to raise a two-option
 * choice, or to chain further events, and it records fire counts afterwards. The pending choice,
 * variables and fire counts are shared state: _Stop clears them, and Serialize/Deserialize carry
 * them across saves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;

public class GameEventSystem : GameSystem
{
    /// <summary>
    /// Set to the most recently initialized instance in Init; Condition.GetValue reads event
    /// variables through it.
    /// </summary>
    public static GameEventSystem active;

    /// <summary>
    /// One parsed comparison from an event's condition string, such as "m&gt;=100". Operands a and
    /// b are textual keys that GetValue resolves on every evaluation, so a result reflects the
    /// current game state rather than the state at load time.
    /// </summary>
    private class Condition
    {
        public string a;
        public string b;
        /// <summary>
        /// From GreaterEqual on, each member equals its OperatorTag index plus one, which is how
        /// the constructor casts a matched index. Min shares GreaterEqual's value, and Max is never
        /// produced by parsing.
        /// </summary>
        public enum Operator
        {
            None,
            Min,
            GreaterEqual = Min,
            LessEqual,
            NotEqual,
            Greater,
            Less,
            Equal,
            NotContain,
            Contain,
            Max
        }
        /// <summary>
        /// Order matters: two-character tags are tried before their one-character tails. This keeps
        /// "&gt;=" from being read as "&gt;" with b starting with "=", and "!:" from being read as
        /// ":".
        /// </summary>
        static public string[] OperatorTag =
        {
            ">=", "<=", "!=", ">", "<", "=", "!:", ":",
        };
        public Operator opr = Operator.None;

        /// <summary>
        /// Takes the first tag, in OperatorTag order, that occurs anywhere in c and splits around
        /// its first occurrence. For "f12!=3" the tag "!=" is found at index 3, giving opr
        /// NotEqual, a = "f12" and b = "3".
        /// </summary>
        public Condition(string c)
        {
            for (int i = 0; i < OperatorTag.Length; i++)
            {
                string tag = OperatorTag[i];
                int k = c.IndexOf(tag);
                if (k != -1)
                {
                    opr = (Operator)(i + 1);
                    a = c.Substring(0, k);
                    b = c.Substring(k + tag.Length);
                    break;
                }
            }
            // With no tag, the whole string is a single operand that the bool conversion tests for
            // non-zero, and b stays null.
            if (opr == Operator.None)
            {
                a = c;
            }
        }

        public int ValueA {
            get{
                return GetValue(a);
            }
        }
        public int ValueB {
            get{
                return GetValue(b);
            }
        }
        /// <summary>
        /// Single-letter keys that read a player property directly; GetValue checks them before any
        /// prefix.
        /// </summary>
        private static string rolePropNames = "palhi";
        /// <summary>
        /// Resolves an operand key to an int for the player of the active GameSmall. After the
        /// property letters are checked, the first character selects the source: m is the money
        /// count, t&lt;tid&gt; the count of that thing, r&lt;id&gt; and f&lt;id&gt; the player's
        /// relation flags and feel toward that role, n&lt;type&gt; how many roles hold that
        /// relation type, c&lt;n&gt; a constant, v&lt;key&gt; an event variable and d&lt;n&gt; a
        /// Common.RandomValue draw. Anything else is parsed as a number, so "100" yields 100.
        /// </summary>
        public int GetValue(string name)
        {
            var game = GameBase.active as GameSmall;
            var role = game.player;
            // IndexOf matches name as a substring of the letters, so a key such as "l" gives index
            // 2 and the property "l" is read through role.GetProp.
            var k = rolePropNames.IndexOf(name);
            if (k != -1)
            {
                var p = rolePropNames.Substring(k, 1);
                return role.GetProp(p);
            }

            var tid = name;
            switch (name.Substring(0, 1))
            {
                case "m":
                    tid = Thing.moneyId;
                    break;
                // Both r and f return 0 when either GetRelation or GetFeel yields null, so a role
                // the player has no record for reads as 0.
                case "r":
                {
                    var rid = name.Substring(1);
                    var relation = RelationSystem.active.GetRelation(role.tid, false);
                    if (relation != null)
                    {
                        var f = relation.GetFeel(rid, false);
                        if (f != null)
                        {
                            return (int)f.relation;
                        }
                    }
                    return 0;
                }
                case "f":
                {
                    var rid = name.Substring(1);
                    var relation = RelationSystem.active.GetRelation(role.tid, false);
                    if (relation != null)
                    {
                        var f = relation.GetFeel(rid, false);
                        if (f != null)
                        {
                            return f.feel;
                        }
                    }
                    return 0;
                }
                // The digits after n are cast to RoleFeel.SpeicialRelationType, so "n4" counts the
                // roles GetRoles returns for type value 4. With no relation record the count is 0.
                case "n":
                {
                    var relation = RelationSystem.active.GetRelation(role.tid, false);
                    if (relation != null)
                    {
                        var t = name.Substring(1).AsInt();
                        return relation.GetRoles((RoleFeel.SpeicialRelationType)t).Count;
                    }
                    return 0;
                }
                case "c":
                    return name.Substring(1).AsInt();
                // Goes through the static active instance, so this needs Init to have run.
                case "v":
                    return GameEventSystem.active.GetVar(name.Substring(1));
                // Only the leading t is removed; the remainder falls through to the thing-count
                // lookup below, as Thing.moneyId does for m.
                case "t":
                    tid = tid.Substring(1);
                    break;
                // The draw is made again on every evaluation, so a condition using d can give a
                // different result each round.
                case "d":
                    return Common.RandomValue(name.Substring(1).AsInt());
                default:
                    return name.AsInt();
            }
            // Only m and t keys reach this line, and the count comes from the player role.
            return role.GetThingCount(tid);
        }

        /// <summary>
        /// Each conversion reads both operands again through GetValue, so using a Condition as a
        /// bool always reflects the current state, not a cached result.
        /// </summary>
        public static implicit operator bool(Condition a)
        {
            var b = true;
            switch (a.opr)
            {
                case Operator.None:
                    b = a.ValueA != 0;
                    break;
                case Operator.GreaterEqual:
                    b = a.ValueA >= a.ValueB;
                    break;
                case Operator.LessEqual:
                    b = a.ValueA <= a.ValueB;
                    break;
                case Operator.NotEqual:
                    b = a.ValueA != a.ValueB;
                    break;
                case Operator.Greater:
                    b = a.ValueA > a.ValueB;
                    break;
                case Operator.Less:
                    b = a.ValueA < a.ValueB;
                    break;
                case Operator.Equal:
                    b = a.ValueA == a.ValueB;
                    break;
                // The colon operators test bit overlap: with ValueA 6 and ValueB 2, 6 & 2 = 2, so
                // ":" is true and "!:" is false. This fits flag values such as the relation types
                // read through r.
                case Operator.NotContain:
                    b = (a.ValueA & a.ValueB) == 0;
                    break;
                case Operator.Contain:
                    b = (a.ValueA & a.ValueB) != 0;
                    break;
            }
            return b;
        }
    }

    /// <summary>
    /// An event that can trigger at random, loaded from config. All of its conditions must hold,
    /// then a chance roll must succeed, and the roll's chance can be replaced per place. limit caps
    /// how many times it fires; CheckEvent treats 0 as no cap.
    /// </summary>
    private class EventData
    {
        public string id;
        public float chance;
        public Condition[] conds;
        public int limit;

        /// <summary>
        /// placeChance is a ';' list of "place-chance" pairs, so "12-0.5;7-0.1" maps place 12 to
        /// 0.5 and place 7 to 0.1. The dictionary exists only when the string is non-empty, which
        /// is why Check tests it for null.
        /// </summary>
        public EventData(string id, float chance, string cond, string placeChance = "", int limit = 0)
        {
            this.id = id;
            this.chance = chance;
            this.limit = limit;
            InitCondition(cond);
            if (!string.IsNullOrEmpty(placeChance))
            {
                placeChances = new Dictionary<string, float>();
                string[] ps = placeChance.Split(new char[]{';'});
                for (int i = 0; i < ps.Length; i++)
                {
                    string[] p = ps[i].Split(new char[]{'-'});
                    placeChances[p[0]] = p[1].AsFloat();
                }
            }
        }

        Dictionary<string, float> placeChances;
        /// <summary>
        /// Conditions are evaluated first, and the random roll happens only when they pass. When
        /// the current place has its own entry, that value replaces the base chance, even a base of
        /// 0.
        /// </summary>
        public bool Check()
        {
            if (CheckCondition())
            {
                var chance = this.chance;
                var game = GameBase.active as GameSmall;
                if (placeChances != null && placeChances.ContainsKey(game.PlaceId))
                {
                    chance = placeChances[game.PlaceId];
                }
                return Common.RandomCheck(chance);
            }
            return false;
        }

        /// <summary>
        /// An empty string leaves conds null, which CheckCondition treats as satisfied; otherwise
        /// each ';' segment becomes one Condition.
        /// </summary>
        void InitCondition(string c)
        {
            if (c.Length > 0)
            {
                string[] cs = c.Split(new char[]{';'});
                if (cs.Length > 0)
                {
                    conds = new Condition[cs.Length];
                    for (int i = 0; i < cs.Length; i++)
                    {
                        conds[i] = new Condition(cs[i]);
                    }
                }
            }
        }
        /// <summary>
        /// All conditions must hold. Evaluation stops at the first false one, so later conditions,
        /// including any d draws, are not evaluated.
        /// </summary>
        public bool CheckCondition()
        {
            if (conds != null && conds.Length > 0)
            {
                bool r = true;
                for (int i = 0; i < conds.Length; i++)
                {
                    Condition cond = conds[i];
                    if (!cond)
                    {
                        r = false;
                        break;
                    }
                }
                return r;
            }
            return true;
        }
    }
    /// <summary>
    /// Filled once in InitEvent, then re-sorted in place every round by CheckEvent.
    /// </summary>
    List<EventData> eventData = new List<EventData>();
    /// <summary>
    /// Counts how many times each event id has fired, kept only for ids whose config limit is
    /// positive. DoEvent increments it, and CheckEvent compares it to EventData.limit.
    /// </summary>
    Dictionary<string, int> eventLimit = new Dictionary<string, int>();

    /// <summary>
    /// Id of the choice currently shown. Unlike choiceEvent it is not serialized, so it is empty
    /// after a load, which lets _Start tell that a restored choice has not been shown yet.
    /// </summary>
    string currentChoiceEvent = string.Empty;
    string choiceEvent = string.Empty;
    public string ChoiceEvent {
        get{
            return choiceEvent;
        }
        // Only a change is applied. Replacing one non-empty pending choice with another logs a
        // warning but still overwrites it; clearing it to empty does not warn.
        set{
            if (choiceEvent != value)
            {
                if (!string.IsNullOrEmpty(choiceEvent) && !string.IsNullOrEmpty(value))
                {
                    Debug.LogWarning("choiceEvent is not null:" + choiceEvent);
                }
                choiceEvent = value;
            }
        }
    }

    /// <summary>
    /// active must be set before any event runs, because Condition.GetValue reads variables through
    /// GameEventSystem.active.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        active = this;
        
        InitEvent();
    }

    public override void _UpdateRound()
    {
        CheckEvent();
    }

    /// <summary>
    /// Shows a pending choice again, as restored by Deserialize, by running its event a second
    /// time. The inequality check keeps a choice already on screen from being shown twice.
    /// </summary>
    public override void _Start()
    {
        base._Start();
        if (!string.IsNullOrEmpty(ChoiceEvent) && currentChoiceEvent != ChoiceEvent)
        {
            DoEvent(ChoiceEvent);
        }
    }
    /// <summary>
    /// Resets the per-session state: the pending choice, fire counts and variables. The eventData
    /// loaded in Init is kept.
    /// </summary>
    public override void _Stop()
    {
        base._Stop();
        choiceEvent = string.Empty;
        currentChoiceEvent = string.Empty;

        eventLimit.Clear();
        variables.Clear();
    }

    /// <summary>
    /// Only rows with a numeric id above 100 and either a positive param1 chance or a place_chance
    /// string become randomly triggered events. Other rows can still run when something names them:
    /// type 4 options, type 6 chains or _Start.
    /// </summary>
    void InitEvent()
    {
        var json = App.Config.GetJson("event");
        for (int i = 0; i < json.Count; i++)
        {
            var e = (JsonObject)json[i];
            var id = e["id"].AsInt();
            if (id > 100)
            {
                var chance = e["param1"].AsFloat();
                var placeChance = e["place_chance"].AsString();
                if (chance > 0 || placeChance != string.Empty)
                {
                    eventData.Add(new EventData(
                        e["id"].AsString(),
                        chance,
                        e["cond"].AsString(),
                        placeChance,
                        e["limit"].AsInt()));
                }
            }
        }
    }

    /// <summary>
    /// A choice event is identified only by an id that begins with "4", such as "401".
    /// </summary>
    bool IsChoiceEvent(string id)
    {
        return id != null && id.StartsWith("4");
    }
    /// <summary>
    /// Runs once per round from _UpdateRound and does nothing while App.Data.GuideStep is 0.
    /// </summary>
    void CheckEvent()
    {
        if (App.Data.GuideStep == 0)
        {
            return;
        }
        // Non-choice events are sorted ahead of choice events. Within each group the order is
        // shuffled by a random key drawn for each event on every sort.
        var shuffle = eventData.ToDictionary(e => e, e => Random.Range(0.0f, 1.0f));
        eventData.Sort((a, b) =>
        {
            int a0 = IsChoiceEvent(a.id) ? 1 : 0;
            int b0 = IsChoiceEvent(b.id) ? 1 : 0;
            if (a0 != b0)
            {
                return a0 - b0;
            }
            return shuffle[a].CompareTo(shuffle[b]);
        });
        for (int i = 0; i < eventData.Count; i++) {
            EventData ed = eventData [i];
            // A limit of 0 means unlimited. With limit 2, an event fires and is counted 1, fires
            // again and is counted 2, and from then on 2 < 2 fails, so it is skipped.
            if (ed.limit == 0 || !eventLimit.ContainsKey (ed.id) || eventLimit [ed.id] < ed.limit) {
                // While a choice is pending, choice events are skipped. Because a type 4 event
                // sets ChoiceEvent inside DoEvent, the remaining choice events in this pass are
                // skipped once one is raised.
                if (ChoiceEvent == string.Empty || !IsChoiceEvent (ed.id)) {
                    if (ed.Check ()) {
                        DoEvent (ed.id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs one event row by id, branching on its type, and every log line it writes falls within
    /// this Begin/End pair. Type 6 calls DoEvent again straight away for the events it names, and
    /// type 4 does so later from its option callbacks.
    /// </summary>
    void DoEvent(string id)
    {
        // Returns before any logging or limit counting while g.Over is true.
        if (g.Over)
        {
            return;
        }
        EventLog.Begin();
        var json = App.Config.GetJson("event", id);
        var log = string.Empty;
        var textId = json["param0"].AsInt();
        switch(json["type"].AsInt())
        {
            // Type 1 changes a thing count; param2 lists candidate thing ids, and one is picked at
            // random.
            case 1:
            {
                var tids = json["param2"].AsString().Split(new char[]{';'});
                var thing = tids[Common.RandomValue(tids.Length)];
                var ns = json["param3"].AsString().Split(new char[]{';'});
                var n = ns[0].AsInt();
                // param3 is "n" or "min;max". Random.Range's int upper bound is exclusive, hence
                // the +1, so "-5;-2" yields a value from -5 to -2.
                if (ns.Length > 1)
                {
                    n = Random.Range(n, ns[1].AsInt() + 1);
                }
                var percent = json["param4"].AsInt() == 1;
                var count = player.GetThingCount(thing);
                if (percent)
                {
                    // With param4 set to 1, n becomes a percentage of the player's current count:
                    // count 200 and n -10 give 200 * -10 / 100 = -20. Integer division truncates,
                    // so count 5 and n 10 give 0.
                    n = Mathf.Abs(count) * n / 100;
                }
                var item = App.Config.GetJson("thing", thing);
                var itemName = item.Name();
                // Nothing is logged when n is 0 or param0 has no text id, but the change below
                // still runs.
                if (n != 0 && textId != 0)
                {
                    log = G.F(textId, itemName, n < 0 ? n.ToString() : "+" + n.ToString());
                    var isGood = n > 0;
                    // A param5 of 1 reports a gain as bad and a loss as good.
                    if (json["param5"].AsInt() == 1)
                    {
                        isGood = !isGood;
                    }
                    if (isGood)
                    {
                        EventLog.Good(log, G.S(2053));
                    }
                    else
                    {
                        EventLog.Bad(log, G.S(2053));
                    }
                }
                // param6 is "0" for the player, or a ';' list of role ids that each receive the
                // same n and the count read above.
                var tg = json ["param6"].AsString ();
                Role role = player;
                if (tg != "0") {
                    string[] tgs = tg.Split (new char[]{';'});
                    foreach (var t in tgs) {
                        role = RoleSystem.active.GetRole (t);
                        AddThing (role, thing, n, count);
                    }
                } else {
                    AddThing(role, thing, n, count);
                }
                break;
            }
            // Type 2 changes the player property named by param2 by the rolled param3 amount. The
            // log and the good/bad choice use the amount AddProp returns, not the rolled one.
            case 2:
            {
                var ns = json["param3"].AsString().Split(new char[]{';'});
                var n = ns[0].AsInt();
                if (ns.Length > 1)
                {
                    n = Random.Range(n, ns[1].AsInt() + 1);
                }
                var prop = json["param2"].AsString();
                n = player.AddProp(prop, n, json["param4"].AsInt() == 1);
                log = G.F(textId, n < 0 ? n.ToString() : "+" + n.ToString());
                // The log text is formatted before this flip, so param5 only changes the
                // colouring; an n of 0 is reported as bad.
                if (json["param5"].AsInt() == 1)
                {
                    n *= -1;
                }
                if (n > 0)
                {
                    EventLog.Good(log, G.S(2054));
                }
                else
                {
                    EventLog.Bad(log, G.S(2054));
                }
                break;
            }
            // Type 3 appoints the player to a random place from param2 for param3 rounds, where -1
            // means until int.MaxValue. With g.round 10 and param3 3, the appointment lasts until
            // round 13.
            case 3:
            {
                var places = json["param2"].AsString().Split(new char[]{';'});
                var placeId = places[Common.RandomValue(places.Length)];
                var count = json["param3"].AsInt();
                var result = string.Empty;
                if (count == -1)
                {
                    result = player.Appoint(placeId, int.MaxValue);
                    if (result.Length == 0)
                    {
                        var ra = player.GetAppoint(placeId, int.MaxValue);
                        log = G.F(textId, ra.role.Name);
                    }
                }
                else
                {
                    var lastRound = g.round + count;
                    result = player.Appoint(placeId, lastRound);
                    if (result.Length == 0)
                    {
                        var ra = player.GetAppoint(placeId, lastRound);
                        log = G.F(textId, ra.role.Name, count);
                    }
                }
                // An empty result from Appoint means success, and only then is the message logged,
                // under the bad colour.
                if (result.Length == 0)
                {
                    EventLog.Bad(log, G.S(2055));
                }
                break;
            }
            // Type 4 raises a two-option choice. param2 and param3 each describe one option as
            // "nameTextId;event..." resolved by GetChoiceEvent, and an option's events run only
            // when it is picked through EventLog.Warn's callbacks.
            case 4:
            {
                string[] eid0 = null;
                var name0 = string.Empty;
                string[] eid1 = null;
                var name1 = string.Empty;
                var title = G.S(textId);

                var eids = json["param2"].AsString().Split(new char[]{';'});
                name0 = G.S(eids[0]);
                eid0 = GetChoiceEvent(eids);
                eids = json["param3"].AsString().Split(new char[]{';'});
                name1 = G.S(eids[0]);
                eid1 = GetChoiceEvent(eids);

                // With param4 set to 1, a victim role is drawn from param5 and its name fills the
                // title. The option labels become names of roles taken from the five entries
                // before and the five entries after the victim in AllRoleData, and a param6 of 0
                // puts the later role on option 0.
                if (json["param4"].AsInt() == 1)
                {
                    var victims = json["param5"].AsString().Split(new char[]{';'});
                    var killed = victims[Common.RandomValue(victims.Length)];
                    var victim = App.Config.GetJson("role", killed);
                    title = G.F(title, victim.Name());

                    var roles = RoleSystem.active.AllRoleData;
                    var r = roles.FindIndex((JsonObject o) =>
                    {
                        return o["id"].AsString() == killed;
                    });
                    var roleValues = roles.GetRange(r - 5, 5);
                    var role0 = roleValues[Common.RandomValue(roleValues.Count)];
                    roleValues = roles.GetRange(r + 1, 5);
                    var role1 = roleValues[Common.RandomValue(roleValues.Count)];
                    if (json["param6"].AsInt() == 0)
                    {
                        name0 = role1.Name();
                        name1 = role0.Name();
                    }
                    else
                    {
                        name1 = role1.Name();
                        name0 = role0.Name();
                    }
                }

                // Both fields are set before the entry is shown, so that CheckEvent blocks further
                // choice events and _Start does not show this choice again. Each callback clears
                // them before running its option's events, which may raise a new choice.
                ChoiceEvent = id;
                currentChoiceEvent = id;
                EventLog.Warn(title, G.S(2095),
                    name0,
                    delegate
                    {
                        ChoiceEvent = string.Empty;
                        currentChoiceEvent = string.Empty;
                        EventLog.Begin();
                        EventLog.Log(G.F(2461, name0), G.S(2095));
                        foreach (var cid in eid0)
                        {
                            DoEvent(cid);
                        }
                        EventLog.End();
                    },
                    name1, delegate
                    {
                        ChoiceEvent = string.Empty;
                        currentChoiceEvent = string.Empty;
                        EventLog.Begin();
                        EventLog.Log(G.F(2461, name1), G.S(2095));
                        foreach (var cid in eid1)
                        {
                            DoEvent(cid);
                        }
                        EventLog.End();
                    });
                break;
            }
            // Type 5 changes relations between two groups. param2 and param3 are role or place
            // ids, with one picked at random when ';'-separated; param4 is a feel change and
            // param5 a relation-type change.
            case 5:
            {
                var people = json ["param2"].AsString ();
                var people1 = json ["param3"].AsString ();
                var feel = json ["param4"].AsInt ();
                var speicialType = json ["param5"].AsInt ();

                //随机一个
                var ps = people.Split (new char[]{ ';' });
                if (ps.Length > 1) {
                    people = ps [Common.RandomValue (ps.Length)];
                }
                ps = people1.Split (new char[]{ ';' });
                if (ps.Length > 1) {
                    people1 = ps [Common.RandomValue (ps.Length)];
                }
                // GetRoles keeps "-2" and ids of 100 or more as a single id, and expands smaller
                // ids to every role at that place.
                var rss = GetRoles (people);
                var rss1 = GetRoles (people1);
                foreach (var rid in rss) {
                    var r = RelationSystem.active.GetRelation (rid, true);
                    foreach (var rid1 in rss1) {
                        // f is rid's record toward rid1, whose relation flags change below, while
                        // the feel amount goes onto rid1's record toward rid.
                        var f = r.GetFeel (rid1, true);
                        var fv = feel;
                        if (feel != 0) {
                            var r1 = RelationSystem.active.GetRelation (rid1, true);
                            var f1 = r1.GetFeel (rid, true);
                            f1.Feel += feel;
                        }
                        var originR = f.Relation;
                        var rrT = -1;
                        // param5 is read as follows. A positive value adds that flag with OR, and
                        // -1000 clears all flags. -1 to -99 removes flag rt with AND NOT, and -100
                        // or below, other than -1000, sets the relation to exactly rt - 100, so
                        // -105 yields 5. rrT holds the type to report and stays -1 when param5 is
                        // 0.
                        if (speicialType > 0) {
                            rrT = speicialType;
                            f.Relation = f.Relation | (RoleFeel.SpeicialRelationType)speicialType;
                        } else if (speicialType < 0) {
                            int rt = -speicialType;
                            if (rt == 1000) {
                                f.Relation = RoleFeel.SpeicialRelationType.None;
                                rrT = (int)f.Relation;
                            } else if (rt < 100) {
                                f.Relation = f.Relation & (RoleFeel.SpeicialRelationType)(~rt);
                                rrT = rt;
                            } else {
                                f.Relation = (RoleFeel.SpeicialRelationType)(rt - 100);
                                rrT = (int)f.Relation;
                            }
                        }
                        // Logging and buffer updates happen only when the relation type was
                        // touched, so a feel-only change (param5 0) writes no log. A param0 of 0
                        // falls back to text 3007.
                        if (rrT != -1) {
                            var rrT1 = (RoleFeel.SpeicialRelationType)rrT;
                            if (textId == 0) {
                                textId = 3007;
                            }
                            log = G.F (textId, Role.GetName(rid1), Role.GetName(rid), rrT1.SpeicialRelationTypeString(), fv <= 0 ? fv.ToString () : "+" + fv.ToString ());
                            var isGood = rrT1.IsGood ();
                            // Removals (-1 to -99) invert the reported type's IsGood; the other
                            // cases use it as is.
                            if (speicialType < 0 && speicialType > -100) {
                                isGood = !isGood;
                            }
                            if (isGood) {
                                EventLog.Good (log, G.S (3009));
                            } else {
                                EventLog.Bad (log, G.S (3009));
                            }
                            // When the player is the source, the flags gained and lost against
                            // originR are matched to GoodBuffer things. For each lost type, the
                            // first owned buffer with param1 equal to rid1 and param2 equal to
                            // that type is removed. For each gained type a buffer is added. Each
                            // step logs the resulting Power change.
                            if (rid == player.tid) {
                                List<RoleFeel.SpeicialRelationType> removeRR = null;
                                List<RoleFeel.SpeicialRelationType> addRR = null;
                                f.Relation.DiffFrom (originR, ref addRR, ref removeRR);
                                foreach (var rr in removeRR) {
                                    var buffer = rr.GoodBuffer ();
                                    if (buffer.Length > 0) {
                                        var bs = player.GetThings (buffer);
                                        foreach (var b in bs) {
                                            if (b.param1 == rid1 && b.param2.AsInt () == (int)rr) {
                                                var p0 = player.Power;
                                                player.RemoveThing (b.id);
                                                var dp = player.Power - p0;
                                                EventLog.Bad (G.F (3014, b.Name, dp < 0 ? dp.ToString () : "+" + dp.ToString ()), G.S (2083));
                                                break;
                                            }
                                        }
                                    }
                                }
                                foreach (var rr in addRR) {
                                    var buffer = rr.GoodBuffer ();
                                    if (buffer.Length > 0) {
                                        // SetParam receives the same pair that the removal branch
                                        // matches on param1 and param2: rid1 and the type number
                                        // as text.
                                        ThingFactory.SetParam (new object[2]{ rid1,((int)rr).ToString()});
                                        var p0 = player.Power;
                                        var b = player.AddThing (buffer);
                                        var dp = player.Power - p0;
                                        EventLog.Good(G.F(3013, b.Name, dp < 0 ? dp.ToString() : "+" + dp.ToString()), G.S(2083));
                                    }
                                }
                            }

                        }
                    }
                }

                break;
            }
            // Type 6 sequences or branches. A param6 of "0" runs param2 to param5 in order,
            // skipping empty or "0" entries; otherwise param6 is a condition string that picks
            // just one of them.
            case 6:
            {
                if (textId > 0)
                {
                    EventLog.Good(G.S(textId), G.S(3023));
                }
                var condId = json["param6"].AsString();
                if (condId == "0")
                {
                    for (int i = 2; i <= 5; i++)
                    {
                        var eid = json["param" + i].AsString();
                        if (eid.Length > 0 && eid != "0")
                        {
                            DoEvent(eid);
                        }
                    }
                }
                else
                {
                    // This EventData exists only to parse and evaluate param6 through Condition;
                    // its chance of 0 is never rolled.
                    var ed = new EventData(id, 0, condId);
                    var op = 0;
                    // A real comparison picks param2 on true and param3 on false. A bare value
                    // picks param2 to param5 by value % 4, a negative value counted from the top.
                    if (ed.conds.Length > 1 || ed.conds[0].opr != Condition.Operator.None)
                    {
                        op = ed.CheckCondition() ? 0 : 1;
                    }
                    else
                    {
                        var c = ed.conds[0];
                        // A ValueA of -1 gives (-1 % 4 + 4) % 4 = 3 and picks param5; a ValueA of
                        // 6 gives 2 and picks param4.
                        op = (c.ValueA % 4 + 4) % 4;
                    }
                    var eid = json["param" + (2 + op)].AsString();
                    if (eid.Length > 0 && eid != "0")
                    {
                        DoEvent(eid);
                    }
                }
                break;
            }
            // Type 7 acts by param2: 0 starts a fight with param3, 1 only logs (good when param3
            // is 0), and 2 sets up to three event variables.
            case 7:
            {
                switch (json["param2"].AsInt()) {
                    case 0:
                        player.Fight (json ["param3"].AsString ());
                        break;
                    case 1:
                        if (json ["param3"].AsInt () == 0) {
                            EventLog.Good (G.S (textId), G.S (3025));
                        } else {
                            EventLog.Bad (G.S (textId), G.S (3025));
                        }
                        break;
                    case 2:
                        // Each of param3 to param5 is "key;value" or "0"; the stored values are
                        // what v operands in conditions read.
                        for (int i = 3; i <= 5; i++) {
                            var p = json ["param" + i.ToString ()].AsString ();
                            if (p != "0") {
                                var ps = p.Split (new char[]{ ';' });
                                SetVar (ps [0], ps [1].AsInt ());
                            }
                        }
                        if (textId != 0) {
                            if (json["param6"].AsInt() == 0) {
                                EventLog.Good (G.S (textId), G.S (3025));
                            } else {
                                EventLog.Bad (G.S (textId), G.S (3025));
                            }
                        }
                        break;
                }
                break;
            }
        }

        // Counted after the effect for every type. A choice event therefore counts when it is
        // shown, not when it is answered, and a chained event counts under its own id.
        if (json["limit"].AsInt() > 0)
        {
            int count = 1;
            if (eventLimit.ContainsKey(id))
            {
                count = eventLimit[id] + 1;
            }
            eventLimit[id] = count;
        }

        EventLog.End();
    }

    /// <summary>
    /// A positive n adds to the role. Otherwise the removal is capped at count, except for Special
    /// items, and is taken from the role that was passed.
    /// </summary>
    void AddThing(Role role, string tid, int n, int count = -1)
    {
        if (n > 0)
        {
            role.AddThing(tid, n);
        }
        else
        {
            var t = role.GetThing(tid);
            // count -1 is the default when the caller passes none; it is then read from the role's
            // own thing, or 0 when the role has none.
            if (count == -1)
            {
                count = t != null ? t.count : 0;
            }
            var tn = Mathf.Abs(n);
            // With n -50 and count 30, a non-Special thing loses 30 and a Special one loses 50.
            // When the role lacks the thing, 50 goes to RemoveThing uncapped.
            if (t != null && t.type != Thing.ThingType.Special && tn > count)
            {
                tn = count;
            }
            role.RemoveThing(tid, tn);
        }
    }

    /// <summary>
    /// arr is one option of a type 4 event: arr[0] is its name text id and the rest are event ids,
    /// optionally written as "id-weight". With several ids and any weight present,
    /// Common.RandomIndex draws one, and a missing weight counts as 1. So "2100;501-3;502" weighs
    /// 501 at 3 and 502 at 1; without weights, all ids run in order.
    /// </summary>
    private string[] GetChoiceEvent(string[] arr)
    {
        if (arr.Length > 2)
        {
            var ids = new string[arr.Length - 1];
            var rs = new int[arr.Length - 1];
            var hasRate = false;
            for (int i = 1; i < arr.Length; i++)
            {
                var id = arr[i];
                var ps = id.Split(new char[]{'-'});
                ids[i - 1] = ps[0];
                if (!hasRate)
                {
                    hasRate = ps.Length > 1;
                }
                rs[i - 1] = ps.Length > 1 ? ps[1].AsInt() : 1;
            }
            if (hasRate)
            {
                var ia = Common.RandomIndex(rs.Length, 1, rs);
                return new string[1]{ids[ia[0]]};
            }
            return ids;
        }
        // With exactly one id, it is returned as written.
        return new string[1]{arr[1]};
    }

    /// <summary>
    /// Variables last for a session: _Stop clears them and Serialize saves them.
    /// </summary>
    public void SetVar(string k, int v)
    {
        variables[k] = v;
    }
    Dictionary<string, int> variables = new Dictionary<string, int>();
    /// <summary>
    /// Returns v when the key was never set, so an unset variable reads as 0 by default.
    /// </summary>
    public int GetVar(string k, int v = 0)
    {
        if (variables.ContainsKey(k))
        {
            return variables[k];
        }
        return v;
    }

    //当id < 100时，返回该地点下的所有角色
    public List<string> GetRoles(string id)
    {
        List<string> roleValues = null;
        // "-2" is checked first because it would otherwise parse as below 100 and be treated as a
        // place.
        if (id == "-2") {
            roleValues = new List<string> ();
            roleValues.Add (id);
        } else if (id.AsInt () < 100) {
            roleValues = RoleSystem.GetPlaceRoles (id, true).Select ((o) => {
                return o ["id"].AsString ();
            }).ToList ();
        } else {
            roleValues = new List<string> ();
            roleValues.Add (id);
        }
        return roleValues;
    }

    /// <summary>
    /// Called with no object, this is the top-level save: it creates the object and returns its
    /// text. Given an object, it only fills it and returns an empty string. The base class writes
    /// first, then the pending choice, variables and fire counts are added.
    /// </summary>
    public override string Serialize(JsonObject d = null)
    {
        bool isFirst = d == null;
        if (isFirst)
        {
            d = new JsonObject();
        }

        base.Serialize(d);

        d["choiceEvent"] = choiceEvent;

        var json = new JsonObject();
        d["var"] = json;
        foreach (var kv in variables)
        {
            json[kv.Key] = kv.Value;
        }
        json = new JsonObject();
        d["limit"] = json;
        foreach (var kv in eventLimit)
        {
            json[kv.Key] = kv.Value;
        }

        if (isFirst)
        {
            return d.ToString();
        }
        return string.Empty;
    }
    /// <summary>
    /// Restores what Serialize wrote, merging into the existing dictionaries rather than replacing
    /// them, and lets the base class read the same object last.
    /// </summary>
    public override void Deserialize(string s, JsonObject d = null)
    {
        if (d == null)
        {
            d = JSON.DeserializeObject<JsonObject>(s);
        }

        choiceEvent = d["choiceEvent"].AsString();
        var json = (JsonObject)d["var"];
        foreach (var kv in json)
        {
            variables[kv.Key] = kv.Value.AsInt();
        }
        json = (JsonObject)d["limit"];
        foreach (var kv in json)
        {
            eventLimit[kv.Key] = kv.Value.AsInt();
        }
        base.Deserialize(s, d);
    }
}
