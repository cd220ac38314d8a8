/*
 * Runs an audio extraction on a drive and writes the samples to a file while showing progress.
 * OnLoad creates the file, attaches three drive event handlers and starts the extraction. Write
 * events append converted sample data, and progress events update the bar and pass back the cancel
 * flag. The done event detaches the handlers, closes the file, reports the outcome and closes the
 * form. The cancel button only sets the flag that the next progress event returns.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NEROLib;

namespace NorreLix.NET
{
  /// <summary>
  /// Progress dialog for digital audio extraction.
  /// </summary>
  public class DAEProgressForm : System.Windows.Forms.Form
  {
    private NeroDrive m_drive;
    private int m_iStartBlock;
    private int m_iLengthInBlocks;
    private string m_sFilename;
    private int m_iSpeed;
    private System.IO.FileStream m_fs;
    /// <summary>
    /// Set by Cancel; read in the progress handler and when the result message is chosen.
    /// </summary>
    private bool m_bAborted;
    /// <summary>
    /// The three delegates are kept so the done handler can detach the same instances.
    /// </summary>
    private _INeroDriveEvents_OnDoneDAEEventHandler m_evOnDoneDAE;
    private _INeroDriveEvents_OnProgressEventHandler m_evOnProgress;
    private _INeroDriveEvents_OnWriteDAEEventHandler m_evOnWriteDAE;

    private System.Windows.Forms.ProgressBar c_Progress;
    private System.Windows.Forms.Label c_ProgressPercent;
    private System.Windows.Forms.Button c_Cancel;
    private System.ComponentModel.Container components = null;

    public DAEProgressForm(NeroDrive drive, int iStartBlock, int iLengthInBlocks, string sFilename, int iSpeed)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      m_bAborted = false;

      m_drive                   = drive;
      m_iStartBlock             = iStartBlock;
      m_iLengthInBlocks         = iLengthInBlocks;
      m_sFilename               = sFilename;
      m_iSpeed                  = iSpeed;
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

    private void InitializeComponent()
    {
      this.c_Progress = new System.Windows.Forms.ProgressBar();
      this.c_ProgressPercent = new System.Windows.Forms.Label();
      this.c_Cancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // c_Progress
      // 
      this.c_Progress.Location = new System.Drawing.Point(8, 40);
      this.c_Progress.Name = "c_Progress";
      this.c_Progress.Size = new System.Drawing.Size(296, 23);
      this.c_Progress.TabIndex = 1;
      // 
      // c_ProgressPercent
      // 
      this.c_ProgressPercent.Location = new System.Drawing.Point(106, 16);
      this.c_ProgressPercent.Name = "c_ProgressPercent";
      this.c_ProgressPercent.Size = new System.Drawing.Size(100, 16);
      this.c_ProgressPercent.TabIndex = 0;
      this.c_ProgressPercent.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // c_Cancel
      // 
      this.c_Cancel.Location = new System.Drawing.Point(119, 72);
      this.c_Cancel.Name = "c_Cancel";
      this.c_Cancel.TabIndex = 2;
      this.c_Cancel.Text = "Cancel";
      this.c_Cancel.Click += new System.EventHandler(this.c_Cancel_Click);
      // 
      // DAEProgressForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(312, 104);
      this.ControlBox = false;
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                   this.c_Cancel,
                                                                   this.c_ProgressPercent,
                                                                   this.c_Progress});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DAEProgressForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "DAEProgress";
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Opens the target file, subscribes the three handlers and starts the extraction.
    /// </summary>
    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);

      // FileMode.Create replaces an existing file of the same name.
      m_fs = new System.IO.FileStream(m_sFilename, System.IO.FileMode.Create);

      m_evOnProgress = new _INeroDriveEvents_OnProgressEventHandler(m_drive_OnProgress);
      m_evOnDoneDAE = new _INeroDriveEvents_OnDoneDAEEventHandler(m_drive_OnDoneDAE);
      m_evOnWriteDAE = new _INeroDriveEvents_OnWriteDAEEventHandler(m_drive_OnWriteDAE);
      m_drive.OnProgress += m_evOnProgress;
      m_drive.OnDoneDAE += m_evOnDoneDAE;
      m_drive.OnWriteDAE += m_evOnWriteDAE;

      // Called only after all handlers are attached, so no write or progress event is missed.
      m_drive.DAE(m_iStartBlock, m_iLengthInBlocks, m_iSpeed);
    }

    private void m_drive_OnDoneDAE(ref bool Ok)
    {
      m_drive.OnProgress -= m_evOnProgress;
      m_drive.OnDoneDAE -= m_evOnDoneDAE;
      m_drive.OnWriteDAE -= m_evOnWriteDAE;

      if (m_fs != null)
        m_fs.Close();

      // Ok takes precedence, so a cancelled run that still reports success shows success;
      // otherwise the cancel flag tells aborted from failed.
      MessageBox.Show(Ok ? "DAE succeeded!" : ( m_bAborted ? "DAE aborted!" : "DAE failed!") );

      // Closing the form ends the ShowDialog call in DAEForm.
      this.Close();
    }

    private void m_drive_OnProgress(ref int ProgressInPercent, ref bool Abort)
    {
      c_ProgressPercent.Text = ProgressInPercent.ToString()+"%";
      // The bar keeps its default 0 to 100 range, so the percentage is used directly.
      c_Progress.Value = ProgressInPercent;
      // Handing the flag back on each progress event is how a Cancel click reaches the drive.
      Abort = m_bAborted;
    }

    private void c_Cancel_Click(object sender, System.EventArgs e)
    {
      m_bAborted = true;
    }

    private void m_drive_OnWriteDAE(ref int ignore, ref object Data)
    {
      if (m_fs != null)
      {
        // Each 16-bit sample becomes two bytes, low byte first: 0x1234 is written as 0x34, 0x12,
        // and -2 (0xFFFE) as 0xFE, 0xFF.
        short[] buffer = (short[])Data;

        byte[] buff = new byte[buffer.Length*2];
        
        int j = 0;
        for (int i = 0; i < buffer.Length; i++)
        {
          buff[j++] = (byte)( buffer[i]       & 0xFF); // Low-Byte
          buff[j++] = (byte)((buffer[i] >> 8) & 0xFF); // High-Byte
        }
        m_fs.Write(buff, 0, buff.Length);
      }
    }
  }
}
