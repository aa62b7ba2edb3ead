/*
 * Stand-in for the maker's app framework, single-instance part (the library is not available).
 * The first launch owns a named mutex, listens on a named pipe keyed by the instance id and raises
 * ArgumentsReady for its own arguments and, on a background thread, for those of every later
 * launch. A later launch hands its arguments to the first over that pipe and reports
 * SingleInstanceAlreadyStarted.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace Torritix.Asimov.FrameworkCore.Shell
{
    public enum StartupResult
    {
        Success,
        MutexCreationError,
        SingleInstanceAlreadyStarted,
        IPCChannelCreationError
    }

    public class ArgumentsReadyEventArgs : EventArgs
    {
        public ArgumentsReadyEventArgs(string[] arguments)
        {
            Arguments = arguments;
        }

        public string[] Arguments { get; }
    }

    public class SingleInstance
    {
        private const int CONNECT_TIMEOUT_MS = 5000;
        private readonly string _mutexName;
        private readonly string _instanceId;
        private Mutex _mutex;

        public event EventHandler<ArgumentsReadyEventArgs> ArgumentsReady;

        public SingleInstance(string mutexName, string instanceId)
        {
            _mutexName = mutexName;
            _instanceId = instanceId;
        }

        public StartupResult Startup(string[] args)
        {
            bool createdNew;
            try
            {
                _mutex = new Mutex(true, _mutexName, out createdNew);
            }
            catch (Exception)
            {
                return StartupResult.MutexCreationError;
            }

            NamedPipeServerStream server;
            try
            {
                if (!createdNew)
                {
                    using (var client = new NamedPipeClientStream(".", _instanceId, PipeDirection.Out))
                    {
                        client.Connect(CONNECT_TIMEOUT_MS);
                        Write(client, args);
                    }
                    return StartupResult.SingleInstanceAlreadyStarted;
                }
                server = CreateServer();
            }
            catch (Exception)
            {
                return StartupResult.IPCChannelCreationError;
            }

            new Thread(() => Listen(server)) { IsBackground = true }.Start();
            ArgumentsReady?.Invoke(this, new ArgumentsReadyEventArgs(args));
            return StartupResult.Success;
        }

        // Serves one later launch per pipe instance. The next instance is opened before this one
        // closes, so a launch that connects meanwhile is not lost.
        private void Listen(NamedPipeServerStream server)
        {
            while (true)
            {
                server.WaitForConnection();
                NamedPipeServerStream next = CreateServer();
                var reader = new BinaryReader(server);
                var args = new string[reader.ReadInt32()];
                for (int i = 0; i < args.Length; i++)
                {
                    args[i] = reader.ReadString();
                }
                server.Dispose();
                ArgumentsReady?.Invoke(this, new ArgumentsReadyEventArgs(args));
                server = next;
            }
        }

        private NamedPipeServerStream CreateServer()
        {
            return new NamedPipeServerStream(_instanceId, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances);
        }

        private static void Write(Stream stream, string[] args)
        {
            var writer = new BinaryWriter(stream);
            writer.Write(args.Length);
            foreach (string arg in args)
            {
                writer.Write(arg);
            }
            writer.Flush();
        }
    }
}
