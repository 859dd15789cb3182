/*
 * Builds a list of the user's most used programs from Explorer's UserAssist counters in the
 * current user's registry. Both Count keys are read, and each binary value becomes a
 * MostCommonlyUsedAppData whose ROT13-encoded name identifies the launched item; the list is then
 * ordered by focus time, highest first. Each decoded name is resolved in one of two ways. A file
 * path (.exe or shortcut, with a leading known-folder GUID expanded) is used directly. Anything
 * else is treated as an app user model ID and looked up in a map of the Apps folder built on a
 * background task, falling back to the installed package's manifest. Items under system,
 * package-cache or RalveZaCore install folders are dropped, and results are unique by name and by
 * path, up to maxCount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Torritix.Asimov.Logger;
using System.Linq;
using System.Threading.Tasks;
using Windows.Management.Deployment;
using System.Security.Principal;
using System.Xml;
using System.Collections;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Text;
using System.ServiceProcess;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace RalveZa.Helpers
{
    /// <summary>
    /// This class is used for getting app list most commonly used 
    /// </summary>
    class AppsFolderItem
    {
        /// <summary>
        /// Link target from the Apps folder item; null when the shell item has no link target.
        /// </summary>
        public string TargetPath { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// This class is used for parsing most commonly used app data from registry
    /// </summary>
    class MostCommonlyUsedAppData
    {
        /// <summary>
        /// The registry value name as stored, still ROT13-encoded; DecryptRot13 turns it into a
        /// path or an app ID.
        /// </summary>
        public string Rot13Key { get; set; }

        public int RunCount { get; set; }

        public int FocusCount { get; set; }

        public TimeSpan FocusTime { get; set; }

        public DateTimeOffset LastRun { get; set; }

        /// <summary>
        /// Values shorter than 72 bytes leave every counter at its default, so FocusTime is zero
        /// and those entries sort to the end.
        /// </summary>
        public MostCommonlyUsedAppData(string rot13Key, byte[] regData)
        {
            Rot13Key = rot13Key;
            if (regData.Length >= 72)
            {
                RunCount = BitConverter.ToInt32(regData, 4);
                FocusCount = BitConverter.ToInt32(regData, 8);
                FocusTime = TimeSpan.FromMilliseconds(BitConverter.ToInt32(regData, 12));
                // LastRun is read as a Windows FILETIME stored at offset 60.
                LastRun = DateTimeOffset.FromFileTime(BitConverter.ToInt64(regData, 60));
            } 
        }
    }

    /// <summary>
    /// This class is used for sorting of most commonly used app list 
    /// </summary>
    class McuSortComparer : IComparer<MostCommonlyUsedAppData>
    {
        /// <summary>
        /// Sorts by focus time in descending order because y and x are swapped; a null on either
        /// side compares as equal.
        /// </summary>
        public int Compare(MostCommonlyUsedAppData x, MostCommonlyUsedAppData y)
        {
            if (x == null || y == null)
            {
                return 0;
            }

            return TimeSpan.Compare(y.FocusTime, x.FocusTime);
        }
    }

    /// <summary>
    /// Result entry holding a display name and the executable path.
    /// </summary>
    public class MostCommonlyUsedApp
    {
        public string Name { get; set; }

        public string FullPath { get; set; }
    }

    /// <summary>
    /// This helper is for getting most commonly used app list from registry
    /// </summary>
    public static class McuHelper
    {
        /// <summary>
        /// This function is used for getting most commonly used app list with max
        /// </summary>
        public static List<MostCommonlyUsedApp> GetMostCommonlyUsedAppList(int maxCount)
        {
            // Keyed by display name, so a later app with the same name is dropped; mcuTargetPath
            // does the same for paths.
            var appList = new Dictionary<string, MostCommonlyUsedApp>();
            // Started before the registry reads, so the Apps folder is enumerated on a thread-pool
            // thread in the meantime; .Result blocks only when an entry is not a rooted path.
            var appsFolderMap = CreateAppUserModelIdMap();
            var mcuList = CreateMostCommonlyUsedAppDataList(MainKey1);
            mcuList.AddRange(CreateMostCommonlyUsedAppDataList(MainKey2));

            mcuList.Sort(new McuSortComparer());

            // The install location is looked up once and cached. If it is not found, the empty
            // string causes another lookup on the next call.
            if (string.IsNullOrEmpty(_RalveZaCoreInstalledLocation))
            {
                _RalveZaCoreInstalledLocation = GetRalveZaCoreInstalledPath();
            }
            
            var mcuTargetPath = new HashSet<string>();

            foreach (var mcu in mcuList)
            {
                // Checked before each entry, so a maxCount of 0 or less returns an empty list.
                if (appList.Count >= maxCount)
                {
                    break;
                }

                var appPath = DecryptRot13(mcu.Rot13Key);

                // find and expand known-guid-folder
                var fullAppPath = ExpandKnownGuidFolder(appPath);
                // Rooted paths are treated as files; anything else is treated as an app user model
                // ID.
                if (Path.IsPathRooted(fullAppPath))
                {
                    if (fullAppPath.EndsWith(".LNK", StringComparison.OrdinalIgnoreCase) || fullAppPath.EndsWith(".EXE", StringComparison.OrdinalIgnoreCase))
                    {
                        // Shortcuts are resolved to their target. A failed resolve gives an empty
                        // string, which File.Exists rejects.
                        var exeFileName = fullAppPath.EndsWith(".LNK", StringComparison.OrdinalIgnoreCase) ? GetTargetPathFromLink(fullAppPath) : fullAppPath;
                        if (File.Exists(exeFileName) && !IsPathLocationNeedFilterOut(exeFileName))
                        {
                            var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(exeFileName);
                            var app = new MostCommonlyUsedApp();
                            // Uses the trimmed file description from the version resource, or else
                            // the file name without extension. That fallback comes from the
                            // decoded registry path (the shortcut's name for .lnk entries), so it
                            // is upper-case.
                            app.Name = !string.IsNullOrEmpty(fileVersionInfo?.FileDescription?.Trim()) ? fileVersionInfo?.FileDescription?.Trim() : Path.GetFileNameWithoutExtension(fullAppPath);
                            app.FullPath = exeFileName;

                            if (!appList.ContainsKey(app.Name) && !mcuTargetPath.Contains(app.FullPath))
                            {
                                appList[app.Name] = app;
                                mcuTargetPath.Add(app.FullPath);
                            }
                        }
                    }
                }
                else if (appsFolderMap.Result.TryGetValue(appPath.ToUpper(), out AppsFolderItem mcuItem))
                {
                    // Apps folder items that link to an .exe are used directly with the folder's
                    // display name.
                    if (!string.IsNullOrEmpty(mcuItem.TargetPath) && mcuItem.TargetPath.EndsWith(".EXE", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!IsPathLocationNeedFilterOut(mcuItem.TargetPath))
                        {
                            var app = new MostCommonlyUsedApp()
                            {
                                Name = mcuItem.Name,
                                FullPath = mcuItem.TargetPath
                            };

                            if (!appList.ContainsKey(app.Name) && !mcuTargetPath.Contains(app.FullPath))
                            {
                                appList[app.Name] = app;
                                mcuTargetPath.Add(app.FullPath);
                            }
                        }
                    } else
                    {
                        // The part before the last '!' is passed as the package family name; for
                        // example "PUBLISHER.APP_XYZ!APP" gives "PUBLISHER.APP_XYZ". A '!' at
                        // position 0 is ignored.
                        var appName = appPath;
                        var idx = appPath.LastIndexOf("!");
                        if (idx > 0)
                        {
                            appName = appPath.Substring(0, idx);
                        }
                        try
                        {
                            var pManager = new PackageManager();
                            // Packages are looked up for the current user's SID.
                            var packages = pManager.FindPackagesForUser(WindowsIdentity.GetCurrent().User.Value, appName);
                            foreach (var package in packages)
                            {
                                if (package.InstalledLocation != null && package.InstalledLocation.Path != null && !IsPathLocationNeedFilterOut(package.InstalledLocation.Path))
                                {
                                    var doc = new XmlDocument();
                                    doc.XmlResolver = null; // disable for security consideration  [CWE ID 776] [VS ID 97215]
                                    doc.Load(package.InstalledLocation.Path + "\\AppxManifest.xml");
                                    // Only the first Application element's Executable attribute is
                                    // used.
                                    var applicationNode = doc.GetElementsByTagName("Application")?[0];
                                    
                                    var appExeName = applicationNode.Attributes["Executable"]?.Value;
                                    if (!string.IsNullOrEmpty(appExeName))
                                    {
                                        // Skips an executable whose name ends with this process's
                                        // friendly name, so the running app does not list itself.
                                        if (string.IsNullOrEmpty(_CurrentExecutionFileName) || !appExeName.EndsWith(_CurrentExecutionFileName, StringComparison.OrdinalIgnoreCase))
                                        {
                                            var app = new MostCommonlyUsedApp()
                                            {
                                                Name = mcuItem.Name,
                                                FullPath = package.InstalledLocation.Path + "\\" + appExeName
                                            };

                                            // Stops after the first package that has a usable
                                            // executable, whether or not that entry was added.
                                            if (appList.ContainsKey(app.Name) || mcuTargetPath.Contains(app.FullPath))
                                            {
                                                break;
                                            }
                                            appList[app.Name] = app;
                                            mcuTargetPath.Add(app.FullPath);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            // A failure in the package lookup, manifest load or XML read skips
                            // only this entry and is logged at debug level.
                            _Logger.Debug(e.ToString() ?? "");
                        }
                    }
                }
            }
            return appList.Select(s => s.Value).ToList();
        }

        /// <summary>
        /// Rotates an uppercase letter (A-Z) back by 13 positions, wrapping around the alphabet.
        /// Any other character is returned unchanged.
        /// </summary>
        private static char ROT_LEFT_13(char x)
        {
            if (x < 'A' || x > 'Z')
            {
                // Not A-Z, thus don't modify
                return x;
            }

            if (x - 13 >= 'A')
            {
                x = (char)(x - 13);
                return x;
            }
            else
            {
                // Wrap-around case: 'B' has distance 1, giving 'Z' - 11 = 'O'; 'M' gives 'Z'.
                int distance = x - 'A';
                x = (char)('Z' - (13 - distance - 1));
                return x;
            }
        }

        /// <summary>
        /// Upper-cases first, so letters of either case are rotated and the result is all
        /// upper-case; digits, braces and separators pass through. Example: "pnyp.rkr" -&gt;
        /// "CALC.EXE".
        /// </summary>
        private static string DecryptRot13(string valueName)
        {
            var keyPathBuilder = new StringBuilder();
            var upperCaseValueName = valueName.ToUpper();
            for (int i = 0; i < upperCaseValueName.Length; i++)
            {
                keyPathBuilder.Append(ROT_LEFT_13(upperCaseValueName[i]));
            }

            return keyPathBuilder.ToString();
        }

        /// <summary>
        /// Replaces a leading braced GUID (hyphens optional, hex digits upper-case only, which
        /// DecryptRot13 ensures) with that known folder's path. If the lookup returns nothing, the
        /// path comes back unchanged, is not rooted, and is then looked up as an app ID.
        /// </summary>
        private static string ExpandKnownGuidFolder(string path)
        {
            var regex = new Regex(@"^[{][0-9A-F]{8}[-]?([0-9A-F]{4}[-]?){3}[0-9A-F]{12}[}]");
            var match = regex.Match(path);
            if (match.Success)
            {
                var folderPath = GetKnownFolderPath(new Guid(match.Value));
                if (!string.IsNullOrEmpty(folderPath))
                {
                    return path.Replace(match.Value, folderPath);
                }
            }

            return path;
        }

        /// <summary>
        /// Reads the shortcut's target through the Windows Script Host shell COM object; any
        /// exception gives an empty string.
        /// </summary>
        private static string GetTargetPathFromLink(string lnkFileName)
        {
            try
            {
                IWshRuntimeLibrary.IWshShell shell = new IWshRuntimeLibrary.WshShell();
                return ((IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(lnkFileName)).TargetPath;
            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// Reads every binary value under the key in the 64-bit view of HKEY_CURRENT_USER. A
        /// missing key gives an empty list, and non-binary values are skipped.
        /// </summary>
        private static List<MostCommonlyUsedAppData> CreateMostCommonlyUsedAppDataList(string registryPath)
        {
            var result = new List<MostCommonlyUsedAppData>();
            using (RegistryKey localKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Registry64))
            {
                using (var rkMcu = localKey.OpenSubKey(registryPath))
                {
                    foreach (string valueName in rkMcu?.GetValueNames() ?? Array.Empty<string>())
                    {
                        RegistryValueKind valueKind = rkMcu.GetValueKind(valueName);
                        if (valueKind == RegistryValueKind.Binary)
                        {
                            var regData = (byte[])rkMcu.GetValue(valueName);
                            if (regData != null)
                            {
                                var mcuData = new MostCommonlyUsedAppData(valueName, regData);
                                result.Add(mcuData);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps each Apps folder item's upper-cased AppUserModel ID to its name and link target.
        /// Items without an ID are left out, and a later item with the same ID replaces an earlier
        /// one.
        /// </summary>
        private static async Task<Dictionary<string, AppsFolderItem>> CreateAppUserModelIdMap()
        {
            return await Task.Run(() =>
            {
                var result = new Dictionary<string, AppsFolderItem>();
                using (var folder = (ShellObject)KnownFolderHelper.FromKnownFolderId(FOLDERID_APPSFOLDER))
                {
                    if (folder != null)
                    {
                        foreach (ShellObject item in (IKnownFolder)folder)
                        {
                            var mcuItem = new AppsFolderItem() { TargetPath = item?.Properties?.System?.Link?.TargetParsingPath?.Value, Name = item?.Name };
                            var appModelId = item?.Properties?.System?.AppUserModel?.ID?.Value;
                            if (appModelId != null)
                            {
                                result[appModelId.ToUpper()] = mcuItem;
                            }
                            // Each shell item is disposed once its properties have been copied.
                            item?.Dispose();
                        }
                    }
                }
                return result;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the absolute path for the file known by the system
        /// </summary>
        private static string GetKnownFolderPath(Guid guid)
        {
            IntPtr pszPath = IntPtr.Zero;
            string path = "";
            try
            {
                // An HRESULT of 0 (S_OK) means success; any other result leaves the empty string.
                int hr = SHGetKnownFolderPath(guid, 0, IntPtr.Zero, out pszPath);
                if (hr == 0)
                {
                    path = Marshal.PtrToStringUni(pszPath);
                }
            }
            finally
            {
                // Freed in the finally block so the buffer is released even if marshalling the
                // string throws.
                if (pszPath != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pszPath);
                }
            }
            return path;
        }

        /// <summary>
        /// Check if the target path is in the filtered location.
        /// </summary>
        private static bool IsPathLocationNeedFilterOut(string path)
        {
            // A case-insensitive prefix match, so every path under these folders is filtered out;
            // empty prefixes are ignored.
            if ((!string.IsNullOrEmpty(_System32Path) && path.StartsWith(_System32Path, StringComparison.OrdinalIgnoreCase)) ||
                (!string.IsNullOrEmpty(_SystemUwpPath) && path.StartsWith(_SystemUwpPath, StringComparison.OrdinalIgnoreCase)) ||
                (!string.IsNullOrEmpty(_SetupCachePath) && path.StartsWith(_SetupCachePath, StringComparison.OrdinalIgnoreCase)) ||
                (!string.IsNullOrEmpty(_RalveZaCoreInstalledLocation) && path.StartsWith(_RalveZaCoreInstalledLocation, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get RalveZaCore install path from registry
        /// </summary>
        private static string GetRalveZaCoreInstalledPath()
        {
            // Returns an empty string when the uninstall key or its InstallLocation value is
            // missing.
            var result = "";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\{4EA9855C-3339-4AE3-977B-6DF8A369469D}"))
            {
                if (key != null)
                {
                    string installLocation = key.GetValue("InstallLocation") as string;
                    if (!string.IsNullOrEmpty(installLocation))
                    {
                        result = installLocation;
                    }
                }
            }
            return result;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        //uses the Unicode (UTF-16) encoding.
        static extern int SHGetKnownFolderPath(
            [MarshalAs(UnmanagedType.LPStruct)]  Guid rfid,
            uint dwFlags,
            IntPtr hToken,
            out IntPtr ppszPath  // API uses CoTaskMemAlloc
        );

        private static readonly Guid FOLDERID_APPSFOLDER = new Guid("{1e87508d-89c2-42f0-8a7e-645a0f50ca58}");

        /// <summary>
        /// MainKey1 and MainKey2 are the UserAssist Count keys that GetMostCommonlyUsedAppList
        /// reads, both opened under HKEY_CURRENT_USER.
        /// </summary>
        private static readonly string MainKey1 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{CEBFF5CD-ACE2-4F4F-9178-9926F41749EA}\Count";

        private static readonly string MainKey2 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{F4E57C4B-2036-45F0-A9AB-443BCFE33D9F}\Count";

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(McuHelper));

        /// <summary>
        /// Friendly name of the current app domain, compared against the ends of package executable
        /// names.
        /// </summary>
        private static readonly string _CurrentExecutionFileName = AppDomain.CurrentDomain.FriendlyName;

        private static readonly string _SystemUwpPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\SystemApps";

        private static readonly string _System32Path = Environment.GetFolderPath(Environment.SpecialFolder.System);

        private static readonly string _SetupCachePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Package Cache";

        /// <summary>
        /// Filled lazily by GetMostCommonlyUsedAppList and reused while it is non-empty.
        /// </summary>
        private static string _RalveZaCoreInstalledLocation;
    }
}
