using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NEROLib;

namespace NorreLix.NET
{
	/// <summary>
	/// Dialog that chooses the burn flags; the choice stays between openings and Cancel leaves it
	/// unchanged.
	/// </summary>
	public class ChooseBurnFlagsForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.CheckedListBox c_BurnFlags;
		private System.Windows.Forms.Button c_OK;
		private System.Windows.Forms.Button c_Cancel;

		// The flag of each line of c_BurnFlags, in the same order.
		private static readonly NERO_BURN_FLAGS[]			s_burnFlags	= { NERO_BURN_FLAGS.NERO_BURN_FLAG_WRITE, NERO_BURN_FLAGS.NERO_BURN_FLAG_SIMULATE };
		private NERO_BURN_FLAGS								m_burnFlags	= NERO_BURN_FLAGS.NERO_BURN_FLAG_WRITE;

		public ChooseBurnFlagsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ShowBurnFlags();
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
			this.c_BurnFlags = new System.Windows.Forms.CheckedListBox();
			this.c_OK = new System.Windows.Forms.Button();
			this.c_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// c_BurnFlags
			// 
			this.c_BurnFlags.CheckOnClick = true;
			this.c_BurnFlags.Items.AddRange(new object[] {
															"Write",
															"Simulate"});
			this.c_BurnFlags.Location = new System.Drawing.Point(8, 8);
			this.c_BurnFlags.Name = "c_BurnFlags";
			this.c_BurnFlags.Size = new System.Drawing.Size(192, 64);
			this.c_BurnFlags.TabIndex = 0;
			// 
			// c_OK
			// 
			this.c_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.c_OK.Location = new System.Drawing.Point(208, 8);
			this.c_OK.Name = "c_OK";
			this.c_OK.TabIndex = 1;
			this.c_OK.Text = "OK";
			// 
			// c_Cancel
			// 
			this.c_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.c_Cancel.Location = new System.Drawing.Point(208, 40);
			this.c_Cancel.Name = "c_Cancel";
			this.c_Cancel.TabIndex = 2;
			this.c_Cancel.Text = "Cancel";
			// 
			// ChooseBurnFlagsForm
			// 
			this.AcceptButton = this.c_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.c_Cancel;
			this.ClientSize = new System.Drawing.Size(290, 80);
			this.Controls.Add(this.c_BurnFlags);
			this.Controls.Add(this.c_OK);
			this.Controls.Add(this.c_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChooseBurnFlagsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Burn Flags";
			this.ResumeLayout(false);

		}
		#endregion

		private void ShowBurnFlags()
		{
			for (int i = 0; i < s_burnFlags.Length; i++)
			{
				c_BurnFlags.SetItemChecked(i, (m_burnFlags & s_burnFlags[i]) != 0);
			}
		}

		/// <summary>
		/// OK keeps the flags that are checked; any other close puts the last choice back.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (DialogResult == DialogResult.OK)
			{
				m_burnFlags	= 0;
				foreach (int i in c_BurnFlags.CheckedIndices)
				{
					m_burnFlags	|= s_burnFlags[i];
				}
			}
			ShowBurnFlags();
		}

		public NERO_BURN_FLAGS GetBurnFlags()
		{
			return m_burnFlags;
		}

		public override string ToString()
		{
			string sFlags	= "";
			for (int i = 0; i < s_burnFlags.Length; i++)
			{
				if ((m_burnFlags & s_burnFlags[i]) != 0)
				{
					sFlags	+= (sFlags == "" ? "" : ", ") + c_BurnFlags.Items[i];
				}
			}
			return (sFlags == "") ? "none" : sFlags;
		}
	}
}
