/*
 * Holds the support code of a Windows Forms program: byte-progress tracking, an integer-only spin
 * box, two image-swapping toggle controls, stored user settings, file-system helpers, the entry
 * point and a single-instance guard. Progress flows from a per-task byte counter in
 * TaskProgressState into DispatcherProgress, which adds the bytes of earlier work and turns the
 * sum into a percentage and a KB/s rate. Both toggle controls keep a checked flag and show one of
 * four images, switching to a hover image while the mouse moves over them and back when it leaves.
 * Main validates the license and asks SingleInstance whether this is the only running copy; the
 * main form starts only on that path, and SingleInstance.Close runs afterwards so the named mutex
 * is released.
 */
using System;
using System.Drawing;
using System.IO;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using Engine.MultiThreading;
using SoldaVel.Properties;

namespace TaskProgress
{
    /// <summary>
    /// Counts the bytes handled by the current task; DispatcherProgress reads BytesDone through
    /// CurrentState and adds it to the bytes of earlier work.
    /// </summary>
    internal class TaskProgressState : TaskProgressInfo
    {
        public long BytesDone;

        // resets info to 0
        public   override void Init()
        {
            // Only this counter is cleared, so a new task starts from zero while the total stored
            // through SetBaseBytes stays counted.
            BytesDone = 0;
        }
    }
}

namespace ProgressReporting
{
    /// <summary>
    /// Combines the running task's bytes with the bytes of finished work and derives the percentage
    /// and transfer rate from them.
    /// </summary>
    internal class DispatcherProgress : DispatcherProgressInfo
    {
        /// <summary>
        /// Only the constructor assigns this private field, so the reference handed out by
        /// CurrentState stays the live counter for the whole life of the object.
        /// </summary>
        private TaskProgress.TaskProgressState progressState;

        public DateTime StartTime;
        public DateTime StopTime;
        public long TotalBytes;                    // total size
        private long baseBytes;                    // previously completed
        public long LastBytes;                        // per file complteted

        /// <summary>
        /// Elapsed is not computed here; TransferRate uses whatever the caller last stored, so it
        /// must be set before the rate is read.
        /// </summary>
        public TimeSpan Elapsed;

        public TaskProgress.TaskProgressState CurrentState()
        {
            return progressState;
        }

        public long BytesDone()
        {
            // Example: 5,000 bytes from finished files plus 1,200 in the current task gives 6,200.
            return baseBytes + CurrentState().BytesDone;
        }

        // set previously completed size
        public void SetBaseBytes(long bytes)
        {
            // Replaces rather than adds, so pass the total of all finished work, e.g. 3,000 after
            // files of 1,000 and 2,000 bytes.
            baseBytes = bytes;
        }

        /// <summary>
        /// Truncates toward zero, so 350 of 1,000 bytes gives 35. The result reaches 100 only when
        /// BytesDone() equals TotalBytes, and is 0 while TotalBytes is 0.
        /// </summary>
        public int Percent()
        {
            // Guards the division; with TotalBytes at 0 the ratio would be NaN or infinity.
            if (TotalBytes == 0)
                return 0;
            return (int)(100.0 * (((double)BytesDone()) / ((double)TotalBytes)));
        }

        // in kilobytes per second
        public int TransferRate()
        {

            // Bytes per millisecond, times 1000 for seconds, divided by 1024 for kilobytes.
            // Example: 2,097,152 bytes in 2,000 ms gives 1,048.576 per ms, 1,048,576 per second,
            // and 1,024 KB/s.
            return (int)(((double)BytesDone()) / Elapsed.TotalMilliseconds * 1000.0 / 1024.0);
        }


        public DispatcherProgress()
            : base()
        {
            progressState = null;
            TotalBytes = 0;
            baseBytes = 0;
            LastBytes = 0;
            progressState = new TaskProgress.TaskProgressState();

        }
    }
}

namespace SoldaVel
{
    /// <summary>
    /// Spin box whose text stays a whole, non-negative-looking number no smaller than Minimum.
    /// </summary>
    public class IntUpDown : NumericUpDown
    {
        public long AsInteger
        {
            // The decimal-to-long cast truncates toward zero, so a Value of 3.9 would give 3.
            get { return (long)Value; }
        }

