/*
 * Keeps the UI's view of the background service update. On creation it checks the installed
 * service version and sets SystemReady or InstallRequired. DownloadAndInstallUpdate downloads the
 * package on a thread-pool task and then starts the installer. Every state change goes through
 * RaiseStatusChange, which sets UpdaterState, IsDownloading, IsDownloadHanging and
 * DownloadProgress, raises their change notifications and then fires StatusChanged. CancelDownload
 * cancels through the token source made by the last DownloadAndInstallUpdate call, so it only has
 * effect after a download has started.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Clarity.MVVM;
using Torritix.CommandPowerManager.Objects;
using Torritix.CommandPowerManager.Utilities;
using Application = System.Windows.Application;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    public class UpdateControlsViewModel : ViewModel
    {
        private int _downloadProgress;
        private bool _isDownloading;
        private bool _isDownloadHanging;
        public delegate void ServiceUpdaterEventHandler(object sender, ServiceUpdaterEventArgs e);
        /// <summary>
        /// This is a plain delegate field, not an event, so any holder can invoke or replace it. It
        /// stays null until someone assigns it, and RaiseStatusChange skips the call while it is
        /// null.
        /// </summary>
        public ServiceUpdaterEventHandler StatusChanged;
        /// <summary>
        /// Number of seconds without any change in reported progress before the download is shown
        /// as hanging.
        /// </summary>
        private const uint JobTimeout = 10;
        /// <summary>
        /// Replaced on each DownloadAndInstallUpdate call and null until the first one.
        /// </summary>
        private CancellationTokenSource _cancellation;


        /// <summary>
        /// No one can have subscribed to StatusChanged yet, so this first status reaches the UI
        /// only through UpdaterState and the other properties.
        /// </summary>
        public UpdateControlsViewModel()
        {
            // should we update ComponentPowerManagerService
            if (ServiceUpdateProvider.Instance.CheckServiceVersion())
                RaiseStatusChange(ServiceUpdaterStatus.SystemReady);
            else
                RaiseStatusChange(ServiceUpdaterStatus.InstallRequired);
        }

        public int DownloadProgress
        {
            get { return _downloadProgress; }
            set
            {
                _downloadProgress = value;
                RaisePropertyChanged(() => DownloadProgress);
            }
        }

        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                _isDownloading = value;
                RaisePropertyChanged(() => IsDownloading);
            }
        }

        public bool IsDownloadHanging
        {
            get { return _isDownloadHanging; }
            set
            {
                _isDownloadHanging = value;
                RaisePropertyChanged(() => IsDownloadHanging);
            }
        }

        /// <summary>
        /// Setting this from outside raises no change notification; only RaiseStatusChange notifies
        /// for it.
        /// </summary>
        public ServiceUpdaterStatus UpdaterState { get; set; }

        public Exception InstallException { get; private set; }

        /// <summary>
        /// Holds the task's AggregateException, so the actual download error is in its
        /// InnerExceptions.
        /// </summary>
        public Exception DownloadException { get; private set; }

        public void DownloadAndInstallUpdate()
        {
            // Each run gets a new source, so a cancel from an earlier run does not carry over.
            _cancellation = new CancellationTokenSource();
            // Raised before the task is queued, so the UI shows 0% at once.
            RaiseStatusChange(ServiceUpdaterStatus.Downloading, 0);
            Task.Run(() =>
                        {
                            // Trigger downloading progress event
                            var lastActiveTime = DateTime.Now;
                            long lastProgress = 0;
                            // If the resource is missing or is not a valid URI, this throws inside
                            // the task, which faults it and ends in DownloadFailed.
                            var url = new Uri(Application.Current.FindResource("localUrlComponentService") as string);
                            ServiceUpdateProvider.Instance.Download(url,
                                                                           _cancellation.Token,
                                                                           progress =>
                                                                               {
                                                                                   // Stall timing restarts whenever progress moves.
                                                                                   // Example: if progress is stuck at 42, a callback 11
                                                                                   // seconds after the last change reports
                                                                                   // DownloadHanging with 42, and the next callback
                                                                                   // with 43 returns to Downloading. The check runs
                                                                                   // only when a callback arrives.
                                                                                   if (progress != lastProgress)
                                                                                   {
                                                                                       lastProgress = progress;
                                                                                       lastActiveTime = DateTime.Now;
                                                                                   }
                                                                                   if ((DateTime.Now - lastActiveTime) >
                                                                                       TimeSpan.FromSeconds(JobTimeout))
                                                                                       RaiseStatusChange(
                                                                                           ServiceUpdaterStatus.
                                                                                               DownloadHanging, progress);
                                                                                   else
                                                                                       RaiseStatusChange(
                                                                                           ServiceUpdaterStatus.Downloading,
                                                                                           progress);
                                                                               });
                        }, _cancellation.Token).ContinueWith(t =>
                                    {
                                        // IsCanceled is true when the token was cancelled before
                                        // the task started, or when the work ended in an
                                        // OperationCanceledException for this token. The service
                                        // version is checked again to pick the resulting state.
                                        if (t.IsCanceled)
                                        {
                                            if (!ServiceUpdateProvider.Instance.CheckServiceVersion())
                                                RaiseStatusChange(ServiceUpdaterStatus.InstallRequired);
                                            else
                                                RaiseStatusChange(ServiceUpdaterStatus.SystemReady);
                                        }
                                        else if (t.IsFaulted)
                                        {
                                            DownloadException = t.Exception;
                                            RaiseStatusChange(ServiceUpdaterStatus.DownloadFailed);
                                        }
                                        else
                                        {
                                            // Downloaded successfully, then try to install it
                                            try
                                            {
                                                // Reached only when the download task completed
                                                // normally. Installing is raised only after
                                                // StartInstallUpdate returns without throwing.
                                                ServiceUpdateProvider.Instance.StartInstallUpdate();
                                                RaiseStatusChange(ServiceUpdaterStatus.Installing);
                                            }
                                            catch (Exception ex)
                                            {
                                                InstallException = ex;
                                                RaiseStatusChange(ServiceUpdaterStatus.InstallFailed);
                                            }
                                        }
                                    });
        }

        /// <summary>
        /// A call before any download finds _cancellation null. That exception, like any from
        /// Cancel, is logged and not rethrown.
        /// </summary>
        public void CancelDownload()
        {
            try
            {
                _cancellation.Cancel();
            }
            catch (Exception ex)
            {
                Logger.TryWriteLogText("CancelDownload", ex);
            }
        }

        /// <summary>
        /// Runs on the caller's thread, which for download and completion states is a thread-pool
        /// thread, so StatusChanged handlers and property notifications arrive there. For every
        /// non-download status StatusChanged receives the default progress of 100, while
        /// DownloadProgress keeps its last value.
        /// </summary>
        private void RaiseStatusChange(ServiceUpdaterStatus status, int progress = 100)
        {
            UpdaterState = status;
            IsDownloadHanging = status == ServiceUpdaterStatus.DownloadHanging;
            // DownloadHanging still counts as downloading, so IsDownloading stays true while the
            // hang flag is set.
            IsDownloading = status == ServiceUpdaterStatus.Downloading || status == ServiceUpdaterStatus.DownloadHanging;
            if (status == ServiceUpdaterStatus.Downloading || status == ServiceUpdaterStatus.DownloadHanging)
            {
                DownloadProgress = progress;
            }
            RaisePropertyChanged(() => UpdaterState);
            if (StatusChanged != null) StatusChanged(this, new ServiceUpdaterEventArgs { Status = status, Progress = progress });
        }
    }
}
