// Stands in for Enyim.Caching.Memcached.StoreMode of the Enyim memcached client.
namespace Enyim.Caching.Memcached
{
    /// <summary>
    /// How Store treats an existing key, as memcached's set/add/replace commands do.
    /// </summary>
    public enum StoreMode
    {
        /// <summary>Store only if the key is not there yet.</summary>
        Add = 1,

        /// <summary>Store only if the key is already there.</summary>
        Replace,

        /// <summary>Store whether or not the key is there.</summary>
        Set
    }
}
