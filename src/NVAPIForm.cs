/*
 * Dialog that takes an XML project file, estimates its transcoding time and disc size with the
 * NeroVisionAPI, and then burns it to the drive given to the constructor. Burn flags and write
 * speed come from two owned option forms: their text appears in the settings box and their values
 * are passed to the burn. Estimating creates a new project and runs it through an
 * NVAPIEstimateForm. Burn is enabled only after both estimates succeed, and is disabled again
 * after a file change or any burn attempt, so each burn uses the project from the latest
 * successful estimate.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorreLix.NET
{
	public class NVAPIForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button c_Browse;
		private System.Windows.Forms.TextBox c_Filename;
		private System.Windows.Forms.TextBox c_Device;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button c_ChooseSpeed;
		private System.Windows.Forms.Button c_BurnFlags;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox c_Settings;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button c_Estimate;
		private System.Windows.Forms.Button c_Burn;
		private System.Windows.Forms.TextBox c_EstimatedTime;
		private System.Windows.Forms.TextBox c_EstimatedSize;
		private System.Windows.Forms.Button c_Cancel;

		private NEROLib.NeroDrive							m_drive;
		private NEROLib.Nero								m_nero;

		private ChooseBurnFlagsForm							m_frmChooseBurnFlags;
		private ChooseSpeedForm								m_frmChooseWriteSpeed;
		private NVAPIEstimateForm							m_frmEstimateProgress;

		/// <summary>
		/// A new project is created by each Estimate click and reused by the following Burn click;
		/// it stays null until the first estimate.
		/// </summary>
		private NeroVisionAPI.Project						m_project;

		public NVAPIForm(NEROLib.NeroDrive drive, NEROLib.Nero nero)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_drive					= drive;
			m_nero					= nero;
			m_frmChooseBurnFlags	= new ChooseBurnFlagsForm();			
			m_frmChooseWriteSpeed	= new ChooseSpeedForm(m_drive, true);
			m_frmEstimateProgress	= new NVAPIEstimateForm();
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
				m_frmChooseBurnFlags.Dispose();
				m_frmChooseWriteSpeed.Dispose();
				// The option forms are created in the constructor and reused across ShowDialog
				// calls, so this form disposes them.
				m_frmEstimateProgress.Dispose();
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
			this.c_Browse = new System.Windows.Forms.Button();
			this.c_Filename = new System.Windows.Forms.TextBox();
			this.c_Device = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.c_ChooseSpeed = new System.Windows.Forms.Button();
			this.c_BurnFlags = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.c_Settings = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.c_Estimate = new System.Windows.Forms.Button();
			this.c_Burn = new System.Windows.Forms.Button();
			this.c_EstimatedTime = new System.Windows.Forms.TextBox();
			this.c_EstimatedSize = new System.Windows.Forms.TextBox();
			this.c_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "XML Project Filename:";
			// 
			// c_Browse
			// 
			this.c_Browse.Location = new System.Drawing.Point(320, 64);
			this.c_Browse.Name = "c_Browse";
			this.c_Browse.Size = new System.Drawing.Size(88, 23);
			this.c_Browse.TabIndex = 4;
			this.c_Browse.Text = "Browse";
			this.c_Browse.Click += new System.EventHandler(this.c_Browse_Click);
			// 
			// c_Filename
			// 
			this.c_Filename.Location = new System.Drawing.Point(8, 64);
			this.c_Filename.Name = "c_Filename";
			this.c_Filename.Size = new System.Drawing.Size(304, 20);
			this.c_Filename.TabIndex = 3;
			this.c_Filename.Text = "";
			// 
			// c_Device
			// 
			this.c_Device.Location = new System.Drawing.Point(8, 24);
			this.c_Device.Name = "c_Device";
			this.c_Device.ReadOnly = true;
			this.c_Device.Size = new System.Drawing.Size(192, 20);
			this.c_Device.TabIndex = 1;
			this.c_Device.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Device:";
			// 
			// c_ChooseSpeed
			// 
			this.c_ChooseSpeed.Location = new System.Drawing.Point(320, 96);
			this.c_ChooseSpeed.Name = "c_ChooseSpeed";
			this.c_ChooseSpeed.Size = new System.Drawing.Size(88, 23);
			this.c_ChooseSpeed.TabIndex = 7;
			this.c_ChooseSpeed.Text = "Choose Speed";
			this.c_ChooseSpeed.Click += new System.EventHandler(this.c_ChooseSpeed_Click);
			// 
			// c_BurnFlags
			// 
			this.c_BurnFlags.Location = new System.Drawing.Point(320, 128);
			this.c_BurnFlags.Name = "c_BurnFlags";
			this.c_BurnFlags.Size = new System.Drawing.Size(88, 23);
			this.c_BurnFlags.TabIndex = 8;
			this.c_BurnFlags.Text = "Burn Flags";
			this.c_BurnFlags.Click += new System.EventHandler(this.c_BurnFlags_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 88);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(120, 16);
			this.label4.TabIndex = 5;
			this.label4.Text = "Settings:";
			// 
			// c_Settings
			// 
			this.c_Settings.Location = new System.Drawing.Point(8, 104);
			this.c_Settings.Multiline = true;
			this.c_Settings.Name = "c_Settings";
			this.c_Settings.ReadOnly = true;
			this.c_Settings.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.c_Settings.Size = new System.Drawing.Size(304, 88);
			this.c_Settings.TabIndex = 6;
			this.c_Settings.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 200);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(192, 16);
			this.label3.TabIndex = 9;
			this.label3.Text = "Estimated time for video transcoding:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 248);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(120, 16);
			this.label5.TabIndex = 11;
			this.label5.Text = "Estimated disc size:";
			// 
			// c_Estimate
			// 
			this.c_Estimate.Location = new System.Drawing.Point(320, 200);
			this.c_Estimate.Name = "c_Estimate";
			this.c_Estimate.Size = new System.Drawing.Size(88, 23);
			this.c_Estimate.TabIndex = 13;
			this.c_Estimate.Text = "Estimate";
			this.c_Estimate.Click += new System.EventHandler(this.c_Estimate_Click);
			// 
			// c_Burn
			// 
			this.c_Burn.Enabled = false;
			this.c_Burn.Location = new System.Drawing.Point(320, 232);
			this.c_Burn.Name = "c_Burn";
			this.c_Burn.Size = new System.Drawing.Size(88, 23);
			this.c_Burn.TabIndex = 14;
			this.c_Burn.Text = "Burn";
			this.c_Burn.Click += new System.EventHandler(this.c_Burn_Click);
			// 
			// c_EstimatedTime
			// 
			this.c_EstimatedTime.Location = new System.Drawing.Point(8, 216);
			this.c_EstimatedTime.Name = "c_EstimatedTime";
			this.c_EstimatedTime.ReadOnly = true;
			this.c_EstimatedTime.Size = new System.Drawing.Size(160, 20);
			this.c_EstimatedTime.TabIndex = 10;
			this.c_EstimatedTime.Text = "";
			// 
			// c_EstimatedSize
			// 
			this.c_EstimatedSize.Location = new System.Drawing.Point(8, 264);
			this.c_EstimatedSize.Name = "c_EstimatedSize";
			this.c_EstimatedSize.ReadOnly = true;
			this.c_EstimatedSize.Size = new System.Drawing.Size(160, 20);
			this.c_EstimatedSize.TabIndex = 12;
			this.c_EstimatedSize.Text = "";
			// 
			// c_Cancel
			// 
			this.c_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.c_Cancel.Location = new System.Drawing.Point(320, 264);
			this.c_Cancel.Name = "c_Cancel";
			this.c_Cancel.Size = new System.Drawing.Size(88, 23);
			this.c_Cancel.TabIndex = 15;
			this.c_Cancel.Text = "Cancel";
			// 
			// NVAPIForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.c_Cancel;
			this.ClientSize = new System.Drawing.Size(418, 296);
			this.Controls.Add(this.c_EstimatedTime);
			this.Controls.Add(this.c_Settings);
			this.Controls.Add(this.c_Device);
			this.Controls.Add(this.c_Filename);
			this.Controls.Add(this.c_EstimatedSize);
			this.Controls.Add(this.c_Browse);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.c_ChooseSpeed);
			this.Controls.Add(this.c_BurnFlags);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.c_Estimate);
			this.Controls.Add(this.c_Burn);
			this.Controls.Add(this.c_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "NVAPIForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NVAPIForm";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary> 
		/// Initialization
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			c_Device.Text	= m_drive.DeviceName;
			UpdateEstimateControls();
			UpdateSettings();
		}

		private void c_Browse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog	ofd		= new OpenFileDialog();
			ofd.CheckFileExists		= true;
			ofd.CheckPathExists		= true;
			ofd.DefaultExt			= ".xml";
			ofd.FileName			= c_Filename.Text;
			ofd.Filter				= "XML Project files|*.xml|All files (*.*)|*.*";
			if (DialogResult.OK == ofd.ShowDialog(this) )
			{
				c_Filename.Text	= ofd.FileName;
				// A newly chosen file invalidates any earlier estimate, and the call disables Burn
				// again.
				UpdateEstimateControls();
			}
			ofd.Dispose();
		}

		private void UpdateEstimateControls()
		{
			// An empty filename disables Estimate and resets both result boxes; a filename that is
			// set leaves any earlier results in place. Burn waits for an estimate of the file shown.
			bool bHaveFileName		= (c_Filename.Text != "");
			c_Estimate.Enabled		= bHaveFileName;
			c_Burn.Enabled			= false;
			if (!bHaveFileName)
			{
				c_EstimatedTime.Text	= "--- nothing yet ---";
				c_EstimatedSize.Text	= "--- nothing yet ---";
			}
		}

		private void UpdateSettings()
		{
			// Relies on each option form's ToString to describe its current choice.
			c_Settings.Text	=	"Burn flags: " + m_frmChooseBurnFlags.ToString() + "\r\n\r\n" +
								"Write speed: " + m_frmChooseWriteSpeed.ToString();
		}

		private void c_BurnFlags_Click(object sender, System.EventArgs e)
		{
			if (DialogResult.OK == m_frmChooseBurnFlags.ShowDialog(this))
			{
				UpdateSettings();
			}
		}

		private void c_ChooseSpeed_Click(object sender, System.EventArgs e)
		{
			if (DialogResult.OK == m_frmChooseWriteSpeed.ShowDialog(this))
			{
				UpdateSettings();
			}
		}

		private void c_Estimate_Click(object sender, System.EventArgs e)
		{
			bool bOK	= false;

			// create the project
			m_project = new NeroVisionAPI.ProjectClass();

			// set the XML file
			if (m_project.SetXMLFile(c_Filename.Text))
			{
				double seconds;

				// estimate
				NVAPIEstimateForm frmEstimate	= new NVAPIEstimateForm();
				// On success the dialog returns the time in seconds; on failure or cancel the
				// results are skipped and the error branch below runs.
				if (frmEstimate.Estimate(this, m_project, out seconds))
				{
					// show estimated time, rounded to whole seconds first so 59.5 s and up carry into the minutes
					seconds					= Math.Round(seconds, MidpointRounding.AwayFromZero);
					// Example: 125.6 s rounds to 126, giving Floor(126/60) = 2 and 126 % 60 = 6,
					// so "2 minutes and 6 seconds".
					c_EstimatedTime.Text	= Math.Floor(seconds / 60).ToString("0") + " minutes and " + (seconds % 60).ToString("0") + " seconds";

					// get the estimated size
					long i64Size;
					if (m_project.EstimateDiskSize(out i64Size))
					{
						// Adds half a megabyte before the integer division so the size rounds to
						// the nearest MB. For example, 1,572,864 bytes gives (1,572,864 + 524,288)
						// / 1,048,576 = 2 MB, while 1,572,863 bytes gives 1 MB.
						c_EstimatedSize.Text	= ((i64Size + (1024*1024/2)) / (1024*1024)).ToString() + " MB";
						bOK					= true;
					}
				}
				frmEstimate.Dispose();
			}

			// Burn becomes usable only when the file loaded and both the time and the size were
			// estimated.
			c_Burn.Enabled	= bOK;
			if (!bOK)
			{
				c_EstimatedTime.Text	= "--- error estimating time ---";
				c_EstimatedSize.Text	= "--- error estimating size ---";
				ShowNVAPIError();
			}
		}

		private void ShowNVAPIError()
		{
			// Reports the project's last error; on the Estimate path the project always exists by
			// this point.
			if (m_project != null)
			{
				NeroVisionAPI.IError err	= m_project.LastError;
				MessageBox.Show(this, "Error: " + err.ErrText + ", code: " + err.ErrCode);
			}
		}

		private void c_Burn_Click(object sender, System.EventArgs e)
		{
			// create the burn context
			NVAPIEstimateForm frmCreate	= new NVAPIEstimateForm();
			NeroVisionAPI.INeroBurnContext pNeroBurnContext;
			if (frmCreate.CreateNeroBurnContext(this, m_project, out pNeroBurnContext))
			{
				// burn it
				BurnProgressForm frmBurn	= new BurnProgressForm(m_drive, m_nero);
				// Burns with the flags and speed currently chosen in the option forms.
				frmBurn.BurnNeroBurnContext(pNeroBurnContext, m_frmChooseBurnFlags.GetBurnFlags(), m_frmChooseWriteSpeed.GetSpeed(), this);
				frmBurn.Dispose();
			}
			else
			{
				ShowNVAPIError();
			}
			frmCreate.Dispose();
			// Burn is disabled after every attempt, so burning again needs a new estimate.
			c_Burn.Enabled	= false;
		}
	}
}
