/*
 * Records whether a cache lookup for a request has finished and whether it was served from cache.
 */
namespace HTTP
{
    public class DiskCacheOperation
    {
        public bool isDone;
        public bool fromCache;
        public Request request;
    }
}
