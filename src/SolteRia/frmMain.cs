/*
 * Main window of a serial terminal for measurement devices: it lists and probes serial ports,
 * opens a connection at a chosen or detected baud rate, sends typed commands and shows received
 * data in a coloured rich-text log. Port probing runs on bgWorkerDetect with one thread per port.
 * Results come back through auxDetectedPorts to the completion handler, which fills lstPorts.
 * Received data reaches the log in one of two ways: on Windows, Rx_Listener hands serial events to
 * SetResponse, which marshals onto the UI thread; on other platforms, Global.timerRx polls through
 * timerRx_GUI_Tick. Most state lives in static Global fields (Comm, AvailableDevices,
 * Device_PortID, DevEORF, settings), and btnDisconnect.Visible serves as the connected flag. Load
 * resolves data folders and config, Shown runs detection and wires reception, and a connect must
 * succeed before commands, scripts or sessions per device are used.
 */
using System;
using System.IO.Ports;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Diagnostics;
using System.ComponentModel;
using PortableApp;

namespace SolteRia
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Drives the transfer icon in the status bar. It ticks every 10 ms and counts
		/// timerTxRxImg_Counter down. When the counter is used up, it shows the idle image and
		/// stops itself.
		/// </summary>
		System.Windows.Forms.Timer timerTxRxImg = new System.Windows.Forms.Timer();
		/// <summary>
		/// Milliseconds left before the icon returns to idle. Receiving sets it to 100 and sending
		/// sets it to 150. Each tick takes off the timer interval, so 100 lasts about ten 10 ms
		/// ticks.
		/// </summary>
		int timerTxRxImg_Counter = 0;
		/// <summary>
		/// Checks once per second whether the number of serial port names has changed, and starts a
		/// new detection when it has.
		/// </summary>
		System.Windows.Forms.Timer timerPortCountMonitor = new System.Windows.Forms.Timer();
		/// <summary>
		/// Port-name count taken after the last detection. timerPortCountMonitor_Tick compares the
		/// live count against it.
		/// </summary>
		int CurrentPortCount = 0;
		/// <summary>
		/// True from the moment DetectAndListPorts starts until the worker's completion handler
		/// finishes. While it is set, the monitor tick returns at once, so a port change seen
		/// during detection does not start a second detection.
		/// </summary>
		bool DetectionInProgress = false;

		/// <summary>
		/// Size of the arrow-key history. Once full, the oldest entry is dropped when a new command
		/// is pushed in at index 0.
		/// </summary>
		const int MAX_RECENT_COMMANDS = 40;
		/// <summary>
		/// Arrow-key history. The newest command is at index 0; older ones are shifted toward the
		/// end.
		/// </summary>
		string[] RecentCommands = new string[MAX_RECENT_COMMANDS];
		/// <summary>
		/// Number of valid entries in RecentCommands, from 0 to MAX_RECENT_COMMANDS.
		/// </summary>
		int RecentCommands_Count = 0;
		/// <summary>
		/// History entry currently shown while browsing with Up and Down. 0 is the newest.
		/// </summary>
		int RecentCommands_Index = 0;
		/// <summary>
		/// Browsing state: 0 = not browsing, 1 = last key was Up, 2 = last key was Down. The first
		/// Up press after typing shows the current entry without moving; only later presses step to
		/// older ones.
		/// </summary>
		int RecentCommands_Dir = 0;

		/// <summary>
		/// Printer choice from the last print dialog, handed to the PrintDocument in
		/// btnPrint_Click.
		/// </summary>
		PrinterSettings Printer_Settings = new PrinterSettings();
		bool PrinterSelected = false;

		/// <summary>
		/// Set after a confirmed exit has closed the port. Any later FormClosing call then returns
		/// at once, without asking again or saving twice.
		/// </summary>
		bool flagClosing = false;
		/// <summary>
		/// Set by Ctrl+V, Ctrl+X or Ctrl+C in txtCommand_KeyDown so that txtCommand_KeyPress skips
		/// its character filter. txtCommand_KeyUp clears it.
		/// </summary>
		bool isCopyPaste = false;
		/// <summary>
		/// Set by RunCommand when an echoed command gets a timestamp. SetResponse then puts a
		/// timestamp before the next received chunk and clears the flag, so each reply is stamped
		/// once.
		/// </summary>
		bool fPrintRxTimestamp = false;

		/// <summary>
		/// Tracks whether Ctrl is held. While it is, the log shows a hand cursor, a click on an
		/// echoed command runs it again, and choosing a recent script opens it in the editor
		/// instead of running it.
		/// </summary>
		bool fControlKeyPressed = false;
		/// <summary>
		/// Records an Escape press on KeyDown. Escape in a non-empty command box clears both the
		/// text and this flag, so the same keystroke does not also quit the program on KeyUp.
		/// </summary>
		bool fEscKeyPressed = false;

		/// <summary>
		/// Script editor window. It is only used after isFormOpened("frmScriptEditor") confirms it
		/// is open.
		/// </summary>
		private frmScriptEditor ScriptEditor;
		/// <summary>
		/// Floating list of sent commands. It is opened by RecentCommands_OpenWindow and kept
		/// beside the main window.
		/// </summary>
		private frmCommands RecentCommandsWindow;
		/// <summary>
		/// Position of the commands window relative to the main window's top-right corner. X is
		/// measured from the right edge, so 0 means the two windows touch.
		/// </summary>
		private Point RecentCommandsWindow_LocationOffset;

		/// <summary>
		/// Builds the designer controls, then sets up the icon timer, the colours for each platform
		/// and the drag-and-drop timer. Event wiring that needs a loaded config is left to Load and
		/// Shown.
		/// </summary>
		public frmMain()
		{
			InitializeComponent();
			timerTxRxImg.Enabled = false;
			timerTxRxImg.Interval = 10;
			// The icon timer stays disabled until a send or receive enables it.
			timerTxRxImg.Tick += new EventHandler(timerTxRxImg_Tick);

			// On Windows only the two combo boxes are whitened. Elsewhere the form gets a light
			// grey background and Global.ColorizeControls is applied to every control.
			if (Global.isWindows)
			{
				lstPorts.BackColor = Color.White;
				lstUARTspeed.BackColor = Color.White;
			}
			else
			{
				this.BackColor = Color.FromArgb(240, 240, 240);
				Global.ColorizeControls(this.Controls);
			}

			// A dropped file is opened 100 ms later from a timer tick, not inside the DragDrop
			// event, so the drag operation can finish before a blocking script run starts.
			DragAndDrop_FilePath = "";
			DragAndDrop_tmrOpen.Interval = 100;
			DragAndDrop_tmrOpen.Tick += new EventHandler(this.tmrDragDropOpen_Tick);
		}

		//  *************************************************************
		//  Event on Form Load

		private void frmMain_Load(object sender, EventArgs e)
		{
			// Decides where app data and sessions live before any config is read. A portable
			// install takes its paths from PortableAppClass. Otherwise the code tries a
			// machine-wide folder and falls back to the user's roaming folder.
			PortableAppClass PA = new PortableAppClass(this);

			// Portable detection uses the executable path and the app folder name. If it succeeds,
			// settings load from next to the executable and the title says so.
			if (PA.isPortableApp(Application.ExecutablePath, Global.AppDataFolder))
			{
				PA.LoadAppSettings(Application.ExecutablePath, Global.AppDataFolder);
				Global.AppData = PA.GetAppDataPath();
				Global.isPortable = true;
                this.Text = "SolteRia v" + Application.ProductVersion + " (portable) - © Altelix Enterprises Ltd.";
            }
			else
			{
				this.Text = "SolteRia v" + Application.ProductVersion + " - © Altelix Enterprises Ltd.";

				// Machine-wide location: CommonApplicationData on Windows, /etc elsewhere. Each
				// level (vendor folder, app folder, sessions) is created if it is missing.
				try
				{
					if (Global.isWindows)
					{
						Global.AppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
						if (!Directory.Exists(Path.Combine(Global.AppData, "Altelix")))
							Directory.CreateDirectory(Path.Combine(Global.AppData, "Altelix"));
						if (!Directory.Exists(Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder)))
							Directory.CreateDirectory(Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder));
						if (!Directory.Exists(Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder, "sessions")))
							Directory.CreateDirectory(Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder, "sessions"));
					}
					else
					{
						// On non-Windows the folder names are lower-cased, which the final AppData
						// choice below allows for.
						Global.AppData = Path.Combine("/", "etc");
						if (!Directory.Exists(Path.Combine(Global.AppData, "altelix")))
							Directory.CreateDirectory(Path.Combine(Global.AppData, "altelix"));
						if (!Directory.Exists(Path.Combine(Global.AppData, "altelix", Global.AppDataFolder.ToLower())))
							Directory.CreateDirectory(Path.Combine(Global.AppData, "altelix", Global.AppDataFolder.ToLower()));
						if (!Directory.Exists(Path.Combine(Global.AppData, "altelix", Global.AppDataFolder.ToLower(), "sessions")))
							Directory.CreateDirectory(Path.Combine(Global.AppData, "altelix", Global.AppDataFolder.ToLower(), "sessions"));
					}
				}
				catch
				{
					// Reached when creating the machine-wide folders throws, for example for lack
					// of write access. The same three-level layout is then built under the user's
					// ApplicationData.
					Global.AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					if (!Directory.Exists(Path.Combine(Global.AppData, "Altelix")))
						Directory.CreateDirectory(Path.Combine(Global.AppData, "Altelix"));
					if (!Directory.Exists(Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder)))
						Directory.CreateDirectory(Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder));
					if (!Directory.Exists(Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder, "sessions")))
						Directory.CreateDirectory(Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder, "sessions"));
				}
				// Picks the mixed-case layout if it exists, else the lower-case one used under
				// /etc. AppData ends up pointing at the app folder itself, which SessionSave and
				// SessionLoad join with "sessions".
				Global.AppData = Directory.Exists(Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder)) ? Path.Combine(Global.AppData, "Altelix", Global.AppDataFolder) : Path.Combine(Global.AppData, "altelix", Global.AppDataFolder.ToLower());
			}

			//  *************

			Global.Comm.GetPortsToFilter();
			// Builds the baud list before ConfigLoad runs, so lstUARTspeed has items when the rest
			// of the load continues.
			FillBaudratesList();
			Global.LoadSpecialCommands();

			// ConfigLoad fills the Global settings fields used below, including the saved window
			// geometry and session type.
			Global.ConfigLoad(this);

			//  Fix problems with form geometry
			if (Global.Settings_WinWidth < 500) Global.Settings_WinWidth = 500;
			// Saved sizes below 500×280 are raised to that minimum. A damaged or empty config
			// therefore cannot produce an unusable window.
			if (Global.Settings_WinHeight < 280) Global.Settings_WinHeight = 280;
			this.Width = Global.Settings_WinWidth;
			this.Height = Global.Settings_WinHeight;

			// The saved position is applied only when both Top and Left are positive and lie past
			// the primary screen's origin. Otherwise the designer's CenterScreen placement stays.
			if ((Global.Settings_WinTop > 0) && (Global.Settings_WinTop > Screen.PrimaryScreen.Bounds.Top))
				if ((Global.Settings_WinLeft > 0) && (Global.Settings_WinLeft > Screen.PrimaryScreen.Bounds.Left))
				{
					this.Top = Global.Settings_WinTop;
					this.Left = Global.Settings_WinLeft;
				}
			//  ***********

			Global.RecentCommands.Clear();

			// A global session is restored at start-up. Sessions kept per device are loaded later,
			// in btnConnect_Click, once the device's hardware name and serial are known.
			if (Global.Settings_SessionType == Global.eSessionType.GLOBAL_SESSION)
				SessionLoad();

			// Worker events are wired once here. DetectAndListPorts runs many times, and wiring
			// there would add the same handlers again on each run.
			bgWorkerDetect.WorkerReportsProgress = true;
			bgWorkerDetect.DoWork += new DoWorkEventHandler(bgWorkerDetect_DoWork);
			bgWorkerDetect.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorkerDetect_RunWorkerCompleted);
		}

		
		//  *************************************************************
		//  Event on Form Closing

		private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			// After a confirmed exit has already closed the port, a repeated close request skips
			// every prompt and save.
			if (flagClosing) return;

			// The script editor may refuse to close. When ExternalClose returns false, the whole
			// program close is cancelled.
			if (isFormOpened("frmScriptEditor"))
				if (ScriptEditor.ExternalClose() == false)
				{
					e.Cancel = true;
					return;
				}

			// The exit prompt appears only while connected. On Yes the daisy-chain bus is released
			// and the port closed. Each step's exceptions are swallowed so that closing always
			// continues.
			if (btnDisconnect.Visible == true)
			{
				if (MessageBox.Show(this, "Are you sure you want to Exit?", "Exit program?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					txtCommand.Focus();
					e.Cancel = true;
					return;
				}

				try
				{
					if (Global.DaisyChainEnabled) DaisyChain_FreeBUS(ref Global.Comm);
				}
				catch { }

				try
				{
					// On non-Windows the polling timer is stopped and the code waits 300 ms before
					// the port is closed.
					if (!Global.isWindows)
					{
						Global.timerRx.Enabled = false;
						Thread.Sleep(300);
					}
					Global.Comm.ClosePort();
				}
				catch { }

				flagClosing = true;
			}

			// Session and window geometry are saved on every close that gets this far, connected
			// or not, and ConfigSave writes them out.
			if (Global.Settings_SessionType == Global.eSessionType.GLOBAL_SESSION) SessionSave();

			Global.Settings_WinWidth = this.Width;
			Global.Settings_WinHeight = this.Height;
			Global.Settings_WinTop = this.Top;
			Global.Settings_WinLeft = this.Left;

			Global.ConfigSave(this);
		}

		private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
		{

		}
		

		//  *************************************************************
		//  Detect and display in list all ports

		// #####

		private void frmMain_Shown(object sender, EventArgs e)
		{
			// Shows the overlay and runs one detection, unless a start-up port was given on the
			// command line.
			Thread.Sleep(100);

			InfoWindow(true, "Detecting devices...");

			// Without a start-up port, detection runs at least once even when automatic detection
			// is off in settings. The port-count monitor is then started from the current count,
			// and its Tick handler is attached here, once.
			if (Global.StartUpPort.Length == 0)
			{
				// Detect once at least (also if configured Detection is disabled)
				DetectAndListPorts();

				CurrentPortCount = SerialPort.GetPortNames().Count();
				timerPortCountMonitor.Interval = 1000;
				timerPortCountMonitor.Tick += new EventHandler(timerPortCountMonitor_Tick);
				timerPortCountMonitor.Start();
			}

			InfoWindow(false, "");

			// Windows receives through the serial port's event via Rx_Listener, with AutoReception
			// off until a connection is made. Other platforms poll through Global.timerRx every 60
			// ms; the timer is enabled only after connecting. The CHM help item is offered only on
			// Windows.
			if (Global.isWindows)
			{
				Global.Comm.ReceiverHandler = new clsComm.F_DataReceivedHandler(Rx_Listener);
				Global.Comm.AutoReception = false;
				btnHelp_CHM.Enabled = true;
			}
			else
			{
				btnHelp_CHM.Enabled = false;
				Global.timerRx.Enabled = false;
				Global.timerRx.Interval = 60;
				Global.timerRx.Tick += new EventHandler(this.timerRx_GUI_Tick);

				this.Width += 50; // To Fix text-box size on Mono (Mono doesn't replicate the size as defined in Forms Designer)
				this.Height += 20;
			}

			// *************************** Connection from start-up configuration
			//  Start-up Arguments
			//  ******
			//  STARTUP.PORT
			//  STARTUP.SCRIPT
			//  STARTUP.BAUD <not supported>
			if (Global.StartUpPort.Length > 0)
			{
				// Start-up port: AvailableDevices is rebuilt to hold just the port whose name
				// matches, ignoring case, using the configured baud rate. Detection runs later
				// inside btnConnect_Click, because StartUpPort is not empty.
				Global.AvailableDevices.Clear();

				for (int i = 0; i < Global.Comm.PortsAvailable.Count; i++)
					if (Global.StartUpPort.ToUpper() == Global.Comm.PortsAvailable[i].Name.ToUpper()) {
						Global.sDevice D = new Global.sDevice();
						D.PortName = Global.Comm.PortsAvailable[i].Name;
						D.HwDescriptor = "";
						D.SN = "";
						D.BaudRate = Global.Device_Baudrate;
						Global.AvailableDevices.Add(D);
					}

				// If the named port does not exist, a message is shown and the application exits.
				if (Global.AvailableDevices.Count() == 0)
				{
					MessageBox.Show(this, "Port <" + Global.StartUpPort + "> has not been found!", "Port not found!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					Application.Exit();
				}
				else
				{
					// Selects the list entry whose number equals the start-up baud. The search
					// starts at index 1 and skips the first item, which is "Auto baud-rate"
					// outside engineer mode.
					if (Global.AvailableDevices[0].BaudRate > 0)
						for (int i = 1; i < lstUARTspeed.Items.Count; i++)
							if (Global.ParseInt(lstUARTspeed.Items[i].ToString()) == Global.AvailableDevices[0].BaudRate) {
								lstUARTspeed.SelectedIndex = i;
								break;
							}

					// The bare port name is added as the only entry. btnConnect_Click accepts an
					// entry equal to the PortName, and an empty SN is contained in any string, so
					// the match succeeds.
					lstPorts.Items.Add(Global.AvailableDevices[0].PortName);
					lstPorts.SelectedIndex = 0;
					btnConnect_Click(sender, e);
				}

				this.Cursor = Cursors.Default;
			}
			// *******************************

			isAppLoading = false;

			// Focus goes to the port list when it has entries, otherwise to the detect button, so
			// Enter or Space acts on the likely next step.
			if (lstPorts.Items.Count == 0)
				btnReloadPortsList.Select();
			else
				lstPorts.Focus(); // To get TAPPED on port list

			// The start-up script is handled after any start-up connection attempt, so
			// LoadStartUpScript can see whether a device is connected.
			if (Global.StartUpScript_Path.Length > 0)
				LoadStartUpScript(Global.StartUpScript_Path, Global.StartUpPort);

			// Shows or hides the manual menu items for the current device type, which is
			// DISCONNECTED at this point unless a start-up connection succeeded.
			ConfigHelpPaths();
		}

		/// <summary>
		/// True until the end of frmMain_Shown. While it is set, cancelling in LoadStartUpScript
		/// exits the application instead of just returning.
		/// </summary>
		private bool isAppLoading = true;
		/// <summary>
		/// Handles shortcuts after a key is released, which reaches the form first because
		/// KeyPreview is on. While disconnected, F5 runs detection again; F12 toggles engineer
		/// mode, detects again and rebuilds the baud list. While connected, F12 opens settings, and
		/// Escape quits only if its press was recorded on KeyDown. fEscKeyPressed is cleared only
		/// when AttendKeyboardEvent did not handle the key.
		/// </summary>
		private void frmMain_KeyUp(object sender, KeyEventArgs e)
		{
			fControlKeyPressed = false;
			txtLog.Cursor = Cursors.IBeam;

			if (btnConnect.Visible)
			{
				if (e.KeyCode == Keys.F5)
					btnReloadPortsList.PerformClick();
				else if (e.KeyCode == Keys.F12)
				{
					// Engineer mode keeps unidentified ports in the list, removes "Auto baud-rate"
					// and uses a fixed "\r\n" terminator after connecting. Changing it therefore
					// needs both lists rebuilt.
					Global.fEngineerMode = !Global.fEngineerMode;
					btnReloadPortsList.PerformClick();
					FillBaudratesList();
				}
			}
			else
			{
				if (e.KeyCode == Keys.F12)
				{
					btnSettings.PerformClick();
				}
				if (e.KeyCode == Keys.Escape && fEscKeyPressed)
				{
					btnQuit.PerformClick();
				}
			}

			if (AttendKeyboardEvent(e))
				return;

			fEscKeyPressed = false;
		}

		/// <summary>
		/// The first Ctrl press while the log is enabled (that is, connected) switches the log
		/// cursor to a hand, showing that Ctrl+click runs the command under the mouse. A disabled
		/// log leaves the flag unset.
		/// </summary>
		private void frmMain_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control)
			{
				if (!fControlKeyPressed)
				{
					if (!txtLog.Enabled)
						return;

					fControlKeyPressed = true;
					txtLog.Cursor = Cursors.Hand;
				}
			}
			else
			{
				if (e.KeyCode == Keys.Escape) fEscKeyPressed = true;
			}
		}

		/// <summary>
		/// Set while frmMain_Move repositions the commands window. That window's own Move handler
		/// then does not overwrite the stored offset with the position this code set.
		/// </summary>
		private bool RecentCommandsWindow_Moving = false;
		/// <summary>
		/// Keeps the commands window and the script editor at their offset from the main window's
		/// right edge, pulled back so their right edge stays within the screen width. Example: main
		/// window at X=1800, width 800, offset 0, commands window 184 wide on a 1920-pixel screen
		/// gives 2600+184 &gt; 1920, so X becomes 1736.
		/// </summary>
		private void frmMain_Move(object sender, EventArgs e)
		{
			if (isFormOpened("frmCommands"))
			{
				RecentCommandsWindow_Moving = true;

				Rectangle screenSize = Screen.FromControl(this).Bounds;
				Point NewLocation = new Point(this.Location.X + Size.Width + RecentCommandsWindow_LocationOffset.X, this.Location.Y + RecentCommandsWindow_LocationOffset.Y);

				// For the commands window the right-edge clamp applies only when the new X is
				// positive.
				if ((NewLocation.X > 0) && ((NewLocation.X + RecentCommandsWindow.Width) > screenSize.Width))
					NewLocation.X = screenSize.Width - RecentCommandsWindow.Width;

				RecentCommandsWindow.Location = NewLocation;

				RecentCommandsWindow_Moving = false;
			}

			if (isFormOpened("frmScriptEditor"))
			{
				ScriptEditor_Moving = true;

				Rectangle screenSize = Screen.FromControl(this).Bounds;

				Point NewLocation = new Point(this.Location.X + Size.Width + ScriptEditor_LocationOffset.X, this.Location.Y + ScriptEditor_LocationOffset.Y);
				if ((NewLocation.X + ScriptEditor.Width) > screenSize.Width) NewLocation.X = screenSize.Width - ScriptEditor.Width;

				ScriptEditor.Location = NewLocation;

				ScriptEditor_Moving = false;
			}

		}

		/// <summary>
		/// Busy flag: while a dropped file waits for its timer or its script is running, DragEnter
		/// refuses further drops.
		/// </summary>
		private bool DragAndDrop_isBusy = false;
		private string DragAndDrop_FilePath = ""; System.Windows.Forms.Timer DragAndDrop_tmrOpen = new System.Windows.Forms.Timer();
		/// <summary>
		/// A file drop is accepted (Copy effect) only while connected, not busy, and with the form
		/// enabled and focusable. In any other case the effect stays None and Windows shows the
		/// drop as refused.
		/// </summary>
		private void frmMain_DragEnter(object sender, DragEventArgs e)
		{
			if (btnDisconnect.Visible)
				if (!DragAndDrop_isBusy)
					if (this.Enabled) if (this.CanFocus)
						if (e.Data.GetDataPresent(DataFormats.FileDrop))
							e.Effect = DragDropEffects.Copy;
		}

		/// <summary>
		/// Only the first dropped file is used; the rest are ignored. The file is opened from the
		/// timer tick.
		/// </summary>
		private void frmMain_DragDrop(object sender, DragEventArgs e)
		{
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

			if (files.Length == 0)
				return;

			DragAndDrop_FilePath = files[0];
			DragAndDrop_isBusy = true;
			DragAndDrop_tmrOpen.Start();
		}

		/// <summary>
		/// Stops the timer first so that it fires once per drop. Only script extensions (.fcs,
		/// .fce, .py, .pye) are added to the recent list and run; any other file is silently
		/// ignored. The busy flag is cleared in both cases, after RunScript returns.
		/// </summary>
		private void tmrDragDropOpen_Tick(object sender, EventArgs e)
		{
			DragAndDrop_tmrOpen.Stop();

			string Extension = Path.GetExtension(DragAndDrop_FilePath).ToLower();

			if (Extension == ".fcs" || Extension == ".fce" || Extension == ".py" || Extension == ".pye")
			{
				RecentScriptsList_Add(DragAndDrop_FilePath);
				RunScript(DragAndDrop_FilePath);
			}

			DragAndDrop_isBusy = false;
		}
				

		//  *************************************************************
		//  Reload ports list

		private void btnReloadPortsList_Click(object sender, EventArgs e)
		{
			DetectAndListPorts();
		}

		// #####
		
		public void DetectAndListPorts()
		{
			// UI side of detection. It shows the overlay, disables the whole form, clears
			// fDetectNewOnly, stops the port monitor so its tick cannot start detection again, and
			// empties the list. Then it starts bgWorkerDetect. The completion handler re-enables
			// everything and restarts the monitor.
			lblStatus.Text = "Searching devices...";
			InfoWindow(true, "Detecting devices...");

			btnReloadPortsList.Enabled = true;
            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

			DetectionInProgress = true;

			// Reset "Detect New Only" flag
			Global.fDetectNewOnly = false;

			// Stop port count monitor, to avoid a loop
			timerPortCountMonitor.Stop();

			lstPorts.Items.Clear();

			// RunWorkerAsync throws while the worker is still busy, so the code waits in 25 ms
			// steps. DoEvents keeps the window painting meanwhile.
			while (bgWorkerDetect.IsBusy)
			{
				Thread.Sleep(25);
				Application.DoEvents();
			}
			bgWorkerDetect.RunWorkerAsync();
		}
		
		#region Port Count Monitor

		//  *************************************************************
		//  Update Ports list - Device detection in separated Threads

		private void bgWorkerDetect_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread. It refreshes Global.Comm's port list, rebuilds
			// AvailableDevices with every port marked DETECTING, and then, if detection is
			// enabled, probes all ports at once and waits for them. The results go into
			// auxDetectedPorts as labels; this method itself never touches lstPorts.
			Global.Comm.UpdatePortsList();

			Thread.Sleep(25);

			Global.AvailableDevices.Clear();
			// A new list object replaces the cleared one. Anything holding the previous list
			// object no longer sees AvailableDevices.
			Global.AvailableDevices = new List<Global.sDevice>();

			for (int i = 0; i < Global.Comm.PortsAvailable.Count; i++)
			{
				Global.sDevice D = new Global.sDevice();
				D.Status = Global.eDeviceStatus.DETECTING;
				D.PortName = Global.Comm.PortsAvailable[i].Name;
				D.HwDescriptor = "";
				D.SN = "";
				D.BaudRate = 0;
				Global.AvailableDevices.Add(D);
			}
			

			auxDetectedPorts.Clear();
			// The list of port labels is still built below when detection is off. Those entries
			// have no hardware descriptor and so show up as bare port names.
			if (Global.DeviceDetection == true)
			{
				Thread[] T = new Thread[Global.AvailableDevices.Count()];

				for (int i = 0; i < Global.AvailableDevices.Count(); i++)
					if (Global.AvailableDevices[i].Status == Global.eDeviceStatus.DETECTING)
					{
						// Copies the loop index so each lambda captures its own value. Capturing i
						// directly would let threads see a later or out-of-range index.
						int aux = i;
						T[i] = new Thread(() => Global.DetectDevice(aux));
						T[i].Start();
					}
				
				// Waits until no probe thread is alive. A pass sleeps 10 ms for each live thread,
				// so three running probes make a pass last about 30 ms.
				bool anyAlive;
				do
				{
					anyAlive = false;

					for (int i = 0; i < Global.AvailableDevices.Count(); i++)
					{
                        if (T[i] != null && T[i].IsAlive)
						{
							anyAlive = true;
							Application.DoEvents();
							Thread.Sleep(10);
						}

						// Entries that a probe marked DETECTED become PROCESSED. The entry is read
						// into a local, changed and written back by index.
						if (Global.AvailableDevices[i].Status == Global.eDeviceStatus.DETECTED)
						{
							Global.sDevice D = Global.AvailableDevices[i];
							D.Status = Global.eDeviceStatus.PROCESSED;
							Global.AvailableDevices[i] = D;
						}
					}
				} while (anyAlive);

				//  Remove unknown devices 
				if (Global.fEngineerMode == false)
				{
					// Outside engineer mode, ports whose probe found no hardware descriptor are
					// dropped. The loop runs backwards so RemoveAt does not shift entries not yet
					// visited.
					for (int i = Global.AvailableDevices.Count() - 1; i >= 0; i--)
					{
						if (Global.AvailableDevices[i].HwDescriptor == "")
							Global.AvailableDevices.RemoveAt(i);
					}
				}
				//  ************

				// Refresh list of last used baudrates for each port
				if (Global.AvailableDevices.Count > 0)
				{
					// Records each remaining port's detected baud in LastUsedBaudrates by port
					// name, overwriting any earlier value.
					for (int i = 0; i < Global.AvailableDevices.Count; i++)
					{
						string P = Global.AvailableDevices[i].PortName;
						if (Global.LastUsedBaudrates.ContainsKey(P))
							Global.LastUsedBaudrates[P] = Global.AvailableDevices[i].BaudRate;
						else
							Global.LastUsedBaudrates.Add(P, Global.AvailableDevices[i].BaudRate);
					}
				}
			}
			
			if (Global.AvailableDevices.Count > 0)
				for (int i = 0; i < Global.AvailableDevices.Count; i++)
					auxDetectedPorts.Add(GetDevicePortDescription(i));
		}

		/// <summary>
		/// Labels built on the worker thread and read by the completion handler on the UI thread.
		/// </summary>
		public List<string> auxDetectedPorts = new List<string>();

		/// <summary>
		/// Builds a list label from the device at Index: the type name, then the serial number if
		/// any, then ", N fib" when the fibre count is above 1, then the port in parentheses.
		/// Example: an ICT device with SN 1234, 4 fibres, on COM3 gives "ICT 1234, 4 fib (COM3)";
		/// with nothing known it is just "COM3". btnConnect_Click and LoadStartUpScript rely on
		/// this "(PORT)" suffix and on the SN being contained.
		/// </summary>
		private string GetDevicePortDescription(int Index)
		{
			Global.eDeviceType devType = Global.GetDeviceType(Global.AvailableDevices[Index].HwDescriptor);
			string L = "";

			if (devType == Global.eDeviceType.FUNCTIONAL)
				L += "Functional";
			else if (devType == Global.eDeviceType.ICT)
				L += "ICT";
			else if (devType == Global.eDeviceType.IR)
				L += "IR";
			else if (devType == Global.eDeviceType.LEGEND)
				L += "Legend";
			else if (devType == Global.eDeviceType.LOWLIGHT)
				L += "LowLight";
            else if (devType == Global.eDeviceType.DISPLAY_TESTER)
                L += "Display Tester";
            else if (devType == Global.eDeviceType.SPECTROMETER)
				L += "Spectrometer";
			else if (devType == Global.eDeviceType.RGB_ANALYSER)
				L += "RGB Analyser";
			else if (devType == Global.eDeviceType.RGB_BOARD)
				L += "RGB demo board";
			else if (devType == Global.eDeviceType.RGB_REFERENCE)
				L += "RGB Reference";

			// Add SN number
			if ((Global.AvailableDevices[Index].SN != null) && (Global.AvailableDevices[Index].SN.Length > 0))
				L += " " + Global.AvailableDevices[Index].SN;

			// Add nº of fibers
			if (Global.AvailableDevices[Index].nFib > 1)
				L += ", " + Global.AvailableDevices[Index].nFib.ToString() + " fib";

			// The port is in parentheses only when a prefix exists. Otherwise the label is the
			// bare port name, which btnConnect_Click matches by equality.
			if (L.Length > 0)
				L += " (" + Global.AvailableDevices[Index].PortName + ")";
			else
				L += Global.AvailableDevices[Index].PortName;

			return L;
		}

		/// <summary>
		/// Runs on the UI thread when the worker ends. It fills lstPorts, picks a default entry,
		/// sizes the combo box and enables the connect controls. It then resets the port count,
		/// signals Global.DetectionCompleted, restarts the monitor and re-enables the form.
		/// </summary>
		private void bgWorkerDetect_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			//  GUI Control
			if (auxDetectedPorts.Count > 0)
			{
				// Sorting happens before the labels are added, so lstPorts and auxDetectedPorts
				// share indices, which the preselection loop below relies on. The order does not
				// follow AvailableDevices.
				auxDetectedPorts.Sort();
				for (int i = 0; i < auxDetectedPorts.Count; i++)
					lstPorts.Items.Add(auxDetectedPorts[i]);
			}

			if ((Global.DeviceDetection == true) && (lstPorts.Items.Count > 0))
			{
				if (Global.Settings_LastPortUsed.Length > 0)
				{
					// Matches the last used port including the closing parenthesis, so "COM3"
					// selects "... (COM3)" but not "... (COM30)". If several labels match, the
					// last one wins.
					for (int i = 0; i < auxDetectedPorts.Count(); i++)
						if (auxDetectedPorts[i].Contains(Global.Settings_LastPortUsed + ")"))
							lstPorts.SelectedIndex = i;
				}

				// Without a remembered match, the last entry in sorted order is selected.
				if (lstPorts.SelectedIndex == -1)
					lstPorts.SelectedIndex = lstPorts.Items.Count - 1;
			}

			if (lstPorts.Items.Count > 0)
			{
				string Ls = "";
				for (int i = 0; i < lstPorts.Items.Count; i++)
				{
					// Finds the longest label so the combo box can be sized to fit it.
					if (lstPorts.Items[i].ToString().Length > Ls.Length)
						Ls = lstPorts.Items[i].ToString();
				}
				Graphics Gr = this.CreateGraphics();
				SizeF L = Gr.MeasureString(Ls, lstPorts.Font);
				Gr.Dispose();

				// Dropdown width is the text width plus 3 and the box width plus 25, leaving room
				// for the arrow. Example: a 120-pixel label gives a dropdown of 123 and a box of
				// 145.
				lstPorts.DropDownWidth = (int)L.Width + 3;
				lstPorts.Width = (int)L.Width + 25;

				lstPorts.Enabled = true;
				lstUARTspeed.Enabled = true;
				btnConnect.Enabled = true;
				selectDC.Enabled = true;
				lblStatus.Text = "Please, select a device...";
			}
			else
			{
				lstPorts.Enabled = false;
				lstUARTspeed.Enabled = false;
				btnConnect.Enabled = false;
				// When nothing was found the connect controls stay disabled and only detection is
				// possible.
				lblStatus.Text = "No devices found!";
			}

			// The count is taken again after detection, so ports that appeared while it ran do not
			// make the monitor start it again.
			CurrentPortCount = SerialPort.GetPortNames().Count();

			// Signals waiters in other code that a detection round has finished.
			Global.DetectionCompleted.Set();

			timerPortCountMonitor.Start();

			DetectionInProgress = false;

			if (lstPorts.Items.Count > 0)
				lstPorts.Focus(); // To get TAPPED on port list
			else
				btnReloadPortsList.Select();

			InfoWindow(false, "");
			btnReloadPortsList.Enabled = true;
            this.Enabled = true;
			this.Cursor = Cursors.Default;
			
		}

		/// <summary>
		/// Only a change in the number of port names triggers detection. The new count is stored
		/// before DetectAndListPorts so the same change is not acted on twice.
		/// </summary>
		private void timerPortCountMonitor_Tick(object sender, EventArgs e)
		{
			if (DetectionInProgress == true) return;

			string[] P = SerialPort.GetPortNames();
			if (CurrentPortCount != P.Count())
			{
				CurrentPortCount = P.Count();
				DetectAndListPorts();
			}
		}
		#endregion
		
		#region Start-up configuration from arguments
		
		//  *************************************************************
		public void LoadStartUpScript(string Path, string PortName)
		{
			// Resolves which device a script should run on, connects to it if needed, and then
			// runs the script or opens it in the editor, depending on Settings_ScriptExtCall_Run.
			// PortID indexes Global.AvailableDevices; -1 means still undecided.
			int PortID = -1;

			//  Find desired port
			if (PortName.Length > 0)
			{
				//  This uses list of tested devices!
				for (int i = 0; i < Global.AvailableDevices.Count(); i++)
					if (PortName == Global.AvailableDevices[i].PortName)
						PortID = i;

				//  Port Not available!
				if (PortID == -1) {
					// Port named by the script is missing. No exits during start-up or returns
					// later; Yes leaves PortID at -1 so the selection dialog below is shown.
					if (MessageBox.Show(this, "The port \"" + PortName + "\" configured in the script <" + Path + "> is not available or does not exist." + Environment.NewLine + "Would you like to connect to a different port?", "Port not found", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) {
						if (isAppLoading)
							Application.Exit();
						else
							return;
					}
				}
				else if (PortID != Global.Device_PortID && Global.Device_PortID != -1) {
					// Script wants another port than the connected one. No keeps the current
					// device, Yes switches to the script's port, and Cancel aborts, exiting during
					// start-up.
					DialogResult R = MessageBox.Show(this, "The port configured in the script (" + PortName + ") is different than the one being used." + Environment.NewLine + "Do you want to disconnect from " + Global.AvailableDevices[Global.Device_PortID].PortName + " and connect to " + PortName + "?", "Port mismatch", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (R == DialogResult.No) {
						PortID = Global.Device_PortID;
					}
					else if (R == DialogResult.Cancel) {
						if (isAppLoading)
							Application.Exit();
						else
							return;
					}
				}
			}
			else
				if (Global.Device_PortID != -1)
					PortID = Global.Device_PortID;

			if (PortID == -1)
			{
				// Lets the user choose a device. The dialog's answer comes back through
				// Global.FormResponse as an index into AvailableDevices.
				frmSelectLA FormStartUp = new frmSelectLA();
				if (FormStartUp.ShowDialog(this) == DialogResult.Cancel)
				{
					FormStartUp.Dispose();
					if (isAppLoading)
						Application.Exit();
					else
						return;
				}
				else
					FormStartUp.Dispose();

				PortID = (int)Global.FormResponse;
			}

			if (PortID >= 0)
			{
				// Finds the list entry by building the label again for PortID. If no entry
				// matches, IndexOf's -1 is raised to 0 and the first entry is selected.
				lstPorts.SelectedIndex = Math.Max(0, lstPorts.Items.IndexOf(GetDevicePortDescription(PortID)));
				// Switching devices means disconnecting the current one first, so btnConnect opens
				// the new port cleanly.
				if (Global.Device_PortID != -1 && PortID != Global.Device_PortID)
					btnDisconnect.PerformClick();
				
				if (PortID != Global.Device_PortID)
					btnConnect.PerformClick();
				
				// The script is used only if the connection is up. If connecting failed during
				// start-up, the application exits.
				if (btnDisconnect.Visible)
				{
					if (Global.Settings_ScriptExtCall_Run)
					{
						RunScript(Path);
					}
					else
					{
						ScriptEditor_OpenWindow();
						ScriptEditor.OpenScript(Path, false, -1);
					}
				}
				else
					if (isAppLoading)
						Application.Exit();
			}
		}
		#endregion

		//  *************************************************************
		private void FillBaudratesList()
		{
			// Rebuilds the baud-rate choices with index 0 selected. Outside engineer mode "Auto
			// baud-rate" comes first, and btnConnect_Click finds it with Text.Contains("Auto") to
			// use each device's detected rate. Other entries carry the number that is parsed on
			// connect.
			lstUARTspeed.Items.Clear();
            if (!Global.fEngineerMode)
				lstUARTspeed.Items.Add("Auto baud-rate");
			lstUARTspeed.Items.Add("57600 baud");
			lstUARTspeed.Items.Add("9600 baud");
			lstUARTspeed.Items.Add("19200 baud");
			lstUARTspeed.Items.Add("38400 baud");
			lstUARTspeed.Items.Add("115200 baud");
			lstUARTspeed.Items.Add("230400 baud");
            lstUARTspeed.Items.Add("460800 baud");
            lstUARTspeed.Items.Add("921600 baud");
            lstUARTspeed.SelectedIndex = 0;
		}


		/// <summary>
		/// Delegate type used to call SetResponse again on the UI thread.
		/// </summary>
		private delegate void SetResponseCallback(string text);
		/// <summary>
		/// Appends a received chunk to the log. Called from the serial event thread, it first calls
		/// itself again through Invoke, which blocks until the UI thread has run it. It handles a
		/// trailing carriage return split across chunks, an optional timestamp, optional display of
		/// control characters, the Rx icon and Rx file logging.
		/// </summary>
		private void SetResponse(string text)
		{
			try
			{
				if (txtLog.InvokeRequired)
				{
					SetResponseCallback d = new SetResponseCallback(SetResponse);
					this.Invoke(d, new object[] { text });
				}
				else
				{
					// Unless special characters are shown, end-of-transmission characters (ASCII
					// 4) are removed before display and logging.
					if (!Global.Settings_PrintSpecialChars)
						text = text.Replace("\u0004", "");

					if (text.Length > 0)
					{
						// A trailing '\r' is held back in Global.UART_CR_pending and placed before
						// the next chunk. A "\r\n" split across two reads is then written as one
						// pair. Example: "OK\r" then "\n" writes "OK" and then "\r\n".
						if (text[text.Length - 1] == '\r')
						{
							Global.UART_CR_pending = true;
							text = text.Substring(0, text.Length - 1);
						}
						else if (Global.UART_CR_pending == true)
						{
							text = "\r" + text;
							Global.UART_CR_pending = false;
						}

						// The timestamp requested by the last echoed command is written in grey
						// before the reply, then the request is cleared.
						if (fPrintRxTimestamp == true)
						{
							string S = "[" + DateTime.Now.ToString("HH:mm:ss.fff") + "] ";
							txtLog.SelectionColor = Color.Gray;
							txtLog.SelectedText = S;
							txtLog.SelectionStart += S.Length;

							fPrintRxTimestamp = false;
						}

						// Moves the insertion point to the end of the log and sets blue as the
						// colour for received text.
						txtLog.SelectionStart = txtLog.Text.Length + 1;
						txtLog.SelectionColor = Color.Blue;
						// Shows each byte below 32 in grey as "[n]" and every other byte in blue.
						// Example: "OK\r\n" is shown as "OK[13][10]". Before each colour change
						// the insertion point moves past what was just added, so each run of one
						// colour is written separately.
						if (Global.Settings_PrintSpecialChars == true)
						{
							byte[] chars = System.Text.Encoding.ASCII.GetBytes(text);
							for (int i = 0; i < text.Length; i++)
							{
								Color C = chars[i] < 32 ? Color.Gray : Color.Blue;
								if (C != txtLog.SelectionColor)
								{
									txtLog.SelectionStart += txtLog.SelectedText.Length;
									txtLog.SelectionColor = C;
								}

								if (C == Color.Blue)
									txtLog.SelectedText += ((char)chars[i]).ToString();
								else
									txtLog.SelectedText += "[" + chars[i].ToString() + "]";
							}
						}
						else
							txtLog.SelectedText = text;

						// Every received chunk also empties the command box, so text half-typed
						// during a reply is lost.
						txtLog.ScrollToCaret();
						txtCommand.Clear();

						// Shows the receive icon; the icon timer puts the idle image back after
						// about 100 ms.
						imgRxStatus.Image = imgTransfer_Rx.Image;
						timerTxRxImg_Counter = 100;
						timerTxRxImg.Enabled = true;

						// Rx logging opens the log file, appends the chunk and closes it again for
						// each chunk. Write errors are ignored so logging never interrupts
						// reception.
						if ((Global.Logging_Enabled == true) && (Global.Logging_File.Length > 0) && (Global.Logging_Rx == true))
							try
							{
								StreamWriter w = new StreamWriter(Global.Logging_File, true);
								w.Write(text);
								w.Close();
							}
							catch { }

					}
				}
			}
			catch (Exception e)
			{
				// Any failure while writing to the log, including during Invoke, is reported in a
				// message box.
				MessageBox.Show(this, "Error!" + Environment.NewLine + e.Message);
			}
		}
		
		/// <summary>
		/// Serial DataReceived handler, called on a thread other than the UI thread. It reads
		/// everything buffered and passes it to SetResponse, which marshals to the UI.
		/// </summary>
		private void Rx_Listener(object sender, SerialDataReceivedEventArgs e)
		{
			SerialPort sp = (SerialPort)sender;

			if (sp.BytesToRead == 0) return;

			string Data = sp.ReadExisting();
			if (Data.Length > 0)
				SetResponse(Data);
		}
		
		#region Hub Device functions

		/// <summary>
		/// Sends GETIP through Global.Comm and returns the reply text. Returns "" when sending
		/// fails, when the response is flagged as a syntax error, or when it is empty.
		/// </summary>
		private string GetIP(ref clsComm Comm)
		{
			if (Global.Comm.SendCommand("GETIP", true))
			{
				clsComm.sCommResponse Response = Global.Comm.ReceiveData(200, 0, Global.DevEORF, true, true);
				if ((Response.SyntaxError == false) && Response.Response.Length > 0)
					return Response.Response;
			}
			return "";
		}
		#endregion

		//  *************************************************************
		private string GetFirmwareVersion(ref clsComm Comm)
		{
			// Sends GETVERSION the same way. btnConnect_Click treats an empty result as a failed
			// connection.
			if (Global.Comm.SendCommand("GETVERSION", true))
			{
				clsComm.sCommResponse Response = Global.Comm.ReceiveData(200, 0, Global.DevEORF, true, true);
				if ((Response.SyntaxError == false) && Response.Response.Length > 0)
					return Response.Response;
			}
			return "";
		}

		//  *************************************************************
		//  Daisy Chain things
		private bool DaisyChain_FreeBUS(ref clsComm Comm)
		{
			// Releases the daisy-chain bus. Returns true only when the reply is exactly "OK",
			// without syntax error, and Elapsed is 300 or less; any other outcome, including a
			// failed send, gives false.
			if (Global.Comm.SendCommand("BUSFREE", true))
			{
				clsComm.sCommResponse Response = Global.Comm.ReceiveData(300, 0, Global.DevEORF, true, true);
				if ((Response.SyntaxError == true) || Response.Response.Length == 0 || Response.Elapsed > 300)
					return false;

				if (Response.Response == "OK")
					return true;
				else
					return false;
			}
			return false;
		}

		/// <summary>
		/// Asks the master device for the bus on behalf of SerialNumber and returns 0, 1 or 2 as
		/// listed below. Only an "OK" reply within 300 counts as success.
		/// </summary>
		private int DaisyChain_GetBUS(ref clsComm Comm, string SerialNumber)
		{
			//  Returned Value:
			//  0 - Port error or no response from master
			//  1 - BUS Acquired
			//  2 - Access denied from master device

			string Command = "";
			// Serials longer than 4 characters are zero-padded to 6, others to 4. Example: "12"
			// sends "BUSGET0012" and "12345" sends "BUSGET012345".
			if (SerialNumber.Length > 4) Command = "BUSGET" + SerialNumber.PadLeft(6, '0');
			else Command = "BUSGET" + SerialNumber.PadLeft(4, '0');

			if (Global.Comm.SendCommand(Command, true))
			{
				clsComm.sCommResponse Response = Global.Comm.ReceiveData(300, 0, Global.DevEORF, true, true);
				// An empty reply or one slower than 300 gives 0; any other reply that is not "OK"
				// is read as a refusal, 2.
				if (Response.Response.Length == 0 || Response.Elapsed > 300)
					return 0;

				if (Response.Response == "OK")
					return 1;
				else
					return 2;
			}
			return 0;
		}

		// *************************  Timers

		private void timerRx_GUI_Tick(object sender, EventArgs e)
		{
			// Polling receiver for platforms without the serial event. The timer is disabled while
			// the tick works and enabled again at the end, so ticks never overlap. The interval
			// adapts to the amount of data: 300 or more characters gives 20 ms, 100 or more gives
			// 32 ms, fewer gives 40 ms, and none gives 60 ms. Example: 150 characters gives 32 ms.
			Global.timerRx.Enabled = false;
			string Data = Global.Comm.ReceiveAllData();

			int n = Data.Length;
			if (n > 0)
			{
				if (n >= 300)
					Global.timerRx.Interval = 20;
				else if (n >= 100)
					Global.timerRx.Interval = 32;
				else
					Global.timerRx.Interval = 40;

				// Here end-of-transmission characters are always removed, and there is no
				// carriage-return holding, timestamp or control-character display as in
				// SetResponse.
				Data = Data.Replace("\u0004", "");
				n = Data.Length;

				txtLog.SelectionStart = txtLog.Text.Length;
				txtLog.SelectionColor = Color.Blue;
				txtLog.SelectedText = Data;
				txtLog.ScrollToCaret();
				txtCommand.Clear();

				imgRxStatus.Image = imgTransfer_Rx.Image;
				timerTxRxImg_Counter = 100;
				timerTxRxImg.Enabled = true;

				if ((Global.Logging_Enabled == true) && (Global.Logging_File.Length > 0) && (Global.Logging_Rx == true))
					try
					{
						StreamWriter w = new StreamWriter(Global.Logging_File, true);
						w.Write(Data);
						w.Close();
					}
					catch { }
			}
			else
				Global.timerRx.Interval = 60;

			Global.timerRx.Enabled = true;
		}

		/// <summary>
		/// Counts the icon time down by the timer interval. Once it reaches zero or below, the
		/// timer stops and the idle image is restored.
		/// </summary>
		private void timerTxRxImg_Tick(object sender, EventArgs e)
		{
			if (timerTxRxImg_Counter > 0)
			{
				timerTxRxImg_Counter -= timerTxRxImg.Interval;
			}
			else
			{
				timerTxRxImg.Enabled = false;
				imgRxStatus.Image = imgTransfer_Idle.Image;
			}
		}
		#region Connection

		//  *************************************************************
		private void btnConnect_Click(object sender, EventArgs e)
		{
			// Connect sequence. It disables the form and stops the port monitor, then runs these
			// steps: daisy-chain serial prompt, mapping of the list entry to a device index, baud
			// choice, detection if needed, opening the port with a baud fallback, device
			// identification, session handling and a UI switch to connected. Every failure jumps
			// to early_out, which closes the port, re-enables the form and restarts the monitor.
			this.Enabled = false;
			this.Cursor = Cursors.WaitCursor;
				
			timerPortCountMonitor.Stop();
					
			//		***********************
			if ((string)selectDC.Tag == "On")
			{
				using (frmSN dlgSN = new frmSN())
				{
					if (dlgSN.ShowDialog(this) == DialogResult.Cancel) goto early_out;
					Global.DaisyChainSN = dlgSN.SelectedSN;
				}
				Global.DaisyChainEnabled = true;
			}
			else
			{
				Global.DaisyChainEnabled = false;
				Global.DaisyChainSN = "";
			}


			//  FIND SELECTED DEVICE
			if (lstPorts.SelectedIndex == -1) goto early_out;
			// The selected label matches a device when it equals the port name or ends with
			// "(PORT)" and also contains the device's SN. If nothing matches, Device_PortID keeps
			// its previous value.
			for (int i = 0; i < Global.AvailableDevices.Count; i++)
			{
				string D = lstPorts.Items[lstPorts.SelectedIndex].ToString();
				string P = Global.AvailableDevices[i].PortName;
				if ((D == P || D.EndsWith("(" + P + ")")) && D.Contains(Global.AvailableDevices[i].SN))
				{
					Global.Device_PortID = i;
					break;
				}
			}
			lblStatus.Text = "Connecting to " + lstPorts.Text + "...";
			InfoWindow(true, "Connecting...");

			// Baud choice: a Legend entry uses the detected baud and hub mode; "Auto" uses the
			// detected baud with hub mode off; any other entry uses the number parsed from the
			// selected text. The last branch leaves Comm.isHub as it was.
			Global.Device_Baudrate = 0;
			if (lstPorts.Text.Contains("Legend"))
			{
				Global.Device_Baudrate = Global.AvailableDevices[Global.Device_PortID].BaudRate;
				Global.Comm.isHub = true;
			}
			else if (lstUARTspeed.Text.Contains("Auto"))
			{
				Global.Comm.isHub = false;
				Global.Device_Baudrate = Global.AvailableDevices[Global.Device_PortID].BaudRate;
			}
			else
				Global.Device_Baudrate = Convert.ToInt32(Global.Comm.ParseNumeric(lstUARTspeed.Text));
			

			//  **********************
			if (!(Global.DeviceDetection == true) || Global.StartUpPort.Length > 0)
			{
				Global.DetectDevice(Global.Device_PortID);

				if (Global.AvailableDevices[Global.Device_PortID].HwDescriptor == "")
				{
					this.Cursor = Cursors.Default;
					MessageBox.Show(this, "Unable to identify a valid Altelix device connected to " + Global.AvailableDevices[Global.Device_PortID].PortName, "Detection error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					goto early_out;
				}
			}


			// OpenPort takes the baud by ref. If the first attempt fails, the requested rate is
			// kept for the message, the rate is set to 0 and the open is retried. The value
			// written back is reported as the detected rate. Engineer mode retries with an
			// explicit 8-N-1, no-handshake configuration.
			if (!Global.Comm.OpenPort(Global.AvailableDevices[Global.Device_PortID].PortName, ref Global.Device_Baudrate))
			{
				int BaudRateFounded = Global.Device_Baudrate;
				Global.Device_Baudrate = 0;

				if (Global.fEngineerMode)
				{
					if (!Global.Comm.OpenPort(Global.AvailableDevices[Global.Device_PortID].PortName, ref Global.Device_Baudrate, Parity.None, 8, Handshake.None, StopBits.One, false))
					{
						MessageBox.Show(this, "The port could not be opened." + Environment.NewLine + "Check that it is not being used by any other application.", "Connection error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						goto early_out;
					}
				}
				else
				{
					if (!Global.Comm.OpenPort(Global.AvailableDevices[Global.Device_PortID].PortName, ref Global.Device_Baudrate))
					{
						MessageBox.Show(this, "The port could not be opened." + Environment.NewLine + "Check that it is not being used by any other application.", "Connection error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						goto early_out;
					}
				}

				// The rate that worked is stored in the device entry and selected in the baud
				// list; the search starts at index 1, skipping the first item.
				Global.sDevice D = Global.AvailableDevices[Global.Device_PortID];
				D.BaudRate = Global.Device_Baudrate;
				Global.AvailableDevices[Global.Device_PortID] = D;
				MessageBox.Show(this, "A baud-rate of " + BaudRateFounded.ToString() + "bps was selected, but " + Global.Device_Baudrate.ToString() + "bps was detected and will be used instead.", "Different baudrate detected", MessageBoxButtons.OK, MessageBoxIcon.Information);
				for (int i = 1; i < lstUARTspeed.Items.Count; i++)
					if (Global.ParseInt(lstUARTspeed.Items[i].ToString()) == Global.Device_Baudrate)
					{
						lstUARTspeed.SelectedIndex = i;
						break;
					}
			}

			//  Configure UART for Engineer mode
			if (Global.fEngineerMode)
			{
				Global.DevEORF = "\r\n";
				lblStatus.Text = "Connected to " + Global.AvailableDevices[Global.Device_PortID].PortName + " @ " + Global.Device_Baudrate.ToString() + " baud";
			}
			// ***********************
			else
			{
				// Normal mode identifies the device: the descriptor must be present, the
				// terminator comes from detection, and the type is derived from the descriptor.
				// Then hubs and plain devices split.
				Global.Device_Hw = Global.AvailableDevices[Global.Device_PortID].HwDescriptor;

				//		***********************
				if (Global.Device_Hw == "")
				{
					MessageBox.Show(this, "Unable to communicate with the LED Analyser." + Environment.NewLine + "Please, ensure that communication cables are properly connected and the port is not being used by other applications.", "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					goto early_out;
				}

				Global.DevEORF = Global.AvailableDevices[Global.Device_PortID].EORF;

				// Detect device type
				Global.Device_Type = Global.GetDeviceType(Global.Device_Hw);

				// Hubs get their serial from a GetSerial exchange and a fixed "fHub" firmware
				// label. Descriptors containing "Hub-A" or "Hub-H" also get their IP address added
				// to the status line.
				if (Global.CheckValidHub(Global.Device_Hw) == true)
				{
					Global.Device_Fw = "fHub";
					Global.Device_SN = Global.GetSerial(ref Global.Comm, Global.DevEORF);
					if (Global.Device_SN == "")
					{
						MessageBox.Show(this, "Unable to communicate with the LED Analyser." + Environment.NewLine + "Please, ensure that communication cables are properly connected and the port is not being used by other applications.", "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						goto early_out;
					}

					string PrintableEORF = Global.DevEORF.Replace("\r", "[13]").Replace("\n", "[10]").Replace("\u0004", "[04]");
					lblStatus.Text = "Connected to " + Global.AvailableDevices[Global.Device_PortID].PortName + " @ " + Global.Device_Baudrate.ToString() + " baud, SN:" + Global.Device_SN + ", FWv:" + Global.Device_Fw + ", " + Global.Device_Hw + ", EORF:" + PrintableEORF;
					if (Global.Device_Hw.Contains("Hub-A") || Global.Device_Hw.Contains("Hub-H"))
						lblStatus.Text += ", IP:" + GetIP(ref Global.Comm);
				}
				else
				{
					// Devices that are not hubs must have a serial from detection and must answer
					// GETVERSION; either failing aborts the connect.
					Global.Device_SN = Global.AvailableDevices[Global.Device_PortID].SN;
					if (Global.Device_SN == "")
					{
						MessageBox.Show(this, "Unable to communicate with the LED Analyser." + Environment.NewLine + "Please, ensure that communication cables are properly connected and the port is not being used by other applications.", "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						goto early_out;
					}

					Global.Device_Fw = GetFirmwareVersion(ref Global.Comm);
					if (Global.Device_Fw == "")
					{
						MessageBox.Show(this, "Unable to communicate with the LED Analyser." + Environment.NewLine + "Please, ensure that communication cables are properly connected and the port is not being used by other applications.", "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						goto early_out;
					}

					if (Global.DaisyChainEnabled == true)
					{
						// Daisy chain requires a descriptor that starts with the fixed prefix
						// tested here and is 10 or 11 characters long. The bus is freed first,
						// then requested for DaisyChainSN; if the request fails, the bus is freed
						// again and the connect aborts.
						if (Global.Device_Hw.IndexOf("Altelix ") != 0 || (Global.Device_Hw.Length != 10 && Global.Device_Hw.Length != 11))
						{
							MessageBox.Show(this, "This device does not support Daisy Chain.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							goto early_out;
						}
						else
						{
							DaisyChain_FreeBUS(ref Global.Comm);
							if (DaisyChain_GetBUS(ref Global.Comm, Global.DaisyChainSN) != 1)
							{
								MessageBox.Show(this, "Timeout detected while trying togive the bus to the device " + Global.DaisyChainSN, "Daisy chain error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								DaisyChain_FreeBUS(ref Global.Comm);
								goto early_out;
							}
						}
					}

					string PrintableEORF = Global.DevEORF.Replace("\r", "[13]").Replace("\n", "[10]").Replace("\u0004", "[04]");
					lblStatus.Text = "Connected to " + Global.AvailableDevices[Global.Device_PortID].PortName + " @ " + Global.Device_Baudrate.ToString() + " baud, SN:" + Global.Device_SN + ", FWv:" + Global.Device_Fw + ", EORF:" + PrintableEORF;
					if (Global.Device_Hw.Contains("Hub-A") || Global.Device_Hw.Contains("Hub-H"))
						lblStatus.Text += ", IP:" + GetIP(ref Global.Comm);
				}
				//		***********************
			}
			//		***********************

			Global.Settings_LastPortUsed = Global.AvailableDevices[Global.Device_PortID].PortName;

			//		***********************

			if (Global.Settings_PrintConnectionStatus == true)
			{
				// Optional green line in the log recording which device, descriptor, port and baud
				// the connection uses.
				txtLog.SelectionColor = Color.Green;
				txtLog.SelectionStart = txtLog.Text.Length;
				txtLog.SelectedText = "[CONNECTED TO " + Global.AvailableDevices[Global.Device_PortID].SN  + " (" + Global.AvailableDevices[Global.Device_PortID].HwDescriptor  + ") in " + Global.AvailableDevices[Global.Device_PortID].PortName + " @ " + Global.AvailableDevices[Global.Device_PortID].BaudRate.ToString() + " ]" + Environment.NewLine;
				txtLog.ScrollToCaret();
			}

			//		***********************

			if (Global.Settings_SessionType == Global.eSessionType.DEVICE_SESSION)
			{
				txtLog.Clear();
				SessionLoad();
			}
			else if (Global.Settings_SessionType == Global.eSessionType.ON_CONNECT)
			{
				txtLog.Clear();
			}

			//		***********************

			Global.Device_nFib = Global.AvailableDevices[Global.Device_PortID].nFib;
			// A fibre count of zero or below from detection is replaced by 20.
			if (Global.Device_nFib <= 0) Global.Device_nFib = 20;


			//		***********************
			Global.LoadAutocompletionDictionary(Global.Device_Type);

			//		***********************
			btnReloadPortsList.Enabled = false;

			lstPorts.Enabled = false;
			lstUARTspeed.Enabled = false;
			btnDisconnect.Visible = true;
			btnConnect.Visible = false;
			txtLog.Enabled = true;
			txtLog.BackColor = Color.White;
			btnSettings.Enabled = true;
			selectDC.Enabled = false;
			btnSave.Enabled = true;
			btnPrint.Enabled = true;
			btnClearLog.Enabled = true;
			btnRunScript.Enabled = true;
			btnEditScript.Enabled = true;
			btnInfoCommands.Enabled = true;
			btnHelp_Commands.Enabled = true;

			//		***********************
			Thread.Sleep(150);

			if (Global.isWindows)
				Global.Comm.AutoReception = true;
			else
				Global.timerRx.Enabled = true;
			//		***********************
		
			if (isFormOpened("frmScriptEditor"))
				ScriptEditor.AllowRun(true);
			
			if (isFormOpened("frmCommands"))
				RecentCommandsWindow.Enabled = true;

			ConfigHelpPaths();

			this.Enabled = true;
			this.Cursor = Cursors.Default;
			txtCommand.Enabled = true;
			txtCommand.Focus();
			InfoWindow(false, "");
			return;
		
		
			// Shared failure exit. It hides the overlay, re-enables the form, resets the status
			// and closes the port. It restarts the monitor stopped at the start, so hot-plug
			// detection resumes.
			early_out:
			InfoWindow(false, "");
			this.Enabled = true;
			this.Cursor = Cursors.Default;
			lblStatus.Text = "Please, select a device...";
			Global.Comm.ClosePort();
			timerPortCountMonitor.Start();
		}
		#endregion

		#region Send Commands
		/// <summary>
		/// History browsing. Up first shows the entry at the current index and then steps to older
		/// ones, up to the oldest. Down works only after browsing has started and steps toward
		/// index 0. Example with history C, B, A (C newest): Up shows C, Up B, Up A, Up stays A,
		/// Down B.
		/// </summary>
		private void txtCommand_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up)
			{
				if (RecentCommands_Count == 0) return;

				if (RecentCommands_Dir > 0 && RecentCommands_Count > 1 && RecentCommands_Index < RecentCommands_Count - 1)
					RecentCommands_Index++;

				txtCommand.Text = RecentCommands[RecentCommands_Index];
				txtCommand.SelectionStart = RecentCommands[RecentCommands_Index].Length;
				RecentCommands_Dir = 1;
				txtCommand.ForeColor = SystemColors.WindowText;
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Down)
			{
				if (RecentCommands_Count == 0 || RecentCommands_Dir == 0) return;

					if (RecentCommands_Count > 1 && RecentCommands_Index > 0)
						RecentCommands_Index--;

					txtCommand.Text = RecentCommands[RecentCommands_Index];
					txtCommand.SelectionStart = RecentCommands[RecentCommands_Index].Length;
					RecentCommands_Dir = 2;
				txtCommand.ForeColor = SystemColors.WindowText;
				e.Handled = true;
			}
			else if (e.Control)
			{
				// Clipboard shortcuts set isCopyPaste so the KeyPress filter lets pasted or cut
				// text through.
				if (e.KeyCode == Keys.V || e.KeyCode == Keys.X || e.KeyCode == Keys.C)
					isCopyPaste = true;
			}
		}

		/// <summary>
		/// When the command box holds a selected autocomplete suggestion, Tab accepts it by moving
		/// the caret to the end. The base handling, which would move focus to the next control, is
		/// skipped.
		/// </summary>
		protected override bool ProcessTabKey(bool forward)
		{
			if (txtCommand.Focused)
			{
				if (txtCommand.SelectionLength > 0)
				{
					txtCommand.SelectionStart = txtCommand.Text.Length;
					return false;
				}
			}
			return base.ProcessTabKey(forward);
		}

		/// <summary>
		/// Filters typed characters. Escape empties a non-empty box and cancels the pending quit.
		/// Allowed are '#' to '&amp;', '(' to '+', '-' to '~' except '`', and control characters
		/// below '\n' such as Backspace; others, like space, '!', '"', quote and comma, are
		/// rejected. Any allowed key ends history browsing.
		/// </summary>
		private void txtCommand_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (isCopyPaste) return;

			if (e.KeyChar == 27)
			{
				if (txtCommand.Text.Length > 0)
				{
					txtCommand.Text = string.Empty;
					fEscKeyPressed = false;
				}
			}
			else if (e.KeyChar != '\r')
			{
				if ((e.KeyChar >= '#' && e.KeyChar <= '&') ||
					(e.KeyChar >= '(' && e.KeyChar <= '+') ||
					(e.KeyChar >= '-' && e.KeyChar <= '~' && e.KeyChar != '`') ||
					(e.KeyChar < '\n')
					)
				{
					RecentCommands_Index = 0;
					RecentCommands_Dir = 0;
				}
				else
					e.Handled = true;
			}
			else if (e.KeyChar == '\r')
			{
				// Enter on an empty box does nothing. When a suggestion is selected, the first
				// Enter only accepts it, and a second Enter sends.
				if (txtCommand.Text.Length == 0) return;

				e.Handled = true;
				if (txtCommand.SelectionLength > 0)
				{
					txtCommand.SelectionStart = txtCommand.Text.Length;
					return;
				}

				// After a successful send, a command different from the newest history entry is
				// added to Global.RecentCommands, and to the commands window when that setting is
				// on.
				string C = txtCommand.Text;
				if (RunCommand(C) == true)
				{
					if (C != RecentCommands[0] || Global.RecentCommands.Count == 0)
					{
						if (Global.Settings_ShowRecentCommandsList == true)
						{
							RecentCommands_OpenWindow();
							RecentCommandsWindow.AddCommand(C);
						}

						Global.RecentCommands.Add(C);

						this.Focus();
						txtCommand.Focus();
					}

					// Pushes a new command in at index 0 by shifting every slot down one; the
					// entry in the last slot falls off. Count grows only up to
					// MAX_RECENT_COMMANDS. Repeating the newest command leaves the history
					// unchanged.
					if (C != RecentCommands[0])
					{
						if (RecentCommands_Count > 0)
						{
							for (int i = RecentCommands.Length - 1; i > 0; i--)
								RecentCommands[i] = RecentCommands[i - 1];
						}
						if (RecentCommands_Count < RecentCommands.Length)
							RecentCommands_Count++;

						RecentCommands[0] = C;
					}
						
					RecentCommands_Index = 0;
					RecentCommands_Dir = 0;
					
					txtCommand.Clear();
				}
			}
		}
		#endregion
		#region Recent Commands List Window
		/// <summary>
		/// Opens the commands window once, at the remembered size, beside the main window's right
		/// edge and inside the screen. The offset recorded here is what frmMain_Move keeps.
		/// </summary>
		private void RecentCommands_OpenWindow()
		{
			if (isFormOpened("frmCommands"))
				return;

			RecentCommandsWindow = new frmCommands();

			RecentCommandsWindow.Size = RecentCommandsWindow_Size;
			RecentCommandsWindow.Show(this);

			Rectangle screenSize = Screen.FromControl(this).Bounds;

			int left = this.Left + this.Width;
			int top = this.Top;

			//  Fix position to avoid going off screen
			if ((left + RecentCommandsWindow.Width) > screenSize.Width) left = screenSize.Width - RecentCommandsWindow.Width;
			// Clamps the top edge to 0 and the bottom edge to the screen height so the whole
			// window is visible.
			if (top < 0) top = 0;
			if ((top + RecentCommandsWindow.Height) > screenSize.Height) top = screenSize.Height - RecentCommandsWindow.Height;

			RecentCommandsWindow.Location = new Point(left, top);
			// Offset X is measured from the main window's right edge. Example: main window at
			// X=100, 800 wide, commands window at X=900 gives an offset of 0.
			RecentCommandsWindow_LocationOffset = new Point(RecentCommandsWindow.Location.X - Location.X - Size.Width, RecentCommandsWindow.Location.Y - Location.Y);


			RecentCommandsWindow.Move += new System.EventHandler(RecentCommandsWindow_Move);
			RecentCommandsWindow.Resize += new System.EventHandler(RecentCommandsWindow_Resize);

			// Focus goes back to the command box so typing continues after the window opens.
			this.Focus();
			txtCommand.Focus();
		}

		/// <summary>
		/// The size is remembered only in the normal window state and when larger than 25×35, so
		/// minimized or collapsed sizes are never reused on the next opening.
		/// </summary>
		private void RecentCommandsWindow_Resize(object sender, EventArgs e)
		{
			if (RecentCommandsWindow.WindowState == FormWindowState.Normal && RecentCommandsWindow.Width > 25 && RecentCommandsWindow.Height > 35)
				RecentCommandsWindow_Size = RecentCommandsWindow.Size;
		}

		private Size RecentCommandsWindow_Size = new Size(184, 276);
		/// <summary>
		/// A move made by the user updates the offset. A move caused by frmMain_Move is skipped
		/// through the moving flag.
		/// </summary>
		private void RecentCommandsWindow_Move(object sender, EventArgs e)
		{
			if (RecentCommandsWindow_Moving) return;
			RecentCommandsWindow_LocationOffset = new Point(RecentCommandsWindow.Location.X - Location.X - Size.Width, RecentCommandsWindow.Location.Y - Location.Y);
		}
		#endregion

		//  *****************
		public bool RunCommand(string Command)
		{
			// Main send path, used by the command box and by Ctrl+click in the log. It echoes the
			// command, handles commands this program acts on itself, logs the transmission, sends,
			// and reconnects after an accepted baud change. Returns true when the command counts
			// as sent and belongs in history; false after quit, close, a bad LOGON path or a send
			// failure.
			bool rBaudRateChange = false;
			bool rLoggingOn = false;

			string S;
			// The rates a SETBAUD command must name to trigger the reconnect prompt.
			string[] Baudrates = new string[] { "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };

			//			*************
			if (Global.Settings_EchoCommands)
			{
				// Echo in black at the end of the log. With special characters shown, a blank line
				// comes first and a grey "[13][10]" follows the command. With timestamps on send,
				// a grey timestamp comes first and the reply gets one too.
				txtLog.SelectionStart = txtLog.Text.Length;
				if (Global.Settings_PrintSpecialChars)
				{
					txtLog.SelectedText = Environment.NewLine;
					txtLog.SelectionStart += Environment.NewLine.Length;
				}

				if (Global.Settings_PrintTimestampOnSend == true)
				{
					S = "[" + DateTime.Now.ToString("HH:mm:ss.fff") + "] ";
					txtLog.SelectionColor = Color.Gray;
					txtLog.SelectedText = S;
					txtLog.SelectionStart += S.Length;

					fPrintRxTimestamp = true;
				}

				txtLog.SelectionColor = Color.Black;
				if (Global.Settings_PrintSpecialChars == true)
				{
					txtLog.SelectedText = Command;
					txtLog.SelectionStart += txtLog.SelectedText.Length;
					txtLog.SelectionColor = Color.Gray;
					txtLog.SelectedText = "[13][10]" + Environment.NewLine;
				}
				else
					txtLog.SelectedText = Command + Environment.NewLine;
				txtLog.ScrollToCaret();
			}

			// Shows the send icon for about 150 ms.
			imgRxStatus.Image = imgTransfer_Tx.Image;
			timerTxRxImg_Counter = 150;
			timerTxRxImg.Enabled = true;

			//			*************
			if (Command.ToUpper() == "QUIT")
			{
				btnDisconnect.Visible = false;
				btnConnect.Visible = true;

				Application.Exit();
				return false;
			}
			else if (Command.ToUpper() == "BUSFREE" || Command.ToUpper().Contains("BUSGET"))
			{
				if (Command.ToUpper() == "BUSFREE")
				{
					Global.DaisyChainEnabled = false;
					Global.DaisyChainSN = "";
				}
				else
				{
					Global.DaisyChainEnabled = true;
					Global.DaisyChainSN = Command.Substring(6);
				}
			}
			else if (Command.ToUpper() == "DISABLEEOT")
			{
				Global.DevEORF = Global.DevEORF.Replace("\u0004", "");
				Global.sDevice GlobalDevice = Global.AvailableDevices[Global.Device_PortID];
				GlobalDevice.EORF = Global.DevEORF;
				Global.AvailableDevices[Global.Device_PortID] = GlobalDevice;
			}
			else if (Command.ToUpper() == "ENABLEEOT")
			{
				if (Global.DevEORF.Contains("\u0004") == false)
				{
					Global.DevEORF = Global.DevEORF + "\u0004";
					Global.sDevice GlobalDevice = Global.AvailableDevices[Global.Device_PortID];
					GlobalDevice.EORF = Global.DevEORF;
					Global.AvailableDevices[Global.Device_PortID] = GlobalDevice;
				}
			}
			else if (Command.ToUpper().Contains("SETBAUD") || Command.ToUpper().Contains("BUSSETBAUD"))
			{
				bool isBaudrateCommand = false;
				for (int i = 0; i < Baudrates.Count(); i++)
					if (Command.ToUpper().Trim().Contains("SETBAUD" + Baudrates[i]))
					{
						isBaudrateCommand = true;
						break;
					}

				if (isBaudrateCommand && Command.Length > 7 && Global.ParseInt(Command) != Global.Device_Baudrate)
				{
					if (MessageBox.Show(this, "A Command to change the baudrate was detected." + Environment.NewLine + "Do you want to reconnect using this new baudrate settings?", "New baudrate detected.", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						rBaudRateChange = true;
				}
			}
			else if (Command.ToUpper() == "LOGOFF")
			{
				Global.Logging_Enabled = false;
				rLoggingOn = true;
			}
			else if (Command.ToUpper().IndexOf("LOGON:") == 0)
			{
				string Data = Command.Substring(6);
				Data = Data.Replace("\"", "");
				Data = Data.Replace("'", "");

				if (Data.Contains(","))
				{
					Global.Logging_Tx = false;
					Global.Logging_Rx = false;

					string[] Params = Data.Split(',');
					Data = Params[0];

					for (int i = 1; i < Params.Count(); i++)
					{
						string aux = Params[i].Trim();
						if (aux.Length > 0)
						{
							if (aux == "TX")
								Global.Logging_Tx = true;
							else if (aux == "RX")
								Global.Logging_Rx = true;
						}
					}
				}
				else
				{
					Global.Logging_Tx = false;
					Global.Logging_Rx = true;
				}

				// [MYDOCUMENTS] and [DESKTOP] are replaced with the user's folders before the path
				// is checked.
				Data = Data.Replace("[MYDOCUMENTS]", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
				Data = Data.Replace("[DESKTOP]", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));

				// On platforms other than Windows, backslashes become slashes and doubled slashes
				// are collapsed, so a path written for Windows still resolves.
				if (!Global.isWindows)
					Data = Data.Replace("\\", "/").Replace("//", "/");

				try
				{
					// The path must be valid, its folder must exist and the file name must not be
					// blank. Each failure shows a message and returns false, so the command stays
					// out of history.
					Data = Path.GetFullPath(Data);
				}
				catch (Exception)
				{
					MessageBox.Show(this, "Unable to start Logging." + Environment.NewLine + "Bad file path '" + Data + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}

				string Dir = Path.GetDirectoryName(Data);
				if (!Directory.Exists(Dir))
				{
					MessageBox.Show(this, "Unable to start Logging." + Environment.NewLine + "Bad file path '" + Dir + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}

				string FileName = Path.GetFileName(Data);
				if (FileName.Trim().Length == 0)
				{
					MessageBox.Show(this, "Unable to start Logging." + Environment.NewLine + "Bad file name '" + FileName + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}

				Global.Logging_File = Path.GetFullPath(Path.Combine(Dir, FileName));
				Global.Logging_Enabled = true;
				rLoggingOn = true;
			}
			else if (Command.ToUpper() == "CLOSE")
			{
				Command = "";
				btnDisconnect.PerformClick();
				return false;
			}
			else if (Command.ToUpper() == "CLS")
			{
				Command = "";
				btnClearLog.PerformClick();
				return true;
			}
			// *************
			if (Global.Logging_Enabled == true)
				if (Global.Logging_File.Length > 0)
				{
					if (Global.Logging_Tx == true)
					{
						if (Global.LogDataToFile(Command) == false)
						{
							MessageBox.Show(this, "The Logging file is being used by another program or you don't have enough permisions to work with it.", "File error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}

			// *************
			try
			{
				// Any exception while sending shows an error and disconnects, because the port
				// state is then unknown.
				if (!rLoggingOn)
					Global.Comm.SendCommand(Command, true);
			}
			catch
			{
				MessageBox.Show(this, "An error was detected while transmitting data to the port" + Environment.NewLine + "Connection must be reestablished", "Data transmission error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
				btnDisconnect.PerformClick();

				return false;
			}

			// *************

			//  ****** Baudrate Change
			if (rBaudRateChange == true)
			{
				Global.Device_Baudrate = Global.ParseInt(Command);
				this.Enabled = false;
				for (int i = 0; i < 10; i++)
				{
					Application.DoEvents();
					Thread.Sleep(30);
				}

				if (Global.isWindows)
				{
					Global.Comm.AutoReception = false;
					Thread.Sleep(100);
				}
				else
				{
					// On platforms without the serial event, one manual tick empties what is still
					// buffered into the log before the port closes. The tick re-enables the timer
					// at its end, so it is disabled once more.
					Thread.Sleep(100);
					Global.timerRx.Enabled = false;
					timerRx_GUI_Tick(null, new EventArgs());
					Global.timerRx.Enabled = false;
				}

				Global.Comm.ClosePort();

				Global.sDevice D = Global.AvailableDevices[Global.Device_PortID];
				D.BaudRate = Global.Device_Baudrate;
				Global.AvailableDevices[Global.Device_PortID] = D;

				if (Global.LastUsedBaudrates.ContainsKey(Global.AvailableDevices[Global.Device_PortID].PortName))
					Global.LastUsedBaudrates[Global.AvailableDevices[Global.Device_PortID].PortName] = Global.Device_Baudrate;
				else
					Global.LastUsedBaudrates.Add(Global.AvailableDevices[Global.Device_PortID].PortName, Global.Device_Baudrate);

				Thread.Sleep(200);

				if (!Global.Comm.OpenPort(Global.AvailableDevices[Global.Device_PortID].PortName, Global.Device_Baudrate))
				{
					MessageBox.Show(this, "Failed to communicate with the connected device." + Environment.NewLine + "Check power supply and Communication cables", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					btnDisconnect.PerformClick();
					this.Enabled = true;
					return false;
				}

				if (Global.isWindows)
					Global.Comm.AutoReception = true;
				else
					Global.timerRx.Enabled = true;

				string PrintableEORF = Global.DevEORF.Replace("\r", "[13]").Replace("\n", "[10]").Replace("\u0004", "[04]");
				lblStatus.Text = "Connected to " + Global.AvailableDevices[Global.Device_PortID].PortName + " @ " + Global.Device_Baudrate.ToString() + " baud, SN:" + Global.Device_SN + ", FWv:" + Global.Device_Fw + ", " + Global.Device_Hw + ", EORF:" + PrintableEORF;

				txtLog.SelectionStart = txtLog.Text.Length;
				txtLog.SelectedText = Environment.NewLine;

				if (Global.Settings_PrintConnectionStatus == true)
				{
					txtLog.SelectionColor = Color.Green;
					txtLog.SelectionStart = txtLog.Text.Length;
					txtLog.SelectedText = "[RECONNECTED TO " + Global.AvailableDevices[Global.Device_PortID].SN + " (" + Global.AvailableDevices[Global.Device_PortID].HwDescriptor + ") in " + Global.AvailableDevices[Global.Device_PortID].PortName + " @ " + Global.AvailableDevices[Global.Device_PortID].BaudRate.ToString() + " ]" + Environment.NewLine;
					txtLog.ScrollToCaret();
				}
				// ***************
				this.Enabled = true;
			}

			// Puts the insertion point at the end so the next reply is appended after the echo.
			txtLog.SelectionStart = txtLog.Text.Length;

			//  DaisyChain On/Off Control
			if (Global.DaisyChainEnabled == true)
				selectDC.Text = "DC: On";
			else
				selectDC.Text = "DC: Off";

			return true;
		}
		//  *************************************************************


		//  *************************************************************
		private void txtCommand_KeyUp(object sender, KeyEventArgs e)
		{
			// Clears the clipboard flag, gives shortcuts their chance, then autocompletes. Keys
			// with a code of Keys.A or above trigger completion, and only when the caret is at the
			// end. The first dictionary word that starts with the typed text in upper case and is
			// at least as long is taken. Its remainder is inserted and selected so the next key
			// replaces it. Example: typing "get" with GETVERSION first in the dictionary shows
			// "getversion" with "version" selected.
			isCopyPaste = false;
			if (AttendKeyboardEvent(e))
				return;

			if (e.KeyValue >= (int)Keys.A)
			{
				txtCommand.ForeColor = SystemColors.WindowText;

				if (Global.Settings_AutoComplete && txtCommand.Text.Length > 0)
					if (txtCommand.SelectionStart == txtCommand.Text.Length)
					{
						string F = txtCommand.Text;
						if (txtCommand.SelectionStart > 0)
							F = F.Substring(0, txtCommand.SelectionStart);
						
						string F2 = F.ToUpper();
						if (F2.Length > 0)
						{
							for (int i = 0; i < Global.CommandsDic.Count; i++)
							{
								if (txtCommand.Text.Length <= Global.CommandsDic[i].Length)
									if (Global.CommandsDic[i].IndexOf(F2) == 0)
									{
										string tmp = Global.CommandsDic[i].Substring(F2.Length);

										// The remainder follows the case of the last letter typed,
										// so lower-case typing receives a lower-case completion.
										if (isWritingLowerCase(F))
											tmp = tmp.ToLower();

										txtCommand.SelectionStart = F2.Length;
										txtCommand.SelectedText = tmp;
										txtCommand.SelectionStart = F2.Length;
										txtCommand.SelectionLength = tmp.Length;
										return;
									}
							}
						}
					}
			}
		}

		/// <summary>
		/// Returns true when the last ASCII letter in the text is lower case, false when it is
		/// upper case or when there are no letters. Example: "get1" gives true, "GeT" false, "123"
		/// false.
		/// </summary>
		private bool isWritingLowerCase(string text)
		{
			//  Check for last letter in the string. If it's lower case, return true, else if it's upper case, return false.

			byte[] chars = System.Text.Encoding.ASCII.GetBytes(text);

			for (int i = chars.Length-1; i >= 0; i--)
			{
				if (chars[i] >= 97 && chars[i] <= 122)
					return true;

				if (chars[i] >= 65 && chars[i] <= 90)
					return false;
			}
			
			return false;
		}

		/// <summary>
		/// Removes the grey placeholder when the box gets focus, so the user starts with an empty
		/// box.
		/// </summary>
		private void txtCommand_Enter(object sender, EventArgs e)
		{
			if (txtCommand.Text == "[write a command here]")
			{
				txtCommand.Text = "";
				txtCommand.ForeColor = SystemColors.WindowText;
			}
		}

		/// <summary>
		/// Restores the grey placeholder when the box loses focus while empty.
		/// </summary>
		private void txtCommand_Leave(object sender, EventArgs e)
		{
			if (txtCommand.Text == "")
			{
				txtCommand.Text = "[write a command here]";
				txtCommand.ForeColor = Color.Gray;
			}
		}
		#region Port Transmission Control

		//  *************************************************************
		private void btnDisconnect_Click(object sender, EventArgs e)
		{
			// Disconnects. It frees the daisy-chain bus if held, stops reception, closes the port,
			// logs the closing, saves the session for this device while Device_Hw and Device_SN
			// are still set, and resets the UI. Device_Type is set to DISCONNECTED before
			// ConfigHelpPaths so that every available manual is shown again.
			this.Enabled = false;

			this.Cursor = Cursors.WaitCursor;

			if (Global.DaisyChainEnabled == true)
			{
				DaisyChain_FreeBUS(ref Global.Comm);
			}

			if (Global.isWindows)
				Global.Comm.AutoReception = false;
			else
				Global.timerRx.Enabled = false;

			Global.Comm.ClosePort();

			//		***********************
			if (Global.Settings_PrintConnectionStatus)
			{
				txtLog.SelectionColor = Color.Green;
				txtLog.SelectionStart = txtLog.Text.Length;

				string S = "[CONNECTION CLOSED]" + Environment.NewLine;
				// With special characters shown, the closing line starts on a fresh line, because
				// received text may not end with a line break.
				if (Global.Settings_PrintSpecialChars == true)
					S = Environment.NewLine + S;

				txtLog.SelectedText = S;
				txtLog.ScrollToCaret();
			}

			if (Global.Settings_SessionType == Global.eSessionType.DEVICE_SESSION)
				SessionSave();

			//		***********************
			txtCommand.Enabled = false;
			btnReloadPortsList.Enabled = true;
			btnDisconnect.Visible = false;
			btnConnect.Visible = true;
			lstPorts.Enabled = true;
			lstUARTspeed.Enabled = true;
			txtLog.Enabled = false;
			txtLog.BackColor = Color.WhiteSmoke;
			btnSettings.Enabled = false;
			selectDC.Enabled = true;
			btnSave.Enabled = false;
			btnPrint.Enabled = false;
			btnClearLog.Enabled = false;
			btnRunScript.Enabled = false;
			btnRunLatestScript.Visible = false;
			btnStopScript.Visible = false;
			btnEditScript.Enabled = false;
			btnInfoCommands.Enabled = false;
			btnHelp_Commands.Enabled = false;

			Global.Device_Type = Global.eDeviceType.DISCONNECTED;
			ConfigHelpPaths();

			lblStatus.Text = "Please, select a device...";

			if (isFormOpened("frmScriptEditor"))
				ScriptEditor.AllowRun(false);
			if (isFormOpened("frmCommands"))
				RecentCommandsWindow.Enabled = false;
			this.Enabled = true;
			this.Cursor = Cursors.Default;

			lstPorts.Focus();
		}
		#endregion

		#region Control buttons
		/// <summary>
		/// Close goes through frmMain_FormClosing, so the exit prompt and saves still apply.
		/// </summary>
		private void btnQuit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		//  *************************************************************		
		private void btnSave_Click(object sender, EventArgs e)
		{
			// Saves the log's plain text, without colours, to a file the user picks. An empty log
			// is refused with a message.
			if (txtLog.Text.Length == 0)
			{
				MessageBox.Show(this, "The data box is empty!", "No data", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				txtCommand.Focus();
				return;
			}

			this.Enabled = false;

			this.Cursor = Cursors.WaitCursor;
			try
			{
				SaveFileDialog openFile = new SaveFileDialog();
				openFile.Filter = "Text Files (*.txt)|*.txt|Data Files (*.dat)|*.dat|All file types (*.*)|*.*";
				openFile.Title = "Save data...";

				if (openFile.ShowDialog(this) != DialogResult.Cancel)
				{
					if (openFile.FileName != "")
					{
						// The writer is disposed by the using block. A write failure is caught
						// below and the form is re-enabled there.
						using (StreamWriter newFile = new StreamWriter(openFile.FileName))
							newFile.Write(txtLog.Text);
					}
				}
			}
			catch
			{
				MessageBox.Show(this, "Unable to save the file." + Environment.NewLine + "Please, ensure that you have enough permissions to write to this file or folder.", "Saving error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.Enabled = true;
				this.Cursor = Cursors.Default;
				return;
			}

			this.Enabled = true;
			this.Cursor = Cursors.Default;
			txtCommand.Focus();
		}

		//  *************************************************************
		private void btnClearLog_Click(object sender, EventArgs e)
		{
			// Asks before clearing; focus goes back to the command box either way.
			if (MessageBox.Show(this, "Are you sure you want to clear the Log box?", "clear Log?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				txtLog.Clear();

			txtCommand.Focus();
		}

		
		//  *************************************************************
		private void btnPrint_Click(object sender, EventArgs e)
		{
			// Prints the log through a PrintDocument. It needs at least one installed printer and
			// a valid choice from the print dialog, and reports problems in a message box.
			if (txtLog.Text.Length == 0)
			{
				MessageBox.Show(this, "The data box is empty!", "No data", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				txtCommand.Focus();
				return;
			}

			this.Enabled = false;
			this.Cursor = Cursors.WaitCursor;

			if (PrinterSettings.InstalledPrinters.Count > 0)
			{
				PrintDialog printDlg = new PrintDialog();
				if (printDlg.ShowDialog(this) == DialogResult.Cancel)
				{
					this.Enabled = true;
					this.Cursor = Cursors.Default;
					return;
				}

				// The chosen settings are kept in Printer_Settings for later use.
				Printer_Settings = printDlg.PrinterSettings;
				PrinterSelected = true;

				if (Printer_Settings.IsValid)
				{
					try
					{
						using (PrintDocument pDoc = new PrintDocument())
						{
							pDoc.PrintPage += new PrintPageEventHandler(pDoc_PrintPage);
							pDoc.PrinterSettings = Printer_Settings;

							// The page and line counters must be reset before Print, because
							// pDoc_PrintPage carries on from Priting_CurrentLine for each page.
							Priting_CurrentLine = 0;
							Priting_CurrentPage = 0;
							pDoc.Print();
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(this, "Unable to print the log." + Environment.NewLine + ex.Message, "Printing error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				else
					MessageBox.Show(this, "The printer selected is not available!", "Printing error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
				MessageBox.Show(this, "No printers have been found!", "No data", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			this.Enabled = true;
			this.Cursor = Cursors.Default;
			txtCommand.Focus();
		}

		/// <summary>
		/// First log line that the next page prints, and the number of pages printed so far.
		/// </summary>
		int Priting_CurrentLine = 0;
		int Priting_CurrentPage = 0;
		/// <summary>
		/// Called once per page. Each call splits the whole log into lines again and draws them in
		/// millimetres from Priting_CurrentLine until the next line would cross the bottom margin.
		/// It then draws a footer and sets HasMorePages.
		/// </summary>
		private void pDoc_PrintPage(object sender, PrintPageEventArgs e)
		{
			string LastData = txtLog.Text;
			List<string> seg = new List<string>();
			List<int> segLength = new List<int>();

			//  Define Margins and Positions
			float x = 10;
			float y = 10;
			float yLine1 = 15;
			float yLine2 = 20;
			float yFooter = 15;
			float posy = 0;

			string S;
			SizeF R;
			Font fnt = txtLog.Font;
			Brush brSolid = new SolidBrush(Color.Black);

			e.Graphics.PageUnit = GraphicsUnit.Millimeter;
			e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
			e.Graphics.CompositingMode = CompositingMode.SourceOver;
			e.Graphics.InterpolationMode = InterpolationMode.High;

			float PageWidth = e.Graphics.VisibleClipBounds.Width;
			float PageHeight = e.Graphics.VisibleClipBounds.Height;
			// When the clip bounds report zero width, an A4 size in millimetres is assumed,
			// landscape or portrait according to PageBounds.
			if (PageWidth == 0)
			{
				PageWidth = e.PageBounds.Width > e.PageBounds.Height ? 297 : 210;
				PageHeight = e.PageBounds.Height > e.PageBounds.Width ? 297 : 210;
			}

			R = e.Graphics.MeasureString("Demo Text Line aAgGhHpPTtW", fnt);
			int TextLineHeight = Convert.ToInt32(Math.Ceiling(R.Height));
			R = e.Graphics.MeasureString("Demo Text Line aAgGhHpPTtW" + Environment.NewLine + "Demo Text Line aAgGhHpPTtW", fnt);
			int LineSpaceHeight = Convert.ToInt32(Math.Ceiling(R.Height)) - (TextLineHeight + TextLineHeight);

			S = "";
			bool fLineFeed = false;
			int i;

			// Splits the text into lines that keep their line-break characters at the end. A new
			// line starts at the first character after a run of breaks. Example: "A\r\nB" gives
			// "A\r\n" and "B". The lengths let txtIndex track each line's start offset in the log.
			for (i = 0; i < LastData.Length; i++)
			{
				if (LastData[i] == '\r' || LastData[i] == '\n')
				{
					fLineFeed = true;
				}
				else if (fLineFeed)
				{
					seg.Add(S);
					segLength.Add(S.Length);
					S = "";
					fLineFeed = false;
				}
				S += LastData[i];
			}
			if (S.Length > 0)
			{
				seg.Add(S);
				segLength.Add(S.Length);
			}

			posy = yLine1;

			int txtIndex = 0;
			for (i = 0; i < seg.Count; i++)
			{
				if (i >= Priting_CurrentLine)
				{
					// Each line is drawn in the colour of the log character just after the line's
					// start, found by moving the log's selection there. A line with mixed colours
					// prints in one colour.
					txtLog.SelectionStart = txtIndex+1;
					brSolid.Dispose();
					brSolid = new SolidBrush(txtLog.SelectionColor);
					e.Graphics.DrawString(seg[i], fnt, brSolid, x, posy, new StringFormat());

					posy += TextLineHeight + LineSpaceHeight;
				}
				txtIndex += segLength[i];

				if ((posy + TextLineHeight) > (PageHeight - yLine2))
				{
					Priting_CurrentLine = i + 1;
					break;
				}
			}
			Priting_CurrentPage++;
			// Footer 15 mm above the bottom: a grey rule, the version at the left, the print time
			// centred and the page number at the right.
			posy = PageHeight - yFooter;

			e.Graphics.DrawLine(new Pen(Color.Gray, .3f), x, posy, PageWidth - y, posy);
			posy += 1.0f;

			fnt = new Font("Arial", 9);
			e.Graphics.DrawString("SolteRia v" + Application.ProductVersion, fnt, new SolidBrush(Color.Gray), x, posy);

			S = DateTime.Now.ToString();
			R = e.Graphics.MeasureString(S, fnt);
			e.Graphics.DrawString(DateTime.Now.ToString(), fnt, new SolidBrush(Color.Gray), PageWidth / 2 - R.Width / 2, posy);

			S = "Page " + Priting_CurrentPage.ToString();
			R = e.Graphics.MeasureString(S, fnt);
			e.Graphics.DrawString(S, fnt, new SolidBrush(Color.Gray), PageWidth - y - R.Width, posy);

			// More pages remain when the loop stopped before the last line.
			if (i < seg.Count)
				e.HasMorePages = true;
			else
				e.HasMorePages = false;

			brSolid.Dispose();
		}
		#endregion

		//  *************************************************************
		//  Run Script
		private void btnRunScript_Click(object sender, EventArgs e)
		{
			// Shows the open dialog with the filter set from the most recently used script's
			// extension (the last in the list). FilterIndex counts from 1, so .fcs selects 2, .fce
			// 3, .py 4 and .pye 5.
			OpenFileDialog OpenDlg = new OpenFileDialog();
			OpenDlg.Filter = "All Script Files|*.fcs;*.fce;*.py;*.pye|Altelix Commands Script|*.fcs|Altelix Encrypted Commands Script|*.fce|Python Script|*.py|Python Encrypted Script|*.pye|All file types|*.*";
			
			if (Global.RecentScripts.Count() > 0)
				if (Path.GetExtension(Global.RecentScripts[(Global.RecentScripts.Count()-1)]) == ".fcs")
					OpenDlg.FilterIndex = 2;
				else if (Path.GetExtension(Global.RecentScripts[(Global.RecentScripts.Count() - 1)]) == ".fce")
					OpenDlg.FilterIndex = 3;
				else if (Path.GetExtension(Global.RecentScripts[(Global.RecentScripts.Count() - 1)]) == ".py")
					OpenDlg.FilterIndex = 4;
				else if (Path.GetExtension(Global.RecentScripts[(Global.RecentScripts.Count() - 1)]) == ".pye")
					OpenDlg.FilterIndex = 5;

			// Cancel, an empty name or a file that no longer exists ends the request without
			// running anything.
			OpenDlg.Title = "Open Altelix Commands Script...";
			if (OpenDlg.ShowDialog(this) == DialogResult.Cancel) return;
			if (OpenDlg.FileName == "") return;
			if (File.Exists(OpenDlg.FileName) == false)
			{
				MessageBox.Show(this, "The file selected doesn't exists!", "File not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			RecentScriptsList_Add(OpenDlg.FileName);

			
			// The run-latest button appears only after a run that RunScript reports as successful.
			if (RunScript(OpenDlg.FileName)) btnRunLatestScript.Visible = true;
		}

		/// <summary>
		/// Public entry for running a script from outside this form. It updates the recent list and
		/// the run-latest button in the same way as the toolbar.
		/// </summary>
		public bool RunScript_External(string scriptPath)
		{
			RecentScriptsList_Add(scriptPath);
			if (RunScript(scriptPath))
			{
				btnRunLatestScript.Visible = true;
				return true;
			}
			return false;
		}

		//  *************************************************************
		//  *************************************************************
		private bool RunScript(string scriptPath)
		{
			// Runs a script synchronously on the UI thread. It locks the UI and pauses reception
			// so the log does not take data while the script runs. Python files (.py, .pye) go to
			// RunPythonScript, which prints through ScriptPrintToOutput; any other extension goes
			// to RunFCSScript. The UI is restored afterwards. Returns false only when the runner
			// returns -1.
			txtLog.Enabled = false;
			txtCommand.Enabled = false;
			btnDisconnect.Enabled = false;
			btnSettings.Enabled = false;
			btnClearLog.Enabled = false;
			btnSave.Enabled = false;
			btnPrint.Enabled = false;
			btnRunScript.Enabled = false;
			btnRunLatestScript.Enabled = false;
			btnEditScript.Enabled = false;
			btnHelp.Enabled = false;
			this.Cursor = Cursors.WaitCursor;

			txtCommand.Enabled = false;
			txtCommand.Text = "Processing script...";


			string Extension = Path.GetExtension(scriptPath).ToLower();
			// Only command scripts get the stop button, which sets Global.fStopScriptExecution.
			// The flag is cleared before every run.
			if (Extension == ".fcs" || Extension == ".fce")
			{
				btnStopScript.Visible = true;
				btnStopScript.Enabled = true;
			}
			Global.fStopScriptExecution = false;

			if (Global.isWindows)
				Global.Comm.AutoReception = false;
			else
				Global.timerRx.Enabled = false;

			int ScriptRunRetVal = 0;
			if (Extension == ".py" || Extension == ".pye")
			{
				ScriptRunRetVal = Global.RunPythonScript(this, scriptPath, ScriptPrintToOutput, ScriptClearOutput, false, true, true);
			}
			else
			{
				ScriptRunRetVal = Global.RunFCSScript(this, scriptPath, ref txtLog, false, true, true, Global.Settings_PrintScriptInfo);
			}
			// A result of 99 closes the port and exits the application, with the disconnect button
			// hidden so FormClosing skips the prompt and the port close.
			if (ScriptRunRetVal == 99)
			{
				Global.Comm.ClosePort();

				btnDisconnect.Visible = false;
				btnConnect.Visible = true;

				Application.Exit();
				return true;
			}

			// The status line is built again from the current Global values once the script has
			// finished.
			string PrintableEORF = Global.DevEORF.Replace("\r", "[13]").Replace("\n", "[10]").Replace("\u0004", "[04]");
			lblStatus.Text = "Connected to " + Global.AvailableDevices[Global.Device_PortID].PortName + " @ " + Global.Device_Baudrate.ToString() + " baud, SN:" + Global.Device_SN + ", FWv:" + Global.Device_Fw + ", " + Global.Device_Hw + ", EORF:" + PrintableEORF;
			
			// The daisy-chain icon and tooltip are set from DaisyChainEnabled, which bus commands
			// in the script may have changed.
			if (Global.DaisyChainEnabled == true)
			{
				selectDC.Image = btnDaisyChainON.Image;
				selectDC.ToolTipText = btnDaisyChainON.Text;
			}
			else
			{
				selectDC.Image = btnDaisyChainOFF.Image;
				selectDC.ToolTipText = btnDaisyChainOFF.Text;
			}

			this.Enabled = true;
			this.Cursor = Cursors.Default;
			txtCommand.Text = "";
			txtCommand.Enabled = true;

			btnStopScript.Enabled = false;
			btnStopScript.Visible = false;
			txtLog.Enabled = true;
			txtCommand.Enabled = true;
			btnClearLog.Enabled = true;
			btnDisconnect.Enabled = true;
			btnSettings.Enabled = true;
			btnSave.Enabled = true;
			btnPrint.Enabled = true;
			btnRunScript.Enabled = true;
			btnRunLatestScript.Enabled = true;
			btnEditScript.Enabled = true;
			btnHelp.Enabled = true;

			// Reception resumes only after the UI has been restored.
			if (Global.isWindows)
				Global.Comm.AutoReception = true;
			else
				Global.timerRx.Enabled = true;

			txtCommand.Focus();

			if (ScriptRunRetVal != -1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Recent scripts are stored oldest first, newest last, with at most 10. A new path is
		/// appended and the oldest dropped once there are 11. A known path is moved to the end. The
		/// config is saved only when the list changes, and an open editor refreshes its copy.
		/// Example: running the 3rd of 5 scripts again moves it to position 5.
		/// </summary>
		public void RecentScriptsList_Add(string scriptPath)
		{
			int ListLocation = Global.RecentScripts.IndexOf(scriptPath);
			if (ListLocation == -1)
			{
				Global.RecentScripts.Add(scriptPath);
				if (Global.RecentScripts.Count > 10)
					Global.RecentScripts.RemoveAt(0);
				
				Global.ConfigSave(this);
			}
			else
			{
				if (ListLocation < (Global.RecentScripts.Count() - 1))
				{
					//Move element to the last position in the list
					string aux = Global.RecentScripts[ListLocation];

					Global.RecentScripts.RemoveAt(ListLocation);
					Global.RecentScripts.Add(aux);

					Global.ConfigSave(this);
				}
			}

			if (isFormOpened("frmScriptEditor"))
				ScriptEditor.UpdateRecentScriptsList();
		}

		/// <summary>
		/// Fills the drop-down newest first. Each item's Tag holds the index into
		/// Global.RecentScripts, and paths of 50 characters or more show as "..." plus their last
		/// 50 characters.
		/// </summary>
		private void RecentScriptsList_Fill()
		{
			//  Fill the drop-down list with recently used scripts, most recent first.
			btnRunScript.DropDownItems.Clear();
			if (Global.RecentScripts.Count() == 0) return;
			for (int i = 0; i < Global.RecentScripts.Count(); i++)
			{
				int aux = (Global.RecentScripts.Count() - 1 - i);
				string P = Global.RecentScripts[aux];

				ToolStripMenuItem Element = new ToolStripMenuItem(P.Length < 50 ? P : "..." + P.Substring(P.Length - 50));
				Element.Click += new System.EventHandler(this.btnRunScriptList_Click);
				Element.Tag = aux;
				Element.Visible = true;

				btnRunScript.DropDownItems.Add(Element);
			}
		}

		private Point ScriptEditor_LocationOffset;
		/// <summary>
		/// Opens the script editor, bringing an existing one back from minimized, or creating it
		/// and attaching its Move handler once. In both cases the offset to the main window's right
		/// edge is recorded again and the recent list refreshed.
		/// </summary>
		private void ScriptEditor_OpenWindow()
		{
			if (isFormOpened("frmScriptEditor"))
			{
				ScriptEditor.Show(this);
				ScriptEditor.Visible = true;
				
				if (ScriptEditor.WindowState == FormWindowState.Minimized)
					ScriptEditor.WindowState = FormWindowState.Normal;

				ScriptEditor.Focus();
			}
			else
			{
				ScriptEditor = new frmScriptEditor();
				ScriptEditor.Show(this);
				ScriptEditor.Move += new System.EventHandler(this.ScriptEditor_Move);
			}

			ScriptEditor_LocationOffset = new Point(ScriptEditor.Location.X - Location.X - Size.Width, ScriptEditor.Location.Y - Location.Y);

			ScriptEditor.UpdateRecentScriptsList();
		}

		/// <summary>
		/// Set while frmMain_Move moves the editor, so ScriptEditor_Move keeps the stored offset.
		/// </summary>
		private bool ScriptEditor_Moving = false;
		private void ScriptEditor_Move(object sender, EventArgs e)
		{
			if (ScriptEditor_Moving) return;
			ScriptEditor_LocationOffset = new Point(ScriptEditor.Location.X - Location.X - Size.Width, ScriptEditor.Location.Y - Location.Y);
		}

		/// <summary>
		/// Runs the script chosen in the drop-down. A missing file offers removal from the list and
		/// runs nothing. With Ctrl held the script opens in the editor. Otherwise it is moved to
		/// the end of the list and run using its new last index, since the move shifts the stored
		/// index.
		/// </summary>
		private void btnRunScriptList_Click(object sender, EventArgs e)
		{
			int scriptIndex = (int)(sender as ToolStripMenuItem).Tag;
			if (File.Exists(Global.RecentScripts[scriptIndex]) == false)
			{
				if (MessageBox.Show(this, "This script is no longer available or cannot be opened." + Environment.NewLine + "Would you like to remove it from the recent list?", "Remove?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					Global.RecentScripts.RemoveAt(scriptIndex);
					if (isFormOpened("frmScriptEditor"))
						ScriptEditor.UpdateRecentScriptsList();
				}
				return;
			}

			if (fControlKeyPressed)
			{
				ScriptEditor_OpenWindow();
				ScriptEditor.OpenScript(Global.RecentScripts[scriptIndex], false, -1);
			}
			else
			{
				RecentScriptsList_Add(Global.RecentScripts[scriptIndex]);
				scriptIndex = Global.RecentScripts.Count() - 1;

				if (RunScript(Global.RecentScripts[scriptIndex]))
					btnRunLatestScript.Visible = true;
			}
		}

		/// <summary>
		/// Handlers are removed before being added, so however often the menu opens, each key event
		/// has exactly one subscription. Removing a handler that was never added does nothing.
		/// </summary>
		private void btnRunScript_DropDownOpening(object sender, EventArgs e)
		{
			// The list is built again on each opening, so it always reflects Global.RecentScripts.
			btnRunScript.DropDown.KeyDown -= btnRunScript_DropDown_KeyDown;
			btnRunScript.DropDown.KeyUp -= btnRunScript_DropDown_KeyUp;
			btnRunScript.DropDown.KeyDown += new System.Windows.Forms.KeyEventHandler(btnRunScript_DropDown_KeyDown);
			btnRunScript.DropDown.KeyUp += new System.Windows.Forms.KeyEventHandler(btnRunScript_DropDown_KeyUp);

			RecentScriptsList_Fill();
		}

		private void btnRunScript_DropDown_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control)
				fControlKeyPressed = true;
		}

		private void btnRunScript_DropDown_KeyUp(object sender, KeyEventArgs e)
		{
			fControlKeyPressed = false;
		}
		//  *************************************************************
		//  DaisyChain Control
		private void btnDaisyChainON_Click(object sender, EventArgs e)
		{
			// Only the icon and Tag change. btnConnect_Click reads the Tag on the next connect.
			selectDC.Image = btnDaisyChainON.Image;
			selectDC.Tag = "On";
		}

		private void btnDaisyChainOFF_Click(object sender, EventArgs e)
		{
			selectDC.Image = btnDaisyChainOFF.Image;
			// The text "Off" in the Tag makes the next connect clear DaisyChainEnabled and
			// DaisyChainSN.
			selectDC.Tag = "Off";
		}
		//  *************************************************************
		//  Keyboard Shortcuts

		private void lstPorts_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter in the port list connects while disconnected.
			if (e.KeyChar == '\r')
				if (btnConnect.Visible)
					btnConnect_Click(sender, e);
		}

		//  *************************************************************
		private void btnHelp_CHM_Click(object sender, EventArgs e)
		{
			// Opens help.chm from the application folder through the shell, or reports that it is
			// missing.
			if (File.Exists(Path.GetFullPath(Path.Combine(Application.StartupPath, "help.chm"))))
			{
				Process.Start(Path.GetFullPath(Path.Combine(Application.StartupPath, "help.chm")));
			}
			else
				MessageBox.Show(this, "Document not found or not installed in the PC", "Not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		//  *************************************************************
		private void btnHelp_EPUB_Click(object sender, EventArgs e)
		{
			// On Windows this item opens the CHM file. On other platforms it looks for help.epub:
			// for a portable install under ../doc/software/<app folder> beside the executable,
			// otherwise in the shared documentation folder and then the application folder. A file
			// that is not found gives no message.
			try
			{
				if (Global.isWindows)
				{
					if (File.Exists(Path.GetFullPath(Path.Combine(Application.StartupPath, "help.chm"))))
						Process.Start(Path.GetFullPath(Path.Combine(Application.StartupPath, "help.chm")));
				}
				else
				{
					if (Global.isPortable)
					{
						string P = Path.GetFullPath(Path.GetDirectoryName(Application.ExecutablePath));
						P = Path.GetFullPath(Path.Combine(P, "..", "doc", "software", Global.AppDataFolder.ToLower()));

						if (File.Exists(Path.Combine(P, "help.epub")))
							Global.OpenEbook(this, Path.Combine(P, "help.epub"));
					}
					else
					{
						string P = Path.Combine("/", "usr", "share", "doc", "altelix", "software", Global.AppDataFolder.ToLower(), "help.epub");
						if (File.Exists(P))
							Global.OpenEbook(this, P);
						else
							if (File.Exists(Path.Combine(Application.StartupPath, "help.epub")))
							Global.OpenEbook(this, Path.Combine(Application.StartupPath, "help.epub"));
					}
				}
			}
			catch (Exception E)
			{
				MessageBox.Show(this, "Unable to open help file: " + E.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#region Open Links

		//  *************************************************************
		private void selectDC_ButtonClick(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Opens the vendor website in the default browser. For a Win32Exception only the one error
		/// code tested here gives a message; other Win32 errors are silent.
		/// </summary>
		private void picAltelixLogo_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("https://www.altelix.example/");
			}
			catch (System.ComponentModel.Win32Exception webException)
			{
				if (webException.ErrorCode == -2147467259)
					MessageBox.Show(webException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		}

		#endregion

		//  *************************************************************
		private void txtLog_KeyPress(object sender, KeyPressEventArgs e)
		{
			// A printable character typed in the read-only log, excluding space, moves focus to
			// the command box and is added there, so typing can continue without clicking.
			if (e.KeyChar > 32)
			{
				txtCommand.Focus();
				txtCommand.Text += e.KeyChar.ToString();
				txtCommand.SelectionStart = txtCommand.Text.Length;
			}
		}

		/// <summary>
		/// Appends a character typed in another window to the command box and gives focus back to
		/// it.
		/// </summary>
		public void TransferCharTyped(char charTyped)
		{
			txtCommand.Text += charTyped.ToString();
			txtCommand.SelectionStart = txtCommand.Text.Length;
			this.Focus();
			txtCommand.Focus();
		}

		//  *************************************************************
		private bool isFormOpened(string FormName)
		{
			foreach (Form openForm in Application.OpenForms)
				if (openForm.Name == FormName)
					return true;
			return false;
		}

		private void btnEditScript_Click(object sender, EventArgs e)
		{
			ScriptEditor_OpenWindow();
		}

		/// <summary>
		/// Delegate used to marshal ScriptPrintToOutput onto the UI thread.
		/// </summary>
		public delegate void ScriptPrintToOutputDelegate(string message, Color color);

		/// <summary>
		/// Output callback passed to the Python runner. When called off the UI thread it calls
		/// itself again through Invoke, then appends the message with a line break in the given
		/// colour and scrolls to it.
		/// </summary>
		public void ScriptPrintToOutput(string message, Color color)
		{
			if (InvokeRequired)
			{
				Invoke(new ScriptPrintToOutputDelegate(ScriptPrintToOutput), message, color);
				return;
			}

			txtLog.SelectionColor = color;
			txtLog.SelectionStart = txtLog.Text.Length;
			txtLog.SelectedText = message + Environment.NewLine;
			txtLog.ScrollToCaret();
		}

		/// <summary>
		/// Clear callback for the Python runner. It touches the log directly, so it has to be
		/// called on the UI thread.
		/// </summary>
		public void ScriptClearOutput()
		{
			txtLog.Clear();
		}

		private void btnSettings_Click(object sender, EventArgs e)
		{
			// Settings run as a modal dialog; nothing here applies the result, so the dialog
			// itself must write any changes.
			using (frmSettings frmSettingsDlg = new frmSettings())
			{
				if (frmSettingsDlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
					return;
			}
		}

		/// <summary>
		/// Writes the session as a text file with [SECTION] blocks ended by [END]. The blocks are:
		/// window state in [GENERAL], the two command histories, recent scripts, and the log as
		/// RTF. SessionLoad reads the same layout. The file is global.dat, or for a device session
		/// the Hw_SN name made plain, with ".dat".
		/// </summary>
		public bool SessionSave()
		{
			// No AppData folder means there is nowhere to save, so it returns false.
			if (Global.AppData.Length == 0)
				return false;

			try
			{
				if (!Directory.Exists(Path.Combine(Global.AppData, "sessions")))
					Directory.CreateDirectory(Path.Combine(Global.AppData, "sessions"));
			}
			catch
			{
				MessageBox.Show(this, "Unable to create folder for sessions in path <" + Global.AppData + ">.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			string aux = "";
			if (Global.Settings_SessionType == Global.eSessionType.GLOBAL_SESSION)
				aux = Path.Combine(Global.AppData, "sessions", "global.dat");
			else if (Global.Settings_SessionType == Global.eSessionType.DEVICE_SESSION) 
				aux = Path.Combine(Global.AppData, "sessions", Global.getPlainFileName(Global.Device_Hw + "_" + Global.Device_SN) + ".dat");

            try
            {
                using (StreamWriter writer = new StreamWriter(aux))
                {
                    writer.WriteLine("[GENERAL]");
                    if (isFormOpened("frmCommands"))
                    {
                        writer.WriteLine("RecentCommandsOpen=1");
                        // Window positions are stored relative to the main window's top-left
                        // corner, so they are restored next to it wherever it is placed next time.
                        writer.WriteLine("RecentCommandsLeft=" + (RecentCommandsWindow.Left - this.Left).ToString());
                        writer.WriteLine("RecentCommandsTop=" + (RecentCommandsWindow.Top - this.Top).ToString());
                        writer.WriteLine("RecentCommandsWidth=" + RecentCommandsWindow.Width.ToString());
                        writer.WriteLine("RecentCommandsHeight=" + RecentCommandsWindow.Height.ToString());
                    }

                    if (isFormOpened("frmScriptEditor"))
                    {
                        // Files open in the editor are joined with ';' on one line; SessionLoad
                        // splits them the same way.
                        List<string> files = ScriptEditor.GetListOfFilesBeingEditted();

                        writer.WriteLine("EditorFiles=" + String.Join(";", files));
                        writer.WriteLine("EditorLeft=" + (ScriptEditor.Left - this.Left).ToString());
                        writer.WriteLine("EditorTop=" + (ScriptEditor.Top - this.Top).ToString());
                        writer.WriteLine("EditorWidth=" + (ScriptEditor.Width).ToString());
                        writer.WriteLine("EditorHeight=" + (ScriptEditor.Height).ToString());
                    }
                    writer.WriteLine("[END]");
                    writer.WriteLine("[RECENT_COMMANDS]");
                    // Two histories: Global.RecentCommands backs the commands window, while the
                    // _TXT block holds the arrow-key history newest first.
                    writer.WriteLine(String.Join(Environment.NewLine, Global.RecentCommands));
                    writer.WriteLine("[END]");
                    writer.WriteLine("[RECENT_COMMANDS_TXT]");
                    for (int i = 0; i < RecentCommands_Count; i++)
                        writer.WriteLine(RecentCommands[i]);
                    writer.WriteLine("[END]");
                    writer.WriteLine("[RECENT_SCRIPTS]");
                    for (int i = 0; i < Global.RecentScripts.Count(); i++)
                        writer.WriteLine(Global.RecentScripts[i]);
                    writer.WriteLine("[END]");
                    writer.WriteLine("[LOG_BOX]");
                    // The log is saved as RTF into memory and copied between markers, keeping
                    // colours. SessionLoad collects these lines and loads them back as RTF.
                    using (Stream txtLogStream = new MemoryStream())
                    {
                        txtLog.SaveFile(txtLogStream, RichTextBoxStreamType.RichText);

                        txtLogStream.Seek(0, SeekOrigin.Begin);
                        using (StreamReader logReader = new StreamReader(txtLogStream))
                            writer.WriteLine(logReader.ReadToEnd());
                    }
                    writer.WriteLine("[END]");
                }

                return true;
            }
            catch
            {
                MessageBox.Show(this, "An error occurred while trying to save the current Session.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
		
		/// <summary>
		/// Restores a session with a line-based state machine. Mode 0 looks for a section header,
		/// modes 1 to 5 handle the sections, and a trimmed "[END]" returns to 0. Editor settings
		/// are applied as they are read. The commands window and the log are applied after the
		/// whole file has been read. Returns false when there is no AppData, no file, or an error.
		/// </summary>
		public bool SessionLoad()
		{
			int mode = 0;
			string line = "";

			StreamReader reader;

			bool rFlag_RecentCommands_Open = false;
			int rFlag_RecentCommands_Left = -1;
			int rFlag_RecentCommands_Top = -1;
			int rFlag_RecentCommands_Width = -1;
			int rFlag_RecentCommands_Height = -1;

			// Log lines are gathered into this memory stream and loaded as RTF once the whole file
			// has been read.
			Stream logStream = new MemoryStream();
			StreamWriter logTextWriter = new StreamWriter(logStream);

			if (Global.AppData.Length == 0)
				return false;

			string fileName = "";
			if (Global.Settings_SessionType == Global.eSessionType.GLOBAL_SESSION)
				fileName = Path.Combine(Global.AppData, "sessions", "global.dat");
			else if (Global.Settings_SessionType == Global.eSessionType.DEVICE_SESSION)
				fileName = Path.Combine(Global.AppData, "sessions", Global.getPlainFileName(Global.Device_Hw + "_" + Global.Device_SN) + ".dat");
			
			// For ON_CONNECT sessions no name is set, so the file check fails and nothing is
			// loaded.
			if (!File.Exists(fileName)) return false;

			try
			{
				using (reader = new StreamReader(fileName))
				{
					//   Main stream
					while (!reader.EndOfStream)
					{
						line = reader.ReadLine();
						// Section headers are compared trimmed. Inside a section, only a trimmed
						// "[END]" ends it.
						if (mode == 0)
						{
							line = line.Trim();
							if (line == "[GENERAL]")
								mode = 1;
							else if (line == "[RECENT_COMMANDS]")
							{
								mode = 2;
								Global.RecentCommands.Clear();
							}
							else if (line == "[RECENT_COMMANDS_TXT]")
							{
								mode = 3;
								RecentCommands = new string[MAX_RECENT_COMMANDS];
								RecentCommands_Count = 0;
							}
							else if (line == "[RECENT_SCRIPTS]")
							{
								mode = 4;
								Global.RecentScripts.Clear();
							}
							else if (line == "[LOG_BOX]")
							{
								mode = 5;
							}
						}
						else if (line.Trim() == "[END]")
						{
							mode = 0;
						}
						else if (mode == 1)
						{
							string P = Global.GetParameter(line, 0).Trim();

							if (P == "RecentCommandsOpen")
							{
								if (Global.GetParameter(line, 1).Trim() == "1")
									rFlag_RecentCommands_Open = true;
							}
							else if (P == "RecentCommandsLeft")
							{
								string parameter = Global.GetParameter(line, 1).Trim();
								// TryParse writes 0 when parsing fails, so a damaged value becomes
								// 0 rather than keeping the -1 default.
								Int32.TryParse(parameter, out rFlag_RecentCommands_Left);
							}
							else if (P == "RecentCommandsTop")
							{
								string parameter = Global.GetParameter(line, 1).Trim();
								Int32.TryParse(parameter, out rFlag_RecentCommands_Top);
							}
							else if (P == "RecentCommandsWidth")
							{
								string parameter = Global.GetParameter(line, 1).Trim();
								Int32.TryParse(parameter, out rFlag_RecentCommands_Width);
							}
							else if (P == "RecentCommandsHeight")
							{
								string parameter = Global.GetParameter(line, 1).Trim();
								Int32.TryParse(parameter, out rFlag_RecentCommands_Height);
							}

							else if (P == "EditorFiles")
							{
								// Opens the editor with each saved file that still exists. Running
								// is disabled until a connection enables it.
								string TMP = Global.GetParameter(line, 1).Trim();

								if (TMP.Length > 0)
								{
									ScriptEditor_OpenWindow();
									ScriptEditor.AllowRun(false);
									string[] files = TMP.Split(';');
									for (int i = 0; i < files.Count(); i++)
										if (File.Exists(files[i]))
											ScriptEditor.OpenScript(files[i], false, -1);
								}
							}
							else if (P == "EditorLeft")
							{
								// Editor geometry applies only when the editor is open.
								// SessionSave writes EditorFiles before these lines, so the editor
								// exists by the time they are read.
								if (isFormOpened("frmScriptEditor"))
								{
									string parameter = Global.GetParameter(line, 1).Trim();
									int Value = 0;
									Int32.TryParse(parameter, out Value);

									ScriptEditor.Left = this.Left + Value;
								}
							}
							else if (P == "EditorTop")
							{
								if (isFormOpened("frmScriptEditor"))
								{
									string parameter = Global.GetParameter(line, 1).Trim();
									int Value = 0;
									Int32.TryParse(parameter, out Value);

									ScriptEditor.Top = this.Top + Value;
								}
							}
							else if (P == "EditorWidth")
							{
								if (isFormOpened("frmScriptEditor"))
								{
									string parameter = Global.GetParameter(line, 1).Trim();
									int Value = 0;
									Int32.TryParse(parameter, out Value);

									ScriptEditor.Width = Value;
								}
							}
							else if (P == "EditorHeight")
							{
								if (isFormOpened("frmScriptEditor"))
								{
									string parameter = Global.GetParameter(line, 1).Trim();
									int Value = 0;
									Int32.TryParse(parameter, out Value);

									ScriptEditor.Height = Value;
								}
							}
						}
						else if (mode == 2)
							Global.RecentCommands.Add(line.Trim());
						else if (mode == 3)
						{
							// Each history line fills the next slot. Count starts at 0 when the
							// [RECENT_COMMANDS_TXT] header is read.
							RecentCommands[RecentCommands_Count] = line.Trim();
							RecentCommands_Count++;
						}
						else if (mode == 4)
							Global.RecentScripts.Add(line.Trim());
						else if (mode == 5)
							logTextWriter.WriteLine(line);
					}

					// The restored editor is pulled back inside the screen on all four sides, in
					// case the screen layout changed since saving.
					if (isFormOpened("frmScriptEditor"))
					{
						Rectangle screenSize = Screen.FromControl(this).Bounds;
						Point NewLocation = ScriptEditor.Location;

						if ((NewLocation.X + ScriptEditor.Width) > screenSize.Width) NewLocation.X = screenSize.Width - ScriptEditor.Width;
						if (NewLocation.X < 0) NewLocation.X = 0;
						if ((NewLocation.Y + ScriptEditor.Height) > screenSize.Height) NewLocation.Y = screenSize.Height - ScriptEditor.Height;
						if (NewLocation.Y < 0) NewLocation.Y = 0;
						ScriptEditor.Location = NewLocation;
					}

					// Reopens the commands window: beside the main window by default, at the saved
					// offset when both offsets were read, clamped to the screen, and at the saved
					// size when both were read. It stays disabled until a connection enables it.
					if (rFlag_RecentCommands_Open && !isFormOpened("frmCommands"))
					{
						RecentCommands_OpenWindow();

						Point RecentCommandsWindowLocation = new Point(this.Left + this.Width, this.Top);
						if ((rFlag_RecentCommands_Left != -1) && (rFlag_RecentCommands_Top != -1))
							RecentCommandsWindowLocation = new Point(this.Left + rFlag_RecentCommands_Left, this.Top + rFlag_RecentCommands_Top);

						Rectangle screenSize = Screen.FromControl(this).Bounds;
						if ((RecentCommandsWindowLocation.X + RecentCommandsWindow.Width) > screenSize.Width) RecentCommandsWindowLocation.X = screenSize.Width - RecentCommandsWindow.Width;
						if (RecentCommandsWindowLocation.X < 0) RecentCommandsWindowLocation.X = 0;
						if ((RecentCommandsWindowLocation.Y + RecentCommandsWindow.Height) > screenSize.Height) RecentCommandsWindowLocation.Y = screenSize.Height - RecentCommandsWindow.Height;
						if (RecentCommandsWindowLocation.Y < 0) RecentCommandsWindowLocation.Y = 0;

						RecentCommandsWindow.Location = RecentCommandsWindowLocation;

						if ((rFlag_RecentCommands_Width != -1) && (rFlag_RecentCommands_Height != -1))
							RecentCommandsWindow.Size = new Size(rFlag_RecentCommands_Width, rFlag_RecentCommands_Height);

						RecentCommandsWindow.Enabled = false;
					}

					//  Set Log View Data
					logTextWriter.Flush();
					if (logStream.Length > 0)
					{
						logStream.Seek(0, SeekOrigin.Begin);
						txtLog.LoadFile(logStream, RichTextBoxStreamType.RichText);
						txtLog.SelectionStart = txtLog.Text.Length;
						txtLog.ScrollToCaret();
					}
				}

				return true;
			}
			catch (Exception E)
			{
				MessageBox.Show(this, "An error occurred while trying to load Session: " + Environment.NewLine + E.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
		}
	
		
		
		private void txtLog_CursorChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Ctrl+click on an echoed command (black text) runs it again. From the clicked position,
		/// the code expands to the surrounding characters above space, stopping at any character of
		/// code 32 or less. Example: clicking inside an echoed "GETVERSION" sends "GETVERSION". A
		/// single character or text spanning lines is ignored, and the command is not added to
		/// history.
		/// </summary>
		private void txtLog_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if (fControlKeyPressed && txtLog.SelectionColor == Color.Black)
				{
					int Pos = txtLog.SelectionStart;

					int i;
					int k;
					string TMP = txtLog.Text;

					for (i = Pos; i > 0; i--)
						if (TMP[i - 1] <= 32) break;

					for (k = Pos; k < TMP.Length - 1; k++)
						if (TMP[k + 1] <= 32) break;

					if (k == i) return;

					string SelectedCommand = TMP.Substring(i, (k - i + 1)).Trim();
					if (SelectedCommand.Trim().Length == 0) return;
					if (SelectedCommand.Contains("\r") || SelectedCommand.Contains("\n")) return;

					RunCommand(TMP.Substring(i, (k - i + 1)));
					txtCommand.Focus();
				}
			}
			catch { }
		}

		//  *************************************************************
		private void btnRunLatestScript_Click(object sender, EventArgs e)
		{
			// Runs the newest script, the last one in Global.RecentScripts, if there is any.
			if (Global.RecentScripts.Count > 0)
				RunScript(Global.RecentScripts[Global.RecentScripts.Count - 1]);
		}
		/// <summary>
		/// Sets the stop flag that RunScript cleared before starting, and disables the button so it
		/// is pressed only once.
		/// </summary>
		private void btnStopScript_Click(object sender, EventArgs e)
		{
			Global.fStopScriptExecution = true;
			btnStopScript.Enabled = false;
		}

		//  *************************************************************
		private void txtLog_KeyUp(object sender, KeyEventArgs e)
		{
			AttendKeyboardEvent(e);
		}

		/// <summary>
		/// Shared shortcut handler, called from the KeyUp handlers of the form, the command box and
		/// the log. While connected, Ctrl with S, P, Q, W, R or E saves, prints, quits,
		/// disconnects, runs or edits. Any other Ctrl combination is also reported as handled. F5
		/// runs the latest script when its button is visible. F1 opens local help, connected or
		/// not. Returns true when the key was taken.
		/// </summary>
		private bool AttendKeyboardEvent(KeyEventArgs e)
		{
			//  This function should be called from forms supporting keyboard shortcuts (KeyUp Event)

			//  Disconnect & Quit
			if (btnDisconnect.Visible)
			{
				if (e.Control || fControlKeyPressed)
				{
					if (e.KeyCode == Keys.S)
						btnSave.PerformClick();
					else if (e.KeyCode == Keys.P)
						btnPrint.PerformClick();
					else if (e.KeyCode == Keys.Q)
						btnQuit.PerformClick();
					else if (e.KeyCode == Keys.W)
						btnDisconnect.PerformClick();
					else if (e.KeyCode == Keys.R)
						btnRunScript_Click(this, new EventArgs());
					else if (e.KeyCode == Keys.E)
						btnEditScript.PerformClick();

					return true;
				}
				else if (e.KeyCode == Keys.F5 && btnRunLatestScript.Visible)
				{
					btnRunLatestScript.PerformClick();
					return true;
				}
			}

			//  Help
			if (e.KeyCode == Keys.F1)
			{
				try
				{
					// Help order: the CHM file on Windows, then help_solteria.epub, then
					// help.epub, all from the application folder. Failures are ignored.
					if (File.Exists(Path.Combine(Application.StartupPath, "help.chm")) && Global.isWindows) // Check if doc is installed and open it
						System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, "help.chm"));
					else if (File.Exists(Path.Combine(Application.StartupPath, "help_solteria.epub")))
						System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, "help_solteria.epub"));
					else if (File.Exists(Path.Combine(Application.StartupPath, "help.epub")))
						System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, "help.epub"));
				}
				catch { }

				return true;
			}
			return false;
		}

		//  *************************************************************
		private void InfoWindow(bool Visible, string msg)
		{
			if (Visible)
			{
				panelInfo.Left = this.Width / 2 - panelInfo.Width / 2;
				panelInfo.Top = this.Height / 2 - panelInfo.Height / 2;

				if (panelInfo.BackgroundImage == null)
				{
					Bitmap imgBase = new Bitmap(panelInfo.Width, panelInfo.Height);
					Graphics g = Graphics.FromImage(imgBase);
					g.CopyFromScreen(this.PointToScreen(panelInfo.Location), new Point(0, 0), panelInfo.Size);

					Bitmap imgNew = new Bitmap(imgBase);
					Graphics gNew = Graphics.FromImage(imgNew);

					gNew.DrawRectangle(new Pen(Color.LightGray), 0, 0, panelInfo.Width - 1, panelInfo.Height - 1);

					panelInfo.BackgroundImage = imgNew;

					g.Dispose();
					gNew.Dispose();
					imgBase.Dispose();

					panelInfo.Update();
				}

				panelInfo.Visible = true;
				lblInfo.Text = msg;
				// Refresh repaints the label at once, because the callers go on to blocking work
				// before the message loop runs.
				lblInfo.Refresh();
			}
			else
			{
				if (panelInfo.Visible)
				{
					panelInfo.Visible = false;
					panelInfo.BackgroundImage = null;
				}
			}
		}

		/// <summary>
		/// Opens the command reference as a modal dialog from the info icon beside the command box.
		/// </summary>
		private void btnInfoCommands_Click(object sender, EventArgs e)
		{
			using (frmCommandsInfo frmCommandsInfoDlg = new frmCommandsInfo())
			{
				if (frmCommandsInfoDlg.ShowDialog(this) == DialogResult.Cancel)
					return;
			}
		}

		/// <summary>
		/// Puts a command into the box without sending it; the user still presses Enter.
		/// </summary>
		public void SetCommand(string Command)
		{
			txtCommand.Text = Command;
		}

		/// <summary>
		/// Offers the portable copy dialog only when not already running as a portable install.
		/// </summary>
		private void btnHelp_MakePortable_Click(object sender, EventArgs e)
		{
			if (Global.isPortable)
			{
				MessageBox.Show(this, "This application is already running in portable mode.", "App is already portable", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			using (frmMakePortable frmMakePortableDlg = new frmMakePortable())
			{
				if (frmMakePortableDlg.ShowDialog(this) == DialogResult.Cancel) return;
			}
		}

		/// <summary>
		/// Same command reference as the info icon, opened from the Help menu.
		/// </summary>
		private void btnHelp_Commands_Click(object sender, EventArgs e)
		{
			using (frmCommandsInfo frmCommandsInfoDlg = new frmCommandsInfo())
			{
				if (frmCommandsInfoDlg.ShowDialog(this) == DialogResult.Cancel) return;
			}
		}

		/// <summary>
		/// PDF paths found by ConfigHelpPaths for each device family. An empty string makes the
		/// matching menu item report a missing manual.
		/// </summary>
		private string PATH_DOC_FUNCTIONAL = "";
		private string PATH_DOC_ICT = "";
		private string PATH_DOC_LL = "";
		private string PATH_DOC_IR = "";
		private string PATH_DOC_SPD = "";
		private string PATH_DOC_LEGEND = "";
		private string PATH_DOC_RGB = "";
        private string PATH_DOC_DISPLAYANALYSER = "";
        /// <summary>
        /// Finds a manual PDF for each device family. For each one it picks a folder: portable or
        /// installed layout, with Windows and other platforms named differently, and the registry
        /// lookup when that folder does not exist. The first PDF whose lower-case name contains the
        /// family keyword and "manual" is kept. Its menu item shows when the connected device is of
        /// that family or nothing is connected. An exception stops the remaining searches, leaving
        /// later items hidden.
        /// </summary>
        private void ConfigHelpPaths()
		{
			btnHelp_CHM.Visible = Global.isWindows;

			btnHelp_ManualF.Visible = false;
			btnHelp_ManualI.Visible = false;
			btnHelp_ManualLL.Visible = false;
			btnHelp_ManualIR.Visible = false;
			btnHelp_ManualSPD.Visible = false;
			btnHelp_ManualLegend.Visible = false;
			btnHelp_ManualRGB.Visible = false;
            btnHelp_ManualDisplayAnalyser.Visible = false;

            PATH_DOC_FUNCTIONAL = "";
			PATH_DOC_ICT = "";
			PATH_DOC_LL = "";
			PATH_DOC_IR = "";
			PATH_DOC_SPD = "";
			PATH_DOC_LEGEND = "";
			PATH_DOC_RGB = "";
            PATH_DOC_DISPLAYANALYSER = "";

            try
			{
				PortableApp.Tools PA = new PortableApp.Tools();
				string DocsPath;
				string[] Files;

				//  Manual for Functional Device
				if (Global.isPortable)
				{
					// A portable install on Windows uses the parent of the application folder with
					// "Documentation". Elsewhere it uses ../doc/documentation beside the
					// executable, with lower-case names joined by hyphens.
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Documentation", "Functional Analyser");
					else
						DocsPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "doc", "documentation", "functional-analyser"));
				}
				else
				{
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "documentation", "Functional Analyser");
					else
						DocsPath = Path.Combine("/", "usr", "share", "doc", "altelix", "documentation", "functional-analyser");
				}

				//  Get from Windows Registry if not found in known locations
				if (!Directory.Exists(DocsPath))
					DocsPath = PA.FindInstalledPathInWinReg("FunctionalDocuments", Path.Combine("documentation", "Functional Analyser"));

				if (DocsPath.Length > 0)
					if (Directory.Exists(Path.GetFullPath(DocsPath)))
					{
						Files = Directory.GetFiles(DocsPath, "*.pdf");

						for (int i = 0; i < Files.Count(); i++)
						{
							string current = Path.GetFileName(Files[i]).ToLower();

							// Functional manuals are found by "usb" and "manual" in the file name.
							if (current.Contains("usb") && current.Contains("manual"))
							{
								btnHelp_ManualF.Visible = (Global.Device_Type == Global.eDeviceType.FUNCTIONAL || Global.Device_Type == Global.eDeviceType.DISCONNECTED);
								PATH_DOC_FUNCTIONAL = Files[i];
								break;
							}
						}
					}

				//  ***********************
				//  Manual for ICT Device

				if (Global.isPortable)
				{
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Documentation", "ICT Analyser");
					else
						DocsPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "doc", "documentation", "ict-analyser"));
				}
				else
				{
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "documentation", "ICT Analyser");
					else
						DocsPath = Path.Combine("/", "usr", "share", "doc", "altelix", "documentation", "ict-analyser");
				}

				//  Get from Windows Registry if not found in known locations
				if (!Directory.Exists(DocsPath))
					DocsPath = PA.FindInstalledPathInWinReg("ICTDocuments", Path.Combine("documentation", "ICT Analyser"));

				if (DocsPath.Length > 0)
					if (Directory.Exists(Path.GetFullPath(DocsPath)))
					{
						Files = Directory.GetFiles(DocsPath, "*.pdf");

						for (int i = 0; i < Files.Count(); i++)
						{
							string current = Path.GetFileName(Files[i]).ToLower();

							// ICT manuals need "ict" and "manual" in the name.
							if (current.Contains("ict") && current.Contains("manual"))
							{
								btnHelp_ManualI.Visible = (Global.Device_Type == Global.eDeviceType.ICT || Global.Device_Type == Global.eDeviceType.DISCONNECTED);
								PATH_DOC_ICT = Files[i];
								break;
							}
						}
					}

				//  ***********************
				//  Manual for Low-Light Device

				if (Global.isPortable)
				{
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Documentation", "LowLight Analyser");
					else
						DocsPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "doc", "documentation", "lowlight-analyser"));
				}
				else
				{
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "documentation", "LowLight Analyser");
					else
						DocsPath = Path.Combine("/", "usr", "share", "doc", "altelix", "documentation", "lowlight-analyser");
				}

				//  Get from Windows Registry if not found in known locations
				if (!Directory.Exists(DocsPath))
					DocsPath = PA.FindInstalledPathInWinReg("LowLightDocuments", Path.Combine("documentation", "LowLight Analyser"));

				if (DocsPath.Length > 0)
					if (Directory.Exists(Path.GetFullPath(DocsPath)))
					{
						Files = Directory.GetFiles(DocsPath, "*.pdf");

						for (int i = 0; i < Files.Count(); i++)
						{
							string current = Path.GetFileName(Files[i]).ToLower();

							// Low-light manuals need "low" and "manual" in the name.
							if (current.Contains("low") && current.Contains("manual"))
							{
								btnHelp_ManualLL.Visible = (Global.Device_Type == Global.eDeviceType.LOWLIGHT || Global.Device_Type == Global.eDeviceType.DISCONNECTED);
								PATH_DOC_LL = Files[i];
								break;
							}
						}
					}

				//  ***********************
				//  Manual for IR Device

				if (Global.isPortable)
				{
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Documentation", "IR Analyser");
					else
						DocsPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "doc", "documentation", "ir-analyser"));
				}
				else
				{
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "documentation", "IR Analyser");
					else
						DocsPath = Path.Combine("/", "usr", "share", "doc", "altelix", "documentation", "ir-analyser");
				}

				//  Get from Windows Registry if not found in known locations
				if (!Directory.Exists(DocsPath))
					DocsPath = PA.FindInstalledPathInWinReg("IRDocuments", Path.Combine("documentation", "IR Analyser"));

				if (DocsPath.Length > 0)
					if (Directory.Exists(Path.GetFullPath(DocsPath)))
					{
						Files = Directory.GetFiles(DocsPath, "*.pdf");

						for (int i = 0; i < Files.Count(); i++)
						{
							string current = Path.GetFileName(Files[i]).ToLower();

							// IR manuals need "manual" plus one of "ir", "infra-red" or "infrared"
							// anywhere in the name.
							if (current.Contains("ir") || current.Contains("infra-red") || current.Contains("infrared"))
								if (current.Contains("manual"))
								{
									btnHelp_ManualIR.Visible = (Global.Device_Type == Global.eDeviceType.IR || Global.Device_Type == Global.eDeviceType.DISCONNECTED);
									PATH_DOC_IR = Files[i];
									break;
								}
						}
					}

                //  ***********************
                //  Manual for SPD1 Device

                if (Global.isPortable)
                {
                    if (Global.isWindows)
                        DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Documentation", "Spectrometer");
                    else
                        DocsPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "doc", "documentation", "spectrometer"));
                }
                else
                {
                    if (Global.isWindows)
                        DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "documentation", "Spectrometer");
                    else
                        DocsPath = Path.Combine("/", "usr", "share", "doc", "altelix", "documentation", "spectrometer");
                }

                //  Get from Windows Registry if not found in known locations
                if (!Directory.Exists(DocsPath))
                    DocsPath = PA.FindInstalledPathInWinReg("SpectrometerDocuments", Path.Combine("documentation", "Spectrometer"));

                if (DocsPath.Length > 0)
                    if (Directory.Exists(Path.GetFullPath(DocsPath)))
                    {
                        Files = Directory.GetFiles(DocsPath, "*.pdf");

                        for (int i = 0; i < Files.Count(); i++)
                        {
                            string current = Path.GetFileName(Files[i]).ToLower();

                            // Spectrometer manuals need "manual" plus "spectrometer", "s1" or "s2"
                            // in the name.
                            if (current.Contains("spectrometer") || current.Contains("s1") || current.Contains("s2"))
                                if (current.Contains("manual"))
                                {
                                    btnHelp_ManualSPD.Visible = (Global.Device_Type == Global.eDeviceType.SPECTROMETER || Global.Device_Type == Global.eDeviceType.DISCONNECTED);
                                    PATH_DOC_SPD = Files[i];
                                    break;
                                }
                        }
                    }



                //  ***********************
                //  Manual for LEGEND
                if (Global.isPortable)
                {
                    if (Global.isWindows)
                        DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Documentation", "Legend");
                    else
                        DocsPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "doc", "documentation", "legend"));
                }
                else
                {
                    if (Global.isWindows)
                        DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "documentation", "Legend");
                    else
                        DocsPath = Path.Combine("/", "usr", "share", "doc", "altelix", "documentation", "legend");
                }

                //  Get from Windows Registry if not found in known locations
                if (!Directory.Exists(DocsPath))
					DocsPath = PA.FindInstalledPathInWinReg("LegendDocuments", Path.Combine("documentation", "Legend"));

				if (DocsPath.Length > 0)
					if (Directory.Exists(Path.GetFullPath(DocsPath)))
					{
						Files = Directory.GetFiles(DocsPath, "*.pdf");

						for (int i = 0; i < Files.Count(); i++)
						{
							string current = Path.GetFileName(Files[i]).ToLower();

							// Legend manuals need "user" and "manual" in the name.
							if (current.Contains("user") && current.Contains("manual"))
							{
								btnHelp_ManualLegend.Visible = (Global.Device_Type == Global.eDeviceType.LEGEND || Global.Device_Type == Global.eDeviceType.DISCONNECTED);
								PATH_DOC_LEGEND = Files[i];
								break;
							}
						}
					}

				//  ***********************
				//  Manual for RGB Device
				if (Global.isPortable)
				{
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Documentation", "RGB Analyser");
					else
						DocsPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "doc", "documentation", "rgb-analyser"));
				}
				else
				{
					if (Global.isWindows)
						DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "documentation", "RGB Analyser");
					else
						DocsPath = Path.Combine("/", "usr", "share", "doc", "altelix", "documentation", "rgb-analyser");
				}

				//  Get from Windows Registry if not found in known locations
				if (!Directory.Exists(DocsPath))
					DocsPath = PA.FindInstalledPathInWinReg("RGBDocuments", Path.Combine("documentation", "RGB Analyser"));

				if (DocsPath.Length > 0)
					if (Directory.Exists(Path.GetFullPath(DocsPath)))
					{
						Files = Directory.GetFiles(DocsPath, "*.pdf");

						for (int i = 0; i < Files.Count(); i++)
						{
							string current = Path.GetFileName(Files[i]).ToLower();

							// RGB manuals need "rgb" and "manual" in the name.
							if (current.Contains("rgb") && current.Contains("manual"))
							{
								btnHelp_ManualRGB.Visible = (Global.Device_Type == Global.eDeviceType.RGB_ANALYSER || Global.Device_Type == Global.eDeviceType.DISCONNECTED);
								PATH_DOC_RGB = Files[i];
								break;
							}
						}
					}

                //  ***********************
                //  Manual for DisplayAnalyser
                if (Global.isPortable)
                {
                    if (Global.isWindows)
                        DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Documentation", "Display Analyser");
                    else
                        DocsPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "doc", "documentation", "display-analyser"));
                }
                else
                {
                    if (Global.isWindows)
                        DocsPath = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "documentation", "Display Analyser");
                    else
                        DocsPath = Path.Combine("/", "usr", "share", "doc", "altelix", "documentation", "display-analyser");
                }

                //  Get from Windows Registry if not found in known locations
                if (!Directory.Exists(DocsPath))
                    DocsPath = PA.FindInstalledPathInWinReg("DisplayAnalyserDocuments", Path.Combine("documentation", "Display Analyser"));

                if (DocsPath.Length > 0)
                    if (Directory.Exists(Path.GetFullPath(DocsPath)))
                    {
                        Files = Directory.GetFiles(DocsPath, "*.pdf");

                        for (int i = 0; i < Files.Count(); i++)
                        {
                            string current = Path.GetFileName(Files[i]).ToLower();

                            // Display analyser manuals need "display" and "manual" in the name.
                            // The item is shown for the DISPLAY_TESTER device type.
                            if (current.Contains("display") && current.Contains("manual"))
                            {
                                btnHelp_ManualDisplayAnalyser.Visible = (Global.Device_Type == Global.eDeviceType.DISPLAY_TESTER || Global.Device_Type == Global.eDeviceType.DISCONNECTED);
                                PATH_DOC_DISPLAYANALYSER = Files[i];
                                break;
                            }
                        }
                    }
            }
            catch { }
		}
		//  *************************************************************
		private void btnHelp_ManualF_Click(object sender, EventArgs e)
		{
			// Opens the functional manual found by ConfigHelpPaths through Global.OpenPDF, or
			// warns that none was found. Exceptions are ignored.
			try
			{
				if (PATH_DOC_FUNCTIONAL.Length > 0)
				{
					Global.OpenPDF(this, PATH_DOC_FUNCTIONAL);
					return;
				}
				MessageBox.Show(this, "Unable to find a PDF file for this User Manual." + Environment.NewLine + "Documentation is not installed or not found in the expected location." + Environment.NewLine + "You can install Spectrometer software bundle or contact Altelix get a download link for the software.", "PDF not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch { }
		}
		//  *************************************************************
		private void btnHelp_ManualI_Click(object sender, EventArgs e)
		{
			// Same pattern for the ICT manual: open it if a path was found, otherwise warn.
			try
			{
				if (PATH_DOC_ICT.Length > 0)
				{
					Global.OpenPDF(this, PATH_DOC_ICT);
					return;
				}
				MessageBox.Show(this, "Unable to find a PDF file for this User Manual." + Environment.NewLine + "Documentation is not installed or not found in the expected location." + Environment.NewLine + "You can install Spectrometer software bundle or contact Altelix get a download link for the software.", "PDF not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch { }
		}
		//  *************************************************************
		private void btnHelp_ManualLL_Click(object sender, EventArgs e)
		{
			// Same pattern for the low-light manual.
			try
			{
				if (PATH_DOC_LL.Length > 0)
				{
					Global.OpenPDF(this, PATH_DOC_LL);
					return;
				}
				MessageBox.Show(this, "Unable to find a PDF file for this User Manual." + Environment.NewLine + "Documentation is not installed or not found in the expected location." + Environment.NewLine + "You can install Spectrometer software bundle or contact Altelix get a download link for the software.", "PDF not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch { }
		}
		//  *************************************************************
		private void btnHelp_ManualIR_Click(object sender, EventArgs e)
		{
			// Same pattern for the IR manual.
			try
			{
				if (PATH_DOC_IR.Length > 0)
				{
					Global.OpenPDF(this, PATH_DOC_IR);
					return;
				}
				MessageBox.Show(this, "Unable to find a PDF file for this User Manual." + Environment.NewLine + "Documentation is not installed or not found in the expected location." + Environment.NewLine + "You can install Spectrometer software bundle or contact Altelix get a download link for the software.", "PDF not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch { }
		}

        //  *************************************************************
        private void btnHelp_ManualSPD_Click(object sender, EventArgs e)
        {
            // Same pattern for the spectrometer manual.
            try
            {
                if (PATH_DOC_SPD.Length > 0)
                {
                    Global.OpenPDF(this, PATH_DOC_SPD);
                    return;
                }
                MessageBox.Show(this, "Unable to find a PDF file for this User Manual." + Environment.NewLine + "Documentation is not installed or not found in the expected location." + Environment.NewLine + "You can install Spectrometer software bundle or contact Altelix get a download link for the software.", "PDF not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch { }
        }

        //  *************************************************************
        private void btnHelp_ManualLegend_Click(object sender, EventArgs e)
		{
			// Same pattern for the Legend manual.
			try
			{
				if (PATH_DOC_LEGEND.Length > 0)
				{
					Global.OpenPDF(this, PATH_DOC_LEGEND);
					return;
				}
				MessageBox.Show(this, "Unable to find a PDF file for this User Manual." + Environment.NewLine + "Documentation is not installed or not found in the expected location." + Environment.NewLine + "You can install Spectrometer software bundle or contact Altelix get a download link for the software.", "PDF not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch { }
		}
		//  *************************************************************
		private void btnHelp_ManualRGB_Click(object sender, EventArgs e)
		{
			// Same pattern for the RGB manual.
			try
			{
				if (PATH_DOC_RGB.Length > 0)
				{
					Global.OpenPDF(this, PATH_DOC_RGB);
					return;
				}
				MessageBox.Show(this, "Unable to find a PDF file for this User Manual." + Environment.NewLine + "Documentation is not installed or not found in the expected location." + Environment.NewLine + "You can install Spectrometer software bundle or contact Altelix get a download link for the software.", "PDF not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch { }
		}

        /// <summary>
        /// Same pattern for the display analyser manual, using the path kept in
        /// PATH_DOC_DISPLAYANALYSER.
        /// </summary>
        private void btnHelp_ManualDisplayAnalyser_Click(object sender, EventArgs e)
        {
            try
            {
                if (PATH_DOC_DISPLAYANALYSER.Length > 0)
                {
                    Global.OpenPDF(this, PATH_DOC_DISPLAYANALYSER);
                    return;
                }
                MessageBox.Show(this, "Unable to find a PDF file for this User Manual." + Environment.NewLine + "Documentation is not installed or not found in the expected location." + Environment.NewLine + "You can install Spectrometer software bundle or contact Altelix get a download link for the software.", "PDF not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch { }
        }
    }
}
