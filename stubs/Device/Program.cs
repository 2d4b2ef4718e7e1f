// Stand-in for a network print device (a printer or MFP) that takes raw print data on a TCP port,
// as the tray app's direct print reaches it when the cloud cannot be. Each connection is one
// document: the bytes received until the sender closes are stored as a file in the device's folder.
// Start: mono Device.exe <port> [documents folder]
namespace Device
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;

    class Program
    {
        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string folder = Directory.CreateDirectory(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "printed-" + port)).FullName;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Device stand-in listening on 127.0.0.1:{0}, documents in {1}", port, folder);
            int count = 0;
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    string path = Path.Combine(folder, string.Format("{0:yyyyMMddHHmmss}-{1}.prn", DateTime.Now, ++count));
                    using (FileStream file = File.Create(path))
                    {
                        client.GetStream().CopyTo(file);
                    }
                    Console.WriteLine("Received {0} bytes: {1}", new FileInfo(path).Length, path);
                }
            }
        }
    }
}
