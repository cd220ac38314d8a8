using System.Collections.Generic;
using System.Windows.Forms;

namespace NorreLix.NET
{
	/// <summary>
	/// Disables all controls of a form at once and later gives each the state it had before.
	/// </summary>
	public class ControlEnabler
	{
		private Form								m_form;
		private Dictionary<Control, bool>			m_enabledBefore	= new Dictionary<Control, bool>();

		public ControlEnabler(Form form)
		{
			m_form	= form;
		}

		public void EnableAllControls(bool bEnable)
		{
			if (bEnable)
			{
				foreach (KeyValuePair<Control, bool> state in m_enabledBefore)
				{
					state.Key.Enabled	= state.Value;
				}
				m_enabledBefore.Clear();
			}
			else
			{
				foreach (Control control in m_form.Controls)
				{
					m_enabledBefore[control]	= control.Enabled;
					control.Enabled				= false;
				}
			}
		}
	}
}
