/*
 * Starts the application by running MainForm's message loop on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace NorreLix.NET
{
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			Application.Run(new MainForm());
		}
	}
}
