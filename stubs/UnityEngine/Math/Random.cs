// Stand-in for the Unity engine's math types: Random, the engine's shared random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// A float between min and max.
        public static float Range(float min, float max) => min + (max - min) * (float)generator.NextDouble();

        /// An int in [min, max): max is excluded; min when the range is empty.
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);
    }
}
