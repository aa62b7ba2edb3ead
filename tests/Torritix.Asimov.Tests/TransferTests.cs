/* Tests of Torritix.Asimov.Transfer through FileTransferManagerFactory: http (HttpListener), ftp (pyftpdlib)
   and file downloads on 127.0.0.1, the refusal and error paths, cancel, and the EncryptionUtils digests. */
namespace Torritix.Asimov.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using SharpBits.Base;
    using Torritix.Asimov.Transfer;
    using Xunit;

    /// <summary>
    /// Each test instance gets its own temp folder, removed in Dispose, while the HTTP server and
    /// the "tests" manager are shared by every instance.
    /// </summary>
    public class TransferTests : IDisposable
    {
        /// <summary>
        /// The pattern i * 7 is truncated to a byte (i = 37 gives 259, stored as 3), so the 300000
        /// bytes are not uniform and a chunk written at the wrong offset shows up in the byte
        /// comparison.
        /// </summary>
        static readonly byte[] Data = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();
        /// <summary>
        /// The static initializer starts the server once per test run, and every test builds its
        /// URLs on this prefix.
        /// </summary>
        static readonly string Http = StartHttp();
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// The same application id gives back the same manager, as FactoryAndSchemeErrors asserts,
        /// so operations from all tests collect in one list.
        /// </summary>
        readonly IFileTransferManager _manager = FileTransferManagerFactory.GetTransferManager("tests");

        class Recorder : IProgress<IFileTransferOperation>
        {
            /// <summary>
            /// Interlocked is used because progress may be reported from threads other than the
            /// test's.
            /// </summary>
            public int Count;
            public void Report(IFileTransferOperation value) { Interlocked.Increment(ref Count); }
        }

        static int FreePort()
        {
            // Binding to port 0 makes the system choose a free port, which is read back and
            // released for the server to bind.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // /file needs Basic user:pw, /slow sends a part and stalls, anything else is 404.
        static string StartHttp()
        {
            // HttpListener needs a prefix that ends in a slash, which the trailing "/" supplies.
            var prefix = "http://127.0.0.1:" + FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // The accept loop never ends, so it runs on a background thread that does not keep the
            // test process alive, and each request is served in its own task so the 30-second
            // sleep of /slow does not block other requests.
            new Thread(() =>
            {
                while (true)
                {
                    var ctx = listener.GetContext();
                    Task.Run(() =>
                    {
                        var res = ctx.Response;
                        // A request to /file without exactly this Basic header gets 401 with a
                        // WWW-Authenticate challenge, so a client that sends its credentials only
                        // after a challenge can retry and still succeed.
                        if (ctx.Request.Url.AbsolutePath == "/file" && ctx.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:pw")))
                        {
                            res.StatusCode = 401;
                            res.AddHeader("WWW-Authenticate", "Basic realm=\"t\"");
                        }
                        else if (ctx.Request.Url.AbsolutePath == "/file")
                            res.OutputStream.Write(Data, 0, Data.Length);
                        else if (ctx.Request.Url.AbsolutePath == "/slow")
                        {
                            // The declared length is the full payload, but only 1000 bytes are
                            // sent before the long sleep, so the client holds an incomplete body
                            // and stays in Transferring, which the busy-path test waits for.
                            res.ContentLength64 = Data.Length;
                            res.OutputStream.Write(Data, 0, 1000);
                            res.OutputStream.Flush();
                            Thread.Sleep(30000);
                        }
                        else
                            res.StatusCode = 404;
                        res.Close();
                    });
                }
            }) { IsBackground = true }.Start();
            return prefix;
        }

        /// <summary>
        /// Polls every 20 ms and fails the test after 20 seconds, so a transfer that never finishes
        /// cannot hang the run.
        /// </summary>
        static void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Credentials are set only for URIs on the test server, and only after the operation is
        /// created and before it is started.
        /// </summary>
        async Task<IFileTransferOperation> Download(string uri, string name, Recorder progress = null)
        {
            var op = await _manager.CreateOperationAsync(new Uri(uri), Path.Combine(_dir, name), progress);
            if (uri.StartsWith(Http))
                op.ServerCredential = new NetworkCredential("user", "pw");
            op.Start();
            // A Failed status counts as finished only once Exception is also set, so later asserts
            // that read Exception see it filled in.
            Until(() => op.TransferStatus == TransferOperationStatus.Completed || op.TransferStatus == TransferOperationStatus.Failed && op.Exception != null);
            return op;
        }

        async Task AssertDownloaded(string uri)
        {
            var progress = new Recorder();
            var op = await Download(uri, "got", progress);
            // The exception text is the assert message, so a failed download shows why it failed.
            Assert.True(op.TransferStatus == TransferOperationStatus.Completed, "" + op.Exception);
            Assert.Equal(Data, File.ReadAllBytes(op.LocalPathName));
            Assert.Equal(Data.Length, op.BytesTransferred);
            Assert.True(progress.Count > 0);
            // A completed operation stays in the manager's operation list.
            Assert.Contains(op, await _manager.GetOperationListAsync());
        }

        [Fact]
        public async Task HttpDownloadCompletesOrFailsWithStatusCode()
        {
            await AssertDownloaded(Http + "file");
            var op = await Download(Http + "missing", "missing");
            Assert.Equal(TransferOperationStatus.Failed, op.TransferStatus);
            // An HTTP error status comes back as a TransferException carrying that status, here
            // 404, and the failed download leaves no local file.
            Assert.Equal(404, ((TransferException)op.Exception).ErrorCode);
            Assert.False(File.Exists(op.LocalPathName));
        }

        [Fact]
        public async Task FtpAndFileDownloadsCompleteOrFail()
        {
            var served = Directory.CreateDirectory(Path.Combine(_dir, "served")).FullName;
            File.WriteAllBytes(Path.Combine(served, "data"), Data);
            // A file URI of the copy in the served folder tests the local-file scheme with the
            // same payload.
            await AssertDownloaded(new Uri(Path.Combine(served, "data")).AbsoluteUri);
            // the Base64 temp name of "копия" + app id "tests" holds a '/'
            Assert.Equal(TransferOperationStatus.Completed, (await Download(new Uri(Path.Combine(served, "data")).AbsoluteUri, "копия")).TransferStatus);
            // A missing source file ends the file download as Failed.
            Assert.Equal(TransferOperationStatus.Failed, (await Download(new Uri(Path.Combine(served, "none")).AbsoluteUri, "none")).TransferStatus);

            // pyftpdlib refuses SIZE in ASCII mode, which FtpWebRequest sends before any TYPE; answer it as most servers do.
            var port = FreePort();
            // The script wraps pyftpdlib's SIZE handler to switch the session to binary type
            // first, then runs pyftpdlib's command line, which reads the -i interface, -p port and
            // -d directory arguments appended below.
            var script = "import runpy, pyftpdlib.handlers as h; size = h.FTPHandler.ftp_SIZE; "
                + "h.FTPHandler.ftp_SIZE = lambda s, p: (setattr(s, '_current_type', 'i'), size(s, p)); runpy.run_module('pyftpdlib', run_name='__main__')";
            using (var ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-c \"" + script + "\" -i 127.0.0.1 -p " + port + " -d " + served) { UseShellExecute = false, RedirectStandardError = true }))
            {
                try
                {
                    // The Python server starts asynchronously, so the test waits until its port
                    // accepts a TCP connection before downloading.
                    Until(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });
                    await AssertDownloaded("ftp://127.0.0.1:" + port + "/data");
                    // A file the FTP server does not have ends the download as Failed.
                    Assert.Equal(TransferOperationStatus.Failed, (await Download("ftp://127.0.0.1:" + port + "/none", "none")).TransferStatus);
                }
                finally
                {
                    // The server is killed in finally, so it does not outlive a failed assert.
                    ftp.Kill();
                }
            }
        }

        [Fact]
        public async Task BusyPathIsRefusedAndCancelEndsOperations()
        {
            // A separate manager is used because it is disposed below, which must not touch the
            // shared "tests" manager.
            var manager = FileTransferManagerFactory.GetTransferManager("cancel");
            var path = Path.Combine(_dir, "slow");
            var slow = await manager.CreateOperationAsync(new Uri(Http + "slow"), path, null);
            slow.Start();
            Until(() => slow.TransferStatus == TransferOperationStatus.Transferring);
            // While one operation is writing to a local path, a second operation for the same path
            // is refused with ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => manager.CreateOperationAsync(new Uri(Http + "file"), path, null));
            // Cancel takes effect at once: the status reads Canceled right after the call.
            slow.Cancel();
            Assert.Equal(TransferOperationStatus.Canceled, slow.TransferStatus);
            // Once the first operation is canceled, the path can be used again; this second
            // operation is never started, and disposing the manager cancels it too.
            var waiting = await manager.CreateOperationAsync(new Uri(Http + "file"), path, null);
            manager.Dispose();
            Assert.Equal(TransferOperationStatus.Canceled, waiting.TransferStatus);
            // The folder is polled until it is empty, so the files of the canceled operations are
            // removed, though not necessarily before Cancel or Dispose returns.
            Until(() => Directory.GetFiles(_dir).Length == 0);
        }

        [Fact]
        public async Task FactoryAndSchemeErrors()
        {
            Assert.Same(_manager, FileTransferManagerFactory.GetTransferManager("tests"));
            // ThrowsAny also accepts types derived from ArgumentException, such as
            // ArgumentNullException.
            Assert.ThrowsAny<ArgumentException>(() => FileTransferManagerFactory.GetTransferManager(""));
            // An unsupported scheme is refused with NotImplementedException when the operation is
            // created, not when it is started.
            await Assert.ThrowsAsync<NotImplementedException>(() => _manager.CreateOperationAsync(new Uri("gopher://127.0.0.1/x"), Path.Combine(_dir, "x"), null));
            // A new BITS job starts out Suspended, and the assert shows that creating a manager
            // under another name leaves a job of a different display name in that state.
            var foreign = new BitsManager().CreateJob("other app", JobType.Download); // another program's job, no files yet
            FileTransferManagerFactory.GetTransferManager("foreign");
            Assert.Equal(JobState.Suspended, foreign.State);
            // The foreign job is canceled at the end, so it is not left in the BITS queue.
            foreign.Cancel();
        }

        [Fact]
        public void EncryptionUtilsDigests()
        {
            var file = Path.Combine(_dir, "abc");
            File.WriteAllText(file, "abc");
            // Hash gives the SHA-1 of a string as lowercase hex.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", EncryptionUtils.Hash("abc"));
            // File.WriteAllText writes UTF-8 without a byte order mark, so the file's bytes equal
            // the ASCII bytes of "abc" and ComputeHash is the MD5 of the file's content.
            Assert.Equal(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes("abc")), EncryptionUtils.ComputeHash(file));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptionUtils.ComputeHashString(file));
            // CompareHashValues ignores case: the uppercase digest matches the lowercase
            // ComputeHashString result, and a different digest does not.
            Assert.True(EncryptionUtils.CompareHashValues("900150983CD24FB0D6963F7D28E17F72", EncryptionUtils.ComputeHashString(file)));
            Assert.False(EncryptionUtils.CompareHashValues("00", EncryptionUtils.ComputeHashString(file)));
            // Sha256 of a file gives uppercase hex.
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", EncryptionUtils.Sha256(file));
            // MD5 of a string hashes its UTF-16 (Encoding.Unicode) bytes and gives uppercase hex
            // without dashes.
            var md5 = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.Unicode.GetBytes("abc"))).Replace("-", "");
            Assert.Equal(md5, EncryptionUtils.MD5("abc"));
            // The salted overload equals MD5 of text + salt + MD5(salt).
            Assert.Equal(EncryptionUtils.MD5("abc" + "s" + EncryptionUtils.MD5("s")), EncryptionUtils.MD5("abc", "s"));
            // VerifyMD5WithSalt accepts a lowercased MD5WithSalt result, so the check ignores
            // case, and it rejects a different text.
            Assert.True(EncryptionUtils.VerifyMD5WithSalt("abc", EncryptionUtils.MD5WithSalt("abc").ToLowerInvariant()));
            Assert.False(EncryptionUtils.VerifyMD5WithSalt("abd", EncryptionUtils.MD5WithSalt("abc")));
            // MD5WithSalt differs from the plain MD5 of the same text, so a salt goes into it.
            Assert.NotEqual(md5, EncryptionUtils.MD5WithSalt("abc"));
        }

        public void Dispose()
        {
            // Recursive delete removes the folder with whatever downloads a test left in it.
            Directory.Delete(_dir, true);
        }
    }
}
