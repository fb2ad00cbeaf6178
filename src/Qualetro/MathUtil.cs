using System.Collections.Generic;

namespace Qualetro
{
    public static class MathUtil
    {
        /// <summary>
        /// From _min up to, but not including, _max.
        /// </summary>
        public static int GetRandom(int _min, int _max)
        {
            return UnityEngine.Random.Range(_min, _max);
        }

        /// <summary>
        /// Picks an index with the chance its weight has of the total, and returns it plus _offset.
        /// Example: weights 50, 20, 20, 10 with offset 0 give 0 half of the time and 3 a tenth.
        /// </summary>
        public static int GetRandom(List<int> _weights, int _offset)
        {
            int total = 0;
            foreach (int weight in _weights)
            {
                total += weight;
            }

            int pick = UnityEngine.Random.Range(0, total);
            int index = 0;
            while (index < _weights.Count - 1 && pick >= _weights[index])
            {
                pick -= _weights[index];
                ++index;
            }
            return index + _offset;
        }
    }
}
