// Replacement for the outside library UnityStandardAssets.CrossPlatformInput: small working stand-in (virtual axes registry).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// Registry of named virtual axes, as the mobile input mode keeps them. SetAxis on an unknown
    /// name registers the axis first; GetAxis on an unknown name reads 0.
    /// </summary>
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        public static bool AxisExists(string name)
        {
            return axes.ContainsKey(name);
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name))
            {
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
                return;
            }
            axes.Add(axis.name, axis);
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            axes.Remove(name);
        }

        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis.GetValue : 0f;
        }

        public static void SetAxis(string name, float value)
        {
            VirtualAxis axis;
            if (!axes.TryGetValue(name, out axis))
            {
                axis = new VirtualAxis(name);
                axes.Add(name, axis);
            }
            axis.Update(value);
        }

        public class VirtualAxis
        {
            public string name { get; private set; }
            private float m_Value;

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public float GetValue
            {
                get { return m_Value; }
            }

            public void Update(float value)
            {
                m_Value = value;
            }

            /// <summary>Takes this axis out of the registry.</summary>
            public void Remove()
            {
                UnRegisterVirtualAxis(name);
            }
        }
    }
}
