// Stand-in for UnityStandardAssets.CrossPlatformInput (Unity Standard Assets): virtual axes (a changed value is printed) and buttons.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        static readonly HashSet<string> held = new HashSet<string>();
        // A button's down and up show for one frame: the frame after the one it happened in (as
        // Unity's virtual buttons do), so a press made by an Invoke or between frames is seen.
        static readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, int> upFrame = new Dictionary<string, int>();

        public class VirtualAxis
        {
            public string name { get; private set; }
            float value;

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public void Remove()
            {
                UnRegisterVirtualAxis(name);
            }

            /// <summary>
            /// Printing a changed value comes from this stub; the Standard Assets virtual axis only
            /// stores the value.
            /// </summary>
            public void Update(float value)
            {
                if (value != this.value)
                    Engine.Println("VirtualAxis " + name + " = " + value);
                this.value = value;
            }

            public float GetValue
            {
                get { return value; }
            }
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name))
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
            else
                axes.Add(axis.name, axis);
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            axes.Remove(name);
        }

        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis.GetValue : 0;
        }

        public static void SetButtonDown(string name)
        {
            held.Add(name);
            downFrame[name] = Time.frameCount;
        }

        public static void SetButtonUp(string name)
        {
            held.Remove(name);
            upFrame[name] = Time.frameCount;
        }

        public static bool GetButton(string name)
        {
            return held.Contains(name);
        }

        public static bool GetButtonDown(string name)
        {
            return SeenNow(downFrame, name);
        }

        public static bool GetButtonUp(string name)
        {
            return SeenNow(upFrame, name);
        }

        static bool SeenNow(Dictionary<string, int> frames, string name)
        {
            int f;
            return frames.TryGetValue(name, out f) && f == Time.frameCount - 1;
        }
    }
}
