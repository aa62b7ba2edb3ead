namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// returns the manager registered for the given app id, creating it if needed; app id must not be null or empty
    /// </summary>
    public class FileTransferManagerFactory
    {
        public static IFileTransferManager GetTransferManager(string appID)
        {
            try
            {
                if (String.IsNullOrEmpty(appID))
                {
                    throw new ArgumentNullException("Null or emtpy appId");
                }
                lock (_lock)
                {
                    if (_managers.ContainsKey(appID))
                    {
                        return _managers[appID];
                    }
                    _managers.Add(appID, new FileTransferManager(appID));
                    return _managers[appID];
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static readonly Dictionary<string, IFileTransferManager> _managers = new Dictionary<string, IFileTransferManager>();
        private static object _lock = new object();

    }

}
