/*
 * Runs a SocketClient against the loopback TestListener. It checks that the link survives an
 * unhandled id, a frame written in pieces, a server-side close with reconnect, and repeated
 * reconnects to a port where nothing listens.
 */
using System.Threading;
using DALROVAN.HitMillions.Net;
using DALROVAN.Protocol.connect;
using DALROVAN.Protocol.sysmsg;
using Xunit;

// The link itself: ids nobody handles, frames split across reads, reconnecting.
[Collection("socket link")]
public class FramingTests : LoopLink
{
    static bool Heard(long chips) { return GameNotificationMsgHandler.GetWinLargeChipsNtf().Exists(n => n.winchips == chips); }

    [Fact]
    public void UnknownIdIgnoredSplitFrameReadAndReconnectAfterServerCloses()
    {
        srv.Send(999, new SysPopupMessageNtf { msg = "?" });
        // Cuts at 3 and 11 split the 8-byte header inside its length field and the body 3 bytes
        // in, so the client must join three reads into one frame.
        srv.Send(1051, new SysUserWinLargeChipsNtf { nickname = "a", winchips = 801 }, 3, 11);
        Until(() => Heard(801));
        srv.Drop();
        Until(() => !cli.IsConnected());
        cli.Reconnect();
        srv.Accept();
        Until(cli.IsConnected);
        Ask(11, new VerifyReq { userId = "u1", sessionKey = "k1" }, r => r.userId, "u1");
        srv.Send(1051, new SysUserWinLargeChipsNtf { nickname = "b", winchips = 802 });
        Until(() => Heard(802));
    }

    [Fact]
    public void FailedConnectRetriedFromItsNoticeDoesNotThrow()
    {
        var dead = new SocketClient("127.0.0.1", ServerFixture.FreePort());
        int n = 0;
        dead.OnNotify += (s, e) => { if (Interlocked.Increment(ref n) < 3) dead.Reconnect(); };
        dead.Connect();
        // Three notices mean two reconnects failed in turn; the short sleep then gives a late
        // attempt time to fail before the check.
        Until(() => n == 3);
        Thread.Sleep(100);
        Assert.False(dead.IsConnected());
    }
}
