// Stand-in for the network time (NTP) server: answers each 48-byte NTP request on UDP 127.0.0.1 with
// this machine's clock (UTC). Arguments (or environment variables):
//   --port N   (NTP_SERVER_PORT, default 10123)   UDP port on 127.0.0.1
using System;
using System.Net;
using System.Net.Sockets;

namespace NtpServerStandIn
{
    public static class Program
    {
        private const int PacketSize = 48;
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static int Main(string[] args)
        {
            string port = Setting(args, "--port", "NTP_SERVER_PORT") ?? "10123";
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, int.Parse(port))))
            {
                Console.WriteLine("ntp server: listening on udp 127.0.0.1:" + port);
                while (true)
                {
                    IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request;
                    try
                    {
                        request = udp.Receive(ref client);
                    }
                    catch (SocketException)
                    {
                        // A client that went away makes the next receive fail on some systems.
                        continue;
                    }
                    if (request.Length < PacketSize)
                    {
                        continue;
                    }
                    byte[] reply = Answer(request, DateTime.UtcNow);
                    udp.Send(reply, reply.Length, client);
                }
            }
        }

        /// <summary>
        /// A server reply (version 4, mode 4, stratum 1): the client's transmit time goes back as the
        /// originate time; receive and transmit times are now.
        /// </summary>
        private static byte[] Answer(byte[] request, DateTime now)
        {
            byte[] reply = new byte[PacketSize];
            reply[0] = 0x24;
            reply[1] = 1;
            reply[2] = request[2];
            reply[3] = 0xEC;
            Array.Copy(request, 40, reply, 24, 8);
            WriteTimestamp(reply, 16, now);
            WriteTimestamp(reply, 32, now);
            WriteTimestamp(reply, 40, now);
            return reply;
        }

        /// <summary>
        /// Big-endian seconds since 1900 and the fraction of a second in units of 2^-32.
        /// </summary>
        private static void WriteTimestamp(byte[] buffer, int offset, DateTime time)
        {
            TimeSpan since = time - NtpEpoch;
            ulong seconds = (ulong)since.TotalSeconds;
            ulong fraction = (ulong)((since.TotalSeconds - seconds) * 4294967296.0);
            ulong value = (seconds << 32) | (fraction & 0xFFFFFFFF);
            for (int i = 7; i >= 0; i--)
            {
                buffer[offset + i] = (byte)(value & 0xFF);
                value >>= 8;
            }
        }

        private static string Setting(string[] args, string name, string variable)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == name)
                {
                    return args[i + 1];
                }
            }
            return Environment.GetEnvironmentVariable(variable);
        }
    }
}
