using System;
using System.CodeDom.Compiler;

namespace Framework
{
    [GeneratedCode("simple-json", "1.0.0")]
    public interface IJsonSerializerStrategy
    {
        bool TrySerializeNonPrimitiveObject(object input, out object output);
        object DeserializeObject(object value, Type type);
    }

    public enum UIShowLevel
    {
        #region Pivot
        Back1 = -5,
        Back2 = -4,
        Back3 = -3,
        Back4 = -2,
        Back5 = -1,
        #endregion
        Default = 0,
        #region Pivot
        Front1 = 1,
        Front2 = 2,
        Front3 = 3,
        Front4 = 4,
        Front5 = 5,
        #endregion
        Framework = 6,
        #region
        Debug = 7,
        TopMost = 1000,
        #endregion
    }
}
