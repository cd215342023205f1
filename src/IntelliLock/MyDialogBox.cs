/*
 * Shows a fixed-size modal message form with one button. ShowMessage builds the form with the
 * given text and blocks in ShowDialog until it closes. Clicking the button opens a path given by a
 * stored string and then closes the form.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using IntelliLock;
namespace IntelliLock
{
	[GrwFI592pWHL3iNFtbK.License]
	public class MyDialogBox : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.Label MessageLabel;
		private System.Windows.Forms.Button cancelButton;

		private System.ComponentModel.Container components = null;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MyDialogBox(string message)
		{
			components = null;

			InitializeComponent();
			// The text is set only after InitializeComponent, because the label is created there.
			this.MessageLabel.Text = message;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ShowMessage(string message)
		{
			MyDialogBox dg = new MyDialogBox(message);
			dg.ShowDialog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			if (Memory.ProcessMemory.VerifyBlock(144))
			{
				this.MessageLabel = new System.Windows.Forms.Label();
				this.cancelButton = new System.Windows.Forms.Button();
				this.SuspendLayout();
				//
				// MessageLabel
				//
				this.MessageLabel.Location = new System.Drawing.Point(8, 8);
				this.MessageLabel.Name = Memory.ProcessMemory.DecodeString(10088);
				this.MessageLabel.Size = new System.Drawing.Size(280, 48);
				this.MessageLabel.TabIndex = 0;
				//
				// cancelButton
				//
				this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
				this.cancelButton.Location = new System.Drawing.Point(213, 66);
				this.cancelButton.Name = Memory.ProcessMemory.DecodeString(10118);
				this.cancelButton.Size = new System.Drawing.Size(75, 23);
				this.cancelButton.TabIndex = 1;
				this.cancelButton.Text = Memory.ProcessMemory.DecodeString(10128);
				this.cancelButton.Click += new System.EventHandler(cancelButton_Click);

				this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
				this.ClientSize = new System.Drawing.Size(296, 101);
				this.Controls.Add(this.cancelButton);
				this.Controls.Add(this.MessageLabel);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;

				this.Name = Memory.ProcessMemory.DecodeString(10136);

				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				this.Text = Memory.ProcessMemory.DecodeString(10162);
				this.ResumeLayout(false);
			
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void cancelButton_Click(object Sender, System.EventArgs e) 
		{
			// The path is opened before Close, so it still opens when the dialog ends through this
			// button.
			FileUtilities.FileSystemHelper.OpenPath(Memory.ProcessMemory.DecodeString(10194));
			this.Close();
		}
	}
}
