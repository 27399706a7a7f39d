/*
 * Reads a row's name or desc field: an integer-looking value goes to G.S as an id, and any other
 * text is returned unchanged.
 */
using UnityEngine;

using Framework;

public static class BaseObjectUtil
{
	public static string Name( this JsonObject self )
	{
		int id = -1;
		var sid = self["name"].AsString();
		if ( int.TryParse(sid, out id) )
			return G.S(id);
		return sid;
	}

	public static string Desc( this JsonObject self )
	{
		int id = -1;
		var sid = self["desc"].AsString();
		if ( int.TryParse(sid, out id) )
			return G.S(id);
		return sid;
	}
};
