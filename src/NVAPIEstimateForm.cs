/*
 * Shows a small modal progress dialog while a NeroVisionAPI project either estimates its
 * transcoding time or creates a burn context. Estimate or CreateNeroBurnContext stores the mode
 * and the project, then calls ShowDialog. OnLoad makes the whole blocking call inside the dialog's
 * load and then closes the form, after which the caller reads the result fields. While the call
 * runs, the form is the project's progress callback: OnProgress updates the bars and ShouldCancel
 * reports the Cancel button. Both pump messages with Application.DoEvents so the window keeps
 * responding.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorreLix.NET
{
	public class NVAPIEstimateForm : System.Windows.Forms.Form, NeroVisionAPI.IProgressCallback
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ProgressBar c_CurrentProgress;
		private System.Windows.Forms.ProgressBar c_TotalProgress;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label c_CurrentItem;
		private System.Windows.Forms.Label c_CurrentPercent;
		private System.Windows.Forms.Label c_TotalPercent;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button c_Cancel;

		
		/// <summary>
		/// Chooses which operation OnLoad runs; the public entry methods set it before ShowDialog.
		/// </summary>
		private bool m_bEstimate;
		/// <summary>
		/// Set by the Cancel button and passed to the API through ShouldCancel; OnLoad resets it so
		/// each run starts uncancelled.
		/// </summary>
		private bool m_bShouldCancel;

		/// <summary>
		/// Results written by OnLoad and read back by the entry methods after ShowDialog returns.
		/// </summary>
		private double m_seconds;
		private bool m_bResult;

		private NeroVisionAPI.Project m_project;
		private NeroVisionAPI.INeroBurnContext m_pNeroBurnContext;

		public NVAPIEstimateForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.c_CurrentProgress = new System.Windows.Forms.ProgressBar();
			this.c_TotalProgress = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.c_CurrentItem = new System.Windows.Forms.Label();
			this.c_CurrentPercent = new System.Windows.Forms.Label();
			this.c_TotalPercent = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.c_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// c_CurrentProgress
			// 
			this.c_CurrentProgress.Location = new System.Drawing.Point(8, 40);
			this.c_CurrentProgress.Name = "c_CurrentProgress";
			this.c_CurrentProgress.Size = new System.Drawing.Size(352, 23);
			this.c_CurrentProgress.TabIndex = 3;
			// 
			// c_TotalProgress
			// 
			this.c_TotalProgress.Location = new System.Drawing.Point(8, 104);
			this.c_TotalProgress.Name = "c_TotalProgress";
			this.c_TotalProgress.Size = new System.Drawing.Size(352, 23);
			this.c_TotalProgress.TabIndex = 6;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Current item:";
			// 
			// c_CurrentItem
			// 
			this.c_CurrentItem.Location = new System.Drawing.Point(96, 16);
			this.c_CurrentItem.Name = "c_CurrentItem";
			this.c_CurrentItem.Size = new System.Drawing.Size(200, 16);
			this.c_CurrentItem.TabIndex = 1;
			// 
			// c_CurrentPercent
			// 
			this.c_CurrentPercent.Location = new System.Drawing.Point(320, 16);
			this.c_CurrentPercent.Name = "c_CurrentPercent";
			this.c_CurrentPercent.Size = new System.Drawing.Size(40, 16);
			this.c_CurrentPercent.TabIndex = 2;
			this.c_CurrentPercent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// c_TotalPercent
			// 
			this.c_TotalPercent.Location = new System.Drawing.Point(320, 80);
			this.c_TotalPercent.Name = "c_TotalPercent";
			this.c_TotalPercent.Size = new System.Drawing.Size(40, 16);
			this.c_TotalPercent.TabIndex = 5;
			this.c_TotalPercent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Total progress:";
			// 
			// c_Cancel
			// 
			this.c_Cancel.Location = new System.Drawing.Point(144, 144);
			this.c_Cancel.Name = "c_Cancel";
			this.c_Cancel.TabIndex = 7;
			this.c_Cancel.Text = "Cancel";
			this.c_Cancel.Click += new System.EventHandler(this.c_Cancel_Click);
			// 
			// NVAPIEstimateForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(370, 176);
			this.Controls.Add(this.c_Cancel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.c_CurrentProgress);
			this.Controls.Add(this.c_TotalProgress);
			this.Controls.Add(this.c_CurrentItem);
			this.Controls.Add(this.c_CurrentPercent);
			this.Controls.Add(this.c_TotalPercent);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "NVAPIEstimateForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NVAPIEstimateForm";
			this.ResumeLayout(false);

		}
		#endregion

		#region IProgressCallback methods

		public void OnProgress
		(
			NeroVisionAPI.ProgressAction	action,					 
			string							itemname,				 
			double							currentRemain,			
			double							currentTotal,			
			float							currentFraction,		
			double							totalRemain,			
			double							totalTotal,				
			float							totalFraction			
		)
		{
			float fCurrentPercent	= currentFraction * 100.0f;
			float fTotalPercent		= totalFraction * 100.0f;

			c_CurrentItem.Text		= itemname;
			// Treats the fraction as 0 to 1 so the percentage fits the bar's default 0–100 range.
			// For example, 0.456 gives Value 45 by truncation, while the N0 text rounds to 46%.
			c_CurrentProgress.Value	= (int)fCurrentPercent;
			c_CurrentPercent.Text	= fCurrentPercent.ToString("N0") + "%";
			c_TotalProgress.Value	= (int)fTotalPercent;
			c_TotalPercent.Text		= fTotalPercent.ToString("N0") + "%";
			Application.DoEvents();
		}

		public bool ShouldCancel()
		{
			// give us a chance to read events
			Application.DoEvents();

			return m_bShouldCancel;
		}

		#endregion

		/// <summary> 
		/// Event before the initial display of the form
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// good
			m_bShouldCancel	= false;

			// so we can Application.DoEvents()
			Visible			= true;
			// The API call below blocks this thread until it returns, so the form is made visible
			// and painted here; otherwise it would not appear until the work was done.
			Application.DoEvents();

			// assume failure
			m_bResult		= false;

			// now do it
			if (m_bEstimate)
			{
				this.Text		= "Estimating...";
				m_seconds		= 0.0;
				m_bResult		= m_project.EstimateCreateNeroBurnContextTime(this, out m_seconds);
			}
			else
			{
				this.Text		= "Creating burn context...";
				m_pNeroBurnContext	= null;
				// GetModuleHandleA returns the handle of a DLL already loaded in the process, or
				// zero if it is not loaded.
				m_bResult			= m_project.CreateNeroBurnContext(GetModuleHandleA("NeroAPI.dll"), this, out m_pNeroBurnContext);
			}

			// we're done
			Close();
		}

		private void c_Cancel_Click(object sender, System.EventArgs e)
		{
			m_bShouldCancel	= true;
		}

		public bool Estimate(IWin32Window owner, NeroVisionAPI.Project proj, out double seconds)
		{
			m_bEstimate	= true;
			m_project	= proj;

			// ShowDialog returns only after OnLoad has run the estimate and closed the form, so
			// m_seconds and m_bResult are set by then.
			ShowDialog(owner);
			seconds		= m_seconds;
			return m_bResult;
		}

		public bool CreateNeroBurnContext(IWin32Window owner, NeroVisionAPI.Project proj, out NeroVisionAPI.INeroBurnContext pNeroBurnContext)
		{
			m_bEstimate	= false;
			m_project	= proj;

			ShowDialog(owner);
			pNeroBurnContext	= m_pNeroBurnContext;
			return m_bResult;
		}

		#region GetModuleHandle

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint="GetModuleHandleA", SetLastError=true)]
		private static extern IntPtr GetModuleHandleA(string lpModuleName);

		#endregion
	}
}
