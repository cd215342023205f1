/*
 * Provides a skinned button control and the file-splitting pieces that run behind it.
 * ButtonUserControl paints its caption onto its own copy of an image-list frame. It makes a new
 * copy whenever it is resized or its layout changes, and it sets StateChecked on mouse down and
 * clears it on mouse up. FileSplitProcessor counts finished split tasks, and when the count
 * reaches the expected number taken from settings it writes a manifest file next to the source.
 * SplitTask reports its block's bytes read as progress, and Settings2 holds shared colors, texts,
 * part-size presets and setting keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BlockInfos;
using Configuration;
using Memory;
using SplitTaskDatas;
using TaskModels;
using TaskProgress;

namespace SoldaVel {
    public class ButtonUserControl : RegionUserControl {
        private string buttonText;
        private IContainer components;
        public string ButtonText {
            get { return buttonText; }
            // BackgroundImage is cleared first, so the DrawText call below does nothing unless the
            // StateChecked assignment puts a new image in place. Assigning StateChecked to itself
            // runs its setter again with the current value.
            set {
                BackgroundImage = null;
                buttonText = value;
                StateChecked = StateChecked;
                DrawText();
                this.Refresh();
            }
        }
        public ButtonUserControl() {
            components = null;
            InitializeComponent();
            Font = new Font(ProcessMemory.DecodeString(7610), 8.7f, FontStyle.Bold);
        }
        protected override void SetBackgroudIndex(int index) {
            base.SetBackgroudIndex(index);
            DrawText();
        }
        /// <summary>
        /// Draws onto BackgroundImage itself, so the caption becomes part of the bitmap rather than
        /// being painted on each paint. Nothing is drawn while there is no background image.
        /// </summary>
        protected virtual void DrawText() {
            if (BackgroundImage != null) {
                using (Graphics graphics = Graphics.FromImage(BackgroundImage))
                using (StringFormat format = new StringFormat())
                using (SolidBrush brush = new SolidBrush(this.ForeColor)) {
                    format.Alignment = StringAlignment.Center;
                    Rectangle textBounds = this.ClientRectangle;
                    // Centers the text vertically. For example, with a height of 23 and a measured
                    // text height of 14.6, the cast gives (int)8.4 = 8 and the integer division
                    // gives an offset of 4. Horizontal centering comes from the Center alignment.
                    textBounds.Offset(0, (int)(this.ClientRectangle.Height - graphics.MeasureString(buttonText, Font).Height) / 2);
                    graphics.DrawString(buttonText, Font, brush, textBounds, format);
                }
            }
        }
        protected override void AssignBackgroundIndex(int index) {
            // The previous image is this control's own copy, so it is released once replaced.
            Image previous = this.BackgroundImage;
            // In Stretch mode the frame is drawn larger than the client area by the margins and
            // shifted up and left by them. For example, with a 91x23 client and margins of 3, the
            // frame is drawn at (-3,-3) with size 97x29, so the frame's margin band falls outside
            // the new bitmap.
            if (this.BackgroundImageLayout == ImageLayout.Stretch) {
                int width = this.ClientSize.Width;
                int height = this.ClientSize.Height;
                Image stretched = new Bitmap(width, height);
                Image source = ImageList.Images[index];
                Graphics graphics = Graphics.FromImage(stretched);
                try {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(source, -this.Margin.Left, -this.Margin.Top, width + this.Margin.Left + this.Margin.Right, height + this.Margin.Top + this.Margin.Bottom);
                } finally {
                    graphics?.Dispose();
                }
                this.BackgroundImage = stretched;
            } else {
                // Cloning gives the control its own image to draw text on, so the shared
                // image-list entry is never changed.
                this.BackgroundImage = (Image)ImageList.Images[index].Clone();
            }
            previous?.Dispose();
        }
        private void ButtonUserControl_MouseDown(object sender, MouseEventArgs e) {
            StateChecked = true;
            // Passes the press on to the base class's move handler with the same arguments after
            // the pressed state is set.
            RegionUserControl_MouseMove(sender, e);
        }
        private void ButtonUserControl_MouseUp(object sender, MouseEventArgs e) {
            StateChecked = false;
        }
        private void ButtonUserControl_Resize(object sender, EventArgs e) {
            // Re-applies the current frame, so the stretched copy is rebuilt at the new client
            // size and the caption is drawn again.
            SetBackgroudIndex(backgroundCurrentImageIndex);
        }
        private void ButtonUserControl_BackgroundImageLayoutChanged(object sender, EventArgs e) {
            SetBackgroudIndex(backgroundCurrentImageIndex);
        }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ButtonUserControl));
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = (Image)resources.GetObject(ProcessMemory.DecodeString(7624));
            this.DoubleBuffered = true;
            this.Name = ProcessMemory.DecodeString(7670);
            this.Size = new Size(91, 23);
            this.BackgroundImageLayoutChanged += new EventHandler(ButtonUserControl_BackgroundImageLayoutChanged);
            this.MouseDown += new MouseEventHandler(ButtonUserControl_MouseDown);
            this.Resize += new EventHandler(ButtonUserControl_Resize);
            this.MouseUp += new MouseEventHandler(ButtonUserControl_MouseUp);
            this.ResumeLayout(false);
        }
    }
}
namespace FileSplitting {
    internal class FileSplitProcessor : Engine.MultiThreading.TaskProcessor {
        private long expectedCount;
        private long completedCount;
        private string sourceFileName;
        private string manifestPath;
        private StringBuilder manifest;
        /// <summary>
        /// ListExecLimit 1 and SingleQueue mode are set here, before any Start call.
        /// </summary>
        public FileSplitProcessor(string name, AutoResetEvent resetEvent) : base(name, resetEvent) {
            expectedCount = 0L;
            completedCount = 0L;
            sourceFileName = string.Empty;
            manifestPath = string.Empty;
            manifest = new StringBuilder();
            ListExecLimit = 1;
            Mode = Engine.MultiThreading.TaskShared.TaskExecutorMode.SingleQueue;
        }
        public override void Start() {
            // Unboxing requires the stored values to be exactly a string and a boxed long. A boxed
            // int under ExpectedCountKey would throw InvalidCastException.
            string sourcePath = (string)Settings[Settings2.SettingKeys.SourcePathKey];
            manifest = new StringBuilder();
            FileInfo sourceInfo = new FileInfo(sourcePath);
            expectedCount = (long)Settings[Settings2.SettingKeys.ExpectedCountKey];
            sourceFileName = sourceInfo.Name;
            // Start resets the manifest, the file name and the counter, so every run builds its
            // manifest from scratch.
            manifestPath = sourcePath + ProcessMemory.DecodeString(7708);
            completedCount = 0L;
            base.Start();
        }
        /// <summary>
        /// Sets the same state as Start from its arguments instead of from Settings, and does not
        /// start the processor.
        /// </summary>
        public void SetSourceFile(int expectedCount, string sourcePath) {
            manifest = new StringBuilder();
            FileInfo sourceInfo = new FileInfo(sourcePath);
            sourceFileName = sourceInfo.Name;
            manifestPath = sourcePath + ProcessMemory.DecodeString(7720);
            completedCount = 0L;
            this.expectedCount = expectedCount;
        }
        protected override void ExecutingInThreadPool(object task) {
            try {
                // The counter reaches 1 on the first task, so an expected count of 0 never matches
                // and no manifest is written. Only the task whose count equals expectedCount
                // triggers WriteManifest.
                completedCount++;
                if (completedCount == expectedCount) {
                    WriteManifest();
                }
            } finally {
                // Runs in finally so the base bookkeeping still happens if the manifest step
                // throws.
                base.ExecutingInThreadPool(task);
            }
        }
        private void WriteManifest() {
            try {
                // Text keeps being appended to the same builder, so calling this twice without
                // Start or SetSourceFile in between would repeat its contents.
                manifest.Append(ProcessMemory.DecodeString(7732) + Environment.NewLine + ProcessMemory.DecodeString(7742) + Environment.NewLine + ProcessMemory.DecodeString(7762) + Environment.NewLine + ProcessMemory.DecodeString(7772) + Environment.NewLine + ProcessMemory.DecodeString(7786) + Environment.NewLine + ProcessMemory.DecodeString(7818) + Environment.NewLine);
                manifest.Append(ProcessMemory.DecodeString(7832) + sourceFileName + ProcessMemory.DecodeString(7860) + sourceFileName + ProcessMemory.DecodeString(7882) + Environment.NewLine);
                manifest.Append(ProcessMemory.DecodeString(7888) + Environment.NewLine + ProcessMemory.DecodeString(7902) + Environment.NewLine);
                // FileMode.Create overwrites any existing manifest at that path.
                using (FileStream stream = new FileStream(manifestPath, FileMode.Create, FileAccess.Write)) {
                    // The text is written in code page 866, not in UTF-8.
                    Encoding encoding = Encoding.GetEncoding(866);
                    byte[] bytes = encoding.GetBytes(manifest.ToString());
                    stream.Write(bytes, 0, bytes.Length);
                }
            } catch (Exception ex) {
                // Failures are logged and not rethrown, so the task pipeline carries on.
                Engine.MultiThreading.TaskLog.Exception(ex);
            }
        }
    }
}
namespace SplitTasks {
    internal class SplitTask : Engine.MultiThreading.Task {
        public SplitTask(string name) : base(name) {
            data = new SplitTaskData();
        }
        public override Engine.MultiThreading.TaskProgressInfo PrepareProgressInfo() {
            TaskProgressState progress = new TaskProgressState();
            // Progress is the ReadBytes value from the task data's block info. The cast with `as`
            // gives null if Data is not a BlockCopyJob.
            progress.BytesDone = (Data as BlockCopyJob).FileBlockInfo.ReadBytes;
            return progress;
        }
    }
}
namespace SplitTaskDatas {
    internal class SplitTaskData : BlockCopyJob {
        private BlockInfo fileBlockInfo;
        /// <summary>
        /// The BlockInfo is created once per task data and exposed without a setter, so callers
        /// change its fields in place.
        /// </summary>
        public BlockInfo FileBlockInfo { get { return fileBlockInfo; } }
        public SplitTaskData() {
            fileBlockInfo = new BlockInfo();
        }
    }
}
namespace BlockInfos {
    /// <summary>
    /// Describes one block of a split: its source and target streams, offsets, lengths and the
    /// bytes read so far.
    /// </summary>
    internal class BlockInfo {
        public int BlockNumber;
        public byte[] Buffer;
        public int BufferSize;
        public FileStream SourceStream;
        public FileStream TargetStream;
        public static int BlockSize;
        public long StartOffset;
        public string SourcePath;
        public long Length;
        public long Position;
        public long TotalLength;
        public string PartFileName;
        public long EndOffset;
        public long LastOffset;
        public long ReadBytes;
        static BlockInfo() {
            // 4194304 bytes is 4 MiB. This is a single static value shared by every instance.
            BlockSize = 4194304;
        }
    }
}
namespace Configuration {
    internal static class Settings2 {
        public static Color LightColor;
        public static Color DarkColor;
        public static string TempFolder;
        public static string DescriptionText;
        public static string ManifestFileName;
        public static string PartFileFormat;
        public static string HeaderText;
        public static string FooterText;
        public static string DialogTitle;
        public static string ErrorMessage;
        public static int ControlWidth;
        public static int ControlHeight;
        public static string StatusMessage;
        public static string CancelMessage;
        public static string DefaultOutputName;
        static Settings2() {
            LightColor = Color.FromArgb(255, 224, 224, 232);
            DarkColor = Color.FromArgb(255, 91, 94, 113);
            TempFolder = ProcessMemory.DecodeString(7926);
            DescriptionText = ProcessMemory.DecodeString(8070);
            ManifestFileName = ProcessMemory.DecodeString(8176);
            PartFileFormat = ProcessMemory.DecodeString(8278);
            HeaderText = ProcessMemory.DecodeString(8334);
            FooterText = ProcessMemory.DecodeString(8406);
            DialogTitle = ProcessMemory.DecodeString(8454);
            ErrorMessage = ProcessMemory.DecodeString(8494);
            // Fixed size of 591 by 359 pixels.
            ControlWidth = 591;
            ControlHeight = 359;
            StatusMessage = ProcessMemory.DecodeString(8708);
            CancelMessage = ProcessMemory.DecodeString(8728);
            DefaultOutputName = ProcessMemory.DecodeString(8768);
        }
        public static class PartSizePresets {
            public static long SmallPartSize;
            public static long MediumPartSize;
            public static long LargePartSize;
            static PartSizePresets() {
                // 1457664 bytes is 1423.5 KiB, 734003200 bytes is 700 MiB, and 4706076672 bytes is
                // about 4.38 GiB.
                SmallPartSize = 1457664L;
                MediumPartSize = 734003200L;
                LargePartSize = 4706076672L;
            }
        }
        /// <summary>
        /// Keys that FileSplitProcessor.Start uses to look up values in its Settings collection.
        /// </summary>
        public static class SettingKeys {
            public static string ExpectedCountKey;
            public static string PartSizeKey;
            public static string FirstPartSizeKey;
            public static string FileSizeKey;
            public static string CutTypeKey;
            public static string SourcePathKey;
            static SettingKeys() {
                ExpectedCountKey = ProcessMemory.DecodeString(8784);
                PartSizeKey = ProcessMemory.DecodeString(8808);
                FirstPartSizeKey = ProcessMemory.DecodeString(8830);
                FileSizeKey = ProcessMemory.DecodeString(8862);
                CutTypeKey = ProcessMemory.DecodeString(8896);
                SourcePathKey = ProcessMemory.DecodeString(8930);
            }
        }
    }
}
