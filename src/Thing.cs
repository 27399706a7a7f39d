/*
 * Models inventory things and the relations between roles, all persisted to JSON.
 * ThingFactory.Create reads a thing's config row, maps its numeric type to a subclass, assigns an
 * id and hands over any parameters staged by SetParam. Skill, Equipment and RoleState add their
 * own power on top of the config row's power, and they call role.AddPower after changing it.
 * Serialize and Deserialize chain through base classes into one shared JsonObject. RelationSystem
 * keeps per-role feel tables, shifts them after fights and rolls bad events from them each round.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Framework;

public class Thing : BaseObject
{
	/// <summary>
	/// Bit flags let callers ask for several kinds at once; ThingFactory maps config type n to 1
	/// &lt;&lt; (n-1), so config type 5 is Special.
	/// </summary>
	[System.Flags]
	public enum ThingType
	{
		None = 0,
		Skill = 1<<0,
		Equipment = 1<<1,
		Item = 1<<2,
		Pet = 1<<3,
		Special = 1<<4,
		RoleState = 1<<5,
		All = Skill | Equipment | Item | Pet | Special | RoleState,
		AllExceptSkill = All ^ Skill,
	};

	public string id;
	public ThingType type;
	/// <summary>
	/// Holds count only in encoded form; it starts at the same Common.XOR(1) the setter would store
	/// for count = 1, so touch it only through count.
	/// </summary>
	private int _count = Common.XOR(1);
	private Role _role;

	/// <summary>
	/// Per-instance strings copied from ThingFactory's staged parameters, distinct from the config
	/// columns of the same name read through Data; empty values are not serialized.
	/// </summary>
	public string param1 = string.Empty;
	public string param2 = string.Empty;

	/// <summary>
	/// Reads the config row for tid without creating a Thing, using the same rule as the Unique
	/// property.
	/// </summary>
	public static bool IsUnique( string tid )
	{
		var data = App.Config.GetJson("thing", tid);
		return data["unique"].AsInt() == 1;
	}

	/// <summary>
	/// Config type 5 is the one ThingFactory turns into ThingType.Special (1 &lt;&lt; 4).
	/// </summary>
	public static bool IsSpecial( string tid )
	{
		var data = App.Config.GetJson("thing", tid);
		return data["type"].AsInt() == 5;
	}

	public int count
	{
		get { return Common.XOR(_count); }
		set { _count = Common.XOR(value); }
	}

	public Role role
	{
		get { return _role; }
		// Assigning runs OnRoleSet every time, even for the same role; RoleState uses this to
		// apply its first round.
		set
		{
			_role = value;
			OnRoleSet();
		}
	}

	/// <summary>
	/// Config price times moneyRatio, truncated, so a price of 15 gives 30.
	/// </summary>
	public int Price { get { return (int)(Data["price"].AsInt() * moneyRatio); } }
	public int SubType { get { return Data["param0"].AsInt(); } }
	public virtual string Icon { get { return Data["icon"].AsString(); } }
	protected override string Table { get { return "thing"; } }
	public bool Unique { get { return Data["unique"].AsInt() == 1; } }
	public int UseType { get { return Data["use"].AsInt(); } }
	/// <summary>
	/// Any positive use value counts as usable, while UseType keeps the raw number.
	/// </summary>
	public bool CanUse { get { return Data["use"].AsInt() > 0; } }
	public bool AutoUse { get { return Data["auto_use"].AsInt() == 1; } }

	public virtual void Use( Role role = null )
	{
	}

	/// <summary>
	/// Base power is the config power column; subclasses add their own share on top.
	/// </summary>
	public virtual int UpdatePower()
	{
		return Data["power"].AsInt();
	}

	protected virtual void OnRoleSet()
	{
	}

	public virtual void UpdateRound()
	{
	}

	public const string moneyId = "5001";
	public const float moneyRatio = 2.0f;

	/// <summary>
	/// With no target object it builds one and returns its JSON text; given one, it only fills it
	/// and returns an empty string. Subclasses pass their object down so every level writes into
	/// the same JsonObject.
	/// </summary>
	public override string Serialize( JsonObject d = null )
	{
		var serialized = false;
		if ( d == null )
		{
			d = new JsonObject();
			serialized = true;
		}

		base.Serialize( d );
		d["id"] = id;
		d["type"] = (int)type;
		// Written through the property, so the saved value is the plain count, not the encoded
		// field.
		d["count"] = count;
		if ( param1 != string.Empty )
			d["param1"] = param1;
		if ( param2 != string.Empty )
			d["param2"] = param2;

		if ( serialized )
			return d.ToString();
		return string.Empty;
	}

	/// <summary>
	/// Reads its own keys before base.Deserialize; param1 and param2 keep their current values when
	/// absent.
	/// </summary>
	public override void Deserialize( string s, JsonObject d = null )
	{
		if ( d == null )
			d = JSON.DeserializeObject<JsonObject>(s);

		id = d["id"].AsString();
		type = (ThingType)d["type"].AsInt();
		// Goes through the setter so the field is re-encoded.
		count = d["count"].AsInt();
		if ( d.ContainsKey("param1") )
			param1 = d["param1"].AsString();
		if ( d.ContainsKey("param2") )
			param2 = d["param2"].AsString();

		base.Deserialize( s, d );
	}
};

public class Skill : Thing
{
	/// <summary>
	/// Loaded raw by Deserialize, so a saved level above MaxLevel stays until Level is set again.
	/// </summary>
	private int level = 0;

	public int Level
	{
		get { return level; }
		// Clamps only at the top (negatives pass through), then calls role.AddPower, so role must
		// already be set.
		set
		{
			var max = MaxLevel;
			level = value;
			if ( level > max )
				level = max;
			role.AddPower();
		}
	}

	/// <summary>
	/// Config param2 is the cap; param1 is the cost base and param0 the per-level power factor.
	/// </summary>
	public int MaxLevel { get { return Data["param2"].AsInt(); } }

	/// <summary>
	/// Cost is param1 × (2·level + 1) × 2; with param1 10 at level 2 that is 10 × 5 × 2 = 100.
	/// </summary>
	public int NeedMoney { get { return (int)(Data["param1"].AsInt() * (level*2 + 1) * moneyRatio); } }

	/// <summary>
	/// Power for a given level, defaulting to MaxLevel: config power plus param0 × level². Power
	/// 10, param0 3 and level 2 give 10 + 12 = 22.
	/// </summary>
	public int CalcPower( int level = -1)
	{
		if ( level == -1 )
			level = MaxLevel;
		int power = base.UpdatePower();
		power += Data["param0"].AsInt() * level * level;
		return power;
	}

	/// <summary>
	/// Adds the config power once more on top of CalcPower, so the example above yields 22 + 10 =
	/// 32.
	/// </summary>
	public override int UpdatePower()
	{
		return CalcPower(level) + base.UpdatePower();
	}

	public override string Serialize( JsonObject d = null )
	{
		var serialized = false;
		if ( d == null )
		{
			d = new JsonObject();
			serialized = true;
		}

		base.Serialize( d );
		d["level"] = level;

		if ( serialized )
			return d.ToString();
		return string.Empty;
	}

	public override void Deserialize( string s, JsonObject d = null )
	{
		if ( d == null )
			d = JSON.DeserializeObject<JsonObject>(s);

		// Assigns the field, not Level, so loading neither clamps nor touches role.
		level = d["level"].AsInt();

		base.Deserialize( s, d );
	}
};

public class Equipment : Thing
{
	/// <summary>
	/// 1 means equipped and any other value unequipped; saved as is.
	/// </summary>
	private int state = 0;

	public bool IsOn
	{
		get { return state == 1; }
		set { state = value ? 1 : 0; }
	}

	/// <summary>
	/// Config param1 is the bonus while equipped; SubType (param0) groups pieces so that only one
	/// per group stays on.
	/// </summary>
	public int Power
	{
		get { return Data["param1"].AsInt(); }
	}

	/// <summary>
	/// Does nothing when the state already matches. Turning on first switches off the role's other
	/// equipped pieces with the same SubType; each change raises an "equip" event, and power is
	/// refreshed once at the end.
	/// </summary>
	public void Equip( bool on )
	{
		if ( IsOn != on )
		{
			if ( on )
				ChangeEquip();
			IsOn = on;
			Common.EmitEvent("equip", this);
			role.AddPower();
		}
	}

	public override int UpdatePower()
	{
		return base.UpdatePower() + (IsOn ? Power : 0);
	}

	private Equipment ChangeEquip()
	{
		// Casts every entry to Equipment, so GetThings(Equipment) must return only Equipment. This
		// piece is still off here, so it never matches itself.
		var list = role.GetThings(ThingType.Equipment);
		Equipment equip = null;
		foreach ( var it in list )
		{
			var e = (Equipment)it;
			if ( e.SubType == SubType && e.IsOn )
			{
				equip = e;
				e.IsOn = false;
				Common.EmitEvent("equip", equip);
			}
		}
		// Returns the last piece switched off, or null if none was on.
		return equip;
	}

	public override string Serialize( JsonObject d = null )
	{
		var serialized = false;
		if ( d == null )
		{
			d = new JsonObject();
			serialized = true;
		}

		base.Serialize( d );
		d["state"] = state;

		if ( serialized )
			return d.ToString();
		return string.Empty;
	}

	public override void Deserialize( string s, JsonObject d = null )
	{
		if ( d == null )
			d = JSON.DeserializeObject<JsonObject>(s);

		state = d["state"].AsInt();

		base.Deserialize( s, d );
	}
};

/// <summary>
/// Feels are stored as relations[holder].feels[other], the holder's feel toward another role.
/// Fights with the player shift these values, and each round CheckFeel may turn low feels into bad
/// events.
/// </summary>
public class RelationSystem : GameSystem
{
	/// <summary>
	/// Points at the most recently initialised instance.
	/// </summary>
	public static RelationSystem active;

	private Dictionary<string, RoleRelation> relations = new Dictionary<string, RoleRelation>();

	/// <summary>
	/// Returns null for an unknown role unless create is set, in which case an empty relation is
	/// stored and returned.
	/// </summary>
	public RoleRelation GetRelation( string roleId, bool create = false )
	{
		if ( relations.ContainsKey(roleId) )
			return relations[roleId];
		if ( create )
		{
			var relation = new RoleRelation();
			relation.role = roleId;
			relations[roleId] = relation;
			return relation;
		}
		return null;
	}

	/// <summary>
	/// Collects, across all holders, each holder's feel toward myRole; holders without one are
	/// skipped.
	/// </summary>
	public List<RoleFeel> GetFeels( string myRole )
	{
		var list = new List<RoleFeel>();
		foreach ( var it in relations )
		{
			var feel = it.Value.GetFeel(myRole);
			if ( feel != null)
				list.Add(feel);
		}
		return list;
	}

	protected override void Init()
	{
		base.Init();
		active = this;
		// Paired with OffEvent in Remove so the handler does not outlive the system.
		Common.OnEvent("role_fight", OnRoleFight);
	}

	protected override void Remove()
	{
		base.Remove();
		Common.OffEvent("role_fight", OnRoleFight);
	}

	public override void _Stop()
	{
		base._Stop();
		relations.Clear();
	}

	public override void _UpdateRound()
	{
		base._UpdateRound();
		CheckFeel();
	}

	/// <summary>
	/// Builds debug text: each holder's name, then one rich-text line per feel with the other
	/// role's name and value.
	/// </summary>
	public string Dump()
	{

		string s = string.Empty;
		foreach (var kv in relations) {
			var rj = App.Config.GetJson ("role", kv.Key);
			s += rj.Name () + "\n";
			foreach (var rf in kv.Value.feels) {
				rj = App.Config.GetJson ("role", rf.Key);
				s += G.F ("--<color=green>{0}</color>=<color=red>{1}</color>\n", rj.Name (), rf.Value.feel);
			}
		}
		return s;

	}


	/// <summary>
	/// args are (role, target, result), where result 0 means the role won; only fights whose first
	/// role is the player count. A win lowers the target's feel toward the player by 200, and a
	/// loss raises it by 50.
	/// </summary>
	private void OnRoleFight( object[] args )
	{
		var role = (Role)args[0];
		if ( role == player ) 
		{
			var target = (Role)args[1];
			var win = (int)args[2] == 0;

			var change = win ? -200 : 50;
			var relation = GetRelation(target.tid, true);
			var feel = relation.GetFeel(player.tid, true);
			feel.Feel += change;

			//其他相同场景人员对于玩家的感情也受到影响
			var roles = RoleSystem.GetPlaceRoles(target.Data["place"].AsString(), false);
			// Sorts strongest first, so roles after the target in the list are weaker than it.
			roles.Sort((fa, fb) => {
				return fb["power"].AsInt() - fa["power"].AsInt();
			});
			// If the target is not in the list, this is -1 and every role is treated as ranked
			// below it, starting at distance 1.
			var myIdx = roles.FindIndex(o=>{
				return o["id"].AsString() == target.tid;
			});

			for ( var i = myIdx + 1; i < roles.Count; i++ )
			{
				var o = roles[i];
				var id = o["id"].AsString();
				if ( id == target.tid )
					continue;

				// The share falls with rank distance d: 0.7 - 0.2d clamped to [0, 0.5] gives 0.5,
				// about 0.3 and about 0.1, then 0 from d = 4. On a win the next role down loses
				// about 100; the int cast truncates toward zero.
				var f = 0.7f - Mathf.Abs(i-myIdx) * 0.2f;
				f = Mathf.Clamp(f, 0.0f, 0.5f);
				var change2 = (int)(change * f);
				relation = GetRelation(id, true);
				feel = relation.GetFeel(player.tid, true);
				feel.Feel += change2;
			}
		}
	}

	/// <summary>
	/// Weights for RandomWeight: index 0 (health loss) against index 1 (money loss), 70 to 30.
	/// </summary>
	private static int[] lossWeights = new int[]{ 70, 30};
	/// <summary>
	/// Each round, looks at every holder's feel keyed "-2" and fires at most three bad events in
	/// total across all holders.
	/// </summary>
	private void CheckFeel()
	{
		var maxBadEvents = 3;
		foreach ( var it in relations )
		{
			var feel = it.Value.GetFeel( "-2" );
			if ( feel == null )
				continue;
			var r = feel.parent.role;
			if ( maxBadEvents > 0 )
			{
				var end = false;
				// Integer division: chance is 0 until feel reaches -1000, 1 from -1000 to -1499, 2
				// from -1500, and so on.
				if ( feel.feel < -500 )
				{
					var chance = (-(feel.feel+500) / 500);
					if ( Common.RandomCheck(chance) )
					{
						var rj = App.Config.GetJson("role", r);
						// Holder's power over the player's, clamped to [0, 5]. Days then run from
						// 3 to 15; a ratio of 2.5 gives 3 + 6 = 9.
						var pratio = (float)rj["power"].AsInt() / player.Power;
						if ( pratio > 5.0f )
							pratio = 5.0f;
						else if ( pratio < 0.0f )
							pratio = 0.0f;

						int days = 3+(int)(12.0f * pratio/5.0f);
						var deadline = g.round + days;
						// An empty error string means the appointment was made; only then is feel
						// reset to 0 and the event counted.
						var err = player.Appoint(r, deadline);
						if ( err.Length == 0 )
						{
							//reset feel
							var a = player.GetAppoint(r, deadline);
							var text = G.F(2077, a.role.Name, days);
							feel.Feel = 0;
							EventLog.Bad(text, G.S(2076));
							end = true;
							maxBadEvents--;
						} 
					}
				}
				// Reached when feel is at or above -500 or when the first roll or appointment did
				// not happen, so one holder can still fire this milder event.
				if (!end) {
					if ( feel.feel < -200 )
					{
						// Also integer division: 0 until feel reaches -800, then 1 more per
						// further 600 points.
						var chance = (-(feel.feel+200) / 600);
						if ( Common.RandomCheck(chance) )
						{
							var rj = App.Config.GetJson("role", r);
							var pratio = (float)rj["power"].AsInt() / player.Power;
							if ( pratio > 5.0f )
								pratio = 5.0f;
							else if ( pratio < 0.0f )
								pratio = 0.0f;

							var typeIndex = Common.RandomWeight(lossWeights);
							if ( typeIndex == 0 )
							{
								// Health loss runs from 5 to 20, scaled by the clamped ratio; 2.5
								// gives 5 + 7.5, truncated to 12.
								var hr = (int)(5+15.0f * pratio/5.0f);
								player.AddProp("health", -hr);
								var ev = G.F(2078, rj.Name(), hr);
								EventLog.Bad(ev, G.S(2076));
							} 
							else
							{
								// Takes a tenth of the player's money times the power ratio, so up
								// to half at ratio 5.
								var m = (int)(player.Money / 10 *pratio);
								player.Money -= m;
								var ev = G.F(2080, rj.Name(), m);
								EventLog.Bad(ev, G.S(2076));
							}
							maxBadEvents--;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes relations as an object keyed by holder role id; the key carries the id, so
	/// RoleRelation does not save its own role field.
	/// </summary>
	public override string Serialize( JsonObject d = null )
	{
		var serialized = false;
		if ( d == null )
		{
			d = new JsonObject();
			serialized = true;
		}

		base.Serialize( d );
		var dr = new JsonObject();
		d["relations"] = dr;
		foreach ( var it in relations )
		{
			var dRelation = new JsonObject();
			it.Value.Serialize(dRelation);
			dr[it.Key] = dRelation;
		}

		if ( serialized )
			return d.ToString();
		return string.Empty;
	}

	/// <summary>
	/// Adds or replaces entries without clearing first, so holders not in the save remain; role is
	/// restored from the key.
	/// </summary>
	public override void Deserialize( string s, JsonObject d = null )
	{
		if ( d == null )
			d = JSON.DeserializeObject<JsonObject>(s);

		var dr = (JsonObject)d["relations"];
		foreach ( var it in dr )
		{
			var dRelation = (JsonObject)it.Value;
			var relation = new RoleRelation();
			relation.Deserialize(string.Empty, dRelation);
			relation.role = it.Key;
			relations[it.Key] = relation;
		}

		base.Deserialize( s, d );
	}
};

/// <summary>
/// One holder's feels toward other roles, keyed by the other role's id; each RoleFeel points back
/// here through parent.
/// </summary>
public class RoleRelation
{
	public string role;
	public Dictionary<string, RoleFeel> feels = new Dictionary<string, RoleFeel>();
	public RoleFeel GetFeel( string rid, bool create = false )
	{
		if ( feels.ContainsKey(rid) )
			return feels[rid];
		if ( create )
		{
			var feel = new RoleFeel();
			feel.role = rid;
			feel.parent = this;
			feels[rid] = feel;
			return feel;
		}
		return null;
	}

	/// <summary>
	/// Creates the entry when missing, then assigns.
	/// </summary>
	public RoleFeel SetFeel( string rid, int feel )
	{
		var rf = GetFeel(rid, true);
		rf.Feel = feel;
		return rf;
	}

	/// <summary>
	/// Goes through Relation, so "sys_relation" fires only when the value actually changes.
	/// </summary>
	public RoleFeel SetFeel( string rid, RoleFeel.SpeicialRelationType relation )
	{
		var rf = GetFeel(rid, true);
		rf.Relation = relation;
		return rf;
	}

	/// <summary>
	/// Keeps feels that share any bit with relation, then, only if a bound was given, those with
	/// feel in the inclusive range; passing None matches nothing.
	/// </summary>
	public List<string> GetRoles( RoleFeel.SpeicialRelationType relation, int feelMin = int.MinValue, int feelMax = int.MaxValue )
	{
		var list = feels.Where(o=>{
			return (o.Value.relation & relation) != 0;
		});
		if ( feelMin != int.MinValue || feelMax != int.MaxValue )
		{
			list = list.Where(o=>{
				return o.Value.feel >= feelMin && o.Value.feel <= feelMax;
			});
		}
		return list.Select(o=>{
			return o.Key;
		}).ToList();
	}

	/// <summary>
	/// True when any feel has a relation other than None.
	/// </summary>
	public bool HasRelationRoles()
	{
		return feels.Values.ToList().FindIndex(o=>{
			return o.Relation != RoleFeel.SpeicialRelationType.None;
		}) != -1;
	}

	public string Serialize( JsonObject d = null )
	{
		var serialized = false;
		if ( d == null )
		{
			d = new JsonObject();
			serialized = true;
		}

		var df = new JsonObject();
		d["feels"] = df;
		foreach ( var it in feels )
		{
			var f = new JsonObject();
			var feel = it.Value;
			f["relation"] = (int)feel.relation;
			f["feel"] = feel.feel;
			df[it.Key] = f;
		}
		if ( serialized )
			return d.ToString();
		return string.Empty;
	}

	/// <summary>
	/// Sets fields directly, so no "sys_relation" event fires while loading; existing entries with
	/// the same key are replaced.
	/// </summary>
	public void Deserialize( string s, JsonObject d = null )
	{
		if ( d == null )
			d = JSON.DeserializeObject<JsonObject>(s);

		var df = (JsonObject)d["feels"];
		foreach ( var it in df )
		{
			var f = (JsonObject)it.Value;
			var feel = new RoleFeel();
			feel.relation = (RoleFeel.SpeicialRelationType)f["relation"].AsInt();
			feel.feel = f["feel"].AsInt();
			feel.role = it.Key;
			feel.parent = this;
			feels[it.Key] = feel;
		}
	}
};

public class RoleFeel
{
	/// <summary>
	/// Hatred shares bit 1 with Min, and Max equals Relative; these two bound the loop in
	/// RoleTools.Split. All covers ten bits, more than are named.
	/// </summary>
	[System.Flags]
	public enum SpeicialRelationType
	{
		None = 0,
		Min = 1<<0,
		Hatred = Min,
		Master = 1 << 1,
		Lover = 1 << 2,
		Relative = 1 << 3,
		Max = Relative,
		All = (1 << 10) - 1
	}

	/// <summary>
	/// Order matters: GoodIndex and GoodBuffer turn a position here into 6101, 6102 or 6103.
	/// </summary>
	public static SpeicialRelationType[] GOOD_RELATION_TYPES = new SpeicialRelationType[]{
		SpeicialRelationType.Master,
		SpeicialRelationType.Lover,
		SpeicialRelationType.Relative,
	};

	public RoleRelation parent;
	public string role;
	public SpeicialRelationType relation;
	public int feel;
	/// <summary>
	/// A plain setter with no event, unlike Relation.
	/// </summary>
	public int Feel
	{
		get { return feel; }
		set {
			feel = value;
		}
	}

	public SpeicialRelationType Relation
	{
		get { return relation; }
		set {
			if ( relation != value )
			{
				relation = value;
				Common.EmitEvent("sys_relation", parent);
			}
		}
	}
};

public static class RoleTools
{
	/// <summary>
	/// Joins one name per set bit in the order Hatred, Master, Lover, Relative, separated by
	/// commas, and falls back to G.S(3011) when none of these bits is set; Master|Lover gives
	/// G.S(3004) + "," + G.S(3005).
	/// </summary>
	public static string SpeicialRelationTypeString( this RoleFeel.SpeicialRelationType t )
	{
		string s = string.Empty;
		if ( (t & RoleFeel.SpeicialRelationType.Min) != 0 )
		{
			s = G.S(3003);
		}
		if ( (t & RoleFeel.SpeicialRelationType.Master) != 0 )
		{
			if ( s.Length == 0 )
				s = G.S(3004);
			else
				s += "," + G.S(3004);
		}
		if ( (t & RoleFeel.SpeicialRelationType.Lover) != 0 )
		{
			if ( s.Length == 0 )
				s = G.S(3005);
			else
				s += "," + G.S(3005);

		}
		if ( (t & RoleFeel.SpeicialRelationType.Relative) != 0 )
		{
			if ( s.Length == 0 )
				s = G.S(3006);
			else
				s += "," + G.S(3006);
		}
		if ( s.Length == 0 )
			s = G.S(3011);
		return s;
	}

	/// <summary>
	/// Matches exactly, so a combined value such as Master|Lover returns -1.
	/// </summary>
	public static int GoodIndex(this RoleFeel.SpeicialRelationType t)
	{
		for ( var i = 0; i < RoleFeel.GOOD_RELATION_TYPES.Length; i++ )
		{
			if ( RoleFeel.GOOD_RELATION_TYPES[i] == t )
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Master, Lover and Relative give "6101", "6102" and "6103"; anything else gives an empty
	/// string.
	/// </summary>
	public static string GoodBuffer(this RoleFeel.SpeicialRelationType t)
	{
		var idx = t.GoodIndex();
		if ( idx != -1 )
			return (6101 + idx).ToString();
		return string.Empty;
	}

	public static bool IsGood( this RoleFeel.SpeicialRelationType t )
	{
		return (t & RoleFeel.SpeicialRelationType.Master) != 0 ||
			(t & RoleFeel.SpeicialRelationType.Lover) != 0 ||
			(t & RoleFeel.SpeicialRelationType.Relative) != 0;
	}

	public static bool IsBad( this RoleFeel.SpeicialRelationType t )
	{
		return (t & RoleFeel.SpeicialRelationType.Min) != 0;
	}

	/// <summary>
	/// Walks 1, 2, 4 and 8 up to Max and returns each set bit; bits above Relative are dropped.
	/// </summary>
	public static List<RoleFeel.SpeicialRelationType> Split( this RoleFeel.SpeicialRelationType t )
	{
		var list = new List<RoleFeel.SpeicialRelationType>();
		for ( var i = RoleFeel.SpeicialRelationType.Min; i <= RoleFeel.SpeicialRelationType.Max; i = (RoleFeel.SpeicialRelationType)((int)i * 2) )
		{
			if ( (t & i) != 0 )
				list.Add(i);
		}
		return list;
	}

	/// <summary>
	/// Compares single bits: start Master|Lover and end Lover|Relative give remove = [Master] and
	/// add = [Relative]. Both lists are replaced, not appended to.
	/// </summary>
	public static void DiffFrom( this RoleFeel.SpeicialRelationType end, RoleFeel.SpeicialRelationType start, ref List<RoleFeel.SpeicialRelationType> add, ref List<RoleFeel.SpeicialRelationType> remove )
	{
		var ts = start.Split();
		var te = end.Split();
		remove = ts.Except(te).ToList();
		add = te.Except(ts).ToList();
	}
};

/// <summary>
/// A RoleState's SubType; Power is the relation state that adds a share of a related role's power.
/// </summary>
public enum RoleStateSubType
{
	Power = 1,
};

/// <summary>
/// A timed state on a role: round counts applied rounds, and power holds a bonus added in
/// UpdatePower. The config columns Data["paramN"] differ from the instance strings param1/param2,
/// which here hold a role id and relation (SubType 1) or the applied prop change (SubType 2).
/// </summary>
public class RoleState : Thing
{
	private int round = 0;
	private int power = 0;
	/// <summary>
	/// Config param4; zero or less means the state never expires.
	/// </summary>
	public int Life { get { return Data["param4"].AsInt(); } }
	public bool IsPoison { get { return SubType == 0; } }

	/// <summary>
	/// For the Power subtype with a role id in param1, passes the base desc and that role's name to
	/// G.F.
	/// </summary>
	public override string Desc
	{
		get {
			var d = base.Desc;
			if ( SubType == (int)RoleStateSubType.Power && !string.IsNullOrEmpty(param1) )
			{
				var role = App.Config.GetJson("role", param1);
				d = G.F(d, role.Name());
			}
			return d;
		}
	}

	/// <summary>
	/// Shows the related role's icon instead of the configured one for the Power subtype.
	/// </summary>
	public override string Icon
	{
		get {
			var icon = base.Icon;
			if ( SubType == (int)RoleStateSubType.Power && !string.IsNullOrEmpty(param1) )
			{
				var role = App.Config.GetJson("role", param1);
				icon = role["icon"].AsString();
			}
			return icon;
		}
	}

	public override int UpdatePower()
	{
		var power = base.UpdatePower();
		return power + this.power;
	}

	/// <summary>
	/// Runs once per round and once at attach via OnRoleSet. SubTypes 0, 1 and 2 apply config
	/// param1..3 through ChangeProp on every call; the one-time effects below run only while round
	/// is 0.
	/// </summary>
	public override void UpdateRound()
	{
		switch ( SubType )
		{
		case 0:
			//每回合对状态拥有者的effect属性增减参数1,参数2,3属性
			ChangeProp(2082, 2084, 2083);
			break;
		case (int)RoleStateSubType.Power:
			ChangeProp(3012, 2084, 2083);

			// The bonus is rolled once: the relation in param2 sets a top share of 0.3, 0.4 or 0.5
			// (0 otherwise), and the share is picked between half and all of it. A related role
			// with power 1000 as Lover gives 200 to 400.
			if ( round == 0 && !string.IsNullOrEmpty(param1) )
			{
				var rj = App.Config.GetJson("role", param1);
				var rp = rj["power"].AsInt();
				var rel = (RoleFeel.SpeicialRelationType)param2.AsInt();
				float ratio = 0.0f;
				switch ( rel )
				{
				case RoleFeel.SpeicialRelationType.Master: ratio = 0.3f; break;
				case RoleFeel.SpeicialRelationType.Lover: ratio = 0.4f; break;
				case RoleFeel.SpeicialRelationType.Relative: ratio = 0.5f; break;
				}
				ratio = Random.Range(ratio / 2, ratio);
				this.power = (int)(rp * ratio);
				role.AddPower();
			}
			break;
		case 2:
			ChangeProp(3012, 2084, 2083);

			if ( round == 0 )
			{
				string prop = string.Empty;
				// Applies config param6 once and records the amount in param1 and the prop name in
				// param2, so expiry can undo it; both are saved with the thing.
				var power = ChangeOneProp(Data["param6"].AsString(), ref prop);
				param1 = power.AsString();
				param2 = prop;
				var ds = G.F(3021, Data.Name(), role.Data.Name(), Role.GetPropName(prop), power>=0 ? "+" + power.ToString() : power.ToString());
				// param5 0 marks this applying step as good; expiry below uses the opposite test.
				if ( Data["param5"].AsInt() == 0 )
					EventLog.Good(ds, G.S(2083));
				else
					EventLog.Bad(ds, G.S(2083));
			}
			break;
		}

		// Counted after the effects, so the first call leaves round at 1 and the one-time branches
		// never run again, even after reload.
		round++;
		// With Life 3 the state is removed on the third call, and removal happens before the
		// expiry effect.
		if ( Life > 0 && round >= Life )
		{
			role.RemoveThing(id);

			switch ( SubType )
			{
			case 0:
				// Sets health to exactly 0.
				role.Health -= role.Health;
				EventLog.Bad(G.F(2085, Data.Name(), round), G.S(2083));
				break;

			case 2:
				// Reverses the change stored at round 0: a stored +10 on a prop becomes -10 now.
				var p1 = -param1.AsInt();
				var p2 = param2;
				role.AddProp(p2, p1);
				var os = G.F(3022, Data.Name(), role.Data.Name(), Role.GetPropName(p2), p1>=0 ? "+" + p1.ToString() : p1.ToString());
				if ( Data["param5"].AsInt() != 0 )
					EventLog.Good(os, G.S(2083));
				else
					EventLog.Bad(os, G.S(2083));
				break;
			}
		}
	}

	/// <summary>
	/// p is "prop;amount" with an optional ";1" for a relative change and must have at least two
	/// parts. Empty or "0" applies nothing, returns 0 and leaves prop as it was; otherwise it
	/// returns what role.AddProp reports.
	/// </summary>
	private int ChangeOneProp( string p, ref string prop )
	{
		int ret = 0;
		if ( p.Length > 0 && p != "0" )
		{
			var p1s = p.Split(';');
			//第一个是属性，第二个数值，第三个百分比判断
			prop = p1s[0];
			var intensity = p1s[1].AsInt();
			var relative = p1s.Length > 2 && p1s[2].AsInt() == 1;
			ret = role.AddProp(prop, intensity, relative);
		}
		return ret;
	}

	/// <summary>
	/// Applies config param1..3 in turn and builds one log line: the first nonzero change is
	/// formatted with content1, and each later one drops the last character and appends a content2
	/// piece. The first change's sign, flipped when param5 is 1, picks good or bad; -5 then +3 logs
	/// bad, or good with param5 1.
	/// </summary>
	private void ChangeProp( int content1, int content2 = 2084, int title = 2083 )
	{
		string ds = string.Empty;
		int tp = int.MaxValue;
		for ( var i = 1; i <= 3; i++ )
		{
			var p = Data["param" + i].AsString();
			string prop = string.Empty;
			var power = ChangeOneProp(p, ref prop);

			if ( power != 0 )
			{
				if ( tp == int.MaxValue )
					tp = power;

				if ( ds.Length == 0 )
					ds = G.F(content1, Data.Name(), Role.GetPropName(prop), power>=0 ? "+" + power.ToString() : power.ToString());
				else
				{
					ds = ds.Substring(0, ds.Length-1);
					ds += G.F(content2, Role.GetPropName(prop), power>=0 ? "+" + power.ToString() : power.ToString());
				}
			}
		}
		if ( ds.Length > 0 )
		{
			if ( Data["param5"].AsInt() == 1 )
				tp *= -1;
			if ( tp >= 0 )
				EventLog.Good(ds, G.S(title));
			else
				EventLog.Bad(ds, G.S(title));
		}
	}

	/// <summary>
	/// Attaching a fresh state runs its first round at once; a loaded one with round above 0 does
	/// not repeat it.
	/// </summary>
	protected override void OnRoleSet()
	{
		if ( round == 0 )
			UpdateRound();
	}

	public override string Serialize( JsonObject d = null )
	{
		var serialized = false;
		if ( d == null )
		{
			d = new JsonObject();
			serialized = true;
		}

		base.Serialize( d );
		d["round"] = round;
		d["power"] = power;

		if ( serialized )
			return d.ToString();
		return string.Empty;
	}

	public override void Deserialize( string s, JsonObject d = null )
	{
		if ( d == null )
			d = JSON.DeserializeObject<JsonObject>(s);

		round = d["round"].AsInt();
		power = d["power"].AsInt();

		base.Deserialize( s, d );
	}

};

/// <summary>
/// Parameters staged with SetParam are consumed and cleared by the next Create, so stage them right
/// before the call they belong to.
/// </summary>
public class ThingFactory
{
	private static int uid;
	/// <summary>
	/// Decrements before use, so unique things get ids "-1", "-2" and so on.
	/// </summary>
	private static string Uid { get { return (--uid).ToString(); } }
	/// <summary>
	/// Expects strings; with a single argument, param2 keeps whatever is already staged.
	/// </summary>
	public static void SetParam( params object[] args )
	{
		param1 = (string)args[0];
		if ( args.Length >1 )
			param2 = (string)args[1];
	}

	public static void ClearParam()
	{
		param1 = string.Empty;
		param2 = string.Empty;
	}

	public static Thing Create( string tid )
	{
		var data = App.Config.GetJson("thing", tid);
		var unique = data["unique"].AsInt() == 1;
		Thing thing = null;
		// Shift binds looser than subtraction, so config type n becomes 1 << (n-1): type 1 is
		// Skill and type 3 is Item. Types without a case, Special included, fall to a plain Thing.
		var type = (Thing.ThingType)(1 << data["type"].AsInt()-1);
		switch ( type )
		{
		case Thing.ThingType.Skill: thing = new Skill(); break;
		case Thing.ThingType.Equipment: thing = new Equipment(); break;
		case Thing.ThingType.Item: thing = new Item(); break;
		case Thing.ThingType.Pet: thing = new Pet(); break;
		case Thing.ThingType.RoleState: thing = new RoleState(); break;
		default: thing = new Thing(); break;
		}
		if ( thing != null )
		{
			thing.tid = tid;
			thing.type = type;
			// Unique things get a fresh id each; the others use tid as id, so copies of the same
			// kind share one id.
			if ( unique )
				thing.id = Uid;
			else
				thing.id = tid;
			thing.param1 = param1;
			thing.param2 = param2;
			ClearParam();
			// Init runs after tid, type, id and params are set.
			thing.Init();
		}
		return thing;
	}

	private static string param1 = string.Empty, param2 = string.Empty;
};
