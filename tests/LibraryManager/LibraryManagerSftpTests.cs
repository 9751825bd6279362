using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LibraryManager.Utilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The SFTP download of the support XML files (SFTPTransfer), pointed at a port on this machine
    /// where no server listens: the download reports failure and leaves no partial file behind.
    /// </summary>
    public class LibraryManagerSftpTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LibraryManagerSftpTests_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private static int ClosedPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void FailedDownloadReturnsFalseAndRemovesThePartialFile()
        {
            int port = ClosedPort();
            Assert.False(SFTPTransfer.SFTPDownloadFile("127.0.0.1", port, "user", "password", "ComponentData.xml", "/", _folder));
            Assert.True(Directory.Exists(_folder));
            Assert.False(File.Exists(_folder + "ComponentData.xml"));
        }
    }
}