        public IntUpDown()
        {
            InitializeComponent();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Blocking both minus keys, comma and period keeps signs, decimals and group
            // separators out of the text.
            if (e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Oemcomma || e.KeyCode == Keys.OemPeriod)
            {
                e.SuppressKeyPress = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Committing the typed text to Value first keeps Value in step with the user's input
            // before the text is checked.
            ParseEditText();
            int i = 0;
            // Text that is not an int, empty text included, or is below Minimum is replaced by
            // Minimum. Example: with Minimum 1, typing "0" turns the text into "1".
            if (!Int32.TryParse(Text, out i))
            {
                // Writing Text raises TextChanged again; that second pass finds a valid number and
                // leaves it as it is.
                Text = ((int)Minimum).ToString();
            }
            else if (i < Minimum)
            {
                Text = ((int)Minimum).ToString();
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            // Editing can leave the box blank; refilling it from Value before the base handling
            // means the control never loses focus showing nothing.
            if (Text == string.Empty)
            {
                Text = Value.ToString();
            }
            base.OnLeave(e);
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}

namespace SoldaVel.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        public Settings()
        {
        }

        private static Settings defaultInstance;

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        static Settings()
        {
            // Every access goes through the synchronized wrapper created once here; user-scoped
            // values changed through the properties are written back only when the settings are
            // saved.
            defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MinimizeToTray
        {
            get
            {
                // The stored value is an object and is cast to bool; until a user value exists it
                // comes from the default of False.
                return ((bool)(this["MinimizeToTray"]));
            }
            set
            {
                this["MinimizeToTray"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ExitWhenDone
        {
            get
            {
                return ((bool)(this["ExitWhenDone"]));
            }
            set
            {
                this["ExitWhenDone"] = value;
            }
        }
    }
}

#region RegionUserControlLarge

namespace SoldaVel
{
    /// <summary>
    /// Toggle control that shows one of four Image objects as its background, chosen by the checked
    /// state and whether the mouse is over it.
    /// </summary>
    public class RegionUserControlLarge : UserControl
    {

        private bool isChecked;

        public bool StateChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // Each branch passes the stored image, or null when it is unset, so an unset image
                // clears the background instead of leaving the previous one.
                if (value == false)
                {
                    if (unCheckedImage != null)
                    {
                        SetBackground(unCheckedImage);
                    }
                    else
                    {
                        SetBackground(null);
                    }
                }
                else
                {
                    if (checkedImage != null)
                    {
                        SetBackground(checkedImage);
                    }
                    else
                    {
                        SetBackground(null);
                    }
                }
                // The flag is written last, after the matching image has been shown.
                isChecked = value;
            }
        }


        private Image unCheckedImage;

        private Image checkedImage;

        private Image unCheckedOverImage;

        private Image checkedOverImage;

        public Image UnCheckedImage
        {
            get { return unCheckedImage; }
            set
            {
                // Re-applying the unchecked state makes a new image show at once while the control
                // is unchecked; while checked it is only stored for later.
                unCheckedImage = value;
                if (!isChecked)
                {
                    StateChecked = false;
                }
            }
        }

        public Image CheckedImage
        {
            get { return checkedImage; }
            set
            {
                // Same rule as UnCheckedImage, for the checked state.
                checkedImage = value;
                if (isChecked)
                {
                    StateChecked = true;
                }
            }
        }

        public Image UnCheckedOverImage
        {
            get { return unCheckedOverImage; }
            // Hover images are only stored; they appear on the next MouseMove.
            set { unCheckedOverImage = value; }
        }

        public Image CheckedOverImage
        {
            get { return checkedOverImage; }
            set { checkedOverImage = value; }
        }

        public RegionUserControlLarge()
        {
            isChecked = false;
            unCheckedImage = null;
            checkedImage = null;
            unCheckedOverImage = null;
            checkedOverImage = null;
            InitializeComponent();
        }

        private void SetBackground(Image image)
        {
            BackgroundImage = image;
        }

        protected void RegionUserControl_MouseLeave(object sender, EventArgs e)
        {
            // The plain image is put back only when a hover image exists for the current state,
            // since otherwise the plain one was never replaced.
            if (isChecked == false)
            {
                if (unCheckedOverImage != null)
                {
                    SetBackground(unCheckedImage);
                }
            }
            else
            {
                if (checkedOverImage != null)
                {
                    SetBackground(checkedImage);
                }
            }
        }

        protected void RegionUserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (isChecked == false)
            {
                // Comparing with the current background avoids reassigning, and repainting, the
                // same image on every mouse move.
                if ((unCheckedOverImage != null) && (unCheckedOverImage != this.BackgroundImage))
                {
                    SetBackground(unCheckedOverImage);
                }
            }
            else
            {
                if ((checkedOverImage != null) && (checkedOverImage != this.BackgroundImage))
                {
                    SetBackground(CheckedOverImage);
                }
            }
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RegionUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DoubleBuffered = true;
            this.Name = "RegionUserControl";
            this.Size = new System.Drawing.Size(150, 23);
            this.MouseLeave += new System.EventHandler(this.RegionUserControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RegionUserControl_MouseMove);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
#endregion
#region RegionUserControl

namespace SoldaVel
{
    /// <summary>
    /// Same toggle behaviour as RegionUserControlLarge, but its images are picked by index from an
    /// ImageList, with -1 meaning no image.
    /// </summary>
    public class RegionUserControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;


        private bool isChecked;

        private ImageList imageList;
        /// <summary>
        /// Mirrors the index now shown so MouseMove can skip repeated assignments; -1 means no
        /// background image.
        /// </summary>
        protected int backgroundCurrentImageIndex;

        private int unCheckedImageIndex = -1;

        private int checkedImageIndex = -1;

        private int unCheckedOverImageIndex = -1;

        private int checkedOverImageIndex = -1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RegionUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DoubleBuffered = true;
            this.Name = "RegionUserControl";
            this.Size = new System.Drawing.Size(150, 23);
            this.MouseLeave += new System.EventHandler(this.RegionUserControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RegionUserControl_MouseMove);
            this.ResumeLayout(false);
        }
        #endregion

        public bool StateChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // Either branch ends in SetBackgroudIndex with the stored index, and a stored -1
                // clears the background.
                if (value == false)
                {
                    if (unCheckedImageIndex != -1)
                    {
                        SetBackgroudIndex(unCheckedImageIndex);
                    }
                    else
                    {
                        SetBackgroudIndex(-1);
                    }
                }
                else
                {
                    if (checkedImageIndex != -1)
                    {
                        SetBackgroudIndex(checkedImageIndex);
                    }
                    else
                    {
                        SetBackgroudIndex(-1);
                    }
                }
                isChecked = value;
            }
        }


        public ImageList ImageList
        {
            get { return imageList; }
            // Assigning a list does not refresh the background; set an index or StateChecked
            // afterwards to show an image.
            set { imageList = value; }
        }

        public int UnCheckedImageIndex
        {
            get { return unCheckedImageIndex; }
            set
            {
                unCheckedImageIndex = value;
                if (!isChecked)
                {
                    StateChecked = false;
                }
            }
        }

        public int CheckedImageIndex
        {
            get { return checkedImageIndex; }
            set
            {
                checkedImageIndex = value;
                if (isChecked)
                {
                    StateChecked = true;
                }
            }
        }

        public int UnCheckedOverImageIndex
        {
            get { return unCheckedOverImageIndex; }
            set { unCheckedOverImageIndex = value; }
        }

        public int CheckedOverImageIndex
        {
            get { return checkedOverImageIndex; }
            set { checkedOverImageIndex = value; }
        }

        public RegionUserControl()
        {
            isChecked = false;
            backgroundCurrentImageIndex = -1;
            InitializeComponent();
        }

        protected virtual void SetBackgroudIndex(int index)
        {
            // With no ImageList nothing changes, not even backgroundCurrentImageIndex.
            if (ImageList == null)
            {
                return;
            }

            // An empty list clears the image even for an index other than -1. Example: index 2
            // with no images leaves no background and a current index of -1.
            if (index != -1 && ImageList.Images.Count > 0)
            {
                AssignBackgroundIndex(index);
                backgroundCurrentImageIndex = index;
            }
            else
            {
                this.BackgroundImage = null;
                backgroundCurrentImageIndex = -1;
            }
        }

        /// <summary>
        /// Virtual so a derived control can show the chosen index another way; SetBackgroudIndex
        /// still records the index after this call.
        /// </summary>
        protected virtual void AssignBackgroundIndex(int index)
        {
            this.BackgroundImage = ImageList.Images[index];
        }



        public void RegionUserControl_MouseLeave(object sender, System.EventArgs e)
        {
            // The plain image is restored only when a hover index is set for the current state,
            // matching the check in MouseMove.
            if (isChecked == false)
            {
                if (unCheckedOverImageIndex != -1)
                {
                    SetBackgroudIndex(unCheckedImageIndex);
                }
            }
            else
            {
                if (checkedOverImageIndex != -1)
                {
                    SetBackgroudIndex(checkedImageIndex);
                }
            }
        }



        public void RegionUserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (isChecked == false)
            {
                // Comparing with backgroundCurrentImageIndex avoids reassigning the same hover
                // image on every mouse move.
                if ((unCheckedOverImageIndex != -1) && (unCheckedOverImageIndex != backgroundCurrentImageIndex))
                {
                    SetBackgroudIndex(unCheckedOverImageIndex);
                }
            }
            else
            {
                if ((checkedOverImageIndex != -1) && (checkedOverImageIndex != backgroundCurrentImageIndex))
                {
                    SetBackgroudIndex(CheckedOverImageIndex);
                }
            }
        }
    }
}
#endregion

namespace FileUtilities
{
    /// <summary>
    /// Small file-system helpers for showing sizes, reading free space and opening paths.
    /// </summary>
    internal static class FileSystemHelper
    {
        public static string FormatBytes(long bytes)
        {
            // Digits with group separators of the current culture and no decimals, e.g. 1234567 as
            // "1,234,567" under an English culture and 0 as "0".
            return String.Format("{0:#,0}", bytes);
        }

