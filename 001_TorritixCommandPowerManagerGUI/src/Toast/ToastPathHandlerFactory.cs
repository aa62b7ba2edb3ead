/*
 * Routes URIs with the dpm.centennial scheme to a provider whose Create path shows an alert toast
 * for the alert string in the path. Any other scheme throws ArgumentException.
 */
using Torritix.Asimov.FrameworkCore.RequestHandler;

namespace Torritix.CommandPowerManager.GUI.Toast
{
    public sealed class ToastPathHandlerFactory : IUriPathHandlerFactory
    {
        public IUriPathHandler GetUriPathHandler( string schema )
        {
            if( schema == "dpm.centennial" )
            {
                return new UriPathHandler<DPMCentennialProvider>();
            }

            throw new System.ArgumentException( "'" + schema + "' schema is not supported by '" + GetType().FullName + "'" );
        }

        public class DPMCentennialProvider
        {
            [UriPathInvoke("/Create/<alertinfo>")]
            public object Create(string alertinfo)
            {
                if (string.IsNullOrWhiteSpace(alertinfo) == false) {
                    AlertsToastActivator.ShowToast(alertinfo);
                }
                // Returns true even for a blank alert string, which is skipped without showing
                // anything.
                return true;
            }

		}
    }
}
