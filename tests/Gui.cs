using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NorreLix.NET.Tests
{
	/// <summary>
	/// Runs the program's windows on a UI thread of their own and acts on them as a user would: every
	/// 20 ms the first step left gets the topmost window and is done when it answers true. Message
	/// boxes are read and closed; their texts land in Messages.
	/// </summary>
	internal class Gui
	{
		public readonly List<string> Messages = new List<string>();

		// One UI thread serves every test, as it serves the program: Mono's WinForms posts to the
		// thread that first used it.
		private static readonly BlockingCollection<Action> s_uiWork = new BlockingCollection<Action>();

		static Gui()
		{
			Thread thread = new Thread(() =>
			{
				foreach (Action work in s_uiWork.GetConsumingEnumerable())
				{
					work();
				}
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public void Run(Action start, params Func<Form, bool>[] steps)
		{
			Exception error = null;
			ManualResetEvent done = new ManualResetEvent(false);
			s_uiWork.Add(() =>
			{
				Queue<Func<Form, bool>> left = new Queue<Func<Form, bool>>(steps);
				ThreadExceptionEventHandler onError = (sender, e) => error = error ?? e.Exception;
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 };
				timer.Tick += delegate
				{
					Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
					if (top == null)
					{
						return;
					}
					try
					{
						if (top.GetType().Name == "MessageBoxForm")
						{
							// Mono's message box keeps its text in this field.
							Messages.Add((string)top.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(top));
							top.Close();
						}
						else if (error != null || left.Count == 0)
						{
							top.Close();
						}
						else if (left.Peek()(top))
						{
							left.Dequeue();
						}
					}
					catch (Exception ex)
					{
						error = error ?? ex;
					}
				};
				Application.ThreadException += onError;
				timer.Start();
				try
				{
					start();
				}
				catch (Exception ex)
				{
					error = error ?? ex;
				}
				timer.Dispose();
				Application.ThreadException -= onError;
				done.Set();
			});
			if (!done.WaitOne(TimeSpan.FromSeconds(20)))
			{
				throw new TimeoutException("The windows did not close: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Name)) + "; " + error);
			}
			if (error != null)
			{
				throw new Exception("On the UI thread: " + error.Message, error);
			}
		}

		public static T Get<T>(Form form, string sName) where T : Control
		{
			return (T)form.Controls.Find(sName, true).Single();
		}

		/// <summary>Types a path into Mono's file dialog and presses its Open button.</summary>
		public static void ChooseFile(Form dialog, string sPath)
		{
			dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = sPath;
			dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
		}

		/// <summary>A step for the window of type T: it waits until ready answers true, then acts.</summary>
		public static Func<Form, bool> When<T>(Action<T> act, Func<T, bool> ready = null) where T : Form
		{
			return form =>
			{
				T window = form as T;
				if (window == null || (ready != null && !ready(window)))
				{
					return false;
				}
				act(window);
				return true;
			};
		}

		/// <summary>Clicks a button once the current message is handled, so a dialog it opens runs its own loop.</summary>
		public static void Click(Form form, string sName)
		{
			form.BeginInvoke(new MethodInvoker(Get<Button>(form, sName).PerformClick));
		}
	}
}
