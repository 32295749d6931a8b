// Stand-in for the Unity engine's Random: a seeded, repeatable generator with Unity's Range rules.
namespace UnityEngine
{
    public static class Random
    {
        static int s_seed;
        static System.Random s_rng = new System.Random(0);

        public static int seed
        {
            get { return s_seed; }
            set { s_seed = value; s_rng = new System.Random(value); }
        }

        // [0, 1], both ends included like Unity.
        public static float value { get { return (float)(s_rng.Next() / (double)(int.MaxValue - 1)); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max is exclusive; an empty range gives min.
        public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
    }
}
