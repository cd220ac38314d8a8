using System.Windows.Forms;

namespace NorreLix.NET
{
	public class SpeedComboBox : System.Windows.Forms.ComboBox
	{
		/// <summary>
		/// When true, Populate puts a Maximum entry first, and ToString reports Maximum when
		/// nothing is selected.
		/// </summary>
		public bool m_bUseMaximum;

		public SpeedComboBox()
		{
			m_bUseMaximum = true;
		}

		/// <summary>
		/// Declared with new rather than override, so this version runs only through a
		/// SpeedComboBox-typed reference.
		/// </summary>
		public new string ToString()
		{
			// selected item
			if (this.SelectedItem != null)
			{
				return this.SelectedItem.ToString();
			}

			// maximum
			if (m_bUseMaximum)
			{
				return "Maximum";
			}

			// default
			return "<none>";
		}

		public int GetSpeed()
		{
			// selected item
			if (this.SelectedItem != null)
			{
				// The cast holds because Populate adds only CBItem objects.
				CBItem	item	= (CBItem)this.SelectedItem;
				return item.m_iSpeed;
			}

			// maximum
			return 0;
		}

		public void Populate(NEROLib.NeroSpeeds speeds)
		{
			// clear
			this.Items.Clear();

			// maximum
			if (m_bUseMaximum)
			{
				this.Items.Add			(new CBItem("Maximum", 0));
			}
			else if (speeds.Count == 0)
			{
				// With no Maximum entry and no speeds, this entry keeps the list non-empty, so
				// setting SelectedIndex to 0 below is valid.
				this.Items.Add			(new CBItem("<none>", 0));
			}

			// array
			foreach (int speed in speeds)
			{
				// item
				float		factor		= (float)speed / speeds.BaseSpeedKBs;
				// The speed is divided as a float, so 300 kb/s over a base of 150 gives the label
				// "2x (300 kb/s)".
				this.Items.Add			(new CBItem(factor.ToString() + "x (" + speed.ToString() + " kb/s)", speed));
			}

			// select the first-most item
			SelectedIndex	= 0;
		}

		#region CBItem

		private class CBItem
		{
			public string m_sItem;
			public int m_iSpeed;

			public CBItem(string sItem, int iSpeed)
			{
				m_sItem		= sItem;
				m_iSpeed	= iSpeed;
			}

			public override string ToString()
			{
				return m_sItem;
			}
		};
		
		#endregion
	}
}
