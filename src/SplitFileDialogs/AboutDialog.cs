/*
 * A fixed-size Windows Forms about dialog. The constructor builds the control layout, then fills
 * the read-only description box with a license summary followed by one line per license property,
 * both read from the LicenseService singleton. The Assembly* helpers read attributes of the
 * executing assembly through reflection. Clicking the link label opens a fixed address through a
 * file-system helper.
 */
using System;
using System.Windows.Forms;

namespace SplitFileDialogs
{
	class AboutDialog : Form
	{
		private System.ComponentModel.IContainer components;

		public AboutDialog()
		{
			InitializeComponent();
			// C# evaluates the summary before the details. The details method clears the text box
			// as a side effect, but that happens before this assignment, so the concatenated text
			// is what stays.
			textBoxDescription.Text = GetLicenseSummary() + GetLicenseDetails();
		}

		/// <summary>
		/// The designer container is released only on explicit disposal; when disposing is false,
		/// only the base cleanup runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.Windows.Forms.Panel mainPanel;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelProductName;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelUpdate;
		private System.Windows.Forms.TextBox textBoxDescription;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.LinkLabel linkLabelClipperSite;
		private System.Windows.Forms.Label labelChangelog;

		/// <summary>
		/// The OK button has DialogResult.Cancel and is also the AcceptButton, so both a click and
		/// Enter close the dialog with a Cancel result. labelUpdate starts hidden with zero width.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutDialog));
			mainPanel = new System.Windows.Forms.Panel();
			labelChangelog = new System.Windows.Forms.Label();
			linkLabelClipperSite = new System.Windows.Forms.LinkLabel();
			labelProductName = new System.Windows.Forms.Label();
			labelVersion = new System.Windows.Forms.Label();
			labelUpdate = new System.Windows.Forms.Label();
			textBoxDescription = new System.Windows.Forms.TextBox();
			okButton = new System.Windows.Forms.Button();
			labelTitle = new System.Windows.Forms.Label();
			mainPanel.SuspendLayout();
			SuspendLayout();
			// 
			// mainPanel
			// 
			mainPanel.BackgroundImage = (System.Drawing.Image)resources.GetObject("mainPanel.BackgroundImage");
			mainPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			mainPanel.Controls.Add(this.labelChangelog);
			mainPanel.Controls.Add(this.linkLabelClipperSite);
			mainPanel.Controls.Add(this.labelProductName);
			mainPanel.Controls.Add(this.labelVersion);
			mainPanel.Controls.Add(this.labelUpdate);
			mainPanel.Controls.Add(this.textBoxDescription);
			mainPanel.Controls.Add(this.okButton);
			mainPanel.Controls.Add(this.labelTitle);
			mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			mainPanel.Location = new System.Drawing.Point(0, 0);
			mainPanel.Name = "mainPanel";
			mainPanel.Size = new System.Drawing.Size(344, 305);
			mainPanel.TabIndex = 0;
			// 
			// label5
			// 
			labelChangelog.AutoSize = true;
			labelChangelog.BackColor = System.Drawing.Color.Transparent;
			labelChangelog.Location = new System.Drawing.Point(16, 124);
			labelChangelog.Name = "label5";
			labelChangelog.Size = new System.Drawing.Size(73, 13);
			labelChangelog.TabIndex = 27;
			labelChangelog.Text = "Chagelog files";
			// 
			// linkLabelClipperSite
			// 
			linkLabelClipperSite.AutoSize = true;
			linkLabelClipperSite.BackColor = System.Drawing.Color.Transparent;
			linkLabelClipperSite.Location = new System.Drawing.Point(16, 91);
			linkLabelClipperSite.Name = "linkLabelClipperSite";
			linkLabelClipperSite.Size = new System.Drawing.Size(160, 13);
			linkLabelClipperSite.TabIndex = 26;
			linkLabelClipperSite.TabStop = true;
			linkLabelClipperSite.Text = "http://www.segmenttool.example/download";
			linkLabelClipperSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabelClipperSite_LinkClicked);
			// 
			// labelProductName
			// 
			labelProductName.BackColor = System.Drawing.Color.Transparent;
			labelProductName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			labelProductName.Location = new System.Drawing.Point(15, 47);
			labelProductName.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
			labelProductName.Name = "labelProductName";
			labelProductName.Size = new System.Drawing.Size(126, 17);
			labelProductName.TabIndex = 0;
			labelProductName.Text = "Jr Split";
			labelProductName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelVersion
			// 
			labelVersion.BackColor = System.Drawing.Color.Transparent;
			labelVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			labelVersion.Location = new System.Drawing.Point(15, 64);
			labelVersion.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
			labelVersion.Name = "labelVersion";
			labelVersion.Size = new System.Drawing.Size(197, 18);
			labelVersion.TabIndex = 21;
			labelVersion.Text = "Version 3.0.0";
			labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelUpdate
			// 
			labelUpdate.Location = new System.Drawing.Point(20, 257);
			labelUpdate.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
			labelUpdate.MaximumSize = new System.Drawing.Size(0, 17);
			labelUpdate.Name = "labelUpdate";
			labelUpdate.Size = new System.Drawing.Size(0, 17);
			labelUpdate.TabIndex = 22;
			labelUpdate.Text = "dummy";
			labelUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labelUpdate.Visible = false;
			// 
			// textBoxDescription
			// 
			textBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			textBoxDescription.BackColor = System.Drawing.Color.White;
			textBoxDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			textBoxDescription.Location = new System.Drawing.Point(15, 140);
			textBoxDescription.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
			textBoxDescription.Multiline = true;
			textBoxDescription.Name = "textBoxDescription";
			textBoxDescription.ReadOnly = true;
			textBoxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			textBoxDescription.Size = new System.Drawing.Size(317, 121);
			textBoxDescription.TabIndex = 23;
			textBoxDescription.TabStop = false;
			// 
			// okButton
			// 
			okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			okButton.Location = new System.Drawing.Point(257, 271);
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size(75, 22);
			okButton.TabIndex = 24;
			okButton.Text = "&OK";
			// 
			// labelTitle
			// 
			labelTitle.BackColor = System.Drawing.Color.Transparent;
			labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			labelTitle.Location = new System.Drawing.Point(15, 9);
			labelTitle.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
			labelTitle.Name = "labelTitle";
			labelTitle.Size = new System.Drawing.Size(222, 29);
			labelTitle.TabIndex = 19;
			labelTitle.Text = "About VALLAREN Split";
			labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AboutBox
			// 
			AcceptButton = this.okButton;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(344, 305);
			Controls.Add(this.mainPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			this.Name = "AboutBox";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			mainPanel.ResumeLayout(false);
			mainPanel.PerformLayout();
			ResumeLayout(false);
		}

