/*
 * The first instance to run Init becomes Instance, and the setter ignores later assignments while
 * one is held.
 */
using UnityEngine;
using Framework;

public class SingletonScript<T> : BaseScript where T : SingletonScript<T>
{
	protected static T _instance;

	public static T Instance
	{
		get
		{
			return _instance;
		}
		set
		{
			if(_instance == null)
				_instance = value;
		}
	}

	protected override void Init()
	{
		base.Init();

		Instance = (T)this;
	}
}
