/*
 * Sets up and runs a program from a removable drive: it lays out a folder tree under a base folder
 * on the drive, copies the executable in after checking its file version, records the executable
 * name, version and data folder in a portable.ini file, and writes a launcher script beside the
 * tree. Windows and other systems get different layouts, chosen once in the constructor and held
 * in isWindows. ConfigurePaths must run first, since the create, copy, settings and link methods
 * read the paths it sets. CopyExecutable or LoadAppSettings then fill AppEXE and AppVersion for
 * WriteAppSettings, Run and CreateAppLink. CopyRecursively and GetFileCount copy a folder tree
 * with per-file progress.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace PortableApp
{
    class PortableAppClass
    {
        private string AppFolder;
        private string AppDataFolder;
        private string DrivePath;
        /// <summary>
        /// Absolute paths built by ConfigurePaths. On Windows each program gets its own folder
        /// under FullBasePath; elsewhere programs share FullBasePath/bin.
        /// </summary>
        private string FullBasePath;
        private string FullAppPath;
        private string FullAppDataPath;
        /// <summary>
        /// AppVersion and AppEXE come from CopyExecutable or LoadAppSettings and are written to or
        /// read from portable.ini.
        /// </summary>
        private string AppVersion;
        private string AppEXE;
        /// <summary>
        /// Set only by the CreateDirectories_* methods, so their getters return null until those
        /// methods run.
        /// </summary>
        private string FullDocumentationPath;
        private string FullProgrammingPath;

        private IWin32Window owner;

        private Boolean isWindows;

        /// <summary>
        /// Windows is detected from the platform name or the version string. Any other system gets
        /// the lower-case, Linux-style layout.
        /// </summary>
        public PortableAppClass(IWin32Window owner)
        {
            OperatingSystem OSInfo = System.Environment.OSVersion;
            //Find OS Platform
            if (OSInfo.Platform.ToString().Contains("Win") || OSInfo.VersionString.Contains("Microsoft") || OSInfo.VersionString.Contains("Windows"))
                isWindows = true;
            else
                isWindows = false;
            this.owner = owner;
        }

        /// <summary>
        /// Tells whether portable.ini sits where WriteAppSettings puts it. On Windows that is
        /// beside the executable. Elsewhere it is ../etc/&lt;AppDataFolder in lower
        /// case&gt;/portable.ini from the executable's folder, which is the etc branch when the
        /// executable runs from the shared bin folder.
        /// </summary>
        public Boolean isPortableApp(String EXEpath, String AppDataFolder)
        {
            if (isWindows)
                return File.Exists(Path.Combine(Path.GetFullPath(Path.GetDirectoryName(EXEpath)), "portable.ini"));
            return File.Exists(Path.Combine(Path.GetFullPath(Path.Combine(Path.GetFullPath(Path.GetDirectoryName(EXEpath)), "..", "etc", AppDataFolder.ToLower())), "portable.ini"));
        }

        /// <summary>
        /// Derives the layout from the drive root. With AppFolder MyApp and AppDataFolder MyData,
        /// Windows gives &lt;drive&gt;\&lt;base&gt;\MyApp and
        /// &lt;drive&gt;\&lt;base&gt;\AppData\MyData. Elsewhere the result is
        /// &lt;drive&gt;/&lt;base&gt;/bin and &lt;drive&gt;/&lt;base&gt;/etc/mydata, with folder
        /// names lower-cased.
        /// </summary>
        public void ConfigurePaths(String DrivePath, String AppFolder, String AppDataFolder)
        {
            this.AppFolder = (isWindows ? AppFolder : AppFolder.ToLower());
            this.AppDataFolder = (isWindows ? AppDataFolder : AppDataFolder.ToLower());
            this.DrivePath = DrivePath;
            FullBasePath = (isWindows ? Path.Combine(this.DrivePath, "Altelix") : Path.Combine(this.DrivePath, "altelix-linux"));
            FullAppPath = Path.GetFullPath(Path.Combine(FullBasePath, (isWindows ? this.AppFolder : "bin")));
            FullAppDataPath = Path.Combine(FullBasePath, (isWindows ? "AppData" : "etc"), this.AppDataFolder);
        }

        /// <summary>
        /// Creates each level of the path in turn from the root down and skips levels that exist,
        /// so calling it again on an existing tree does nothing. On Windows the first piece is the
        /// drive, so E: becomes E:\. Elsewhere an absolute path splits to an empty first piece and
        /// the walk starts at /, so /media/usb/x visits /media, /media/usb, then /media/usb/x.
        /// </summary>
        private void CreateDirectoryTree(String path)
        {
            String[] SplitPath = path.Split(new Char[] { Path.DirectorySeparatorChar });
            String CurPath = (isWindows ? SplitPath[0] + Path.DirectorySeparatorChar : "/");
            if (!Directory.Exists(CurPath)) Directory.CreateDirectory(CurPath);
            for (Int32 i = 1; i < SplitPath.Length; i++)
            {
                CurPath = Path.Combine(CurPath, SplitPath[i]);
                if (!Directory.Exists(CurPath)) Directory.CreateDirectory(CurPath);
            }
        }

        /// <summary>
        /// Needs ConfigurePaths first. Builds the base, program and data folders. On non-Windows
        /// systems it also builds the shared bin folder (the same folder as FullAppPath there) and
        /// doc/software/&lt;data folder&gt;. Last come the documentation and programming folders,
        /// which also sets their paths for the getters.
        /// </summary>
        public void CreateDirectories()
        {
            CreateDirectoryTree(FullBasePath);
            CreateDirectoryTree(FullAppPath);
            CreateDirectoryTree(FullAppDataPath);
            if (!isWindows)
                CreateDirectoryTree(Path.Combine(FullBasePath, "bin"));
            if (!isWindows)
                CreateDirectoryTree(Path.Combine(FullBasePath, "doc", "software", AppDataFolder));
            CreateDirectories_Documentation();
            CreateDirectories_Programming();
        }

        public void CreateDirectories_Documentation()
        {
            String DocPath = (isWindows ? Path.Combine(FullBasePath, "Documentation") : Path.Combine(FullBasePath, "doc", "documentation"));
            CreateDirectoryTree(DocPath);
            // Stored only after the tree is created, so GetDocumentationPath stays null if
            // creation throws.
            FullDocumentationPath = DocPath;
        }

        public void CreateDirectories_Programming()
        {
            String ProgPath = (isWindows ? Path.Combine(FullBasePath, "Programming") : Path.Combine(FullBasePath, "doc", "programming"));
            CreateDirectoryTree(ProgPath);
            FullProgrammingPath = ProgPath;
        }

        public String GetAppFolder()
        {
            return AppFolder;
        }
        public String GetAppDataFolder()
        {
            return AppDataFolder;
        }
        public String GetAppPath()
        {
            return FullAppPath;
        }
        public String GetAppDataPath()
        {
            return FullAppDataPath;
        }
        public String GetDocumentationPath()
        {
            return FullDocumentationPath;
        }
        public String GetProgrammingPath()
        {
            return FullProgrammingPath;
        }

        /// <summary>
        /// Copies the executable into the program folder, overwriting any copy there, and returns
        /// false only when the user turns down the replacement. On Windows it first compares the
        /// file versions of both copies and asks before replacing. A newer copy on the drive
        /// prompts with No as the default, and an older one prompts with Yes as the default. An
        /// equal version, or a drive version that cannot be read, copies without asking. Other
        /// systems copy without any check.
        /// </summary>
        public Boolean CopyExecutable(String LocalExecutablePath)
        {
            // Set before any prompt, so Run and CreateAppLink know the name even when this method
            // returns false.
            AppEXE = Path.GetFileName(LocalExecutablePath);
            String ExePathToCopy = Path.Combine(FullAppPath, AppEXE);
            if (isWindows)
            {
                //Detect Version of App
                FileVersionInfo VerInfo = FileVersionInfo.GetVersionInfo(LocalExecutablePath);
                Version AppVersion;
                Version.TryParse(VerInfo.FileVersion, out AppVersion);
                // The raw version string is kept for WriteAppSettings.
                this.AppVersion = VerInfo.FileVersion;

                if (File.Exists(ExePathToCopy))
                {
                    FileVersionInfo PortableVerInfo = FileVersionInfo.GetVersionInfo(ExePathToCopy);
                    Version PortableVersion;
                    if (Version.TryParse(PortableVerInfo.FileVersion, out PortableVersion))
                    {
                        if (PortableVersion.CompareTo(AppVersion) == 1)
                        {
                            //Found a high version
                            if (MessageBox.Show(owner,
                                        "A newer version of the program was found in USB drive (v" + PortableVerInfo.FileVersion + ")." + Environment.NewLine +
                                        "Are you sure you want to use replace it with an older version (v" + VerInfo.FileVersion + ")?",
                                        "Use older version?",
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                        MessageBoxDefaultButton.Button2)
                                == DialogResult.No)
                            {
                                return false;
                            }
                        }
                        else if (PortableVersion.CompareTo(AppVersion) < 0)
                        {
                            if (MessageBox.Show(owner,
                                                "An older version of the program was found in the USB drive." + Environment.NewLine +
                                                "Do you want to update version " + PortableVerInfo.FileVersion + " with newer version " + VerInfo.FileVersion + "?",
                                                "Update?",
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question,
                                                MessageBoxDefaultButton.Button1)
                                == DialogResult.No)
                            {
                                return false;
                            }
                        }
                    }
                }

            }
            //Copy program
            File.Copy(LocalExecutablePath, ExePathToCopy, true);
            return true;
        }

        /// <summary>
        /// Starts the copied executable from the drive, using the name set by CopyExecutable or
        /// LoadAppSettings, and returns false when that file is not there.
        /// </summary>
        public Boolean Run()
        {
            if (FullAppPath.Length > 0 && AppEXE.Length > 0 && File.Exists(Path.Combine(FullAppPath, AppEXE)))
            {
                Process.Start(Path.Combine(FullAppPath, AppEXE));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the INI that LoadAppSettings reads back: an INFO section with the date and
        /// version, and a PATHS section with the executable name and data folder, each closed by
        /// [END]. The file goes beside the executable on Windows and to etc/&lt;data folder in
        /// lower case&gt; under the base folder elsewhere. Any failure shows a warning and returns
        /// false.
        /// </summary>
        public Boolean WriteAppSettings()
        {
            try
            {
                //Write Settings file
                using (StreamWriter writer = new StreamWriter(isWindows ? Path.Combine(FullAppPath, "portable.ini") : Path.Combine(FullBasePath, "etc", AppDataFolder.ToLower(), "portable.ini")))
                {
                    writer.WriteLine("[INFO]");
                    //Get Date in YYYY-MM-DD format
                    DateTime D = System.DateTime.Now;
                    writer.WriteLine("Date=" + D.Year.ToString("0000") + "-" + D.Month.ToString("00") + "-" + D.Day.ToString("00"));
                    writer.WriteLine("Version=" + AppVersion);
                    writer.WriteLine("[END]");
                    writer.WriteLine("[PATHS]");
                    writer.WriteLine("AppEXE=" + AppEXE);
                    // The base folder is replaced by .. so the path is relative to the program
                    // folder, one level below the base. For example, <drive>\<base>\AppData\MyData
                    // becomes ..\AppData\MyData, which LoadAppSettings joins back onto the program
                    // folder.
                    writer.WriteLine("AppData=" + FullAppDataPath.Replace(FullBasePath, ".."));
                    writer.WriteLine("[END]");
                }
                return true;
            }
            catch
            {
                MessageBox.Show(owner, "Unexpected error was found while trying to write Portable App settings.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Reads portable.ini from the location used by isPortableApp and WriteAppSettings, and
        /// sets FullBasePath, FullAppPath, FullAppDataPath, AppEXE and AppVersion from it. Returns
        /// true only when the file exists and is read. A missing file returns false silently; a
        /// read error shows a warning and returns false.
        /// </summary>
        public Boolean LoadAppSettings(String EXEpath, String AppDataFolder)
        {
            // Section tracks where the reader is: 0 outside any section, 1 inside [INFO], 2 inside
            // [PATHS]. [END] goes back to 0.
            Int32 Section = 0;
            String Txt, Parameter, Value;

            String AppPath = Path.GetDirectoryName(EXEpath);
            String portableIniPath = "";

            // The base is taken as the parent of the executable's folder, matching the layout
            // ConfigurePaths builds.
            FullBasePath = Path.GetFullPath(Path.Combine(AppPath, ".."));
            if (isWindows)
                portableIniPath = Path.Combine(AppPath, "portable.ini");
            else
                portableIniPath = Path.GetFullPath(Path.Combine(FullBasePath, "etc", AppDataFolder.ToLower(), "portable.ini"));
            if (portableIniPath.Length > 0)
            {
                try
                {
                    if (File.Exists(Path.GetFullPath(portableIniPath)))
                    {
                        //Open Program Settings file
                        using (StreamReader reader = new StreamReader(Path.GetFullPath(portableIniPath)))
                        {
                            Txt = reader.ReadLine();
                            while (Txt != null)
                            {
                                Txt = Txt.Trim();
                                //Check in which section we are
                                if (Section == 0)
                                {
                                    // Section headers match in any case, but the keys below are
                                    // compared case-sensitively, and lines outside a section are
                                    // ignored.
                                    Txt = Txt.ToUpper();
                                    if (Txt == "[INFO]")
                                        Section = 1;
                                    else if (Txt == "[PATHS]")
                                        Section = 2;
                                }
                                else
                                {
                                    if (Txt.ToUpper() == "[END]") Section = 0;
                                    else if (Section == 1)
                                    {
                                        Parameter = GetParameter(Txt, 0);
                                        Value = GetParameter(Txt, 1);
                                        if (Parameter == "Version")
                                            AppVersion = Value;
                                    }
                                    else if (Section == 2)
                                    {
                                        Parameter = GetParameter(Txt, 0);
                                        Value = GetParameter(Txt, 1);
                                        if (Parameter == "AppData")
                                        {
                                            // FullAppPath is set only when an AppData line is
                                            // found, so a file without one leaves it as it was.
                                            FullAppPath = AppPath;
                                            FullAppDataPath = Path.GetFullPath(Path.Combine(AppPath, Value));
                                        }
                                        else if (Parameter == "AppEXE")
                                            AppEXE = Value;
                                    }
                                }
                                Txt = reader.ReadLine();
                            }
                        }
                        return true;
                    }
                }
                catch
                {
                    MessageBox.Show(owner,
                            "An error occurred while trying to load the Program Settings file.",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns piece 0 (the key) or piece 1 (the value) of a key=value line, trimmed. A blank
        /// line or a missing piece gives an empty string. The text is split at every '=', so for
        /// a=b=c piece 1 is b.
        /// </summary>
        private static String GetParameter(String txt, Int32 parameter)
        {
            txt = txt.Trim();
            if (txt.Length == 0) return "";
            String[] Split = txt.Split(new Char[] { '=' });
            if (parameter > Split.Length - 1) return "";
            return Split[parameter].Trim();
        }

        /// <summary>
        /// Writes a launcher in the base folder that starts the executable by a path relative to
        /// that folder, so &lt;drive&gt;\&lt;base&gt;\MyApp\MyApp.exe becomes .\MyApp\MyApp.exe.
        /// The name gets .bat on Windows or .sh elsewhere unless it already contains that text.
        /// Needs ConfigurePaths and AppEXE set first.
        /// </summary>
        public void CreateAppLink(String description, String linkname = "MyApplication.bat")
        {
            String AppExePath = Path.Combine(FullAppPath, AppEXE).Replace(FullBasePath, ".");
            if (isWindows)
            {
                if (!linkname.Contains(".bat")) linkname += ".bat";
                //Create shortcut
                using (StreamWriter writer = new StreamWriter(Path.Combine(FullBasePath, linkname)))
                {
                    writer.WriteLine("@echo off");
                    // start treats its first quoted argument as the window title, so the empty
                    // pair keeps the quoted program path from being taken as the title.
                    writer.WriteLine(@"start """" """ + AppExePath + "\"");
                }
            }
            else
            {
                if (!linkname.Contains(".sh")) linkname += ".sh";
                //Create shortcut
                using (StreamWriter writer = new StreamWriter(Path.Combine(FullBasePath, linkname)))
                {
                    writer.WriteLine("#!/bin/bash");
                    writer.WriteLine(AppExePath);
                }
            }
        }

        /// <summary>
        /// Copies srcFolder itself, not only its contents, into destFolder: source D:\Data with
        /// destination E:\Backup gives E:\Backup\Data. Existing files are overwritten, and
        /// UpdateProgress gets 1 after each file, so a caller can measure progress against
        /// GetFileCount on the same folder. Files are copied before subfolders are entered.
        /// </summary>
        public void CopyRecursively(String srcFolder, String destFolder, Func<int, bool> UpdateProgress)
        {
            String folderName = Path.GetFileName(srcFolder);
            String destFolderPath = Path.Combine(destFolder, folderName);
            if (!Directory.Exists(destFolderPath)) Directory.CreateDirectory(destFolderPath);
            destFolder = destFolderPath;
            foreach (String file in Directory.GetFiles(srcFolder, "*.*"))
            {
                if (file != "." && file != "..")
                {
                    String destFileName = Path.Combine(destFolder, Path.GetFileName(file));
                    File.Copy(file, destFileName, true);
                    if (UpdateProgress != null)
                        UpdateProgress.Invoke(1);
                }
            }
            foreach (String folder in Directory.GetDirectories(srcFolder, "*"))
            {
                if (folder != "." && folder != "..")
                {
                    CopyRecursively(folder, destFolder, UpdateProgress);
                }
            }
        }

        /// <summary>
        /// Counts files in the folder and all its subfolders, the same set CopyRecursively copies,
        /// so the count matches its number of progress calls.
        /// </summary>
        public int GetFileCount(String srcFolder)
        {
            int Count = 0;
            foreach (String file in Directory.GetFiles(srcFolder, "*.*"))
            {
                if (file != "." && file != "..")
                {
                    Count += 1;
                }
            }
            foreach (String folder in Directory.GetDirectories(srcFolder, "*"))
            {
                if (folder != "." && folder != "..")
                {
                    Count += GetFileCount(folder);
                }
            }
            return Count;
        }
    }
}
