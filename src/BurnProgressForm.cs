using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NEROLib;

namespace NorreLix.NET
{
	/// <summary>
	/// Progress dialog for a burn: it starts the burn on the drive, shows its progress and log, and
	/// tells the result when the burn ends.
	/// </summary>
	public class BurnProgressForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ProgressBar c_Progress;
		private System.Windows.Forms.Label c_ProgressPercent;
		private System.Windows.Forms.ListBox c_Log;
		private System.Windows.Forms.Button c_Cancel;

		private NeroDrive									m_drive;
		private bool										m_bAborted;
		private MethodInvoker								m_startBurn;
		private _INeroDriveEvents_OnProgressEventHandler	m_evOnProgress;
		private _INeroDriveEvents_OnAddLogLineEventHandler	m_evOnAddLogLine;
		private _INeroDriveEvents_OnDoneBurnEventHandler	m_evOnDoneBurn;

		public BurnProgressForm(NeroDrive drive, Nero nero)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_bAborted	= false;
			m_drive		= drive;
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
			this.c_Progress = new System.Windows.Forms.ProgressBar();
			this.c_ProgressPercent = new System.Windows.Forms.Label();
			this.c_Log = new System.Windows.Forms.ListBox();
			this.c_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// c_Progress
			// 
			this.c_Progress.Location = new System.Drawing.Point(8, 40);
			this.c_Progress.Name = "c_Progress";
			this.c_Progress.Size = new System.Drawing.Size(352, 23);
			this.c_Progress.TabIndex = 1;
			// 
			// c_ProgressPercent
			// 
			this.c_ProgressPercent.Location = new System.Drawing.Point(134, 16);
			this.c_ProgressPercent.Name = "c_ProgressPercent";
			this.c_ProgressPercent.Size = new System.Drawing.Size(100, 16);
			this.c_ProgressPercent.TabIndex = 0;
			this.c_ProgressPercent.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// c_Log
			// 
			this.c_Log.Location = new System.Drawing.Point(8, 72);
			this.c_Log.Name = "c_Log";
			this.c_Log.Size = new System.Drawing.Size(352, 95);
			this.c_Log.TabIndex = 2;
			// 
			// c_Cancel
			// 
			this.c_Cancel.Location = new System.Drawing.Point(147, 176);
			this.c_Cancel.Name = "c_Cancel";
			this.c_Cancel.TabIndex = 3;
			this.c_Cancel.Text = "Cancel";
			this.c_Cancel.Click += new System.EventHandler(this.c_Cancel_Click);
			// 
			// BurnProgressForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(368, 208);
			this.ControlBox = false;
			this.Controls.Add(this.c_Cancel);
			this.Controls.Add(this.c_ProgressPercent);
			this.Controls.Add(this.c_Progress);
			this.Controls.Add(this.c_Log);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BurnProgressForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Burning...";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Burns an image file, showing this window modally over the owner until the burn ends.
		/// </summary>
		public void BurnImage(string sFilename, NERO_BURN_FLAGS burnFlags, int iSpeed, NERO_MEDIA_TYPE mediaType, IWin32Window owner)
		{
			m_startBurn	= delegate { m_drive.BurnImage(sFilename, burnFlags, iSpeed, mediaType); };
			ShowDialog(owner);
		}

		/// <summary>
		/// Burns a video project's burn context, showing this window modally over the owner until
		/// the burn ends.
		/// </summary>
		public void BurnNeroBurnContext(NeroVisionAPI.INeroBurnContext burnContext, NERO_BURN_FLAGS burnFlags, int iSpeed, IWin32Window owner)
		{
			m_startBurn	= delegate { m_drive.BurnNeroBurnContext(burnContext, burnFlags, iSpeed); };
			ShowDialog(owner);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			m_evOnProgress		= new _INeroDriveEvents_OnProgressEventHandler(m_drive_OnProgress);
			m_evOnAddLogLine	= new _INeroDriveEvents_OnAddLogLineEventHandler(m_drive_OnAddLogLine);
			m_evOnDoneBurn		= new _INeroDriveEvents_OnDoneBurnEventHandler(m_drive_OnDoneBurn);
			m_drive.OnProgress		+= m_evOnProgress;
			m_drive.OnAddLogLine	+= m_evOnAddLogLine;
			m_drive.OnDoneBurn		+= m_evOnDoneBurn;

			m_startBurn();
		}

		private void m_drive_OnProgress(ref int ProgressInPercent, ref bool Abort)
		{
			c_ProgressPercent.Text	= ProgressInPercent.ToString() + "%";
			c_Progress.Value		= ProgressInPercent;
			// Cancelling only sets a flag; it reaches the drive the next time progress is reported.
			Abort					= m_bAborted;
		}

		private void m_drive_OnAddLogLine(string Text)
		{
			c_Log.Items.Add(Text);
		}

		/// <summary>
		/// Fires once when the burn ends; the handlers are removed first so no more calls reach a
		/// closing form.
		/// </summary>
		private void m_drive_OnDoneBurn(ref NERO_BURN_ERROR StatusCode, string ErrorText)
		{
			m_drive.OnProgress		-= m_evOnProgress;
			m_drive.OnAddLogLine	-= m_evOnAddLogLine;
			m_drive.OnDoneBurn		-= m_evOnDoneBurn;

			switch (StatusCode)
			{
				case NERO_BURN_ERROR.NERO_BURN_OK:
					MessageBox.Show("Burn succeeded!");
					break;
				case NERO_BURN_ERROR.NERO_BURN_USER_ABORT:
					MessageBox.Show("Burn aborted!");
					break;
				default:
					MessageBox.Show("Burn failed: " + ErrorText);
					break;
			}

			this.Close();
		}

		private void c_Cancel_Click(object sender, System.EventArgs e)
		{
			m_bAborted	= true;
		}
	}
}
