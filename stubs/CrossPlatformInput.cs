// Stand-in for UnityStandardAssets.CrossPlatformInput (outside code): the axes are the engine
// stand-in's Input axes, which the host sets.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name)
        {
            return Input.GetAxis(name);
        }
    }
}
