/*
 * Wrapper around System.Random with an explicit or tick-count seed. It adds float ranges, a random
 * point on a circle's edge and random element picks; G is a shared instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace Amulet
{
    public class Random
    {
        private int _seed;
        private readonly System.Random _random;

        public Random()
        {
            _seed = System.Environment.TickCount;
            _random = new System.Random(_seed);
        }

        public Random(int seed)
        {
            _seed = seed;
            _random = new System.Random(seed);
        }

        /// <summary>
        /// max is exclusive: Range(0, 3) yields 0, 1 or 2.
        /// </summary>
        public int Range(int min, int max)
        {
            return _random.Next(min, max);
        }

        public float Range(float min, float max)
        {
            return Mathf.Remap((float) _random.NextDouble(), 0f, 1f, min, max);
        }

        public Vector2f RadiusRangeEdge(Vector2f position, float radius)
        {
            // A random angle in radians picks a point on the circle's edge; angle 0 with position
            // (1,1) and radius 2 gives (3,1).
            var angle = Range(0f, (float) (System.Math.PI * 2));
            var direction = new Vector2f(Mathf.Cos(angle), Mathf.Sin(angle));
            return position + direction * radius;
        }

        public static readonly Random G = new Random();

        public T GetOne<T>(List<T> list)
        {
            // An empty list makes Next return 0 and ElementAt throw.
            return list.ElementAt(_random.Next(0, list.Count));
        }
        
        public T GetOne<T>(System.Array list)
        {
            return (T)list.GetValue(_random.Next(0, list.Length));
        }
    }
}
