using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NEROLib;

namespace NorreLix.NET
{
	/// <summary>
	/// Dialog that chooses the media types; the choice stays between openings and Cancel leaves it
	/// unchanged.
	/// </summary>
	public class ChooseMediaForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.CheckedListBox c_MediaTypes;
		private System.Windows.Forms.Button c_OK;
		private System.Windows.Forms.Button c_Cancel;

		private Nero										m_nero;
		// The media type of each line of c_MediaTypes, in the same order.
		private static readonly NERO_MEDIA_TYPE[]			s_mediaTypes	= { NERO_MEDIA_TYPE.NERO_MEDIA_CD, NERO_MEDIA_TYPE.NERO_MEDIA_DVD };
		private NERO_MEDIA_TYPE								m_mediaType		= NERO_MEDIA_TYPE.NERO_MEDIA_CD;

		public ChooseMediaForm(Nero nero)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_nero	= nero;
			foreach (NERO_MEDIA_TYPE mediaType in s_mediaTypes)
			{
				c_MediaTypes.Items.Add(m_nero.GetMediaTypeNames(mediaType));
			}
			ShowMediaType();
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
			this.c_MediaTypes = new System.Windows.Forms.CheckedListBox();
			this.c_OK = new System.Windows.Forms.Button();
			this.c_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// c_MediaTypes
			// 
			this.c_MediaTypes.CheckOnClick = true;
			this.c_MediaTypes.Location = new System.Drawing.Point(8, 8);
			this.c_MediaTypes.Name = "c_MediaTypes";
			this.c_MediaTypes.Size = new System.Drawing.Size(192, 64);
			this.c_MediaTypes.TabIndex = 0;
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
			// ChooseMediaForm
			// 
			this.AcceptButton = this.c_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.c_Cancel;
			this.ClientSize = new System.Drawing.Size(290, 80);
			this.Controls.Add(this.c_MediaTypes);
			this.Controls.Add(this.c_OK);
			this.Controls.Add(this.c_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChooseMediaForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Media Type";
			this.ResumeLayout(false);

		}
		#endregion

		private void ShowMediaType()
		{
			for (int i = 0; i < s_mediaTypes.Length; i++)
			{
				c_MediaTypes.SetItemChecked(i, (m_mediaType & s_mediaTypes[i]) != 0);
			}
		}

		/// <summary>
		/// OK keeps the media types that are checked; any other close puts the last choice back.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (DialogResult == DialogResult.OK)
			{
				m_mediaType	= 0;
				foreach (int i in c_MediaTypes.CheckedIndices)
				{
					m_mediaType	|= s_mediaTypes[i];
				}
			}
			ShowMediaType();
		}

		public NERO_MEDIA_TYPE GetMediaType()
		{
			return m_mediaType;
		}

		public override string ToString()
		{
			string sMediaTypes	= m_nero.GetMediaTypeNames(m_mediaType);
			return (sMediaTypes == "") ? "none" : sMediaTypes;
		}
	}
}
