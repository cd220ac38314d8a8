// Stand-in for NeroVisionAPI, the video transcoding engine's COM library. It is not the engine: it
// reads an XML project in which each element with a file attribute names one source video (relative
// to the XML file's folder unless absolute), takes the transcoding time from the videos' sizes at
// TranscodeBytesPerSecond, and hands back a burn context that holds the videos' files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NeroVisionAPI
{
	public enum ProgressAction { Estimate, CreateNeroBurnContext }

	public interface IProgressCallback
	{
		void OnProgress(ProgressAction action, string itemname, double currentRemain, double currentTotal, float currentFraction,
			double totalRemain, double totalTotal, float totalFraction);
		bool ShouldCancel();
	}

	public interface IError
	{
		string ErrText { get; }
		int ErrCode { get; }
	}

	/// <summary>The files that the recorder burns.</summary>
	public interface INeroBurnContext : IEnumerable<string>
	{
	}

	public interface Project
	{
		bool SetXMLFile(string sFilename);
		bool EstimateCreateNeroBurnContextTime(IProgressCallback callback, out double seconds);
		bool EstimateDiskSize(out long size);
		bool CreateNeroBurnContext(IntPtr hNeroAPI, IProgressCallback callback, out INeroBurnContext burnContext);
		IError LastError { get; }
	}

	public class ProjectClass : Project
	{
		/// <summary>The fixed transcoding rate: one megabyte of source video a second.</summary>
		private const double TranscodeBytesPerSecond = 1024 * 1024;
		private const int PiecesPerItem = 4;

		private const int ErrorProjectFile = 1, ErrorNotXML = 2, ErrorNoItem = 3, ErrorItemFile = 4, ErrorCancelled = 5;

		private class Error : IError
		{
			public string ErrText { get; set; }
			public int ErrCode { get; set; }
		}

		private class BurnContext : List<string>, INeroBurnContext
		{
			public BurnContext(IEnumerable<string> files) : base(files) { }
		}

		private readonly List<string> m_items = new List<string>();

		public IError LastError { get; private set; } = new Error { ErrText = "", ErrCode = 0 };

		public bool SetXMLFile(string sFilename)
		{
			m_items.Clear();
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(sFilename);
			}
			catch (IOException ex)
			{
				return Fail(ErrorProjectFile, ex.Message);
			}
			catch (XmlException ex)
			{
				return Fail(ErrorNotXML, "Not an XML project: " + ex.Message);
			}
			string sFolder = Path.GetDirectoryName(Path.GetFullPath(sFilename));
			foreach (XmlAttribute file in doc.SelectNodes("//@file"))
			{
				m_items.Add(Path.Combine(sFolder, file.Value));
			}
			return m_items.Count > 0 || Fail(ErrorNoItem, "The project holds no item");
		}

		public bool EstimateCreateNeroBurnContextTime(IProgressCallback callback, out double seconds)
		{
			return GoThroughItems(ProgressAction.Estimate, callback, out seconds);
		}

		public bool EstimateDiskSize(out long size)
		{
			size = 0;
			foreach (string sItem in m_items)
			{
				if (!File.Exists(sItem))
				{
					return Fail(ErrorItemFile, "Missing item file: " + sItem);
				}
				size += new FileInfo(sItem).Length;
			}
			return true;
		}

		public bool CreateNeroBurnContext(IntPtr hNeroAPI, IProgressCallback callback, out INeroBurnContext burnContext)
		{
			double seconds;
			burnContext = GoThroughItems(ProgressAction.CreateNeroBurnContext, callback, out seconds) ? new BurnContext(m_items) : null;
			return burnContext != null;
		}

		/// <summary>Reports each item's progress in pieces, in transcoding seconds, and stops when asked to cancel.</summary>
		private bool GoThroughItems(ProgressAction action, IProgressCallback callback, out double seconds)
		{
			long lTotalBytes;
			seconds = 0;
			if (!EstimateDiskSize(out lTotalBytes))
			{
				return false;
			}
			double totalSeconds = lTotalBytes / TranscodeBytesPerSecond;
			for (int i = 0; i < m_items.Count; i++)
			{
				double itemSeconds = new FileInfo(m_items[i]).Length / TranscodeBytesPerSecond;
				for (int iPiece = 0; iPiece <= PiecesPerItem; iPiece++)
				{
					double doneSeconds = itemSeconds * iPiece / PiecesPerItem;
					callback.OnProgress(action, Path.GetFileName(m_items[i]), itemSeconds - doneSeconds, itemSeconds, (float)iPiece / PiecesPerItem,
						totalSeconds - seconds - doneSeconds, totalSeconds, (float)(i * PiecesPerItem + iPiece) / (m_items.Count * PiecesPerItem));
					if (callback.ShouldCancel())
					{
						return Fail(ErrorCancelled, "Cancelled by the user");
					}
				}
				seconds += itemSeconds;
			}
			return true;
		}

		private bool Fail(int iCode, string sText)
		{
			LastError = new Error { ErrText = sText, ErrCode = iCode };
			return false;
		}
	}
}
