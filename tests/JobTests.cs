/*
 * Drives the program's windows through Gui, the way a user would, to test each of its jobs against
 * recorder folders and files made on disk. Each test gets a fresh temporary folder, and its
 * subfolders "alpha" and "beta" become the recorders through NEROLIB_DRIVES. A test passes Gui.Run
 * a start action and a chain of When steps. Each step waits for its window, asserts on it and
 * clicks on. Texts of closed message boxes are collected in m_gui.Messages, and the test checks
 * them after Run returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NEROLib;
using Xunit;
using static NorreLix.NET.Tests.Gui;

namespace NorreLix.NET.Tests
{
	/// <summary>
	/// Each job of shared/JOBS.md, run through the program's own windows on files made here: two
	/// recorder folders, "alpha" and "beta", named by NEROLIB_DRIVES.
	/// </summary>
	public class JobTests : IDisposable
	{
		/// <summary>
		/// The Guid gives each test instance its own folder, because xUnit makes a new instance for
		/// every test. Dispose removes the folder with everything in it.
		/// </summary>
		private readonly string m_sDir = Path.Combine(Path.GetTempPath(), "NorreLix-" + Guid.NewGuid().ToString("N"));
		private readonly string m_sAlpha, m_sBeta;
		private readonly Gui m_gui = new Gui();
		private readonly Nero m_nero = new Nero();

		public JobTests()
		{
			m_sAlpha	= Directory.CreateDirectory(Path.Combine(m_sDir, "alpha")).FullName;
			m_sBeta		= Directory.CreateDirectory(Path.Combine(m_sDir, "beta")).FullName;
			// This is set again in every constructor, so a test that clears it does not leave the
			// change for later tests in this process-wide environment.
			Environment.SetEnvironmentVariable("NEROLIB_DRIVES", m_sAlpha + Path.PathSeparator + m_sBeta);
			// Mono's file dialog opens in its last folder, or else on the desktop, and refuses to open
			// anything while that folder is gone: the desktop is made this test's folder.
			Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", m_sDir);
		}

		public void Dispose()
		{
			Directory.Delete(m_sDir, true);
		}

		/// <summary>
		/// Alpha is the first drive, following the order of NEROLIB_DRIVES, and each read calls
		/// GetDrives again.
		/// </summary>
		private NeroDrive Alpha
		{
			get { return m_nero.GetDrives()[0]; }
		}

		private static byte[] RandomBytes(int iBytes)
		{
			byte[] data = new byte[iBytes];
			// Seeding with the size makes the content repeatable, so two files of the same size
			// hold the same bytes.
			new Random(iBytes).NextBytes(data);
			return data;
		}

		private string MakeFile(string sName, int iBytes)
		{
			// sName may hold a subfolder: "alpha/data.bin" lands inside the alpha recorder.
			string sPath = Path.Combine(m_sDir, sName);
			File.WriteAllBytes(sPath, RandomBytes(iBytes));
			return sPath;
		}

		/// <summary>Writes a 16-bit stereo 44.1 kHz WAV file and answers its data chunk.</summary>
		private static byte[] MakeWav(string sPath, int iBytes)
		{
			byte[] data = RandomBytes(iBytes);
			using (BinaryWriter w = new BinaryWriter(File.Create(sPath)))
			{
				w.Write(Encoding.ASCII.GetBytes("RIFF"));
				// The RIFF size counts everything after this field: 4 for "WAVE", 24 for the fmt
				// chunk and 8 for the data header, which is 36 in all. For 2352 data bytes it is
				// 2388.
				w.Write(36 + iBytes);
				w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				// The fmt chunk is 16 bytes: PCM format 1, 2 channels, 44100 Hz, 176400 bytes a
				// second, 4-byte frames and 16 bits a sample.
				w.Write(16);
				w.Write((short)1);
				w.Write((short)2);
				w.Write(44100);
				w.Write(44100 * 4);
				w.Write((short)4);
				w.Write((short)16);
				w.Write(Encoding.ASCII.GetBytes("data"));
				w.Write(iBytes);
				w.Write(data);
			}
			return data;
		}

		/// <summary>
		/// SubItems[0] is the item's own text, so the row starts with the first column.
		/// </summary>
		private static string[] Row(ListViewItem item)
		{
			return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
		}

		[Fact]
		public void Start_ListsTheRecordersAndOpensEachDialogForThePickedOne()
		{
			m_gui.Run(Program.Main,
				When<MainForm>(f =>
				{
					ListBox drives = Get<ListBox>(f, "c_Drives");
					Assert.Equal(new[] { "alpha", "beta" }, drives.Items.Cast<string>());
					// Index 1 picks "beta", and each dialog then shows "beta" as its device.
					drives.SelectedIndex = 1;
					Click(f, "c_BurnImage");
				}),
				When<BurnImageForm>(f => { Assert.Equal("beta", Get<TextBox>(f, "c_Device").Text); f.Close(); }),
				When<MainForm>(f => Click(f, "c_DAE")),
				When<DAEForm>(f => f.Close(), f => Get<Button>(f, "c_Refresh").Enabled),
				When<MainForm>(f => Click(f, "c_NVAPI")),
				When<NVAPIForm>(f => { Assert.Equal("beta", Get<TextBox>(f, "c_Device").Text); f.Close(); }));
		}

		[Fact]
		public void Start_WithNoRecorder_LeavesTheButtonsDisabled()
		{
			// With no recorders named, the list is empty. MainForm is shown directly, so only the
			// form under test opens.
			Environment.SetEnvironmentVariable("NEROLIB_DRIVES", "");
			m_gui.Run(() => new MainForm().ShowDialog(),
				When<MainForm>(f =>
				{
					Assert.Empty(Get<ListBox>(f, "c_Drives").Items);
					Assert.False(Get<Button>(f, "c_BurnImage").Enabled || Get<Button>(f, "c_DAE").Enabled || Get<Button>(f, "c_NVAPI").Enabled);
				}));
		}

		[Fact]
		public void ChooseBurnSettings_ShowsTheChoiceAfterOK_KeepsItOnCancel_AndTheBurnUsesIt()
		{
			string sImage = MakeFile("image.iso", 1000);
			NeroDrive drive = Alpha;
			string sLog = "";
			drive.OnAddLogLine += line => sLog += line + "\n";
			// The settings box separates its sections with blank lines. Folding each CRLF pair to
			// "|" lets one string hold every section.
			Func<Form, string> settings = f => Get<TextBox>(f, "c_Settings").Text.Replace("\r\n\r\n", "|");

			m_gui.Run(() => new BurnImageForm(drive, m_nero).ShowDialog(),
				When<BurnImageForm>(f =>
				{
					Assert.Equal("Burn flags: Write|Write speed: Maximum|Media types: CD", settings(f));
					Click(f, "c_ChooseWriteSpeed");
				}),
				When<ChooseSpeedForm>(f =>
				{
					ComboBox speeds = Get<ComboBox>(f, "c_Speed");
					speeds.SelectedIndex = speeds.FindStringExact("8x (1200 kb/s)");
					Click(f, "c_OK");
				}),
				When<BurnImageForm>(f => Click(f, "c_ChooseBurnFlags")),
				When<ChooseBurnFlagsForm>(f => { Get<CheckedListBox>(f, "c_BurnFlags").SetItemChecked(1, true); Click(f, "c_Cancel"); }),
				When<BurnImageForm>(f =>
				{
					// The flag checked before Cancel is not kept, but the speed chosen earlier is.
					Assert.Equal("Burn flags: Write|Write speed: 8x (1200 kb/s)|Media types: CD", settings(f));
					Click(f, "c_ChooseBurnFlags");
				}),
				When<ChooseBurnFlagsForm>(f =>
				{
					CheckedListBox flags = Get<CheckedListBox>(f, "c_BurnFlags");
					// On reopening, the flag is unchecked again, which shows the cancelled choice
					// was dropped.
					Assert.False(flags.GetItemChecked(1));
					flags.SetItemChecked(1, true);
					Click(f, "c_OK");
				}),
				When<BurnImageForm>(f => Click(f, "c_MediaType")),
				When<ChooseMediaForm>(f => { Get<CheckedListBox>(f, "c_MediaTypes").SetItemChecked(1, true); Click(f, "c_OK"); }),
				When<BurnImageForm>(f =>
				{
					Assert.Equal("Burn flags: Write, Simulate|Write speed: 8x (1200 kb/s)|Media types: CD, DVD", settings(f));
					Get<TextBox>(f, "c_ImageFilename").Text = sImage;
					Click(f, "c_Burn");
				}),
				f => m_gui.Messages.Count > 0);

			// The last step waited for the first message box. Gui then closes the remaining
			// windows, so exactly one message is expected.
			Assert.Equal(new[] { "Burn succeeded!" }, m_gui.Messages);
			Assert.Contains("Write speed: 1200 kB/s\nBurn flags: NERO_BURN_FLAG_WRITE, NERO_BURN_FLAG_SIMULATE\nMedia types: NERO_MEDIA_CD, NERO_MEDIA_DVD\n", sLog);
		}

		[Theory]
		[InlineData("image.iso", false, "Burn succeeded!")]
		[InlineData("missing.iso", false, "Burn failed: File not found: ")]
		[InlineData("image.iso", true, "Burn aborted!")]
		public void BurnImage_WritesTheImageToTheRecorder_OrSaysWhyNot(string sName, bool bCancel, string sMessage)
		{
			// Only image.iso is ever created, so the "missing.iso" case points the form at a file
			// that does not exist.
			string sImage = Path.Combine(m_sDir, sName);
			MakeFile("image.iso", 200000);
			NeroDrive drive = Alpha;
			if (bCancel)
			{
				// In the cancel case, the first progress report presses Cancel on the progress
				// window, and the burn must end with "Burn aborted!".
				drive.OnProgress += delegate (ref int iPercent, ref bool bAbort)
				{
					Get<Button>(Application.OpenForms.OfType<BurnProgressForm>().Single(), "c_Cancel").PerformClick();
				};
			}

			m_gui.Run(() => new BurnImageForm(drive, m_nero).ShowDialog(),
				When<BurnImageForm>(f =>
				{
					Assert.False(Get<Button>(f, "c_Burn").Enabled);
					Get<TextBox>(f, "c_ImageFilename").Text = sImage;
					Click(f, "c_Burn");
				}),
				f => m_gui.Messages.Count > 0);

			// StartsWith is used because the failure message goes on with the path.
			Assert.StartsWith(sMessage, m_gui.Messages.Single());
			if (sMessage == "Burn succeeded!")
			{
				// A successful burn puts a copy of the image, under its own name, in the alpha
				// folder.
				Assert.Equal(File.ReadAllBytes(sImage), File.ReadAllBytes(Path.Combine(m_sAlpha, sName)));
			}
		}

		[Fact]
		public void ListAudioTracks_ShowsTheAudioTracksOnly_OnOpeningAndOnRefresh()
		{
			// The expected rows fit counts of 2352-byte blocks rounded up. This track is 10 blocks
			// from 0. data.bin takes track 2 and 3 blocks but is not listed. second.wav has 9412
			// bytes, so it is 5 blocks from 13. third.wav is 1 block from 18.
			MakeWav(Path.Combine(m_sAlpha, "Artist - Title.wav"), 2352 * 10);
			MakeFile("alpha/data.bin", 5000);
			MakeWav(Path.Combine(m_sAlpha, "second.wav"), 2352 * 4 + 4);
			Func<DAEForm, ListView> tracks = f => Get<ListView>(f, "c_Tracks");

			m_gui.Run(() => new DAEForm(Alpha).ShowDialog(),
				When<DAEForm>(f =>
				{
					Assert.Equal(new[] { "1", "Artist - Title", "0", "10" }, Row(tracks(f).Items[0]));
					Assert.Equal(new[] { "3", "Unknown - second", "13", "5" }, Row(tracks(f).Items[1]));
					Assert.Equal(2, tracks(f).Items.Count);
					Assert.False(Get<Button>(f, "c_DAE").Enabled);
					// third.wav is made after the first listing, so only Refresh can show it. The
					// next step waits for three rows.
					MakeWav(Path.Combine(m_sAlpha, "third.wav"), 2352);
					Click(f, "c_Refresh");
				}, f => Get<Button>(f, "c_Refresh").Enabled),
				When<DAEForm>(f => Assert.Equal(new[] { "4", "Unknown - third", "18", "1" }, Row(tracks(f).Items[2])),
					f => Get<Button>(f, "c_Refresh").Enabled && tracks(f).Items.Count == 3));
		}

		[Theory]
		[InlineData(false, "DAE succeeded!")]
		[InlineData(true, "DAE aborted!")]
		public void ExtractAudioTrack_WritesTheTracksSamplesToTheFile_OrStopsOnCancel(bool bCancel, string sMessage)
		{
			MakeWav(Path.Combine(m_sAlpha, "Artist - Title.wav"), 2352 * 3);
			// MakeWav returns the data chunk. The test expects the target file to hold exactly
			// these sample bytes.
			byte[] samples = MakeWav(Path.Combine(m_sAlpha, "second.wav"), 2352 * 40 + 100);
			string sTarget = Path.Combine(m_sDir, "out.wav");
			NeroDrive drive = Alpha;
			if (bCancel)
			{
				drive.OnProgress += delegate (ref int iPercent, ref bool bAbort)
				{
					Get<Button>(Application.OpenForms.OfType<DAEProgressForm>().Single(), "c_Cancel").PerformClick();
				};
			}

			m_gui.Run(() => new DAEForm(drive).ShowDialog(),
				When<DAEForm>(f =>
				{
					// Row 1 is second.wav, the 40-block track with 100 extra bytes.
					Get<ListView>(f, "c_Tracks").Items[1].Selected = true;
					// A track is picked but no file name is given yet, so extraction stays
					// disabled.
					Assert.False(Get<Button>(f, "c_DAE").Enabled);
					Get<TextBox>(f, "c_Filename").Text = sTarget;
					Click(f, "c_DAE");
				}, f => Get<Button>(f, "c_Refresh").Enabled),
				f => m_gui.Messages.Count > 0);

			Assert.Equal(new[] { sMessage }, m_gui.Messages);
			byte[] written = File.ReadAllBytes(sTarget);
			// A cancelled extraction must leave a proper prefix of the samples. A finished one
			// must leave all of them.
			Assert.Equal(bCancel ? samples.Take(written.Length) : samples, written);
			Assert.True(bCancel != (written.Length == samples.Length));
		}

		/// <summary>Opens NVAPIForm on alpha, browses to the project and presses Estimate.</summary>
		private Func<Form, bool>[] Estimate(string sProject)
		{
			// Browse opens Mono's file dialog, which is recognised by its type name. The Estimate
			// step waits until the chosen path shows in c_Filename.
			return new[]
			{
				When<NVAPIForm>(f => Click(f, "c_Browse")),
				When<Form>(f => ChooseFile(f, sProject), f => f.GetType().Name == "DialogForm"),
				When<NVAPIForm>(f => Click(f, "c_Estimate"), f => Get<TextBox>(f, "c_Filename").Text == sProject)
			};
		}

		[Fact]
		public void EstimateVideoProject_ShowsTheTranscodingTimeAndDiscSize()
		{
			foreach (string sName in new[] { "one.mpg", "two.mpg" })
			{
				using (FileStream fs = File.Create(Path.Combine(m_sDir, sName)))
				{
					// SetLength makes 40 MiB and 25 MiB files without writing any data.
					fs.SetLength((sName == "one.mpg" ? 40 : 25) * 1024 * 1024);
				}
			}
			string sOther = Path.Combine(m_sDir, "other.xml");
			File.WriteAllText(sOther, "<project/>");
			// one.mpg is relative to the project's folder and two.mpg is absolute inside a nested
			// element. The //@file query finds both.
			File.WriteAllText(Path.Combine(m_sDir, "project.xml"), "<project><video file=\"one.mpg\"/><menu><video file=\"" + Path.Combine(m_sDir, "two.mpg") + "\"/></menu></project>");

			m_gui.Run(() => new NVAPIForm(Alpha, m_nero).ShowDialog(), Estimate(Path.Combine(m_sDir, "project.xml")).Concat(new[]
			{
				When<NVAPIForm>(f =>
				{
					// 65 MiB at one megabyte a second is 65 seconds, shown as 1 minute and 5
					// seconds, and the size is 65 MB.
					Assert.Equal("1 minutes and 5 seconds", Get<TextBox>(f, "c_EstimatedTime").Text);
					Assert.Equal("65 MB", Get<TextBox>(f, "c_EstimatedSize").Text);
				}, f => Get<Button>(f, "c_Burn").Enabled)
			}).Concat(Estimate(sOther).Take(2)).Concat(new[]
			{
				// a project browsed to after the estimate must be estimated before it can be burned
				When<NVAPIForm>(f => Assert.False(Get<Button>(f, "c_Burn").Enabled), f => Get<TextBox>(f, "c_Filename").Text == sOther)
			}).ToArray());
		}

		[Theory]
		[InlineData("not xml", "Error: Not an XML project: ")]
		[InlineData("<project><video file=\"gone.mpg\"/></project>", "Error: Missing item file: ")]
		public void EstimateVideoProject_ShowsTheLibrarysError(string sProject, string sMessage)
		{
			// Invalid XML fails on loading. A missing video fails when the sizes are read.
			File.WriteAllText(Path.Combine(m_sDir, "project.xml"), sProject);

			m_gui.Run(() => new NVAPIForm(Alpha, m_nero).ShowDialog(), Estimate(Path.Combine(m_sDir, "project.xml")).Concat(new[]
			{
				When<NVAPIForm>(f =>
				{
					Assert.Equal("--- error estimating time ---", Get<TextBox>(f, "c_EstimatedTime").Text);
					Assert.False(Get<Button>(f, "c_Burn").Enabled);
				}, f => m_gui.Messages.Count > 0)
			}).ToArray());

			// The message starts with the library's error text and goes on with details.
			Assert.StartsWith(sMessage, m_gui.Messages.Single());
		}

		[Fact]
		public void BurnVideoProject_WritesItsFilesToTheRecorder()
		{
			byte[] one = File.ReadAllBytes(MakeFile("one.mpg", 3000));
			byte[] two = File.ReadAllBytes(MakeFile("two.mpg", 70000));
			File.WriteAllText(Path.Combine(m_sDir, "project.xml"), "<project><video file=\"one.mpg\"/><video file=\"two.mpg\"/></project>");

			// The form is kept so that its Burn button can be checked after Run has closed it.
			NVAPIForm form = null;
			m_gui.Run(() => (form = new NVAPIForm(Alpha, m_nero)).ShowDialog(), Estimate(Path.Combine(m_sDir, "project.xml")).Concat(new[]
			{
				When<NVAPIForm>(f => Click(f, "c_Burn"), f => Get<Button>(f, "c_Burn").Enabled),
				f => m_gui.Messages.Count > 0
			}).ToArray());

			Assert.Equal(new[] { "Burn succeeded!" }, m_gui.Messages);
			// Burn is disabled again once the burn has finished.
			Assert.False(Get<Button>(form, "c_Burn").Enabled);
			Assert.Equal(one, File.ReadAllBytes(Path.Combine(m_sAlpha, "one.mpg")));
			Assert.Equal(two, File.ReadAllBytes(Path.Combine(m_sAlpha, "two.mpg")));
		}
	}
}
