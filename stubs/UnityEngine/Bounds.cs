// Stand-in for the Unity engine's Bounds: an axis-aligned box given by its center and extents (half its size).
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;

        public Vector3 size
        {
            get { return extents * 2f; }
            set { extents = value * 0.5f; }
        }
    }
}
