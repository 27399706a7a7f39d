using System.Collections;
using System.Collections.Generic;
using Framework;

public class JsonObjectComparer : IEqualityComparer<JsonObject>
{  
    public bool Equals(JsonObject x, JsonObject y)
    {
		// Two nulls are equal, and a null equals no object.
		if (x == null || y == null)
			return x == y;

		// Only the id fields, read as ints, are compared; other fields are ignored.
		return x["id"].AsInt() == y["id"].AsInt();
	}
    
    public int GetHashCode(JsonObject obj)
    {
        if(obj == null)
			return 0;

		// Hashing the same id keeps this consistent with Equals.
		return obj["id"].AsInt().GetHashCode();
	}   
}
