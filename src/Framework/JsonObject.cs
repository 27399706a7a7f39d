using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;

namespace Framework
{
    #region Json

    /// <summary>
    /// Represents the json object: string keys in the order they were added.
    /// </summary>
    [GeneratedCode("simple-json", "1.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class JsonObject : OrderedDictionary<string, object>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JsonObject"/> class.
        /// </summary>
        public JsonObject() { }

        /// <summary>
        /// Gets the value at the specified index.
        /// </summary>
        public object this[int index]
        {
            get { return GetAt(index).Value; }
        }

        /// <summary>
        /// The json representation of the object.
        /// </summary>
        public override string ToString()
        {
            return JSON.SerializeObject(this) ?? string.Empty;
        }
    }

    #endregion
}
