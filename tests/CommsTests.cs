/*
 * Checks Comms.Connect and Comms.ConnectServer over loopback. Each must report ConnectionStatus 1
 * and a connected socket when a TcpListener is waiting. When nothing listens on the port, each
 * must report ConnectionStatus 0, the message "Connection Error" and no socket.
 */
using System.Net;
using System.Net.Sockets;
using MWinDesktopUtility;
using MWinSecLib;
using Xunit;

namespace Tests
{
    public class CommsTests
    {
        /// <summary>
        /// Binds port 0 so the OS assigns a free port, then stops the listener, leaving a port with
        /// nothing listening on it.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ConnectReachesAListener()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The listener is stopped in finally so that a failed assertion does not leave the
            // port bound.
            try
            {
                // The unit id is passed with surrounding spaces, and the test requires only that
                // the connection still succeeds.
                CommsConnectionStatus status = Comms.Connect("localhost", ((IPEndPoint)listener.LocalEndpoint).Port, " unit1 ", Connection.ConnectionType.Tcp);

                Assert.Equal(1, status.ConnectionStatus);
                Assert.True(status.ConnectionSocket.Connected);
                using (Socket accepted = listener.AcceptSocket())
                {
                    // Matching the client's local end point to the accepted socket's remote end
                    // point proves that the returned socket reached this listener.
                    Assert.Equal(status.ConnectionSocket.LocalEndPoint, accepted.RemoteEndPoint);
                }
                status.ConnectionSocket.Close();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ConnectReportsARefusedConnection()
        {
            // Nothing is bound to the port from FreePort, so the connect attempt must fail.
            CommsConnectionStatus status = Comms.Connect("localhost", FreePort(), "unit1", Connection.ConnectionType.Tcp);

            Assert.Equal(0, status.ConnectionStatus);
            Assert.Equal("Connection Error", status.ConnectionMessage);
            Assert.Null(status.ConnectionSocket);
        }

        [Fact]
        public void ConnectServerReachesAListener()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                CommsConnectionStatus status = Comms.ConnectServer("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);

                Assert.Equal(1, status.ConnectionStatus);
                Assert.True(status.ConnectionSocket.Connected);
                status.ConnectionSocket.Close();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ConnectServerReportsARefusedConnection()
        {
            CommsConnectionStatus status = Comms.ConnectServer("127.0.0.1", FreePort());

            Assert.Equal(0, status.ConnectionStatus);
            Assert.Equal("Connection Error", status.ConnectionMessage);
            Assert.Null(status.ConnectionSocket);
        }
    }
}
