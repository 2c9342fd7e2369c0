using MWinSecLib;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace MWinDesktopUtility
{
    /// <summary>
    /// Result of one connection attempt; ConnectionStatus is 1 on success and 0 on failure, and
    /// ConnectionSocket is set only when status is 1.
    /// </summary>
    public class CommsConnectionStatus
    {
        public int ConnectionStatus = 0;
        public string ConnectionMessage;
        public Socket ConnectionSocket;
    }

    public static class Comms
    {
        /// <summary>
        /// We should be returning instance of CommsConnectionStatus back. It has all the releavant information like Messages, Status.
        /// </summary>
        public static CommsConnectionStatus Connect(string host, int port, string unitId, Connection.ConnectionType connectionType)
        {
            CommsConnectionStatus status = new CommsConnectionStatus();
            try
            {
                // Because this is M3, this application only supports .NET 4 or higher
                // and the latest version of .NET (4.7.1) by default will
                // prefer using IPV6 (which breaks the connection)
                // unless the IP is explicitly given rather than the host
                // and Windows >= Vista by default supports IPV6
                // which this is not needed
                IPHostEntry entry = Dns.GetHostEntry(host);
                // Falls back to the raw host name when no IPv4 address is found, so the library
                // then resolves it itself.
                string hostString = host;

                // Jump IPV6 address.
                var ip = entry.AddressList.FirstOrDefault(p => p.AddressFamily == AddressFamily.InterNetwork);
                if (ip != null)
                {
                    hostString = ip.ToString();
                }

                // Unit id is trimmed so surrounding whitespace does not change the identity sent;
                // the 10000 is passed as the library's wait value.
                ConnectionResult result = Connection.MNotTryConnect(hostString, port, 10000, connectionType, unitId.Trim(), 0, 0, 0, 0, key);
                // Check for connection status
                if (result.ErrorCode == 0)
                {
                    status.ConnectionSocket = result.Socket;
                    status.ConnectionStatus = 1;
                }
                else
                {
                    status.ConnectionSocket = null;
                    status.ConnectionMessage = "Connection Error";
                    status.ConnectionStatus = 0;
                }
            }
            catch (Exception)
            {
                // Any exception, including a failed DNS lookup, is reported the same way as a
                // refused connection.
                status.ConnectionMessage = "Connection Error";
                status.ConnectionStatus = 0;
            }

            return status;
        }

        /// <summary>
        /// Connect and get the socket from server
        /// </summary>
        public static CommsConnectionStatus ConnectServer(string host, int port)
        {
            CommsConnectionStatus status = new CommsConnectionStatus();
            try
            {
                // Because this is M3, this application only supports .NET 4 or higher
                // and the latest version of .NET (4.7.1) by default will
                // prefer using IPV6 (which breaks the connection)
                // unless the IP is explicitly given rather than the host
                // and Windows >= Vista by default supports IPV6
                // which this is not needed
                IPHostEntry entry = Dns.GetHostEntry(host);
                // If no IPv4 address is found, the host must already be a literal IP, or Parse
                // below throws and the catch reports an error.
                string hostString = "";

                // Jump IPV6 address.
                var ip = Array.FindLast(entry.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
                if (ip == null)
                {
                    hostString = host;
                }
                else
                {
                    hostString = ip.ToString();
                }

                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(hostString), port);
                status.ConnectionSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                IAsyncResult result = status.ConnectionSocket.BeginConnect(ep, null, null);
                // Returning true only means the attempt finished within 3 seconds; EndConnect
                // throws when it was refused.
                if (result.AsyncWaitHandle.WaitOne(3000, true))
                {
                    // Check for connection in the next 3000 mills
                    status.ConnectionSocket.EndConnect(result);
                    status.ConnectionStatus = 1;
                }
                else
                {
                    // Closing the socket also ends the pending connect.
                    status.ConnectionSocket.Close();
                    status.ConnectionSocket = null;
                    status.ConnectionMessage = "Connection Error";
                    status.ConnectionStatus = 0;
                }
            }
            catch (Exception)
            {
                status.ConnectionSocket?.Close();
                status.ConnectionSocket = null;
                status.ConnectionMessage = "Connection Error";
                status.ConnectionStatus = 0;
            }

            return status;
        }

        // Placeholder: supply the 32-byte shared AES key here.
        static byte[] key = new byte[32];
    }
}
