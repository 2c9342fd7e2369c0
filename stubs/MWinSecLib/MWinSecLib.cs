// Stand-in for the maker's MWinSecLib, which cannot be had: it opens a plain TCP connection only,
// with no secure handshake, so the unit id, the four ints and the key are accepted and not used.
using System;
using System.Net.Sockets;

namespace MWinSecLib
{
    /// <summary>
    /// Outcome of MNotTryConnect: ErrorCode 0 and the connected Socket, or the socket error's code and no Socket.
    /// </summary>
    public class ConnectionResult
    {
        public int ErrorCode;
        public Socket Socket;
    }

    public static class Connection
    {
        public enum ConnectionType
        {
            Tcp
        }

        /// <summary>
        /// Connects to host (an IPv4 address or a host name) and port, waiting at most wait milliseconds.
        /// </summary>
        public static ConnectionResult MNotTryConnect(string host, int port, int wait, ConnectionType connectionType, string unitId, int value1, int value2, int value3, int value4, byte[] key)
        {
            ConnectionResult result = new ConnectionResult();
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IAsyncResult attempt = socket.BeginConnect(host, port, null, null);
                if (!attempt.AsyncWaitHandle.WaitOne(wait))
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
                socket.EndConnect(attempt);
                result.Socket = socket;
            }
            catch (SocketException err)
            {
                socket.Close();
                result.ErrorCode = err.ErrorCode;
            }

            return result;
        }
    }
}
