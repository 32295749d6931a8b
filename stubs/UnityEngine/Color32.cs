// Stand-in for the Unity engine's Color32, a colour of RGBA bytes; the scripts keep arrays of it
// but read and write no channels, so it has none.
namespace UnityEngine
{
    public struct Color32
    {
    }
}
