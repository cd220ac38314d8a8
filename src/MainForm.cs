/*
 * Builds the main window: the constructor gets the recorders once, lists their device names in the
 * same order as m_drives, and selects the first if any exist. The list index then picks the drive
 * that each button hands to a modal dialog, disposed after it closes, while UpdateButtons keeps
 * the buttons enabled only while a recorder is selected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorreLix.NET
{
	/// <summary>
	/// Main window: lists the recorders and opens the burn image, DAE and NVAPI dialogs for the one
	/// picked.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox c_Drives;
		private System.Windows.Forms.Button c_BurnImage;
		private System.Windows.Forms.Button c_DAE;
		private System.Windows.Forms.Button c_NVAPI;

		/// <summary>
		/// Kept for the form's lifetime and passed to the dialogs that need it.
		/// </summary>
		private NEROLib.Nero								m_nero;
		/// <summary>
		/// Same order as the c_Drives items, so a list index also indexes this array.
		/// </summary>
		private NEROLib.NeroDrive[]							m_drives;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_nero		= new NEROLib.Nero();
			m_drives	= m_nero.GetDrives();
			foreach (NEROLib.NeroDrive drive in m_drives)
			{
				c_Drives.Items.Add(drive.DeviceName);
			}
			// With no recorders nothing is selected, SelectedIndex stays -1 and UpdateButtons
			// disables all three buttons.
			if (m_drives.Length > 0)
			{
				c_Drives.SelectedIndex	= 0;
			}
			UpdateButtons();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.c_Drives = new System.Windows.Forms.ListBox();
			this.c_BurnImage = new System.Windows.Forms.Button();
			this.c_DAE = new System.Windows.Forms.Button();
			this.c_NVAPI = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Recorders:";
			// 
			// c_Drives
			// 
			this.c_Drives.Location = new System.Drawing.Point(8, 24);
			this.c_Drives.Name = "c_Drives";
			this.c_Drives.Size = new System.Drawing.Size(208, 95);
			this.c_Drives.TabIndex = 1;
			this.c_Drives.SelectedIndexChanged += new System.EventHandler(this.c_Drives_SelectedIndexChanged);
			// 
			// c_BurnImage
			// 
			this.c_BurnImage.Location = new System.Drawing.Point(224, 24);
			this.c_BurnImage.Name = "c_BurnImage";
			this.c_BurnImage.Size = new System.Drawing.Size(88, 23);
			this.c_BurnImage.TabIndex = 2;
			this.c_BurnImage.Text = "Burn Image";
			this.c_BurnImage.Click += new System.EventHandler(this.c_BurnImage_Click);
			// 
			// c_DAE
			// 
			this.c_DAE.Location = new System.Drawing.Point(224, 56);
			this.c_DAE.Name = "c_DAE";
			this.c_DAE.Size = new System.Drawing.Size(88, 23);
			this.c_DAE.TabIndex = 3;
			this.c_DAE.Text = "DAE";
			this.c_DAE.Click += new System.EventHandler(this.c_DAE_Click);
			// 
			// c_NVAPI
			// 
			this.c_NVAPI.Location = new System.Drawing.Point(224, 88);
			this.c_NVAPI.Name = "c_NVAPI";
			this.c_NVAPI.Size = new System.Drawing.Size(88, 23);
			this.c_NVAPI.TabIndex = 4;
			this.c_NVAPI.Text = "NVAPI";
			this.c_NVAPI.Click += new System.EventHandler(this.c_NVAPI_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 128);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.c_Drives);
			this.Controls.Add(this.c_BurnImage);
			this.Controls.Add(this.c_DAE);
			this.Controls.Add(this.c_NVAPI);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Text = "NorreLix.NET";
			this.ResumeLayout(false);

		}
		#endregion

		private void UpdateButtons()
		{
			// With no recorder picked there is nothing to open a dialog for.
			bool bHaveDrive			= (c_Drives.SelectedIndex >= 0);
			c_BurnImage.Enabled		= bHaveDrive;
			c_DAE.Enabled			= bHaveDrive;
			c_NVAPI.Enabled			= bHaveDrive;
		}

		private void c_Drives_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateButtons();
		}

		private void c_BurnImage_Click(object sender, System.EventArgs e)
		{
			// The button is enabled only while SelectedIndex is 0 or more, so this index lies
			// within m_drives.
			using (BurnImageForm frm = new BurnImageForm(m_drives[c_Drives.SelectedIndex], m_nero))
			{
				frm.ShowDialog(this);
			}
		}

		private void c_DAE_Click(object sender, System.EventArgs e)
		{
			using (DAEForm frm = new DAEForm(m_drives[c_Drives.SelectedIndex]))
			{
				frm.ShowDialog(this);
			}
		}

		private void c_NVAPI_Click(object sender, System.EventArgs e)
		{
			using (NVAPIForm frm = new NVAPIForm(m_drives[c_Drives.SelectedIndex], m_nero))
			{
				frm.ShowDialog(this);
			}
		}
	}
}