		/// <summary>
		/// Uses the title attribute when it is present and non-empty; otherwise it falls back to
		/// the code base's file name without extension, e.g. a code base ending in "tool.exe" gives
		/// "tool".
		/// </summary>
		public string AssemblyTitle() {
			object[] customAttributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
			if (customAttributes.Length > 0) {
				System.Reflection.AssemblyTitleAttribute assemblyTitleAttribute = (System.Reflection.AssemblyTitleAttribute)customAttributes[0];
				if (assemblyTitleAttribute.Title != "") {
					return assemblyTitleAttribute.Title;
				}
			}
			return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
		}

		public string AssemblyVersion() {
			return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		/// <summary>
		/// Like the helpers below it, this takes the first matching attribute and returns an empty
		/// string when the assembly declares none.
		/// </summary>
		public string AssemblyDescription() {
			object[] customAttributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
			if (customAttributes.Length == 0) {
				return "";
			}
			return ((System.Reflection.AssemblyDescriptionAttribute)customAttributes[0]).Description;
		}

		public string AssemblyProduct() {
			object[] customAttributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
			if (customAttributes.Length == 0) {
				return "";
			}
			return ((System.Reflection.AssemblyProductAttribute)customAttributes[0]).Product;
		}

		public string AssemblyCopyright() {
			object[] customAttributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
			if (customAttributes.Length == 0) {
				return "";
			}
			return ((System.Reflection.AssemblyCopyrightAttribute)customAttributes[0]).Copyright;
		}

		public string AssemblyCompany() {
			object[] customAttributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
			if (customAttributes.Length == 0) {
				return "";
			}
			return ((System.Reflection.AssemblyCompanyAttribute)customAttributes[0]).Company;
		}

		/// <summary>
		/// The link data in the event arguments is ignored; the same fixed address is opened on
		/// every click.
		/// </summary>
		private void linkLabelClipperSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			FileUtilities.FileSystemHelper.OpenPath("http://www.segmenttool.example/download");
		}

		/// <summary>
		/// Emits one "key: value" line per license property, walked by index through GetKey and
		/// GetByIndex, but only when the state is Licensed; otherwise it returns an empty string.
		/// </summary>
		public string GetLicenseDetails() {
			textBoxDescription.Clear();
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			if (LicenseService.GetInstance().GetLicenseState() == LicenseState.Licensed) {
				for (int i = 0; i < LicenseService.GetInstance().GetLicenseProperties().Count; i++) {
					string key = LicenseService.GetInstance().GetLicenseProperties().GetKey(i).ToString();
					string value = LicenseService.GetInstance().GetLicenseProperties().GetByIndex(i).ToString();
					stringBuilder.Append(key + ": " + value + System.Environment.NewLine);
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The limit is formatted before the count inside the parentheses, e.g. limit 10 and count
		/// 3 give "( 10 3 )" followed by "\n".
		/// </summary>
		public string GetLicenseSummary() {
			bool activated = LicenseService.GetInstance().IsActivated();
			int usageCount = LicenseService.GetInstance().GetUsageCount();
			int usageLimit = LicenseService.GetInstance().GetUsageLimit();
			return string.Format("Jr Split( {0} {1} )\n",
				usageLimit, usageCount);
		}

		/// <summary>
		/// Applies the same Licensed test that GetLicenseDetails uses to decide whether to list
		/// properties.
		/// </summary>
		public bool IsLicensed() {
			return LicenseService.GetInstance().GetLicenseState() == LicenseState.Licensed;
		}
	}
}