        // returns free space on drive
        public static long GetFreeSpace(string path)
        {
            long freeSpace = 0;
            // The root name, such as "C:\", must match DriveInfo.Name, ignoring case. A path whose
            // root matches no drive gives 0 free bytes.
            string rootName = new DirectoryInfo(path).Root.FullName;

            // Stops at the first drive whose name matches; AvailableFreeSpace counts the space
            // usable by the current user, which can be less than the drive's total free space when
            // quotas apply.
            foreach (DriveInfo info in DriveInfo.GetDrives())
            {
                if (string.Equals(info.Name, rootName, StringComparison.OrdinalIgnoreCase))
                {
                    freeSpace = info.AvailableFreeSpace;
                    break;
                }
            }

            return freeSpace;
        }

        // bytes to MB
        public static int ToMegabytes(long bytes)
        {
            // 1,048,576 is 1024 times 1024. Math.Round sends halves to the even number, so
            // 1,572,864 bytes (1.5) gives 2 and 2,621,440 bytes (2.5) also gives 2.
            return (int)Math.Round((double)bytes / 1048576.0);
        }

        public static void OpenPath(string path)
        {
            try
            {
                // Any exception is caught and dropped, so the caller gets no sign that the path
                // could not be opened.
                System.Diagnostics.Process.Start(path);
            }
            catch
            {
            }
        }
    }
}

namespace Startup
{
    [System.ComponentModel.LicenseProvider(typeof(App.Licensing.CipherKeyLicenseProvider))]

