// Stand-in for the CnControls on-screen joystick plug-in (CnControls): axes that the host sets.
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        /// <summary>The axis value (0 until the host sets it).</summary>
        public static float GetAxis(string name)
        {
            return Axes.TryGetValue(name, out float value) ? value : 0f;
        }

        /// <summary>Host call: the joystick's position on that axis.</summary>
        public static void SetAxis(string name, float value)
        {
            Axes[name] = value;
        }
    }
}
