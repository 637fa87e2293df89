using UnityEngine;

namespace PRIVEVIO
{
    public static class Utility
    {
        /// <summary>
        /// Seeded Fisher-Yates shuffle done in place; the same seed always gives the same order,
        /// and the array passed in is also returned.
        /// </summary>
        public static T[] ShuffleArray<T>(T[] array, int seed)
        {
            System.Random prng = new System.Random(seed);

            for (int i = 0; i < array.Length - 1; i++)
            {
                int randomIndex = prng.Next(i, array.Length);
                T tempItem = array[randomIndex];
                array[randomIndex] = array[i];
                array[i] = tempItem;
            }

            return array;
        }

        /// <summary>
        /// Returns an index picked with chance proportional to its weight; the array must not be
        /// empty.
        /// </summary>
        public static int RandomChance(float[] array)
        {
            int N = array.Length;

            float N2 = array[0];
            for (int i = 1; i < N; i++)
            {
                N2 += (array[i]);
            }
            // Scaling by 0.9999 keeps j just under the total, so a roll of exactly 1 still lands
            // on the last slot.
            float j = UnityEngine.Random.value * N2 * 0.9999f;
            N2 = array[0];
            for (int i = 0 ; i < N; i++)
            {
                // With weights 1, 3 and a total of 4, a j below 1 picks index 0 and one below 4
                // picks index 1.
                if (j < N2)
                {
                    return i;
                }
                else
                {
                    N2 += array[i+1];
                }
            }
            return 0;
        }

        /// <summary>
        /// Same weighted pick as RandomChance, but over tile weights; the array must not be empty.
        /// </summary>
        public static TileDefinitions GetRandomTile(TileDefinitions[] tileDefinitions)
        {
            int N = tileDefinitions.Length;// number of objects

            float N2 = tileDefinitions[0].probability;
            for (int i = 1; i < N; i++)
            {
                N2 += (tileDefinitions[i].probability);
            }
            float j = UnityEngine.Random.value * N2 * 0.9999f;
            N2 = tileDefinitions[0].probability;
            for (int i = 0 ; i < N; i++)
            {
                if (j < N2)
                {
                    return tileDefinitions[i];
                }
                else
                {
                    N2 += tileDefinitions[i+1].probability;
                }
            }
            return tileDefinitions[0];
        }
    }
}
