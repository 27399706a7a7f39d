/*
 * Base script for game subsystems. Init binds g to the active GameBase as a GameSmall unless g is
 * already set, and player reads through g, so it needs Init to have run. The lifecycle and save
 * hooks do nothing here.
 */
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using Framework;
using UnityEngine;

public class GameSystem : BaseScript
{
	[HideInInspector]
	public GameSmall g;

	public Role player
	{
		get
		{
			return g.player;
		}
	}

    protected override void Init()
    {
        base.Init();
        if (!g)
        {
            g = GameBase.active as GameSmall;
        }
    }

    public virtual void _Start()
	{
	}

	public virtual void _Stop()
	{

	}

	public virtual void _Update()
	{

	}

	public virtual void _UpdateRound()
	{

	}

    public virtual string Serialize(JsonObject d = null)
    {
        return string.Empty;
    }

    public virtual void Deserialize(string s, JsonObject d = null)
    {
    }
}
