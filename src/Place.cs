/*
 * A location that holds a list of roles. Init copies the config Name into name and asks
 * RoleSystem.active to fill roles. Saving and loading write each role as a nested object in a
 * "roles" array.
 */
using System.Collections.Generic;

public class Place : BaseObject
{
    /// <summary>角色 </summary>
    public List<Role> roles = new List<Role>();
    /// <summary>地点名称 </summary>
    public string name;

    public Place()
    {

    }

    public override string Serialize(Framework.JsonObject d = null)
    {
        bool root = false;

        if (d == null)
        {
            d = new Framework.JsonObject();
            root = true;
        }

        // Writes tid into the same object, so a single JSON object holds both tid and the roles
        // array.
        base.Serialize(d);

        //角色
        Framework.JsonArray rd = new Framework.JsonArray();
        d["roles"] = rd;
        foreach (var r in roles)
        {
            Framework.JsonObject o = new Framework.JsonObject();
            r.Serialize(o);
            rd.Add(o);
        }

        if (root)
        {
            return d.ToString();
        }

        return string.Empty;
    }

    public override void Deserialize(string s, Framework.JsonObject d = null)
    {
        if (d == null)
        {
            d = Framework.JSON.DeserializeObject<Framework.JsonObject>(s);
        }

        // The cast throws if "roles" is missing or is not an array. Loaded roles are appended to
        // whatever roles already holds.
        Framework.JsonArray rd = (Framework.JsonArray)d["roles"];
        foreach (object o in rd)
        {
            Framework.JsonObject ro = (Framework.JsonObject)o;
            Role r = new Role();
            r.Deserialize(string.Empty, ro);
            roles.Add(r);
        }

        // The base reads tid last, from the same object.
        base.Deserialize(s, d);
    }

    public override void Init()
    {
        base.Init();

        name = Name;
        RoleSystem.active.GetRoles(this, roles);
    }
}
