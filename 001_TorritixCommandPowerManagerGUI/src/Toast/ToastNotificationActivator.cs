/*
 * Base class for toast click handlers. Windows calls Activate through the COM callback interface.
 * Activate wraps the native input pairs in a ToastNotificationUserInput and passes them, with the
 * arguments and app id, to the subclass's OnActivated.
 */
using System;
using System.Runtime.InteropServices;

namespace Torritix.CommandPowerManager.GUI.Toast
{
    public abstract class ToastNotificationActivator : ToastNotificationActivator.INotificationActivationCallback
    {
        public abstract void OnActivated(string arguments, ToastNotificationUserInput userInput, string appUserModelId);

        /// <summary>
        /// The GUID is the interface ID Windows uses for this callback, and the method signature
        /// must match the native layout.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("53E31837-6600-4A81-9395-75CFFE746F94")]
        [ComVisible(true)]
        public interface INotificationActivationCallback
        {
            /// <summary>
            /// SizeParamIndex 3 takes the data array's length from dataCount.
            /// </summary>
            void Activate(
                [In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
                [In, MarshalAs(UnmanagedType.LPWStr)] string invokedArgs,
                [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] NOTIFICATION_USER_INPUT_DATA[] data,
                [In, MarshalAs(UnmanagedType.U4)] uint dataCount);
        }

        [Serializable]
        public struct NOTIFICATION_USER_INPUT_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Key;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Value;
        }

        public void Activate(string appUserModelId, string invokedArgs, NOTIFICATION_USER_INPUT_DATA[] data, uint dataCount)
        {
            OnActivated(invokedArgs, new ToastNotificationUserInput(data), appUserModelId);
        }
    }
}
