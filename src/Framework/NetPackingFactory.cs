/*
 * Maps the exact names "json" and "text" to new packing objects; any other name, including a
 * different letter case, gives null.
 */
using UnityEngine;

namespace Framework
{
    public class NetPackingFactory
    {
        public static NetPacking Create(string name)
        {
            switch (name)
            {
                case "json":
                    return new NetPackingJson();
                case "text":
                    return new NetPackingText();
            }
            return null;
        }
    }
}
