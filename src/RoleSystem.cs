/*
 * Supplies the roles met at each place, drawing on config role data and on generated roles
 * stronger than any configured one. Init builds name and icon pools and publishes the instance as
 * active. GetRoles first lets CheckPlayerPower generate roles once the player outgrows the
 * strongest known one. It then mixes place roles, picks from power bands around the player and the
 * place's appointed roles, and resolves them into cached Role objects. _Stop discards the
 * generated roles.
 */
using Framework;
using System.Collections.Generic;
using System.Linq;
using Framework.AlsaTia.Small;
using Framework.AlsaTia;

public class RoleSystem : GameSystem {

	public static RoleSystem active;

	#region ran

	private List<string> firstNames;
	private List<string> lastNames;
	private List<string> icons = new List<string>();

	public string RandomName {
		get {
			string firstName = firstNames[Common.RandomValue(firstNames.Count)];
			string lastName = lastNames[Common.RandomValue(lastNames.Count)];
			return firstName + lastName;
		}
	}

	/// <summary>
	/// Sex 0 picks icons below 100 and any other sex picks icons above 100, so an icon of exactly
	/// 100 is never picked.
	/// </summary>
	public string RandomIcon(int sex) {
		List<string> r = icons.FindAll((o) => {
			return sex == 0 ? o.AsInt() < 100 : o.AsInt() > 100;
		});
		return r[Common.RandomValue(r.Count)];
	}

	/// <summary>
	/// When first_name is empty, the first character of the name is the first name and the rest is
	/// the last name. The sets remove duplicate names, but icons are kept once per role, so
	/// repeated icons are picked more often.
	/// </summary>
	private void InitRandomName() {
		JsonObject d = App.Config.GetJson("role");
		HashSet<string> firstNames = new HashSet<string>();
		HashSet<string> lastNames = new HashSet<string>();
		foreach (var o in d) {
			var role = (JsonObject)o.Value;
			if (role["id"].AsInt() > 0) {
				string name = role.Name();
				string firstName = role["first_name"].AsString();
				if (firstName.Length > 0) {
					firstName = G.S(role["first_name"].AsString());
				}
				if(firstName.Length == 0) {
					firstName = name[0].ToString();
				}
				firstNames.Add(firstName);
				string lastName = name.Substring(firstName.Length);
				if (lastName.Length > 0) {
					lastNames.Add(lastName);
				}
				icons.Add(role["icon"].AsString());
			}
		}
		this.firstNames = new List<string>(firstNames);
		this.lastNames = new List<string>(lastNames);
	}

	#endregion

	#region 随机

	private const int randomRoleStartId = -1000;
	private const int randomRoleCount = 10;
	/// <summary>
	/// Parallel to counts: each band is a percent offset from the player's power, and counts gives
	/// how many roles to pick from it. Example: power 200 with band -50..-30 gives powers 100 to
	/// 140, with up to 2 picked.
	/// </summary>
	private static int[][] ranges = new int[][] {
		new int[]{-100, -50 },
		new int[]{ -50, -30 },
		new int[]{ -30, 0 },
		new int[]{ 0, 30 },
		new int[]{ 30, 100 },
		new int[]{ 100, 300 },
	};
	private static int[] counts = new int[] {
		2, 2, 2, 1, 1, 1
	};
	private static JsonObjectComparer compare = new JsonObjectComparer();

	private List<JsonObject> allRoleData;
	private List<JsonObject> randomRoleData;
	public List<JsonObject> RandomRoleData {
		get {
			if (randomRoleData == null) {
				randomRoleData = new List<JsonObject>();
			}
			return randomRoleData;
		}
	}

	/// <summary>
	/// Holds config roles with a positive id, sorted by rising power, so the last entry is the
	/// strongest, which CheckPlayerPower and _Stop read. Generated roles are appended with
	/// non-decreasing powers above the old maximum, which keeps this order.
	/// </summary>
	public List<JsonObject> AllRoleData {
		get {
			if (allRoleData == null) {
				allRoleData = new List<JsonObject>();
				var d = App.Config.GetJson("role");
				for (int i = 0; i < d.Count; i++) {
					var o = (JsonObject)d[i];
					if (o["id"].AsInt() > 0) {
						allRoleData.Add(o);
					}
				}
				allRoleData.Sort((JsonObject a, JsonObject b) => {
					return a["power"].AsInt() - b["power"].AsInt();
				});
			}
			return allRoleData;
		}
	}

