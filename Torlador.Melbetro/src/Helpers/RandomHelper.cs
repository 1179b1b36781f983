/*
 * Picks distinct random integers from an inclusive range. GetRandomIndexList lists every value
 * from start to end, and GetRandomList either returns that list whole or draws count values from
 * it without repeats.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torlador.Melbetro.Helpers
{
    /// <summary>
    /// 随机数帮助类。（依赖：System.Linq；可移除依赖：1）
    /// </summary>
    public class RandomHelper
    {
        /// <summary>
        /// 随机数列表。（依赖：本类；可移除依赖：1）
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static IEnumerable<int> GetRandomList(int start, int end, int count)
        {
            List<int> indexs = GetRandomIndexList(start, end);
            // When count covers the whole range, the full list is returned in ascending order
            // without shuffling. For start 1, end 5 and count 8, the result is 1,2,3,4,5.
            if (end - start + 1 <= count)
            {
                return indexs;
            }

            System.Random r = new System.Random();
            List<int> indexs2 = new List<int>();
            // Each pass picks a random position, removes that value from the pool and appends it,
            // so no value repeats. For start 1, end 10 and count 3, the pool shrinks from 10 to 9
            // to 8, and three distinct values are returned in the order drawn.
            while (indexs2.Count < count)
            {
                int index = indexs[r.Next(indexs.Count)];
                indexs.Remove(index);
                indexs2.Add(index);
            }

            return indexs2;
        }

        /// <summary>
        /// 获取随机索引列表。（依赖：无；可移除依赖：1）
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private static List<int> GetRandomIndexList(int start, int end)
        {
            List<int> allIndexes = new List<int>();
            for (int i = start; i <= end; i++)
            {
                allIndexes.Add(i);
            }

            return allIndexes;
        }
    }
}