    // this is the starting class
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Runs before anything else; LicenseManager.Validate throws when no valid license is
            // granted, so no window or mutex is created in that case.
            System.ComponentModel.LicenseManager.Validate(typeof(Program));
            // Reading FirstInstance creates and takes the named mutex when no other copy holds it.
            if (SoldaVel.SingleInstance.FirstInstance)
            {
                TaskLog.Init();

                Application.EnableVisualStyles();
                // Both calls come before the first window is created, as Windows Forms requires.
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FileSplitter.Forms.MainForm());
            }

            // Runs on both paths; after the main form closes it releases this copy's mutex, and in
            // a second copy FirstInstance has already set the field to null so nothing is closed.
            SoldaVel.SingleInstance.Close();
        }
    }
}

namespace SoldaVel
{
    /// <summary>
    /// Uses a named system mutex so that only one running copy of the program opens its main form.
    /// </summary>
    public static class SingleInstance
    {
        private static System.Threading.Mutex mutex;
        private static string mutexName = "SplitFileSingleInstanceMutex";
        public static bool FirstInstance
        {
            get
            {
                try
                {
                    // If another process already created the mutex, opening succeeds, and the code
                    // below closes this handle and reports false. Any failure to open is treated
                    // as no other copy.
                    mutex = System.Threading.Mutex.OpenExisting(mutexName);
                }
                catch
                {
                    mutex = null;
                }

                if (mutex == null)
                {
                    mutex = new System.Threading.Mutex(false, mutexName);
                    // Takes ownership, so the mutex stays in existence until Close releases the
                    // handle. A copy started at the same moment finds it owned and does not wait.
                    if (mutex.WaitOne(0))
                    {
                        GC.KeepAlive(mutex);
                        return true;
                    }
                }

                mutex.Close();
                mutex = null;
                return false;
            }
        }

        public static void Close()
        {
            // Once no handle to the named mutex remains it disappears, so a later start can create
            // it again and become the first instance.
            if (mutex != null)
            {
                mutex.Close();
                mutex = null;
            }
        }
    }
}
