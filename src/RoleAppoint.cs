/*
 * Records a role appointed for a round, with a fought flag and the round of appointment, and
 * stores it as JSON with the role nested inside.
 */
using Framework;

public class RoleAppoint : BaseObject {
	public int round;
	public Role role;
	public bool fighted;

	public int appointRound = -1;
	public RoleAppoint() {

	}

	public RoleAppoint(string tid, int round, Role role = null, int appointRound = -1) {
		this.tid = tid;
		this.round = round;
		this.appointRound = appointRound;
		if (role == null) {
			this.role = RoleSystem.active.GetRole(tid);
		} else {
			this.role = role;
		}
	}

	/// <summary>
	/// Only the round value int.MaxValue costs the role's Power; any other round needs 0.
	/// </summary>
	public static int NeedPower(Role role, int round) {
		return round == int.MaxValue ? role.Power : 0;
	}

	#region 属性
	public bool Fighted {
		get {
			return fighted;
		}
	}

	public int Power {
		get {
			return NeedPower(role, round);
		}
	}

	#endregion

	#region IO

	/// <summary>
	/// Without a target object it returns the JSON string; given one, it fills that object and
	/// returns an empty string.
	/// </summary>
	public override string Serialize(JsonObject d = null) {
		bool root = false;
		if (d == null) {
			d = new JsonObject();
			root = true;
		}
		d["tid"] = tid;
		d["round"] = round;
		d["appointRound"] = appointRound;
		d["fighted"] = fighted ? 1 : 0;
		JsonObject od = new JsonObject();
		role.Serialize(od);
		d["role"] = od;
		if (root) {
			return d.ToString();
		}
		return string.Empty;
	}

	public override void Deserialize(string s, JsonObject d = null) {
		if (d == null) {
			d = JSON.DeserializeObject<JsonObject>(s);
		}
		tid = d["tid"].AsString();
		round = d["round"].AsInt();
		appointRound = d["appointRound"].AsInt();
		fighted = d["fighted"].AsInt() == 1;
		// The role is rebuilt from the nested object, not looked up in RoleSystem.
		role = new Role();
		role.Deserialize(s, (JsonObject)d["role"]);
	}

	#endregion

}
