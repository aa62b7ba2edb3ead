/*
 * Writes and deletes the registry keys that list an application in the Windows Control Panel. The
 * keys are named by a GUID, both under the Control Panel namespace key in HKLM and under the CLSID
 * key in HKCR. CtrlPanelSetupInfo carries the values. SetupEntry checks that the caller is in the
 * built-in Administrators role, validates the three required fields and writes each optional value
 * only when it is set. A resource value is written either as plain text or as a DLL resource
 * reference, depending on whether a DLL path is given and the value parses as an integer.
 * RemoveEntry makes the same role check and deletes both keys.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Security.Principal;
using Torritix.CommandPowerManager.Objects;
using Microsoft.Win32;

namespace Torritix.CommandPowerManager.GUI.Utility
{
    public class CtrlPanelSetupInfo
    {
        /// <summary>
        /// Guid, CanonicalName and ShellCommandPath are required; SetupEntry throws
        /// ArgumentException when any of them is null or empty.
        /// </summary>
        public string Guid = string.Empty;
        public string CanonicalName = string.Empty;
        public string ShellCommandPath = string.Empty;
        public string AppletName = string.Empty; //(optional)

        /// <summary>
        /// Each entry is written as its integer enum value; an empty list writes no category.
        /// </summary>
        public List<CtrlPanelCategories> Category = new List<CtrlPanelCategories>(); //(optional)

        /// <summary>
        /// When this is empty, the resource fields below are written as given instead of as DLL
        /// references.
        /// </summary>
        public string ResourceDllPath = string.Empty; //(optional)
        public string LocalizedNameResource = string.Empty; //(optional)
        public string InfoTipResource = string.Empty; //(optional)
        public string IconResource = string.Empty; //(optional)
        public string TasksFileUrlResource = string.Empty; //(optional)
    }

    public static class CtrlPanel
    {
        public static void SetupEntry(CtrlPanelSetupInfo setup)
        {
            //Requestor must have backup and restore permissions
            //e.g.hold a local administrator token
            var admins = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            // Translating the well-known SID gives the group name in the system's language, so the
            // role check also works where the group is not named Administrators.
            var admin = (NTAccount)admins.Translate(typeof(NTAccount));

            var permission = new PrincipalPermission(null, admin.Value);
            // Checks the current thread principal against that role and throws SecurityException
            // if it is not a member. This happens before any input check or registry write.
            permission.Demand();

            //The three mandatory parameters
            if (string.IsNullOrEmpty(setup.Guid))
                throw new ArgumentException("Missing GUID");

            if (string.IsNullOrEmpty(setup.ShellCommandPath))
                throw new ArgumentException("Missing Shell Command Path");

            if (string.IsNullOrEmpty(setup.CanonicalName))
                throw new ArgumentException("Missing Canonical Name");

            // The GUID text goes into the paths verbatim, so RemoveEntry must be given the same
            // text to find these keys.
            string regPath = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\%guid%\".Replace("%guid%", setup.Guid);
            string regPathHkcr = @"HKCR\CLSID\%guid%\".Replace("%guid%", setup.Guid);
            string regPathHkcrIcon = @"HKCR\CLSID\%guid%\DefaultIcon\".Replace("%guid%", setup.Guid);
            string regPathHkcrCommand = @"HKCR\CLSID\%guid%\Shell\Open\Command\"
                .Replace("%guid%", setup.Guid);

            if (!string.IsNullOrEmpty(setup.AppletName))
                RegistryEx.SaveValue(regPathHkcr + "\\", setup.AppletName, RegistryValueKind.String);

            /* (optional) Specify the name of the executable that launches the control panel applet
             * Required when shell command is in the format rundll32.exe shell32.dll.... */
            RegistryEx.SaveValue(regPath + "\\", setup.CanonicalName, RegistryValueKind.String);
            RegistryEx.SaveValue(regPathHkcr + @"\System.ApplicationName", setup.CanonicalName, RegistryValueKind.String);

            // Category
            if (setup.Category.Count > 0)
            {
                // Example: two categories with enum values 3 and 8 give the string "3,8".
                var categories = setup.Category.ConvertAll(val => ((int)val).ToString());
                var categoryStr = string.Join(",", categories);
                RegistryEx.SaveValue(regPathHkcr + @"\System.ControlPanel.Category", categoryStr, RegistryValueKind.String);
            }

            /*
            return is a string of the format @[DLLPath],-[Resource ID] or [DLLPath], [Resource ID]. The resource ID needs to start with "-" if using the @.
            The DLLPath can be replaced with [%DLLPath%]\[Folder]\file.DLL if the dll or its forlders are spaces.
            [Resource ID] should be replaced with actual ID numbers.
            */
            if (!string.IsNullOrEmpty(setup.ResourceDllPath))
            {
                if (!string.IsNullOrEmpty(setup.LocalizedNameResource))
                {
                    // A numeric value becomes an indirect string reference. Example:
                    // ResourceDllPath C:\App\res.dll with LocalizedNameResource 101 gives
                    // @C:\App\res.dll,-101, stored as ExpandString so environment variables in the
                    // path are expanded.
                    var isInteger = IsInteger(setup.LocalizedNameResource);
                    if (isInteger)
                        RegistryEx.SaveValue(regPathHkcr + @"\LocalizedString", @"@" + setup.ResourceDllPath + @",-" + setup.LocalizedNameResource, RegistryValueKind.ExpandString);
                    else
                        RegistryEx.SaveValue(regPathHkcr + @"\LocalizedString", setup.LocalizedNameResource, RegistryValueKind.String);
                }

                if (!string.IsNullOrEmpty(setup.InfoTipResource))
                {
                    var isInteger = IsInteger(setup.InfoTipResource);
                    if (isInteger)
                        RegistryEx.SaveValue(regPathHkcr + @"\InfoTip", @"@" + setup.ResourceDllPath + @",-" + setup.InfoTipResource, RegistryValueKind.ExpandString);
                    else
                        RegistryEx.SaveValue(regPathHkcr + @"\InfoTip", setup.InfoTipResource, RegistryValueKind.String);
                }

                // Unlike the name and tip, the icon reference has no leading @ and takes the form
                // path,-id. Non-numeric icon text is also stored as ExpandString.
                if (!string.IsNullOrEmpty(setup.IconResource))
                {
                    var isInteger = IsInteger(setup.IconResource);
                    if (isInteger)
                        RegistryEx.SaveValue(regPathHkcrIcon + @"\", setup.ResourceDllPath + @",-" + setup.IconResource, RegistryValueKind.ExpandString);
                    else
                        RegistryEx.SaveValue(regPathHkcrIcon + @"\", setup.IconResource, RegistryValueKind.ExpandString);
                }

                // Uses the same path,-id form as the icon, without @.
                if (!string.IsNullOrEmpty(setup.TasksFileUrlResource))
                {
                    var isInteger = IsInteger(setup.TasksFileUrlResource);
                    if (isInteger)
                        RegistryEx.SaveValue(regPathHkcr + @"\System.Software.TasksFileUrl", setup.ResourceDllPath + @",-" + setup.TasksFileUrlResource, RegistryValueKind.ExpandString);
                    else
                        RegistryEx.SaveValue(regPathHkcr + @"\System.Software.TasksFileUrl", setup.TasksFileUrlResource, RegistryValueKind.ExpandString);
                }
            }
            else
            {
                // Without a DLL path nothing is turned into a reference, not even numeric text.
                if (!string.IsNullOrEmpty(setup.LocalizedNameResource))
                    RegistryEx.SaveValue(regPathHkcr + @"\LocalizedString", setup.LocalizedNameResource, RegistryValueKind.String);

                if (!string.IsNullOrEmpty(setup.InfoTipResource))
                    RegistryEx.SaveValue(regPathHkcr + @"\InfoTip", setup.InfoTipResource, RegistryValueKind.String);

                if (!string.IsNullOrEmpty(setup.IconResource))
                    RegistryEx.SaveValue(regPathHkcrIcon + @"\", setup.IconResource, RegistryValueKind.ExpandString);

                if (!string.IsNullOrEmpty(setup.TasksFileUrlResource))
                    RegistryEx.SaveValue(regPathHkcr + @"\System.Software.TasksFileUrl", setup.TasksFileUrlResource, RegistryValueKind.ExpandString);
            }


            // Written last and on every call, as ExpandString, so variables such as %SystemRoot%
            // in the command are expanded when it runs.
            RegistryEx.SaveValue(regPathHkcrCommand + @"\", setup.ShellCommandPath, RegistryValueKind.ExpandString);

         
        }

        /// <summary>
        /// True for any text int.TryParse accepts, such as 101 or -5, and false for text with
        /// letters or a decimal point.
        /// </summary>
        static bool IsInteger(string text)
        {
            int val;
            return int.TryParse(text, out val);
        }

        /// <summary>
        /// Needs only the GUID that was used at setup; no other field is checked.
        /// </summary>
        public static void RemoveEntry(string guid)
        {
            //Requestor must have backup and restore permissions
            //e.g.hold a local administrator token
            var admins = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            var admin = (NTAccount)admins.Translate(typeof(NTAccount));

            var permission = new PrincipalPermission(null, admin.Value);
            permission.Demand();

            if (string.IsNullOrEmpty(guid))
                throw new ArgumentException("Missing GUID");

            string regPath = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\%guid%\".Replace("%guid%", guid);
            string regPathHkcr = @"HKCR\CLSID\%guid%\".Replace("%guid%", guid);

            // The CLSID key, which holds the icon, command and text values, is removed first, then
            // the HKLM namespace key.
            RegistryEx.RemoveKey(regPathHkcr, true);
            RegistryEx.RemoveKey(regPath, true);
        }


    }
}
