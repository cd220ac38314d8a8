/*
 * Lists a disc's audio tracks and extracts the selected one into a file. Loading the form or
 * pressing Refresh disables the controls and asks the drive for disc info. The done-event handler
 * fills the list, re-enables the controls and updates the extract button. Selection and filename
 * changes keep that button enabled only when both a row and a name exist. Pressing it reads the
 * start block and length back from the chosen row and shows a progress dialog that performs the
 * extraction.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NEROLib;

namespace NorreLix.NET
{
  /// <summary>
  /// Dialog listing the audio tracks of a disc for digital audio extraction.
  /// </summary>
  public partial class DAEForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// Drive given by the caller; used both to read disc info and to start the extraction.
    /// </summary>
    private NeroDrive m_drive;
    /// <summary>
    /// Kept so the handler attached in RefreshTracks can be detached with the same delegate when
    /// the info arrives.
    /// </summary>
    private _INeroDriveEvents_OnDoneCDInfoEventHandler m_evOnDoneCDInfo;
    private ControlEnabler m_controlEnabler;

    private System.Windows.Forms.Button c_DAE;
    private System.Windows.Forms.Button c_Close;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.ColumnHeader columnHeader4;
    private System.Windows.Forms.Button c_Browse;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button c_Refresh;
    private System.Windows.Forms.ListView c_Tracks;
    private System.Windows.Forms.TextBox c_Filename;
    private System.ComponentModel.Container components = null;

    public DAEForm(NeroDrive drive)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      m_drive = drive;

      //
      // Object for easy enabling/disabling of controls
      //
      m_controlEnabler = new ControlEnabler(this);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      c_DAE = new System.Windows.Forms.Button();
      c_Close = new System.Windows.Forms.Button();
      label1 = new System.Windows.Forms.Label();
      c_Tracks = new System.Windows.Forms.ListView();
      columnHeader1 = new System.Windows.Forms.ColumnHeader();
      columnHeader2 = new System.Windows.Forms.ColumnHeader();
      columnHeader3 = new System.Windows.Forms.ColumnHeader();
      columnHeader4 = new System.Windows.Forms.ColumnHeader();
      c_Filename = new System.Windows.Forms.TextBox();
      c_Browse = new System.Windows.Forms.Button();
      label2 = new System.Windows.Forms.Label();
      c_Refresh = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // c_DAE
      // 
      c_DAE.Location = new System.Drawing.Point(408, 64);
      c_DAE.Name = "c_DAE";
      c_DAE.TabIndex = 6;
      c_DAE.Text = "Do DAE";
      c_DAE.Click += new System.EventHandler(c_DAE_Click);
      // 
      // c_Close
      // 
      c_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      c_Close.Location = new System.Drawing.Point(408, 8);
      c_Close.Name = "c_Close";
      c_Close.TabIndex = 7;
      c_Close.Text = "Close";
      // 
      // label1
      // 
      label1.Location = new System.Drawing.Point(8, 8);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(100, 16);
      label1.TabIndex = 0;
      label1.Text = "Audio Tracks:";
      // 
      // c_Tracks
      // 
      c_Tracks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader2,
            columnHeader3,
            columnHeader4});
      c_Tracks.FullRowSelect = true;
      c_Tracks.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      c_Tracks.HideSelection = false;
      c_Tracks.Location = new System.Drawing.Point(8, 24);
      c_Tracks.MultiSelect = false;
      c_Tracks.Name = "c_Tracks";
      c_Tracks.Size = new System.Drawing.Size(392, 128);
      c_Tracks.TabIndex = 1;
      c_Tracks.View = System.Windows.Forms.View.Details;
      c_Tracks.SelectedIndexChanged += new System.EventHandler(this.c_Tracks_SelectedIndexChanged);
      // 
      // columnHeader1
      // 
      columnHeader1.Text = "T#";
      columnHeader1.Width = 35;
      // 
      // columnHeader2
      // 
      columnHeader2.Text = "Name";
      columnHeader2.Width = 184;
      // 
      // columnHeader3
      // 
      columnHeader3.Text = "Start block";
      columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      columnHeader3.Width = 76;
      // 
      // columnHeader4
      // 
      columnHeader4.Text = "Length";
      columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      columnHeader4.Width = 73;
      // 
      // c_Filename
      // 
      c_Filename.Location = new System.Drawing.Point(8, 176);
      c_Filename.Name = "c_Filename";
      c_Filename.Size = new System.Drawing.Size(392, 20);
      c_Filename.TabIndex = 3;
      c_Filename.Text = "";
      c_Filename.TextChanged += new System.EventHandler(this.c_Filename_TextChanged);
      // 
      // c_Browse
      // 
      c_Browse.Location = new System.Drawing.Point(408, 176);
      c_Browse.Name = "c_Browse";
      c_Browse.TabIndex = 4;
      c_Browse.Text = "Browse";
      c_Browse.Click += new System.EventHandler(c_Browse_Click);
      // 
      // label2
      // 
      label2.Location = new System.Drawing.Point(8, 160);
      label2.Name = "label2";
      label2.Size = new System.Drawing.Size(100, 16);
      label2.TabIndex = 2;
      label2.Text = "Save filename:";
      // 
      // c_Refresh
      // 
      c_Refresh.Location = new System.Drawing.Point(408, 96);
      c_Refresh.Name = "c_Refresh";
      c_Refresh.TabIndex = 5;
      c_Refresh.Text = "Refresh";
      c_Refresh.Click += new System.EventHandler(this.c_Refresh_Click);
      // 
      // DAEForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = c_Close;
      this.ClientSize = new System.Drawing.Size(488, 206);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                  c_Filename,
                                                                  c_Tracks,
                                                                  label1,
                                                                  c_DAE,
                                                                  c_Close,
                                                                  c_Browse,
                                                                  label2,
                                                                  c_Refresh});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DAEForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "DAE";
      this.ResumeLayout(false);

    }
    #endregion

    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);
      // Fills the list as soon as the form opens, so the user does not have to press Refresh
      // first.
      RefreshTracks();
    }

    private void c_Refresh_Click(object sender, System.EventArgs e)
    {
      RefreshTracks();
    }

    /// <summary>
    /// Disables the form while the drive reads the disc; m_drive_OnDoneCDInfo undoes it when the
    /// answer comes.
    /// </summary>
    private void RefreshTracks()
    {
      m_controlEnabler.EnableAllControls(false);
      this.Cursor = Cursors.WaitCursor;

      // The handler is attached before CDInfo is called so the done event cannot be missed.
      m_evOnDoneCDInfo = new _INeroDriveEvents_OnDoneCDInfoEventHandler(m_drive_OnDoneCDInfo);
      m_drive.OnDoneCDInfo += m_evOnDoneCDInfo;
      m_drive.CDInfo();
    }

    private void m_drive_OnDoneCDInfo(INeroCDInfo pCDInfo)
    {
      // Detaching first keeps one subscription per request; without it each Refresh would add
      // another handler and the list would be filled several times.
      m_drive.OnDoneCDInfo -= m_evOnDoneCDInfo;
       
      c_Tracks.Items.Clear();

      // On null info the list stays empty, but the controls are still re-enabled below.
      if (pCDInfo != null)
      {
        // Go through all tracks and display all audio tracks in the list view
        foreach(NeroTrack track in pCDInfo.Tracks)
        {
          // Only audio tracks are listed, so row positions need not match track numbers.
          if (track.TrackType == NERO_TRACK_TYPE.NERO_TRACK_TYPE_AUDIO)
          {
            ListViewItem item = c_Tracks.Items.Add(track.TrackNumber.ToString());
            // Empty fields show as Unknown, e.g. an empty artist and the title "Intro" give
            // "Unknown - Intro".
            string sArtist = (track.Artist == "") ? "Unknown" : track.Artist;
            string sTitle  = (track.Title == "") ? "Unknown" : track.Title;
            item.SubItems.Add(sArtist + " - " + sTitle);
            // Start block and length become sub-items 2 and 3, which c_DAE_Click parses back into
            // integers.
            item.SubItems.Add(track.TrackStartBlk.ToString());
            item.SubItems.Add(track.TrackLengthInBlks.ToString());
          }
        }
      }

      m_controlEnabler.EnableAllControls(true);
      this.Cursor = Cursors.Default;

      UpdateDAEButton();
    }

    private void UpdateDAEButton()
    {
      // True only with a selected row and a non-empty filename; the selection and filename change
      // handlers both call this again.
      c_DAE.Enabled = (c_Tracks.SelectedIndices.Count>0 && c_Filename.Text!="");
    }

    private void c_Tracks_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      UpdateDAEButton();
    }

    private void c_Browse_Click(object sender, System.EventArgs e)
    {
      SaveFileDialog dlg = new SaveFileDialog();

      // The dialog appends .wav when the chosen name has no extension.
      dlg.DefaultExt = ".wav";
      dlg.Filter = "All files (*.*)|*.*";

      if (dlg.ShowDialog(this) == DialogResult.OK)
      {
        c_Filename.Text = dlg.FileName;
        UpdateDAEButton();
      }
      dlg.Dispose();
    }

    private void c_DAE_Click(object sender, System.EventArgs e)
    {
      // Repeats the button's enable check before reading the selected row.
      if (c_Tracks.SelectedIndices.Count>0 && c_Filename.Text!="")
      {
        ListViewItem item =  c_Tracks.SelectedItems[0];

        int iStartBlock   = Convert.ToInt32(item.SubItems[2].Text);
        int iLengthInBlks = Convert.ToInt32(item.SubItems[3].Text);

        // The last argument is passed on as the speed of the drive's DAE call; ShowDialog blocks
        // until the progress form closes itself.
        DAEProgressForm dlgDAE = new DAEProgressForm(m_drive, iStartBlock, iLengthInBlks, c_Filename.Text, 0);
        dlgDAE.ShowDialog();
        dlgDAE.Dispose();
      }
    }

    private void c_Filename_TextChanged(object sender, System.EventArgs e)
    {
      UpdateDAEButton();
    }
  }
}
