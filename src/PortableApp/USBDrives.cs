/*
 * Lists ready removable drives and gives their display labels and root paths in the same order, so
 * an index picked from GetDescriptions selects the path at that index in GetPaths. FindAvailable
 * fills the cached array that both methods read, so it must run first. isDriveDOS checks the file
 * system of a drive named in the form GetPaths returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace PortableApp
{
    public class USBDrives
    {
        DriveInfo[] lstUSBDrives;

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
        /// Windows takes only drives reported as removable. Elsewhere a ready drive of known type
        /// whose root lies under /mnt/ or /media/ also counts. Returns the number found.
        /// </summary>
        public int FindAvailable()
        {
            if (isWindows())
            {
                lstUSBDrives = (from drive in DriveInfo.GetDrives()
                                          where drive.IsReady && drive.DriveType == DriveType.Removable
                                          select drive).ToArray();
            }
            else
            {
                lstUSBDrives = (from drive in DriveInfo.GetDrives()
                                where drive.IsReady && (drive.DriveType == DriveType.Removable || (drive.DriveType != DriveType.Unknown && (drive.RootDirectory.ToString().Contains("/mnt/") || drive.RootDirectory.ToString().Contains("/media/"))))
                                select drive).ToArray();
            }
            return lstUSBDrives.Count();
        }

        /// <summary>
        /// Compares drivePath with each drive's name stripped of backslashes (E:\ becomes E:, the
        /// form GetPaths returns). Returns true if that drive's format name contains ntfs, fat or
        /// dos, which also covers vfat and exfat.
        /// </summary>
        public bool isDriveDOS(String drivePath)
        {
            String PathSel = "";
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            String FormatType;
            foreach (DriveInfo d in allDrives)
            {
                PathSel = d.Name.Replace(@"\", "");
                if (PathSel == drivePath)
                {
                    FormatType = d.DriveFormat.ToLower();
                    if (FormatType.Contains("ntfs") || FormatType.Contains("fat") || FormatType.Contains("dos"))
                        return true;
                }
            }
            return false;
        }

        public String[] GetDescriptions()
        {
            List<String> ListToShow = new List<String>();
            String PathName = "";

            if (lstUSBDrives.Length > 0)
            {
                foreach (DriveInfo D in lstUSBDrives)
                {
                    PathName = D.VolumeLabel;
                    // A drive with no label is shown as USB Drive.
                    if (PathName.Length == 0) PathName = "USB Drive";
                    ListToShow.Add(PathName + " (" + D.Name.Replace(@"\", "") + ", " + SizeInBytesToText(D.TotalSize) + ")");
                }
            }
            return ListToShow.ToArray();
        }

        public String[] GetPaths()
        {
            List<String> ListToShow = new List<String>();

            if (lstUSBDrives.Length > 0)
            {
                foreach (DriveInfo D in lstUSBDrives)
                {
                    ListToShow.Add(D.Name.Replace(@"\", ""));
                }
            }
            return ListToShow.ToArray();
        }

        /// <summary>
        /// Divides by 1024 while the value is above zero and keeps the last nonzero value with its
        /// unit, truncating. For example, 16,000,000,000 bytes goes to 15625000KB, 15258MB, then
        /// 14GB. Zero gives an empty string, and sizes beyond the TB step stay in TB.
        /// </summary>
        private String SizeInBytesToText(long size)
        {
            String newSize = "";
            int i = 0;
            string[] suffix = { "B", "KB", "MB", "GB", "TB" };
            while (size > 0 && i < suffix.Length)
            {
                newSize = size.ToString() + suffix[i];
                size /= 1024;
                i++;
            }
            return newSize;
        }
    }
}
