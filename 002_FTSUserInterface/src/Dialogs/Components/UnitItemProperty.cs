/*
 * Declares an ItemProperty subtype that adds no members of its own.
 */
namespace FTSUserInterface.Dialogs.Components
{
	public class UnitItemProperty : ItemProperty
	{
		public UnitItemProperty()
		{
		}
	}
}
