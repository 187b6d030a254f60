/*
 * Pairs a map hash with island objects keyed by int. ComputeHash adds up each object's own hash,
 * so keys and entry order never change the result.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    public class IslandMap
    {
        public int Hash;
        public Dictionary<int, IslandObjectConfig> Objects;

        public static int ComputeHash(Dictionary<int, IslandObjectConfig> spheres)
        {
            var result = 0;
            foreach (IslandObjectConfig sphere in spheres.Values)
            {
                result += sphere.ComputeHash();
            }
            return result;
        }
    }
}
