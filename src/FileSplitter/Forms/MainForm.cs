/*
 * Takes a source file and part sizes, checks them, and writes the split parameters into the
 * dispatcher's Settings table before starting it. A 250 ms timer then polls progress until the run
 * reports a stop time. Cancel stops the dispatcher, waits for it and deletes the output files. Two
 * toggles keep the tray and exit preferences in Settings.Default, which is saved on close.
 * Minimizing with the tray option on hides the window behind a notify icon, and double-clicking
 * the icon restores it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Configuration;
using FileUtilities;
using SoldaVel;
using SoldaVel.Properties;

namespace FileSplitter.Forms
{
	public class MainForm : Form
	{
		private System.ComponentModel.IContainer components;

		internal Label headerLabel;
		internal Label descriptionLabel;
		internal TextBox sourceTextBox;
		internal ButtonUserControl browseButton;
		internal Label fileSizeLabel;
		internal Label partSizeLabel;
		internal ComboBox partSizeComboBox;
		internal IntUpDown customSizeUpDown;
		internal Label firstPartLabel;
		internal IntUpDown firstPartUpDown;
		internal ButtonUserControl splitButton;
		internal ButtonUserControl cancelButton;
		internal ButtonUserControl aboutButton;
		internal ProgressBar progressBar;
		internal Label progressLabel;
		internal Label statusLabel;
		internal RegionUserControlLarge trayToggle;
		internal Label trayLabel;
		internal RegionUserControlLarge exitToggle;
		internal Label exitLabel;
		internal Label footerLabel;
		internal NotifyIcon notifyIcon;
		internal Timer progressTimer;
		internal OpenFileDialog openFileDialog;
		private ImageList buttonImages;

		// the part sizes offered before "Custom"
		private static readonly long[] partSizePresets = { Settings2.PartSizePresets.SmallPartSize, Settings2.PartSizePresets.MediumPartSize, Settings2.PartSizePresets.LargePartSize };

		/// <summary>
		/// One dispatcher serves every run of this form, so each split overwrites the Settings
		/// values of the previous one.
		/// </summary>
		internal readonly SplitFileDispatch.SplitFileDispatcher dispatcher = new SplitFileDispatch.SplitFileDispatcher();

		public MainForm()
		{
			InitializeComponent();
			trayToggle.StateChecked = Settings.Default.MinimizeToTray;
			exitToggle.StateChecked = Settings.Default.ExitWhenDone;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// buttonImages gets its two faces before any SetUpButton call, because the buttons refer
		/// to them by index. The combo box lists the presets in partSizePresets order followed by
		/// Custom, an order that splitButton_Click relies on to map SelectedIndex.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			headerLabel = new Label();
			descriptionLabel = new Label();
			sourceTextBox = new TextBox();
			browseButton = new ButtonUserControl();
			fileSizeLabel = new Label();
			partSizeLabel = new Label();
			partSizeComboBox = new ComboBox();
			customSizeUpDown = new IntUpDown();
			firstPartLabel = new Label();
			firstPartUpDown = new IntUpDown();
			splitButton = new ButtonUserControl();
			cancelButton = new ButtonUserControl();
			aboutButton = new ButtonUserControl();
			progressBar = new ProgressBar();
			progressLabel = new Label();
			statusLabel = new Label();
			trayToggle = new RegionUserControlLarge();
			trayLabel = new Label();
			exitToggle = new RegionUserControlLarge();
			exitLabel = new Label();
			footerLabel = new Label();
			notifyIcon = new NotifyIcon(components);
			progressTimer = new Timer(components);
			openFileDialog = new OpenFileDialog();
			buttonImages = new ImageList(components);
			SuspendLayout();
			// 
			// buttonImages: plain button faces, normal and pressed
			// 
			buttonImages.ColorDepth = ColorDepth.Depth32Bit;
			buttonImages.ImageSize = new Size(91, 23);
			buttonImages.Images.Add(MakeImage(buttonImages.ImageSize, Settings2.DarkColor, Settings2.DarkColor));
			buttonImages.Images.Add(MakeImage(buttonImages.ImageSize, Settings2.DarkColor, Settings2.LightColor));
			// 
			// headerLabel
			// 
			headerLabel.Font = new Font(Font, FontStyle.Bold);
			headerLabel.Location = new Point(12, 9);
			headerLabel.Size = new Size(567, 20);
			headerLabel.Text = Settings2.HeaderText;
			// 
			// descriptionLabel
			// 
			descriptionLabel.Location = new Point(12, 32);
			descriptionLabel.Size = new Size(567, 30);
			descriptionLabel.Text = Settings2.DescriptionText;
			// 
			// sourceTextBox
			// 
			sourceTextBox.Location = new Point(12, 68);
			sourceTextBox.Size = new Size(470, 20);
			sourceTextBox.TextChanged += new EventHandler(sourceTextBox_TextChanged);
			// 
			// browseButton
			// 
			SetUpButton(browseButton, new Point(488, 66), "Browse...");
			browseButton.Click += new EventHandler(browseButton_Click);
			// 
			// fileSizeLabel
			// 
			fileSizeLabel.Location = new Point(12, 94);
			fileSizeLabel.Size = new Size(567, 18);
			// 
			// partSizeLabel
			// 
			partSizeLabel.Location = new Point(12, 121);
			partSizeLabel.Size = new Size(150, 18);
			partSizeLabel.Text = "Part size (custom in KB):";
			// 
			// partSizeComboBox
			// 
			partSizeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			partSizeComboBox.Location = new Point(168, 118);
			partSizeComboBox.Size = new Size(180, 21);
			foreach (long preset in partSizePresets)
			{
				partSizeComboBox.Items.Add(FileSystemHelper.FormatBytes(preset) + " bytes");
			}
			partSizeComboBox.Items.Add("Custom");
			partSizeComboBox.SelectedIndex = 0;
			// 
			// customSizeUpDown
			// 
			customSizeUpDown.Location = new Point(354, 118);
			customSizeUpDown.Size = new Size(100, 20);
			customSizeUpDown.Minimum = 1;
			customSizeUpDown.Maximum = int.MaxValue;
			customSizeUpDown.Value = 1024;
			// 
			// firstPartLabel
			// 
			firstPartLabel.Location = new Point(12, 147);
			firstPartLabel.Size = new Size(336, 18);
			firstPartLabel.Text = "First part size in KB (0 = the same as the others):";
			// 
			// firstPartUpDown
			// 
			firstPartUpDown.Location = new Point(354, 145);
			firstPartUpDown.Size = new Size(100, 20);
			firstPartUpDown.Minimum = 0;
			firstPartUpDown.Maximum = int.MaxValue;
			// 
			// splitButton, cancelButton, aboutButton
			// 
			SetUpButton(splitButton, new Point(12, 178), "Split");
			splitButton.Click += new EventHandler(splitButton_Click);
			SetUpButton(cancelButton, new Point(109, 178), "Cancel");
			cancelButton.Click += new EventHandler(cancelButton_Click);
			SetUpButton(aboutButton, new Point(488, 178), "About");
			aboutButton.Click += new EventHandler(aboutButton_Click);
			// 
			// progressBar
			// 
			progressBar.Location = new Point(12, 212);
			progressBar.Size = new Size(567, 20);
			// 
			// progressLabel
			// 
			progressLabel.Location = new Point(12, 238);
			progressLabel.Size = new Size(567, 18);
			// 
			// statusLabel
			// 
			statusLabel.Location = new Point(12, 260);
			statusLabel.Size = new Size(567, 18);
			// 
			// trayToggle, trayLabel, exitToggle, exitLabel
			// 
			SetUpToggle(trayToggle, trayLabel, new Point(12, 288), "Minimize to tray");
			SetUpToggle(exitToggle, exitLabel, new Point(12, 310), "Exit when done");
			// 
			// footerLabel
			// 
			footerLabel.Location = new Point(12, 335);
			footerLabel.Size = new Size(567, 18);
			footerLabel.Text = Settings2.FooterText;
			// 
			// notifyIcon
			// 
			notifyIcon.Icon = SystemIcons.Application;
			notifyIcon.Text = Settings2.DialogTitle;
			notifyIcon.DoubleClick += new EventHandler(notifyIcon_DoubleClick);
			// 
			// progressTimer
			// 
			progressTimer.Interval = 250;
			progressTimer.Tick += new EventHandler(progressTimer_Tick);
			// 
			// MainForm
			// 
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Settings2.LightColor;
			ClientSize = new Size(Settings2.ControlWidth, Settings2.ControlHeight);
			Controls.AddRange(new Control[] {
				headerLabel, descriptionLabel, sourceTextBox, browseButton, fileSizeLabel,
				partSizeLabel, partSizeComboBox, customSizeUpDown, firstPartLabel, firstPartUpDown,
				splitButton, cancelButton, aboutButton, progressBar, progressLabel, statusLabel,
				trayToggle, trayLabel, exitToggle, exitLabel, footerLabel});
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			Name = "MainForm";
			StartPosition = FormStartPosition.CenterScreen;
			Text = Settings2.DialogTitle;
			Resize += new EventHandler(MainForm_Resize);
			FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
			ResumeLayout(false);
			PerformLayout();
		}

		private void SetUpButton(ButtonUserControl button, Point location, string text)
		{
			button.Location = location;
			button.ForeColor = Color.White;
			button.ImageList = buttonImages;
			// Index 0 is the all-dark face and index 1 is the dark face with a light frame.
			button.UnCheckedImageIndex = 0;
			button.CheckedImageIndex = 1;
			button.ButtonText = text;
		}

		private void SetUpToggle(RegionUserControlLarge toggle, Label label, Point location, string text)
		{
			toggle.Location = location;
			toggle.Size = new Size(16, 16);
			// Unchecked draws a light box with a dark frame, and checked draws a solid dark box.
			// The label sits 22 px to the right of the box.
			toggle.UnCheckedImage = MakeImage(toggle.Size, Settings2.LightColor, Settings2.DarkColor);
			toggle.CheckedImage = MakeImage(toggle.Size, Settings2.DarkColor, Settings2.DarkColor);
			toggle.Click += new EventHandler(toggle_Click);
			label.Location = new Point(location.X + 22, location.Y);
			label.Size = new Size(200, 16);
			label.Text = text;
		}

		// a blank face in one colour with a frame in another
		private static Bitmap MakeImage(Size size, Color fill, Color frame)
		{
			// Ownership of the bitmap passes to the caller's ImageList or toggle. Only the
			// Graphics and the Pen are disposed here.
			Bitmap image = new Bitmap(size.Width, size.Height);
			using (Graphics graphics = Graphics.FromImage(image))
			using (Pen pen = new Pen(frame))
			{
				graphics.Clear(fill);
				// The frame is drawn one pixel short of each side because DrawRectangle covers
				// width + 1 by height + 1 pixels.
				graphics.DrawRectangle(pen, 0, 0, size.Width - 1, size.Height - 1);
			}
			return image;
		}

		private void sourceTextBox_TextChanged(object sender, EventArgs e)
		{
			// Cleared first so that an old size does not stay on screen once the text stops naming
			// an existing file.
			fileSizeLabel.Text = string.Empty;
			if (File.Exists(sourceTextBox.Text))
			{
				long size = new FileInfo(sourceTextBox.Text).Length;
				fileSizeLabel.Text = FileSystemHelper.FormatBytes(size) + " bytes (" + FileSystemHelper.ToMegabytes(size) + " MB)";
			}
		}

		private void browseButton_Click(object sender, EventArgs e)
		{
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				sourceTextBox.Text = openFileDialog.FileName;
			}
		}

		private void splitButton_Click(object sender, EventArgs e)
		{
			string path = sourceTextBox.Text;
			// The checks run in this order and each one stops at the first failure with a reason
			// in statusLabel, so the dispatcher is never started with bad input.
			if (path.Length == 0)
			{
				ShowError("No file chosen.");
				return;
			}
			if (!File.Exists(path))
			{
				ShowError("The file does not exist.");
				return;
			}
			long fileSize = new FileInfo(path).Length;
			if (fileSize == 0)
			{
				ShowError("The file is empty.");
				return;
			}
			if (FileSystemHelper.GetFreeSpace(path) < fileSize)
			{
				ShowError("Not enough free space beside the file.");
				return;
			}

			// Presets are already in bytes, while the custom value is in KB; a custom value of
			// 1024 gives 1,048,576 bytes.
			long partSize = partSizeComboBox.SelectedIndex < partSizePresets.Length ? partSizePresets[partSizeComboBox.SelectedIndex] : customSizeUpDown.AsInteger * 1024;
			long firstPartSize = firstPartUpDown.AsInteger * 1024;
			long rest = fileSize - firstPartSize;
			// For example, a 10,000,000-byte file with a 1024 KB first part and 1,048,576-byte
			// parts leaves a rest of 8,951,424 bytes. Rounded up, that rest needs 9 parts, so the
			// count is 10. A first part at least as large as the file gives a count of 1.
			long partCount = (firstPartSize > 0) ? 1 : 0;
			if (rest > 0)
			{
				partCount += (rest + partSize - 1) / partSize;
			}

			// These values are stored before Start because the dispatcher reads them from
			// Settings.
			dispatcher.Settings[Settings2.SettingKeys.FileSizeKey] = fileSize;
			dispatcher.Settings[Settings2.SettingKeys.SourcePathKey] = path;
			dispatcher.Settings[Settings2.SettingKeys.PartSizeKey] = partSize;
			dispatcher.Settings[Settings2.SettingKeys.FirstPartSizeKey] = firstPartSize;
			dispatcher.Settings[Settings2.SettingKeys.ExpectedCountKey] = partCount;
			progressBar.Value = 0;
			statusLabel.Text = string.Empty;
			dispatcher.Start();
			progressTimer.Start();
		}

		private void ShowError(string reason)
		{
			statusLabel.Text = Settings2.ErrorMessage + " " + reason;
		}

		private void progressTimer_Tick(object sender, EventArgs e)
		{
			ProgressReporting.DispatcherProgress progress = (ProgressReporting.DispatcherProgress)dispatcher.ProgressInfo;
			if (progress == null)
			{
				return;
			}
			// Clamped because ProgressBar.Value throws outside its default 0 to 100 range.
			progressBar.Value = Math.Max(0, Math.Min(100, progress.Percent()));
			progressLabel.Text = progress.TransferRate() + " KB/s, " + progress.LastBytes + " of " + dispatcher.Settings[Settings2.SettingKeys.ExpectedCountKey] + " parts";
			// StopTime is left from an earlier run until this run sets it again
			if (progress.StopTime >= progress.StartTime)
			{
				// The timer is stopped before any Close so that no later tick polls the
				// dispatcher.
				progressTimer.Stop();
				statusLabel.Text = Settings2.StatusMessage;
				if (Settings.Default.ExitWhenDone)
				{
					Close();
				}
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			// The timer's Enabled flag serves as the "run in progress" signal, so Cancel does
			// nothing when the form is idle or a run has finished.
			if (!progressTimer.Enabled)
			{
				return;
			}
			progressTimer.Stop();
			// Stop waits for the copies in flight to end, so none of them can write a part after
			// DeleteOutputFiles has removed it.
			dispatcher.Stop();
			dispatcher.DeleteOutputFiles();
			statusLabel.Text = Settings2.CancelMessage;
		}

		private void aboutButton_Click(object sender, EventArgs e)
		{
			using (SplitFileDialogs.AboutDialog about = new SplitFileDialogs.AboutDialog())
			{
				about.ShowDialog(this);
			}
		}

		private void toggle_Click(object sender, EventArgs e)
		{
			RegionUserControlLarge toggle = (RegionUserControlLarge)sender;
			toggle.StateChecked = !toggle.StateChecked;
			// Both settings are rewritten from both toggles whichever one was clicked.
			Settings.Default.MinimizeToTray = trayToggle.StateChecked;
			Settings.Default.ExitWhenDone = exitToggle.StateChecked;
		}

		private void MainForm_Resize(object sender, EventArgs e)
		{
			// while the icon shows, the window is in the tray already: Show may still report it minimized
			if (WindowState == FormWindowState.Minimized && Settings.Default.MinimizeToTray && !notifyIcon.Visible)
			{
				Hide();
				notifyIcon.Visible = true;
			}
		}

		private void notifyIcon_DoubleClick(object sender, EventArgs e)
		{
			Show();
			WindowState = FormWindowState.Normal;
			notifyIcon.Visible = false;
			WindowInterop.WindowZOrder.ToggleTopmost(Handle);
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Without this call, toggle changes made in the session are lost.
			Settings.Default.Save();
		}
	}
}
