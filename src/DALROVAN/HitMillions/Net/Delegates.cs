/*
 * Event signatures for the network layer. Each takes the sender and an event-args object, and both
 * connection handlers share ConnectionEventArgs.
 */
namespace DALROVAN.HitMillions.Net
{
    public delegate void OnNotifyHandler(object sender, NotifyEventArgs e);
    public delegate void OnDataHandler(object sender, DataEventArgs e);
    public delegate void OnCloseConnectionHandler(object sender, ConnectionEventArgs e);
    public delegate void OnConnectionHandler(object sender, ConnectionEventArgs e);
}
