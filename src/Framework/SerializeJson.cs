/*
 * Writes the object's public members as JSON and refills them in place; null or empty text leaves
 * the object unchanged.
 */
using UnityEngine;

namespace Framework
{
    public class SerializeJson : ISerialize
    {
        public virtual string Serialize()
        {
            return Serialization.ToJson(this);
        }

        public virtual void Deserialize(string s = "")
        {
            if (s != null && s.Length > 0)
                Serialization.FromJsonOverwrite(s, this);
        }
    }
}
