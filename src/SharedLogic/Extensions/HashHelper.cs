namespace SharedLogic.Extensions
{
    /// <summary>
    /// A hash that stays the same across runs and platforms (FNV-1a over the UTF-16 chars), so
    /// saved hashes keep pointing at the same ids.
    /// </summary>
    public static class HashHelper
    {
        public static int ComputeHash(this string value)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in value)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int) hash;
            }
        }
    }
}
