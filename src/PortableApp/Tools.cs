/*
 * Looks up, on Windows only, an installed copy of a component in the machine registry and returns
 * a given subfolder of its install tree. It returns an empty string when nothing is found or the
 * system is not Windows. The OS check is the same test the constructor of PortableAppClass makes.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.IO;

namespace PortableApp
{
    public class Tools
    {
        private Boolean isWindows()
        {
            //Detect OS Version
            OperatingSystem OSInfo = Environment.OSVersion;
            //Find OS Platform
            if (OSInfo.Platform.ToString().Contains("Win") || OSInfo.VersionString.Contains("Microsoft") || OSInfo.VersionString.Contains("Windows"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Requires the base key, its InstalledPackages subkey and a value named PackageKey there.
        /// It then tries the component subkeys in the fixed order below and returns the first hit.
        /// A hit is a Path value naming an existing file, where the parent of that file's folder,
        /// joined with subfolder, is an existing directory. For example, Path
        /// C:\Prog\Base\Comp\app.exe with subfolder Docs gives C:\Prog\Base\Docs.
        /// </summary>
        public String FindInstalledPathInWinReg(String PackageKey, String subfolder)
        {
            if (!isWindows()) return "";

            // On 64-bit Windows the keys are read under WOW6432Node, the 32-bit registry view.
            String pRegKeyPath = (Environment.Is64BitOperatingSystem ? @"Software\WOW6432Node\Altelix" : @"Software\Altelix");
            //Check for Altelix install
            RegistryKey Altelix = Registry.LocalMachine.OpenSubKey(pRegKeyPath, false);
            if (Altelix != null)
            {
                //Check for InstalledPackages
                RegistryKey InstalledPackages = Registry.LocalMachine.OpenSubKey(pRegKeyPath + @"\" + "InstalledPackages", false);
                if (InstalledPackages != null)
                {
                    //Check if any local installation has the package
                    if (InstalledPackages.GetValueNames().Contains(PackageKey))
                    {
                        //Try to Find Altelix Components
                        String[] SubKeys = Altelix.GetSubKeyNames();
                        String[] KeysToDetect = { "SolteRia", "TestSoftware", "Spectrometer", "UserCal", "UserSoft", "ICTConfig", "LegendOM" };
                        foreach (String SubKey in KeysToDetect)
                        {
                            if (SubKeys.Contains(SubKey))
                            {
                                RegistryKey Key = Registry.LocalMachine.OpenSubKey(pRegKeyPath + @"\" + SubKey, false);
                                if (Key != null)
                                {
                                    if (Key.GetValueNames().Contains("Path"))
                                    {
                                        String RegPath = Key.GetValue("Path").ToString();
                                        if (File.Exists(RegPath))
                                        {
                                            RegPath = Directory.GetParent(Path.GetDirectoryName(RegPath)).FullName;
                                            RegPath = Path.Combine(RegPath, subfolder);
                                            if (Directory.Exists(RegPath))
                                            {
                                                // All open keys are closed before the hit is
                                                // returned. On the fall-through paths each key is
                                                // closed as its block ends.
                                                Altelix.Close();
                                                InstalledPackages.Close();
                                                Key.Close();
                                                return RegPath;
                                            }
                                        }
                                    }
                                    Key.Close();
                                }
                            }
                        }
                    }
                    InstalledPackages.Close();
                }
                Altelix.Close();
            }
            return "";
        }
    }
}
