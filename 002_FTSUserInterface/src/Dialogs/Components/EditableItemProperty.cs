/*
 * Exposes one string property of an arbitrary object as an editable name and value item. Value
 * reads and writes that property through reflection instead of using the base class's stored
 * string. Non-empty input is converted by TexParser.ToUnicodeString before it is stored, while
 * null or empty input stores an empty string.
 */
using System.Reflection;
using RalleLin.Data;
using RalleLin.Formatting;

namespace FTSUserInterface.Dialogs.Components
{
	public class EditableItemProperty : ItemProperty
	{
		private PropertyInfo _property;
		private object _subject;

		public EditableItemProperty(object editedObject, PropertyInfo editedProperty)
		{
			_subject = editedObject;
			_property = editedProperty;
			Name = _property.Name;
		}

		public EditableItemProperty(object editedObject, PropertyInfo editedProperty, string displayedPropertyName)
		{
			_subject = editedObject;
			_property = editedProperty;
			Name = displayedPropertyName;
		}

		public override string Value
		{
			get
			{
				// A property whose value is not a string reads as null.
				return _property.GetValue(_subject) as string;
			}
			set
			{
				// Value is compared first, so an unchanged input causes no write and no notice.
				// The current property value may be null.
				if (string.Equals(Value, value))
				{
					return;
				}
				if (string.IsNullOrEmpty(value))
				{
					_property.SetValue(_subject, string.Empty);
					NotifyPropertyChanged("Value");
				}
				else
				{
					TexParser parser = new TexParser();
					_property.SetValue(_subject, parser.ToUnicodeString(value));
					NotifyPropertyChanged("Value");
				}
			}
		}

		public int MaxLength
		{
			get; set;
		}
	}
}
