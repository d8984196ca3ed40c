/*
 * Chooses the read source; ReadCacheOrNetwork is 0, so it is the default value.
 */
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}
