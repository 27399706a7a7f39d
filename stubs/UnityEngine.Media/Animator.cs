// Stand-in for UnityEngine.Animator (Unity engine): no animation, the parameters are kept and a set one is printed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            Engine.Println("Animator " + this.name + ": " + name + " = " + value);
        }
    }
}
