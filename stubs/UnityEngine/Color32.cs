// Stand-in for the Unity engine's Color32: RGBA bytes in 0..255.
namespace UnityEngine
{
    public struct Color32
    {
        public byte r, g, b, a;
    }
}
