/*
 * Drives the main window through its controls and checks what a split leaves on disk, in the
 * status line and in the saved settings. Each test gets a shown MainForm plus a SplitPipelineTests
 * instance, which supplies a fresh temporary folder and its source file. Dispose closes the form
 * first and then deletes that folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Configuration;
using FileSplitter.Forms;
using Xunit;

namespace SoldaVel.Tests
{
    public class MainFormTests : IDisposable
    {
        private readonly SplitPipelineTests files = new SplitPipelineTests();
        private readonly MainForm form = new MainForm();

        public MainFormTests()
        {
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            files.Dispose();
        }

        // raises Click as a mouse click does
        internal static void Click(Control control)
        {
            // OnClick is protected, so reflection calls it directly and the control's Click
            // handlers run without a real mouse event.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void SplitFromTheWindowWritesThePartsAndShowsTheEnd()
        {
            string path = files.MakeFile(3 * 1024 * 1024 + 5);
            form.sourceTextBox.Text = path;
            // The expected sizes show these values are read as kilobytes: a 3145733-byte file with
            // a 512 KiB first part gives 524288, then 1048576 twice, and leaves 524293 for the
            // last part.
            form.partSizeComboBox.SelectedIndex = 3;
            form.customSizeUpDown.Value = 1024;
            form.firstPartUpDown.Value = 512;

            Click(form.splitButton);
            DateTime deadline = DateTime.Now.AddSeconds(30);
            // DoEvents lets the form's handlers and timer run on this thread. The 30-second
            // deadline ends the loop even if the status never changes, and the asserts below then
            // fail.
            while (form.statusLabel.Text != Settings2.StatusMessage && DateTime.Now < deadline)
                Application.DoEvents();

            Assert.Equal(100, form.progressBar.Value);
            string[] parts = Directory.GetFiles(Path.GetDirectoryName(path), "source.bin.seg*").OrderBy(name => name, StringComparer.Ordinal).ToArray();
            Assert.Equal(new long[] { 524288, 1048576, 1048576, 524293 }, parts.Select(part => new FileInfo(part).Length));
            Assert.True(File.Exists(path + Memory.ProcessMemory.DecodeString(7708)));
        }

        [Fact]
        public void SplitWithNoFileChosenStartsNothingAndSaysSo()
        {
            // No source path has been entered, so the click is expected to be refused.
            Click(form.splitButton);

            Assert.Contains("No file chosen", form.statusLabel.Text);
            Assert.False(form.progressTimer.Enabled);
            // An empty Settings dictionary shows that no run was configured.
            Assert.Empty(form.dispatcher.Settings);
        }

        [Fact]
        public void OptionToggleChangesTheSetting()
        {
            bool before = SoldaVel.Properties.Settings.Default.ExitWhenDone;
            Click(form.exitToggle);
            try
            {
                Assert.Equal(!before, form.exitToggle.StateChecked);
                Assert.Equal(!before, SoldaVel.Properties.Settings.Default.ExitWhenDone);
            }
            finally
            {
                // ExitWhenDone is a shared application setting, so it is restored even when an
                // assert throws.
                SoldaVel.Properties.Settings.Default.ExitWhenDone = before;
            }
        }
    }
}
