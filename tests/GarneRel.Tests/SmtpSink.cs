/*
 * Starts listening in the constructor and runs the SMTP dialogue on a background task, so a test
 * can trigger a mail and then call Mail to wait for the logged lines. The task ends on QUIT or
 * when the client closes the stream, and Dispose stops the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// A one-message SMTP server on loopback: it accepts one mail and keeps the whole conversation. Port 0 takes a free
    /// port; the portal's own mails go to its configured SMTP server on port 25.
    /// </summary>
    public class SmtpSink : IDisposable
    {
        readonly TcpListener listener;
        readonly Task<string> received;

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public SmtpSink(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            // Lets a new sink bind the same port, such as 25, while a socket left by an earlier
            // sink still lingers on it.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            received = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    var log = new StringBuilder();
                    writer.WriteLine("220 sink");
                    string line;
                    bool data = false;
                    while ((line = reader.ReadLine()) != null)
                    {
                        log.AppendLine(line);
                        // Inside DATA each line is logged but gets no reply until the lone dot
                        // that ends the message.
                        if (data) { if (line == ".") { data = false; writer.WriteLine("250 queued"); } continue; }
                        // Only the first word picks the reply, and any verb other than DATA or
                        // QUIT gets 250.
                        string verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "DATA") { data = true; writer.WriteLine("354 go on"); }
                        else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                        else writer.WriteLine("250 ok");
                    }
                    return log.ToString();
                }
            });
        }

        public string Mail()
        {
            // Waits at most 30 seconds, so the test fails instead of hanging when no conversation
            // finishes.
            Assert.True(received.Wait(TimeSpan.FromSeconds(30)), "no mail arrived");
            return received.Result;
        }

        public void Dispose() { listener.Stop(); }
    }
}
