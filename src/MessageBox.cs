using System.Windows.Forms;
using System.Drawing;

namespace branelor
{
	public class MessageBox : Form
	{
		public MessageBox()
		{
			InitializeComponent();
		}

		#region Shared members

		/// <summary>
		/// Always returns DialogResult.None, whatever button closes the dialog, so callers cannot
		/// branch on the result.
		/// </summary>
		public static DialogResult Show()
		{
			var msgbox = new MessageBox();

			var css = @"
					* {
						font-family: microsoft sans serif;
						font-size: 8.25pt;
					}";

			var html = @"Hello world!";

			// The browser renders the styled text; scroll bars are off so the content must fit the
			// panel, whose padding keeps it 40 pixels from each side.
			var browser = new WebBrowser();
			browser.ScrollBarsEnabled = false;
			msgbox.pnlLightLight.Controls.Add(browser);

			browser.DocumentText = $"<html><head><style>{css}</style></head><body>{html}</body></html>";

			// ShowDialog blocks until the dialog is closed, which only hides the form; Dispose
			// then frees it with its panel and browser.
			msgbox.ShowDialog();
			msgbox.Dispose();

			return DialogResult.None;
		}

		#endregion


		#region Windows Form Designer generated code 

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel pnlLightLight;

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlLightLight = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pnlLightLight
			// 
			this.pnlLightLight.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlLightLight.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pnlLightLight.Location = new System.Drawing.Point(0, 0);
			this.pnlLightLight.Name = "pnlLightLight";
			this.pnlLightLight.Padding = new System.Windows.Forms.Padding(40, 0, 40, 0);
			this.pnlLightLight.Size = new System.Drawing.Size(405, 86);
			this.pnlLightLight.TabIndex = 0;
			// 
			// MessageBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(405, 132);
			this.Controls.Add(this.pnlLightLight);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MessageBox";
			this.Padding = new System.Windows.Forms.Padding(0, 0, 30, 0);
			this.Text = "MessageBox";
			this.ResumeLayout(false);

		}

		#endregion

	}



}
