using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NEROLib;

namespace NorreLix.NET
{
	/// <summary>
	/// Dialog that chooses the write speed from the drive's speeds; the choice stays between
	/// openings and Cancel leaves it unchanged.
	/// </summary>
	public class ChooseSpeedForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private SpeedComboBox c_Speed;
		private System.Windows.Forms.Button c_OK;
		private System.Windows.Forms.Button c_Cancel;

		private int											m_iSelectedIndex;

		public ChooseSpeedForm(NeroDrive drive, bool bUseMaximum)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			c_Speed.m_bUseMaximum	= bUseMaximum;
			c_Speed.Populate(drive.WriteSpeeds);
			m_iSelectedIndex		= c_Speed.SelectedIndex;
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
			this.c_Speed = new SpeedComboBox();
			this.c_OK = new System.Windows.Forms.Button();
			this.c_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// c_Speed
			// 
			this.c_Speed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.c_Speed.Location = new System.Drawing.Point(8, 8);
			this.c_Speed.Name = "c_Speed";
			this.c_Speed.Size = new System.Drawing.Size(192, 21);
			this.c_Speed.TabIndex = 0;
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
			// ChooseSpeedForm
			// 
			this.AcceptButton = this.c_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.c_Cancel;
			this.ClientSize = new System.Drawing.Size(290, 72);
			this.Controls.Add(this.c_Speed);
			this.Controls.Add(this.c_OK);
			this.Controls.Add(this.c_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChooseSpeedForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Write Speed";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// OK keeps the speed that is selected; any other close puts the last choice back.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (DialogResult == DialogResult.OK)
			{
				m_iSelectedIndex	= c_Speed.SelectedIndex;
			}
			c_Speed.SelectedIndex	= m_iSelectedIndex;
		}

		public int GetSpeed()
		{
			return c_Speed.GetSpeed();
		}

		public override string ToString()
		{
			// c_Speed is typed SpeedComboBox, so this reaches its own ToString.
			return c_Speed.ToString();
		}
	}
}
