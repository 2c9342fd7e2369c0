/*
 * Opens a loopback TcpListener on a port the OS picks and connects to it with Comms.ConnectServer.
 * It sends one framed ASCII message, then accepts the connection and parses the received bytes
 * with MCommand.DeConstructMessage. Last, it checks a checksum round trip of the same text, with
 * no network involved.
 */
using System;
using System.Net;
using System.Net.Sockets;
using MWinDesktopUtility;
using MWinUtilsLib;

namespace Example
{
    /// <summary>
    /// Sends a controller message to a local listener that stands in for a controller, then checks a framed text.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string text = args.Length > 0 ? args[0] : "Hello controller";
            TcpListener controller = new TcpListener(IPAddress.Loopback, 0);
            controller.Start();

            // Port 0 above lets the OS pick a free port, which is read back from LocalEndpoint
            // here.
            CommsConnectionStatus status = Comms.ConnectServer("127.0.0.1", ((IPEndPoint)controller.LocalEndpoint).Port);
            Console.WriteLine("ConnectionStatus: " + status.ConnectionStatus);
            if (status.ConnectionStatus == 1)
            {
                // Sending before AcceptSocket works because the listener has already queued the
                // connection, so the bytes wait for the accepted socket.
                status.ConnectionSocket.Send(MCommand.ConstructMessage(1, MCommand.MMessageType.DataPayload, MCommand.MMessagePayloadFormat.ASCII, Utility.GetBytesFromString(text)));
                using (Socket accepted = controller.AcceptSocket())
                {
                    byte[] buffer = new byte[4096];
                    int count = accepted.Receive(buffer);
                    // AppendArray with null copies only the first count bytes, so the parser sees
                    // just what was received.
                    MResponse response = MCommand.DeConstructMessage(Utility.AppendArray(null, buffer, count));
                    Console.WriteLine("Status: " + response.Status + ", Version: " + response.Version + ", MessageType: " + response.MessageType);
                    Console.WriteLine("Payload: " + (response.Status == 1 ? Utility.GetStringFromBytes(response.Payload, 0, response.Payload.Length) : ""));
                }
                status.ConnectionSocket.Close();
            }
            controller.Stop();

            Console.WriteLine("Checksum valid: " + Utility.ValidateCheckSum(Utility.AddCheckSumEOT(text, true), true));
        }
    }
}
