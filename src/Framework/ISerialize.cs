/*
 * Contract for objects that round-trip their state through a string.
 */
using Net.Json;
using System.CodeDom.Compiler;

namespace Framework
{
    public interface ISerialize
    {
        string Serialize();
        void Deserialize(string s);
    }
}