	/// <summary>
	/// Matches config roles by place and, on request, adds roles the player has a Master relation
	/// with whose config place matches. The result is sorted strongest first.
	/// </summary>
	public static List<JsonObject> GetPlaceRoles(string tid, bool includePlayer = false) {
		List<JsonObject> rs = active.FindRoles((o) => {
			return o["place"].AsString() == tid;
		});
		if (includePlayer) {
			var game = (GameSmall)GameBase.active;
			var r = RelationSystem.active.GetRelation(game.player.tid);
			if (r != null) {
				var rols = r.GetRoles(RoleFeel.SpeicialRelationType.Master, int.MinValue);
				if (rols != null && rols.Count > 0) {
					foreach (var rol in rols) {
						var role = App.Config.GetJson("role", rol);
						if (role["place"].AsString() == tid) {
							rs.Add(role);
						}
					}
				}
			}
		}
		rs.Sort((JsonObject a, JsonObject b) => {
			return b["power"].AsInt() - a["power"].AsInt();
		});
		return rs;
	}

	public JsonObject RandomRole(int power) {
		var rd = RandomRoleData;
		JsonObject role = new JsonObject();
		// Generated ids count down from randomRoleStartId (-1000, -1001, and so on), which lets
		// GetRole tell them apart from config roles.
		role["id"] = randomRoleStartId - rd.Count;
		role["name"] = RandomName;
		string place = Common.RandomValue(9, 1).AsString();
		role["place"] = place;
		role["power"] = power;
		int sex = Common.RandomValue(2);
		role["sex"] = sex;
		role["icon"] = RandomIcon(sex);
		role["money"] = power / randomRoleCount;
		role["age"] = 1;
		role["life"] = 60;
		role["health"] = 100;
		// The thing is copied from one of the three strongest roles at the chosen place.
		var placeRoles = GetPlaceRoles(place);
		placeRoles = placeRoles.GetRange(0, 3);
		var placeRole = placeRoles[Common.RandomValue(placeRoles.Count)];
		var thing = placeRole["thing"];
		role["thing"] = thing;
		role["drop"] = string.Empty;
		AllRoleData.Add(role);
		rd.Add(role);
		return role;
	}

	#endregion

	#region prop

	private Dictionary<string, Role> roles = new Dictionary<string, Role>();

	/// <summary>
	/// Ids above randomRoleStartId are created from config; the rest are built from the generated
	/// data. Either way the result is cached by tid.
	/// </summary>
	public Role GetRole(string tid) {
		if (roles.ContainsKey(tid)) {
			return roles[tid];
		}
		Role role = null;
		if (tid.AsInt() > randomRoleStartId) {
			role = BaseObject.Create<Role>(tid);
		} else {
			role = new Role();
			role.tid = tid;
			role.Data = randomRoleData.Find((o) => {
				return o["id"].AsString() == tid;
			});
			role.Setup();
		}
		roles[tid] = role;
		return role;
	}

	public JsonObject GetRoleData(string tid) {
		JsonObject data = null;
		if (randomRoleData != null) {
			data = randomRoleData.Find((o) => {
				return o["id"].AsString() == tid;
			});
		}
		if (data == null) {
			data = App.Config.GetJson("role", tid);
		}
		return data;
	}

	/// <summary>
	/// 角色是否需要保存
	/// </summary>
	public bool RoleNeedSave(Role role) {
		var things = role.GetThings(Thing.ThingType.RoleState);
		return things != null && things.Count > 0;
	}

	#endregion

	#region 查询

	public List<JsonObject> FindRoles(System.Predicate<JsonObject> match) {
		return AllRoleData.FindAll(match);
	}

	private int monsterMaxPower = -1;

	public List<Role> GetRoles(Place place, List<Role> roles) {
		CheckPlayerPower();
		UpdateRoleRound();

		roles.Clear();
		var random = GetPlaceRoles(place.tid);

		int placeMaxCount = 7;
		if (random.Count > placeMaxCount) {
			random = random.GetRange(0, placeMaxCount);
		}

		var game = (GameSmall)GameBase.active;
		int power = game.player.power;
		for (int i = 0; i < ranges.Length; i++) {
			int[] range = ranges[i];
			int p_min = power * (100 + range[0]) / 100;
			int p_max = power * (100 + range[1]) / 100;
			var found = active.FindRoles((o) => {
				int p = o["power"].AsInt();
				return p >= p_min && p <= p_max;
			});
			int count = counts[i];
			// Sorting with a comparator that returns a random sign mixes the matches before the
			// first count are taken.
			if (found.Count > count) {
				found.Sort((JsonObject a, JsonObject b) => {
					return UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1;
				});
				found = found.GetRange(0, count);
			}
			random.AddRange(found);
		}

		// Each entry gives a tid, an optional percent chance (default 100) and an optional number
		// of tries (default 1). Every successful try adds that role.
		var rolesAppoint = place.Data["role"].AsString();
		Common.VisitField(rolesAppoint, (entry) => {
			string tid = entry[0];
			int tries = entry.Length > 2 ? entry[2].AsInt() : 1;
			for (int i = 0; i < tries; i++) {
				int chance = entry.Length > 1 ? entry[1].AsInt() : 100;
				if (Common.RandomCheck(chance, 100)) {
					var dr = App.Config.GetJson("role", tid);
					random.Add(dr);
				}
			}
		}, '-');

		// Duplicates from the overlapping sources are removed with the JSON comparer, then the
		// list is sorted strongest first.
		random = new List<JsonObject>(random.Distinct(compare));
		random.Sort((JsonObject a, JsonObject b) => {
			return b["power"].AsInt() - a["power"].AsInt();
		});
		for (int i = 0; i < random.Count; i++) {
			roles.Add(GetRole(random[i]["id"].AsString()));
		}
		return roles;
	}

