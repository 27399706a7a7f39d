/*
 * A game character with stored stats, a Thing inventory keyed by thing id, and RoleAppoint
 * appointments. Power is computed lazily: AddPower marks it dirty, and UpdatePower rebuilds it
 * from config base power, each thing's power and the accumulated powerChange. The Age, Life and
 * Health setters emit events and call GameBase.active.GameOver when their limits are crossed.
 * Fight compares Power, then either copies the dropped things or lowers power, and applies health
 * damage through CheckHurt. Save and load pass every field through one shared JsonObject and
 * finish with the base tid.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using Framework;
using UnityEngine;

public class Role : BaseObject
{

    /// ---------------------------------------------------
    /// <summary>身存性别 </summary>
    public enum SexType
    {
        /// <summary>男 </summary>
        Male,
        /// <summary>女 </summary>
        Female
    }


    //属性
    private int _power;     // 战力
    private int _age;
    private int _life;
    private int _health;
    /// <summary>
    /// Running total of all AddPower deltas. UpdatePower adds it on top of base and thing power.
    /// </summary>
    private int powerChange; //随机变化

    //私有物品管理
    public Dictionary<string, Thing> things = new Dictionary<string, Thing>();

    #region 任命
    //任命用到的战力
    private int appointValue;
    //任命
    public List<RoleAppoint> appoints = new List<RoleAppoint>();
    /// <summary>
    /// FightAppointed sets this to the role it fought.
    /// </summary>
    public Role lastFighter;
    #endregion

    public Role()
    {
    }

    public override string Serialize(JsonObject d = null)
    {
        bool root = false;

        if (d == null)
        {
            d = new JsonObject();
            root = true;
        }

        base.Serialize(d);

        // The stored stat values are written as they are, not the recomputed Power.
        d["power"] = power;
        d["age"] = age;
        d["life"] = life;
        d["health"] = health;

        // Writes the field itself, so -1 is saved if InitPower was never read.
        d["initPower"] = initPower;

        //things
        JsonObject td = new JsonObject();
        d["things"] = td;
        foreach (var kv in things)
        {
            JsonObject o = new JsonObject();
            kv.Value.Serialize(o);
            td[kv.Key] = o;
        }

        //appoint
        JsonArray ad = new JsonArray();
        d["appoints"] = ad;
        foreach (var a in appoints)
        {
            JsonObject o = new JsonObject();
            a.Serialize(o);
            ad.Add(o);
        }

        d["powerChange"] = powerChange;
        d["Fighted"] = Fighted ? 1 : 0;
        d["roundAppointValue"] = roundAppointValue;
        d["appiontValue"] = appointValue;

        if (root)
        {
            return d.ToString();
        }

        return string.Empty;
    }

    public override void Deserialize(string s, JsonObject d = null)
    {
        if (d == null)
        {
            d = JSON.DeserializeObject<JsonObject>(s);
        }

        // The stored power is restored, but a newly constructed Role still has powerDirty true, so
        // the first Power read rebuilds it from config, things and powerChange.
        power = d["power"].AsInt();
        age = d["age"].AsInt();
        life = d["life"].AsInt();
        health = d["health"].AsInt();

        initPower = d["initPower"].AsInt();

        JsonObject tobj = (JsonObject)d["things"];
        // Each saved thing is rebuilt by ThingFactory from its stored tid, filled from its object,
        // stored under its saved key and linked back to this role. Things and appoints are added
        // to the existing collections, which are not cleared first.
        foreach (var kv in tobj)
        {
            JsonObject t = (JsonObject)kv.Value;
            string tid = t["tid"].AsString();
            Thing thing = ThingFactory.Create(tid);
            thing.Deserialize(string.Empty, t);
            things[kv.Key] = thing;
            thing.role = this;
        }

        //append
        JsonArray ad = (JsonArray)d["appoints"];
        foreach (object o in ad)
        {
            JsonObject ao = (JsonObject)o;
            RoleAppoint appoint = new RoleAppoint();
            appoint.Deserialize(string.Empty, ao);
            appoints.Add(appoint);
        }

        powerChange = d["powerChange"].AsInt();
        Fighted = d["Fighted"].AsInt() == 1;
        roundAppointValue = d["roundAppointValue"].AsInt();
        // Reads the same key that Serialize writes for appointValue.
        appointValue = d["appiontValue"].AsInt();

        // The base reads tid last, from the same object.
        base.Deserialize(s, d);
    }

    /// <summary>当前战力 </summary>
    public int power
    {
        // Values pass through Common.XOR on write and on read. The backing fields are touched
        // nowhere else, so always use these properties.
        get { return Common.XOR(_power); }
        set { _power = Common.XOR(value); }
    }

    /// <summary>年纪 </summary>
    public int age
    {
        get { return Common.XOR(_age); }
        set { _age = Common.XOR(value); }
    }

    /// <summary>寿命 </summary>
    public int life
    {
        get { return Common.XOR(_life); }
        set { _life = Common.XOR(value); }
    }

    /// <summary>血量 </summary>
    public int health
    {
        get { return Common.XOR(_health); }
        set { _health = Common.XOR(value); }
    }


    //---------

    public override JsonObject Data
    {
        get
        {
            if (data == null)
                data = RoleSystem.active.GetRoleData(tid);
            return data;
        }
    }

    public int PowerInit
    {
        // Config base power, with no thing or powerChange contribution.
        get { return Data["power"].AsInt(); }
    }

    public int Power
    {
        get { return UpdatePower(); }
    }

    public int Age
    {
        get { return age; }
        set
        {
            age = value;
            // A negative age is clamped to 0 before the event fires. Reaching or passing life ends
            // the game with reason "age".
            if (age < 0) age = 0;
            Common.EmitEvent("role_set_age", this);

            if (age >= life)
            {
                GameBase.active.GameOver("age");
            }
        }
    }

    public int Life
    {
        get { return life; }
        set
        {
            life = value;
            // Emits the age event because lowering life can also trigger the "age" game over.
            Common.EmitEvent("role_set_age", this);

            if (age >= life)
            {
                GameBase.active.GameOver("age");
            }
        }
    }

    public int Health
    {
        get { return health; }
        set
        {
            health = value;
            Common.EmitEvent("role_set_health", this);

            // Health of 0 or less ends the game.
            if (health <= 0)
            {
                GameBase.active.GameOver("health");
            }
        }
    }

    private int initPower = -1;
    public int InitPower
    {
        get
        {
            // -1 means not yet set. The first read fixes the current Power as the baseline that
            // UpdateRound varies around.
            if (initPower == -1)
            {
                initPower = Power;
            }

            return initPower;
        }
        set
        {
            if (initPower != value)
            {
                initPower = value;
            }
        }
    }

    public bool Fighted
    {
        get;
        set;
    }

    public bool IsPlayer
    {
        get;
        set;
    }

    public SexType Sex
    {
        get
        {
            // The player's sex comes from App.Data.UserSex. Other roles use the config "sex" value
            // cast to SexType, where 0 is Male and 1 is Female.
            if (IsPlayer)
            {
                return (SexType)App.Data.UserSex;
            }
            else
            {
                int sex = Data["sex"].AsInt();
                return (SexType)sex;
            }
        }
    }

    /// ---------------------------------------------------
    public static string GetName(string id = "-2")
    {
        // The default id "-2" returns a fixed localized string instead of reading config.
        if (id == "-2")
        {
            return G.S(3010);
        }


        return (App.Config.GetJson("role", id)).Name();
    }

    public int UpdatePower()
    {
        // When dirty, power is set to base plus each thing's UpdatePower plus powerChange. For
        // example, base 100, things giving 20 and 5, and powerChange -10 give 115. Otherwise the
        // stored power is returned unchanged.
        if (powerDirty)
        {
            powerDirty = false;
            //初始战力
            power = PowerInit;

            //装备战力
            foreach (var t in things)
            {
                power += t.Value.UpdatePower();
            }

            //附加战力
            power += powerChange;
        }

        return power;
    }

    public void AddPower(int p = 0)
    {
        // Calling it with 0 only marks power dirty and emits the event, which is how AddThing and
        // RemoveThing use it.
        powerChange += p;
        powerDirty = true;
        Common.EmitEvent("role_set_power", this);
    }

    /// <summary>增加属性 </summary>
    public int AddProp(string name, int v, bool percentage = false)
    {
        if (percentage)
        {
            // The percentage is of the current value, using integer division. For example, GetProp
            // 250 with v 10 gives 25.
            v = GetProp(name) * v / 100;
        }

        // An unknown name changes nothing, but v is still returned. Only full names apply here,
        // while GetProp also accepts one-letter aliases.
        switch (name)
        {
            case "power":
                AddPower(v);
                break;
            case "age":
                Age += v;
                break;
            case "life":
                Life += v;
                break;
            case "health":
                Health += v;
                break;
            case "initPower":
                InitPower += v;
                break;
            case "money":
                Money += v;
                break;

        }

        return v;
    }

    public int GetProp(string name)
    {
        int v = 0;
        switch (name)
        {
            case "power":
            case "p":
                // power reads the recomputed Power and initPower reads the lazily set InitPower.
                // The others read stored values, and an unknown name gives 0.
                v = Power;
                break;
            case "age":
            case "a":
                v = age;
                break;
            case "life":
            case "l":
                v = life;
                break;
            case "health":
            case "h":
                v = health;
                break;
            case "initPower":
            case "i":
                v = InitPower;
                break;
            case "money":
            case "m":
                v = Money;
                break;

        }

        return v;
    }

    public static string GetPropName(string name)
    {
        int t = 0;
        switch (name)
        {
            case "initPower":
            case "power":
                t = 2070;
                break;
            case "age":
                t = 2071;
                break;
            case "life":
                t = 2072;
                break;
            case "health":
                t = 2073;
                break;
            case "money":
                t = 3055;
                break;
        }

        // power and initPower share one label. An unknown name passes 0 to G.S.
        return G.S(t);
    }

    /// <summary>
    /// Resets the role from config: clears things, sets the stats and Money, then adds the starting
    /// things.
    /// </summary>
    public void Setup()
    {
        //清空物品
        things.Clear();
        //重新添加
        JsonObject roleData = this.Data;

        //战力
        power = roleData["power"].AsInt();
        age = roleData["age"].AsInt();
        life = roleData["life"].AsInt();
        health = roleData["health"].AsInt();
        Money = roleData["money"].AsInt();

        //开始物品
        string thing = roleData["thing"].AsString();
        // Each '-'-separated entry is an id with an optional count. "money-100" adds 100 money and
        // a bare id adds one. A non-numeric count makes int.Parse throw.
        Common.VisitField(thing, delegate (string[] item)
        {
            //"money-100",

            string id = item[0];
            int num = 1;
            if (item.Length > 1)
            {
                num = int.Parse(item[1]);
            }

            AddThing(id, num);
        }, '-');

    }

    public void SetupRandom()
    {
        JsonObject roleData = this.Data;
        Setup();
    }

    /// <summary>
    /// Reading Power and AppointValue here can change state. Power may be rebuilt, and if
    /// RoundAppointValue is -1 a random round value is rolled and an event emitted.
    /// </summary>
    public void Dump()
    {
        Debug.Log("dump role------------");
        Debug.Log("-tid:" + tid);
        Debug.Log("-power:" + Power);
        Debug.Log("-age:" + age);
        Debug.Log("-life:" + life);
        Debug.Log("-health:" + health);

        Debug.Log("-thing------------");
        Debug.Log("--id tid num");
        foreach (var t in things)
        {
            Thing th = t.Value;
            Debug.Log("--" + t.Key + " " + th.tid + " x " + th.count);
        }

        Debug.Log("-appoint------------");
        Debug.Log("--value:" + AppointValue);

        Debug.Log("--tid round");

        foreach (var item in appoints)
        {
            Debug.Log("--" + item.tid + " x " + item.round);
        }
        Debug.Log("dump role ok------------");
    }

    public int Money
    {
        // The total count of every thing whose tid is Thing.moneyId.
        get { return GetThingCount(Thing.moneyId); }
        set
        {
            // AddThing first adds one unit or creates the thing, then its count is overwritten
            // with value.
            Thing m = AddThing(Thing.moneyId);
            m.count = value;
            Common.EmitEvent("role_set_thing", this, m);
        }
    }

    /// <summary>物品 </summary>
    public List<Thing> GetThings(Thing.ThingType type = Thing.ThingType.None)
    {
        if (type == Thing.ThingType.None)
        {
            return new List<Thing>(things.Values);
        }
        else
        {
            // Flag match: a thing is included if its type shares any bit with type.
            return new List<Thing>((from x in things where ((x.Value.type & type) != 0) select x.Value));
        }
    }

    public List<Thing> GetThingsExcept(Thing.ThingType type = Thing.ThingType.None)
    {

        // Subtracting from All (63) clears type's bits within the low six, e.g. type 4 gives 59.
        // This holds only when type uses no bits above those six.
        Thing.ThingType t = (Thing.ThingType)((int)Thing.ThingType.All - (int)type);

        return GetThings(t);
    }

    public List<Thing> GetThings(string tid)
    {
        // Matches on tid, unlike GetThing, which looks up by dictionary key.
        return new List<Thing>((from x in things where (x.Value.tid == tid) select x.Value));
    }

    public List<Thing> GetThings(int tid)
    {
        return GetThings(tid.ToString());
    }

    public Thing GetThing(string id)
    {
        if (things.ContainsKey(id))
        {
            return things[id];
        }

        return null;
    }

    public Thing GetThing(int id)
    {
        return GetThing(id.ToString());
    }

    public Thing GetThingByTid(string tid)
    {
        // Returns the first match in dictionary enumeration order, or null.
        List<Thing> all = GetThings(tid);
        if (all.Count > 0)
        {
            return all[0];
        }

        return null;
    }

    public Thing GetThingByTid(int tid)
    {
        return GetThingByTid(tid.ToString());
    }

    public int GetThingCount(string tid)
    {
        List<Thing> all = GetThings(tid);
        int ret = 0;
        for (int i = 0; i < all.Count; i++)
        {
            ret += all[i].count;
        }

        return ret;
    }

    public int GetThingCount(int tid)
    {
        return GetThingCount(tid.ToString());
    }

    public Thing AddThing(int tid, int count)
    {
        return AddThing(tid.ToString(), count);
    }

    public Thing AddThing(string tid, int count)
    {
        Thing thing = null;

        // Non-special tids are added one unit at a time, so unique ones get separate entries and
        // each can auto-use. Special tids keep the whole amount in one count, adding count - 1 to
        // a newly created thing's starting count. With count 0 on a non-special tid, null is
        // returned and still emitted.
        if (!Thing.IsSpecial(tid))
        {
            for (int i = 0; i < count; i++)
            {
                thing = AddThing(tid);
            }
        }
        else
        {
            thing = GetThing(tid);
            if (thing == null)
            {
                thing = ThingFactory.Create(tid);
                AddThing(thing);

                //多余
                thing.count += count - 1;
            }
            else
            {
                thing.count += count;
            }
        }

        Common.EmitEvent("role_set_thing", this, thing, count);

        return thing;
    }

    public Thing AddThing(string tid)
    {
        Thing t = null;
        // A unique tid always gets a new instance. Other tids stack on the thing stored under the
        // key equal to tid, or create it if absent.
        if (Thing.IsUnique(tid))
        {
            t = ThingFactory.Create(tid);
            AddThing(t);

        }
        else
        {
            t = GetThing(tid);

            if (t == null)
            {
                t = ThingFactory.Create(tid);
                AddThing(t);
            }
            else
            {
                t.count++;
            }
        }

        // Only the player's things auto-use, immediately after being added.
        if (IsPlayer && t.AutoUse)
        {
            t.Use(this);
        }

        return t;
    }

    private Thing AddThing(int tid)
    {
        return AddThing(tid.ToString());
    }

    /// <summary>
    /// Removes one unit of the thing under key id. It is unequipped if it is Equipment, even when
    /// units remain.
    /// </summary>
    public void RemoveThing(string id)
    {
        if (things.ContainsKey(id))
        {
            Thing t = things[id];
            RemoveThing(t);
            Common.EmitEvent("role_set_thing", this, t);
            CheckEquipRemoved(t);
        }
    }

    public void RemoveThing(int id)
    {
        RemoveThing(id.ToString());
    }

    public void RemoveThing(string tid, int count)
    {
        // Both the presence check and the removal loop match on tid.
        Thing thing = GetThingByTid(tid);
        if (thing == null)
        {
            return;
        }

        // Each pass removes one unit from the first thing with this tid. Passes after no match is
        // left do nothing.
        for (int i = 0; i < count; i++)
        {
            RemoveThingByTid(tid);
        }

        Common.EmitEvent("role_set_thing", this, thing);
        CheckEquipRemoved(thing);
    }

    public void RemoveThing(int tid, int count)
    {
        RemoveThing(tid.ToString(), count);
    }

    protected void AddThing(Thing t)
    {
        // A thing whose id is already present is ignored and not linked to this role. Power is
        // recomputed, as an added thing may add to it.
        if (!things.ContainsKey(t.id))
        {
            things[t.id] = t;
            t.role = this;
        }
        AddPower();
    }

    /// <summary>减少物品 </summary>
    protected void RemoveThing(Thing t)
    {
        // Non-special things leave the inventory at count 0. Special ones stay, and their count
        // can go below 0. Power is recomputed, as a removed thing may have added to it.
        if (t.type != Thing.ThingType.Special)
        {
            // Pre-decrement: a count of 1 becomes 0 and the entry is removed.
            if ((--t.count) <= 0)
            {
                things.Remove(t.id);
            }
        }
        else
        {
            t.count--;
        }
        AddPower();
    }

    protected void RemoveThingByTid(string tid)
    {
        Thing t = null;
        // Takes the first match in enumeration order. No match does nothing.
        foreach (var x in things)
        {
            if (x.Value.tid == tid)
            {
                t = x.Value;
                break;
            }
        }

        if (t != null)
        {
            RemoveThing(t);
        }
    }

    #region 物品存在性验证

    public void Equip(string id, bool on = true)
    {
        Thing t = GetThing(id);
        // A missing id or a thing that is not Equipment is ignored.
        if (t is Equipment)
        {
            (t as Equipment).Equip(on);
        }
    }

    private void CheckEquipRemoved(Thing t)
    {
        if (t is Equipment)
        {
            (t as Equipment).Equip(false);
        }
    }

    #endregion

    #region 任命

    /// <summary>本回合任命消耗战力(如果以后有任命消耗) </summary>
    public int RoundAppointValue
    {
        // -1 means this round's value has not been rolled yet. Assigning it emits an appointment
        // change with a null appointment.
        get { return roundAppointValue; }
        set
        {
            roundAppointValue = value;
            EmitAppointChange(null);
        }
    }

    public int AppointValue
    {
        get {
            // With a round value set, the result is RealAppointValue plus RoundAppointValue,
            // clamped at 0.
            if (RoundAppointValue != -1)
            {
                int ret = RealAppointValue + RoundAppointValue;
                if (ret < 0)
                {
                    ret = 0;
                }
                return ret;
            }
            // Rolls Power times 50 to 150 percent, then recomputes once. For example, Power 200
            // with a roll of +20 sets 240, and the result is RealAppointValue + 240.
            RoundAppointValue = Power * (100 + UnityEngine.Random.Range(-50,51)) / 100;
            return AppointValue;
        }
    }

    private int RealAppointValue
    {
        get
        {
            // Only positive appointment power is subtracted. The result is also kept in
            // appointValue for saving.
            int value = Power;
            for (int i = 0; i < appoints.Count; i++)
            {
                RoleAppoint appoint = appoints[i];
                int v = appoint.Power;
                if (v > 0)
                {
                    value -= v;
                }
            }

            appointValue = value;
            return value;
        }
    }

    private int roundAppointValue = -1; //每回合影响

    /// <summary>获取任命 </summary>
    public RoleAppoint GetAppoint(string tid, int round = int.MaxValue)
    {
        // The default round int.MaxValue selects permanent appointments, the ones FightAppointed
        // removes.
        return appoints.Find(x => x.tid == tid && x.round == round);
    }

    /// <summary>获取任命 </summary>
    public RoleAppoint GetAppointExcept(string tid, int round = int.MaxValue)
    {
        return appoints.Find(x => x.tid == tid && x.round != round);
    }

    /// <summary>获取当轮的任命 </summary>
    public List<RoleAppoint> GetAppoints(int round = int.MaxValue)
    {
        return appoints.FindAll(x => x.round == round);
    }

    /// <summary>获取当轮的任命 </summary>
    public List<RoleAppoint> GetAppointsExcept(int round = int.MaxValue)
    {
        return appoints.FindAll(x => x.round != round);
    }

    /// <summary>任命 </summary>
    public string Appoint(string tid, int round = int.MaxValue, Role role = null)
    {
        if (role == null)
        {
            role = RoleSystem.active.GetRole(tid);
        }
        // Fails with one localized message when AppointValue is below RoleAppoint.NeedPower, and
        // with another when the same tid and round already exist. An empty string means success.
        // The check may roll RoundAppointValue.
        if (AppointValue < RoleAppoint.NeedPower(role, round))
        {
            return G.S(2010);
        }

        if (!appoints.Exists(x => x.tid == tid && x.round == round))
        {
            RoleAppoint a = new RoleAppoint(tid, round, role);
            GameSmall g = GameBase.active as GameSmall;
            // Records the current GameSmall round, so GameBase.active must be a GameSmall.
            a.appointRound = g.round;
            appoints.Add(a);
            EmitAppointChange(a);
            return string.Empty;
        }

        return G.S(2011);
    }

    public string Appoint(Role role, int round = int.MaxValue)
    {
        return Appoint(role.tid, round, role);
    }


    public void Disappoint(string tid, int round = int.MaxValue)
    {
        // Emits only when at least one entry was removed.
        int n = appoints.RemoveAll(x => x.tid == tid && x.round == round);
        if (n > 0)
        {
            EmitAppointChange(null);
        }
    }

    /// <summary>检查任命 </summary>
    public List<RoleAppoint> CheckAppoint(int round)
    {
        // Returns appointments whose round is at or before the given round. Permanent ones, with
        // round int.MaxValue, match only when round is int.MaxValue.
        return appoints.FindAll(x => round >= x.round);
    }

    protected void EmitAppointChange(RoleAppoint a)
    {
        Common.EmitEvent("role_set_appoint", a, this);
    }

    public bool CheckDrop(string tid)
    {
        // A non-empty drop list gives percentages only for the tids it names, and unlisted tids
        // always drop. With no list, the thing's config drop rate applies, and 100 skips the roll.
        string drop = Data["drop"].AsString();

        bool ok = true;
        if (drop.Length > 0)
        {
            Common.VisitField(drop, delegate (string[] item)
            {
                //"7001-[100];"
                if (item[0] == tid)
                {
                    ok = Common.RandomCheck(item[1].AsInt(), 100);
                }
            }, '-');
        }
        else
        {
            JsonObject t = App.Config.GetJson("thing", tid);
            int drop2 = t["drop"].AsInt();
            if (drop2 != 100)
            {
                ok = Common.RandomCheck(drop2, 100);
            }
        }

        return ok;
    }

    /// <summary>和任命的干架 </summary>
    public int FightAppointed(RoleAppoint a)
    {
        // Marks both the enemy and the appointment as fought before fighting. Permanent
        // appointments are removed first.
        a.role.Fighted = true;
        a.fighted = true;
        lastFighter = a.role;
        if (a.round == int.MaxValue)
        {
            //移除永久任命
            Disappoint(a.tid, a.round);
        }

        return Fight(a.role);
    }

    /// <summary> 干架 </summary>
    public int Fight(Role role)
    {
        EventLog.Begin();
        App.Sound.PlayEffect(5);
        // Only strictly greater Power wins, so a tie loses. On a win, each of the enemy's
        // non-RoleState things that passes CheckDrop is added here by tid and count, the enemy
        // keeps its own things, and 0 is returned.
        if (Power > role.Power)
        {
            List<Thing> all = role.GetThings(Thing.ThingType.None);
            string desc = string.Empty;
            List<Thing> getThings = new List<Thing>();
            for (int k = 0; k < all.Count; k++)
            {
                Thing a = all[k];
                if (a.type == Thing.ThingType.RoleState)
                {
                    continue;
                }

                if (role.CheckDrop(a.tid))
                {
                    getThings.Add(a);
                    if (desc.Length == 0)
                    {
                        desc = a.Name + "*" + a.count;
                    }
                    else
                    {
                        desc += "," + a.Name + "*" + a.count;
                    }
                }
            }

            if (desc.Length == 0)
            {
                desc = G.S(2066);
            }

            //造成血量的伤害
            int v = CheckHurt(role);
            string m = G.F(2006, role.Name, desc, v >= 0 ? "+" + v : v.ToString());

            EventLog.Good(m, G.S(2007));
            Common.EmitEvent("role_fight", this, role, 0);
            for (int i = 0; i < getThings.Count; i++)
            {
                AddThing(getThings[i].tid, getThings[i].count);
            }
            EventLog.End();
            GameSmall.AddStat("win");
            return 0;
        }
        else
        {
            //扣除战力
            int n = role.Power * UnityEngine.Random.Range(1, 10) / 100;
            AddPower(-n);
            //造成血量的伤害
            int v = CheckHurt(role, false);
            string m = G.F(2008, role.Name, n, v >= 0 ? "+" + v : v.ToString());
            EventLog.Bad(m, G.S(2007));
            Common.EmitEvent("role_fight", this, role, 1);
            EventLog.End();
            GameSmall.AddStat("lose");

            return 1;
        }
    }

    public int Fight(string id)
    {
        Role r = RoleSystem.active.GetRole(id);
        return Fight(r);
    }

    private int CheckHurt(Role enemy, bool win = true)
    {
        //战力差
        int diff = (enemy.Power - Power) * 100 / enemy.Power;

        //this 为角色 
        //enemy 为敌方

        //预计的有效伤害
        int prez = 0;

        //实际的有效伤害
        float re = 0;

        // At least double the enemy's power: a 1 percent chance of 1 percent damage.
        if (diff <= -100)
        {
            prez = 1;
            re = 0.01f;
        }
        else if (diff < 0)
        /// 100---0
        {
            // Weaker enemy. For example, diff -60 gives real 40, a chance of 80 and re 0.10, since
            // real / 4 uses integer division.
            int real = 100 + diff;

            prez = real * 2;
            re = real / 4 / 100.0f;//表示失败后扣除血量比例
        }
        else if (diff < 100)
        // 0 --- 100
        {
            // Stronger enemy. For example, diff 33 gives a chance of 66 and re 16 / 100 = 0.16.
            prez = diff * 2;

            re = diff / 2 / 100.0f; //表示失败后扣除血量比例
        }
        else
        {
            prez = diff;

            // diff 100 or more gives a chance of diff percent and a ratio of diff / 100.
            re = prez / 100.0f;
        }

        int result = 0;

        if (Common.RandomCheck(prez, 100))
        {
            // Damage is 100 × re scaled by 90 to 109 percent. For example, re 0.16 with a roll of
            // 0 gives 16.
            result = (int)(100 * re * (100 + UnityEngine.Random.Range(-10, 10)) / 100);
        }



        // The Health setter may end the game. The return value is the negated damage, 0 or less.
        Health -= result;
        result = -result;

        return result;
    }

    /// <summary>角色回合更新 </summary>
    public void UpdateRound()
    {
        //第一次战力下去
        if (initPower == -1)
        {
            initPower = Power;
        }


        // Targets initPower plus a roll of -40 to 19 percent of it. AddPower moves the difference
        // into powerChange, so the next rebuild yields rpp if things are unchanged. For example,
        // initPower 200 with a roll of -10 gives rpp 180.
        int rpp = UnityEngine.Random.Range(-40, 20) * initPower / 100;
        rpp = rpp + initPower;//当前战力 自动增长

        AddPower(rpp - Power);

    }

    /// <summary>物品回合更新 </summary>
    public void UpdateThingRound()
    {
        // Iterates over a snapshot so that changes to things during the loop do not break
        // enumeration.
        List<Thing> _thing = new List<Thing>(things.Values);

        foreach (var t in _thing)
        {
            t.UpdateRound();
        }
    }

    #endregion

    public override void Init()
    {
        base.Init();

        // tid "-1" goes through SetupRandom, which also calls Setup.
        if (tid != "-1")
        {
            Setup();
        }
        else
        {
            SetupRandom();
        }
    }

    /// <summary>
    /// Starts true, so the first Power read builds the value.
    /// </summary>
    bool powerDirty = true;
}
