// Stand-in for NEROLib, the disc-burning engine's COM type library, and for the recorder it drives.
// It is not the engine: each recorder is a folder named in the NEROLIB_DRIVES environment variable
// (folders separated by the path separator), and the disc in a recorder is that folder's files.
// As a COM object's events do, every event arrives after the call has returned, posted through
// the caller's SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace NEROLib
{
	public enum NERO_TRACK_TYPE { NERO_TRACK_TYPE_AUDIO, NERO_TRACK_TYPE_DATA }

	[Flags]
	public enum NERO_BURN_FLAGS { NERO_BURN_FLAG_WRITE = 1, NERO_BURN_FLAG_SIMULATE = 2 }

	[Flags]
	public enum NERO_MEDIA_TYPE { NERO_MEDIA_CD = 1, NERO_MEDIA_DVD = 2 }

	public enum NERO_BURN_ERROR { NERO_BURN_OK, NERO_BURN_FAILED, NERO_BURN_USER_ABORT }

	public delegate void _INeroDriveEvents_OnDoneCDInfoEventHandler(INeroCDInfo pCDInfo);
	public delegate void _INeroDriveEvents_OnProgressEventHandler(ref int ProgressInPercent, ref bool Abort);
	public delegate void _INeroDriveEvents_OnDoneDAEEventHandler(ref bool Ok);
	public delegate void _INeroDriveEvents_OnWriteDAEEventHandler(ref int ignore, ref object Data);
	public delegate void _INeroDriveEvents_OnAddLogLineEventHandler(string Text);
	public delegate void _INeroDriveEvents_OnDoneBurnEventHandler(ref NERO_BURN_ERROR StatusCode, string ErrorText);

	public class Nero
	{
		/// <summary>The recorders: one for each folder that NEROLIB_DRIVES lists.</summary>
		public NeroDrive[] GetDrives()
		{
			string sFolders = Environment.GetEnvironmentVariable("NEROLIB_DRIVES") ?? "";
			List<NeroDrive> drives = new List<NeroDrive>();
			foreach (string sFolder in sFolders.Split(new char[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries))
			{
				drives.Add(new NeroDrive(sFolder));
			}
			return drives.ToArray();
		}

		/// <summary>Names the media types that are set, separated by commas.</summary>
		public string GetMediaTypeNames(NERO_MEDIA_TYPE types)
		{
			List<string> names = new List<string>();
			foreach (NERO_MEDIA_TYPE type in Enum.GetValues(typeof(NERO_MEDIA_TYPE)))
			{
				if ((types & type) != 0)
				{
					names.Add(type.ToString().Substring("NERO_MEDIA_".Length));
				}
			}
			return string.Join(", ", names);
		}
	}

	public interface INeroCDInfo
	{
		NeroTrack[] Tracks { get; }
	}

	public class NeroTrack
	{
		public int TrackNumber { get; internal set; }
		public NERO_TRACK_TYPE TrackType { get; internal set; }
		public int TrackStartBlk { get; internal set; }
		public int TrackLengthInBlks { get; internal set; }
		public string Artist { get; internal set; }
		public string Title { get; internal set; }
		internal byte[] m_audio;
	}

	public class NeroSpeeds : IEnumerable
	{
		private readonly int[] m_speeds;

		internal NeroSpeeds(int iBaseSpeedKBs, params int[] speeds)
		{
			BaseSpeedKBs	= iBaseSpeedKBs;
			m_speeds		= speeds;
		}

		public int BaseSpeedKBs { get; private set; }
		public int Count { get { return m_speeds.Length; } }
		public IEnumerator GetEnumerator() { return m_speeds.GetEnumerator(); }
	}

	public class NeroDrive
	{
		private const int AudioBlockBytes	= 2352;
		private const int DataBlockBytes	= 2048;
		private const int BlocksPerPiece	= 16;
		private const int BurnPieceBytes	= 64 * 1024;

		private class DiscInfo : INeroCDInfo
		{
			public NeroTrack[] Tracks { get; set; }
		}

		private readonly string m_sFolder;

		internal NeroDrive(string sFolder)
		{
			m_sFolder	= sFolder;
		}

		public event _INeroDriveEvents_OnDoneCDInfoEventHandler OnDoneCDInfo;
		public event _INeroDriveEvents_OnProgressEventHandler OnProgress;
		public event _INeroDriveEvents_OnDoneDAEEventHandler OnDoneDAE;
		public event _INeroDriveEvents_OnWriteDAEEventHandler OnWriteDAE;
		public event _INeroDriveEvents_OnAddLogLineEventHandler OnAddLogLine;
		public event _INeroDriveEvents_OnDoneBurnEventHandler OnDoneBurn;

		public string DeviceName
		{
			get { return Path.GetFileName(m_sFolder.TrimEnd(Path.DirectorySeparatorChar)); }
		}

		/// <summary>CD write speeds in kB/s; 150 kB/s is 1x.</summary>
		public NeroSpeeds WriteSpeeds
		{
			get { return new NeroSpeeds(150, 600, 1200, 2400, 3600, 7200); }
		}

		/// <summary>Reads the disc's tracks and answers them through OnDoneCDInfo; null when there is no disc.</summary>
		public void CDInfo()
		{
			Post(CDInfoSteps());
		}

		private IEnumerable<object> CDInfoSteps()
		{
			INeroCDInfo info = Directory.Exists(m_sFolder) ? new DiscInfo { Tracks = ReadTracks() } : null;
			if (OnDoneCDInfo != null)
			{
				OnDoneCDInfo(info);
			}
			yield break;
		}

		private NeroTrack[] ReadTracks()
		{
			string[] files = Directory.GetFiles(m_sFolder);
			Array.Sort(files, StringComparer.Ordinal);
			NeroTrack[] tracks = new NeroTrack[files.Length];
			int iStart = 0;
			for (int i = 0; i < files.Length; i++)
			{
				bool bAudio		= files[i].EndsWith(".wav", StringComparison.OrdinalIgnoreCase);
				byte[] audio	= bAudio ? ReadWavData(files[i]) : null;
				long lBytes		= bAudio ? audio.Length : new FileInfo(files[i]).Length;
				int iBlockBytes	= bAudio ? AudioBlockBytes : DataBlockBytes;
				string sName	= bAudio ? Path.GetFileNameWithoutExtension(files[i]) : Path.GetFileName(files[i]);
				int iDash		= sName.IndexOf(" - ", StringComparison.Ordinal);
				tracks[i] = new NeroTrack
				{
					TrackNumber			= i + 1,
					TrackType			= bAudio ? NERO_TRACK_TYPE.NERO_TRACK_TYPE_AUDIO : NERO_TRACK_TYPE.NERO_TRACK_TYPE_DATA,
					TrackStartBlk		= iStart,
					TrackLengthInBlks	= (int)((lBytes + iBlockBytes - 1) / iBlockBytes),
					Artist				= iDash < 0 ? "" : sName.Substring(0, iDash),
					Title				= iDash < 0 ? sName : sName.Substring(iDash + 3),
					m_audio				= audio
				};
				iStart += tracks[i].TrackLengthInBlks;
			}
			return tracks;
		}

		/// <summary>The data chunk of a RIFF WAVE file.</summary>
		private static byte[] ReadWavData(string sFilename)
		{
			byte[] file = File.ReadAllBytes(sFilename);
			int iPos = 12;
			while (iPos + 8 <= file.Length)
			{
				int iSize = BitConverter.ToInt32(file, iPos + 4);
				if (file[iPos] == 'd' && file[iPos + 1] == 'a' && file[iPos + 2] == 't' && file[iPos + 3] == 'a')
				{
					byte[] data = new byte[Math.Min(iSize, file.Length - iPos - 8)];
					Array.Copy(file, iPos + 8, data, 0, data.Length);
					return data;
				}
				iPos += 8 + iSize + (iSize & 1);
			}
			throw new InvalidDataException(sFilename + " holds no WAVE data chunk");
		}

		/// <summary>
		/// Extracts iLengthInBlocks audio blocks from iStartBlock: OnWriteDAE gets the samples piece by
		/// piece, OnProgress the percent done, and OnDoneDAE the result.
		/// </summary>
		public void DAE(int iStartBlock, int iLengthInBlocks, int iSpeed)
		{
			Post(DAESteps(iStartBlock, iLengthInBlocks));
		}

		private IEnumerable<object> DAESteps(int iStartBlock, int iLengthInBlocks)
		{
			NeroTrack[] tracks	= Directory.Exists(m_sFolder) ? ReadTracks() : new NeroTrack[0];
			NeroTrack[] blocks	= new NeroTrack[iLengthInBlocks];
			bool bOk			= true;
			for (int i = 0; i < iLengthInBlocks; i++)
			{
				int iBlock = iStartBlock + i;
				blocks[i] = Array.Find(tracks, t => t.m_audio != null && iBlock >= t.TrackStartBlk && iBlock < t.TrackStartBlk + t.TrackLengthInBlks);
				bOk &= (blocks[i] != null);
			}

			for (int iDone = 0; bOk && iDone < iLengthInBlocks; )
			{
				MemoryStream piece = new MemoryStream();
				for (int iEnd = Math.Min(iDone + BlocksPerPiece, iLengthInBlocks); iDone < iEnd; iDone++)
				{
					NeroTrack track	= blocks[iDone];
					int iOffset		= (iStartBlock + iDone - track.TrackStartBlk) * AudioBlockBytes;
					piece.Write(track.m_audio, iOffset, Math.Min(AudioBlockBytes, track.m_audio.Length - iOffset));
				}
				short[] samples = new short[piece.Length / 2];
				Buffer.BlockCopy(piece.ToArray(), 0, samples, 0, samples.Length * 2);
				object data	= samples;
				int iIgnore	= 0;
				if (OnWriteDAE != null)
				{
					OnWriteDAE(ref iIgnore, ref data);
				}
				bOk = !ReportProgress(iDone * 100 / iLengthInBlocks);
				yield return null;
			}

			if (OnDoneDAE != null)
			{
				OnDoneDAE(ref bOk);
			}
		}

		/// <summary>Writes an image file to the disc, where it becomes a data track.</summary>
		public void BurnImage(string sFilename, NERO_BURN_FLAGS burnFlags, int iSpeed, NERO_MEDIA_TYPE mediaType)
		{
			Post(BurnSteps(new string[] { sFilename }, burnFlags, iSpeed, "Media types: " + mediaType));
		}

		/// <summary>Writes the files that a video project's burn context holds to the disc.</summary>
		public void BurnNeroBurnContext(IEnumerable<string> burnContext, NERO_BURN_FLAGS burnFlags, int iSpeed)
		{
			Post(BurnSteps(burnContext, burnFlags, iSpeed, null));
		}

		private IEnumerable<object> BurnSteps(IEnumerable<string> files, NERO_BURN_FLAGS burnFlags, int iSpeed, string sMedia)
		{
			Log("Write speed: " + (iSpeed == 0 ? "maximum" : iSpeed + " kB/s"));
			Log("Burn flags: " + burnFlags);
			if (sMedia != null)
			{
				Log(sMedia);
			}
			// Only a burn that writes and does not simulate leaves files on the disc.
			bool bWrite = (burnFlags & NERO_BURN_FLAGS.NERO_BURN_FLAG_WRITE) != 0 && (burnFlags & NERO_BURN_FLAGS.NERO_BURN_FLAG_SIMULATE) == 0;

			long lTotal = 0;
			foreach (string sFile in files)
			{
				if (!File.Exists(sFile))
				{
					DoneBurn(NERO_BURN_ERROR.NERO_BURN_FAILED, "File not found: " + sFile);
					yield break;
				}
				lTotal += new FileInfo(sFile).Length;
			}
			if (!Directory.Exists(m_sFolder))
			{
				DoneBurn(NERO_BURN_ERROR.NERO_BURN_FAILED, "No disc in " + DeviceName);
				yield break;
			}

			long lDone		= 0;
			byte[] buffer	= new byte[BurnPieceBytes];
			foreach (string sFile in files)
			{
				Log((bWrite ? "Writing " : "Simulating ") + Path.GetFileName(sFile));
				using (Stream source = File.OpenRead(sFile))
				using (Stream target = bWrite ? File.Create(Path.Combine(m_sFolder, Path.GetFileName(sFile))) : Stream.Null)
				{
					int iRead;
					while ((iRead = source.Read(buffer, 0, buffer.Length)) > 0)
					{
						target.Write(buffer, 0, iRead);
						lDone += iRead;
						if (ReportProgress((int)(lDone * 100 / lTotal)))
						{
							DoneBurn(NERO_BURN_ERROR.NERO_BURN_USER_ABORT, "Aborted by the user");
							yield break;
						}
						yield return null;
					}
				}
			}
			DoneBurn(NERO_BURN_ERROR.NERO_BURN_OK, "");
		}

		private void Log(string sText)
		{
			if (OnAddLogLine != null)
			{
				OnAddLogLine(sText);
			}
		}

		private void DoneBurn(NERO_BURN_ERROR status, string sErrorText)
		{
			Log(status + (sErrorText == "" ? "" : ": " + sErrorText));
			if (OnDoneBurn != null)
			{
				OnDoneBurn(ref status, sErrorText);
			}
		}

		/// <summary>Raises OnProgress and answers whether the handler asked to abort.</summary>
		private bool ReportProgress(int iPercent)
		{
			bool bAbort = false;
			if (OnProgress != null)
			{
				OnProgress(ref iPercent, ref bAbort);
			}
			return bAbort;
		}

		/// <summary>Runs each step of the work in its own post to the caller's context, the first after the call returns.</summary>
		private static void Post(IEnumerable<object> steps)
		{
			SynchronizationContext context	= SynchronizationContext.Current ?? new SynchronizationContext();
			IEnumerator<object> step		= steps.GetEnumerator();
			SendOrPostCallback next			= null;
			next = delegate
			{
				if (step.MoveNext())
				{
					context.Post(next, null);
				}
			};
			context.Post(next, null);
		}
	}
}