	/// <summary>
	/// Example: with the maximum at 1000 and player power 1200, the new maximum is 1800 and
	/// addPower is 80, so ten roles are made at 1080, 1160, and so on up to 1800.
	/// </summary>
	public void CheckPlayerPower() {
		if (monsterMaxPower == -1) {
			monsterMaxPower = AllRoleData[AllRoleData.Count - 1]["power"].AsInt();
		}
		int p = player.Power;
		if (p > monsterMaxPower) {
			int power = (int)(p * 1.5f);
			int addPower = (power - monsterMaxPower) / randomRoleCount;
			for (int i = 0; i < randomRoleCount; i++) {
				int rp = monsterMaxPower + (i + 1) * addPower;
				RandomRole(rp);
			}
			monsterMaxPower = power;
		}
	}

	#endregion

	#region 更新

	private void UpdateRoleRound() {
		foreach (var o in roles) {
			o.Value.Fighted = false;
		}
	}

	protected override void Init() {
		base.Init();
		InitRandomName();
		active = this;
	}

	public override void _UpdateRound() {
		foreach (var o in roles) {
			o.Value.UpdateThingRound();
		}
	}

	/// <summary>
	/// Removing the generated roles leaves the strongest config role last again, which restores
	/// monsterMaxPower.
	/// </summary>
	public override void _Stop() {
		base._Stop();
		roles.Clear();
		if (randomRoleData != null) {
			for (int i = 0; i < randomRoleData.Count; i++) {
				var role = randomRoleData[i];
				allRoleData.Remove(role);
			}
			randomRoleData.Clear();
			monsterMaxPower = allRoleData[allRoleData.Count - 1]["power"].AsInt();
		}
	}

	#endregion

	#region IO

	/// <summary>
	/// Cached roles are stored only when RoleNeedSave holds. Generated role data is stored whole
	/// because GetRole rebuilds those roles from it.
	/// </summary>
	public override string Serialize(JsonObject d = null) {
		bool root = false;
		if (d == null) {
			d = new JsonObject();
			root = true;
		}

		base.Serialize(d);

		JsonObject od = new JsonObject();
		d["roles"] = od;
		foreach (var o in roles) {
			if (RoleNeedSave(o.Value)) {
				JsonObject ood = new JsonObject();
				o.Value.Serialize(ood);
				od[o.Key] = ood;
			}
		}

		JsonArray na = new JsonArray();
		d["rolesRandom"] = na;
		if (randomRoleData != null) {
			foreach (var o in randomRoleData) {
				na.Add(o);
			}
		}

		d["monsterMaxPower"] = monsterMaxPower;

		if (root) {
			return d.ToString();
		}
		return string.Empty;
	}

	/// <summary>
	/// Appending through the AllRoleData getter loads the config roles first. randomRoleData is
	/// replaced only when the saved list is not empty.
	/// </summary>
	public override void Deserialize(string s, JsonObject d = null) {
		if (d == null) {
			d = JSON.DeserializeObject<JsonObject>(s);
		}
		JsonObject od = (JsonObject)d["roles"];
		foreach (var o in od) {
			JsonObject ood = (JsonObject)o.Value;
			Role role = new Role();
			role.Deserialize(string.Empty, ood);
			roles[o.Key] = role;
		}

		JsonArray na = (JsonArray)d["rolesRandom"];
		if (na.Count > 0) {
			randomRoleData = new List<JsonObject>();
			foreach (JsonObject on in na) {
				randomRoleData.Add(on);
				AllRoleData.Add(on);
			}
		}

		monsterMaxPower = d["monsterMaxPower"].AsInt();
		base.Deserialize(s, d);
	}

	#endregion
}
