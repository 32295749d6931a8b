// Stand-in for the Unity engine's Rect: a 2D rectangle given by its corner (x, y), width and height.
namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
}
