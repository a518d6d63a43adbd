/*
 * Holds a name, a value and a tooltip as strings for binding, and raises a change notice only when
 * an assigned string differs from the current one. The two-argument constructor reuses the value
 * as the tooltip, and the parameterless one starts all three empty. Value is virtual so subclasses
 * can back it with other storage.
 */
using RalleLin.Data;
using RalleLin.Formatting;

namespace FTSUserInterface.Dialogs.Components
{
	public class ItemProperty : NotifyPropertyChangeBase
	{
		private string _name;
		private string _value;
		private string _tooltip;

		public ItemProperty()
			: this(string.Empty, string.Empty, string.Empty)
		{ }

		public ItemProperty(string name, string value)
			: this(name, value, value) 
		{}

		public ItemProperty(string name, string value, string tooltip)
		{
			_name = name;
			_value = value;
			_tooltip = tooltip;
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (!_name.Equals(value))
				{
					_name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		public virtual string Value
		{
			get
			{
				return _value;
			}
			set
			{
				if (!_value.Equals(value))
				{
					_value = value;
					NotifyPropertyChanged("Value");
				}
			}
		}

		public string ToolTip
		{
			get
			{
				return _tooltip;
			}
			set
			{
				if (!_tooltip.Equals(value))
				{
					_tooltip = value;
					NotifyPropertyChanged("ToolTip");
				}
			}
		}

		public override string ToString()
		{
			return this.Name + "\t" + this.Value + "\t" + this.ToolTip;
		}

	}


}
