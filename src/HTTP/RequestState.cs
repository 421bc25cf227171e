/*
 * Names the three stages of a request: waiting, reading and done.
 */
namespace HTTP
{
    public enum RequestState
    {
        Waiting = 0,
        Reading = 1,
        Done = 2,
    }
}
