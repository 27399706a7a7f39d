/*
 * Base for config-backed game objects identified by tid. Create sets tid and then calls Init, and
 * Data lazily loads the object's config entry from App.Config, using the lowercased short type
 * name as the table. Serialize and Deserialize chain through subclasses, which share one
 * JsonObject. Only the root call, made without an object, returns JSON text; nested calls return
 * an empty string.
 */
using Framework;

public class BaseObject
{
    public string tid;

    protected JsonObject data;

    public BaseObject()
    {

    }

    protected virtual string Table
    {
        get
        {
            return GetType().ToShortString().ToLower();
        }
    }

    public virtual JsonObject Data
    {
        get
        {
            if (data == null)
            {
                // This is loaded only on the first read. Changing tid later does not reload it
                // unless data is reset through the setter.
                data = App.Config.GetJson(Table, tid);
            }

            return data;
        }
        set { data = value; }
    }

    public string Name
    {
        get { return Data.Name(); }
    }

    public virtual string Desc
    {
        get { return Data.Desc(); }
    }

    public static T Create<T>(string tid) where T : BaseObject, new()
    {
        T t = new T();
        t.tid = tid;
        // Init runs after tid is set, so overrides can read Data.
        t.Init();
        return t;
    }

    #region 数据保存

    public virtual string Serialize(JsonObject d = null)
    {
        bool root = false;

        if (d == null)
        {
            d = new JsonObject();
            root = true;
        }

        d["tid"] = tid;

        if (root)
        {
            return d.ToString();
        }

        return string.Empty;
    }

    public virtual void Deserialize(string s, JsonObject d = null)
    {
        if (d == null)
        {
            d = JSON.DeserializeObject<JsonObject>(s);
        }

        tid = d["tid"].AsString();
    }

    #endregion

    #region 初始化

    public virtual void Init()
    {

    }

    #endregion
}
