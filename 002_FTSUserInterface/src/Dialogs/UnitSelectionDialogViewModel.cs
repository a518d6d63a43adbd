/*
 * Supplies the unit choices and the current choice for the unit selection dialog. The constructor
 * finds the concrete subclasses of baseUnitType in the assembly that defines Unit and creates one
 * instance of each. Each instance becomes a combo item whose value is unit.ToInt() and whose text
 * is unit.ToString(). CurrentUnit holds the selected int value and raises a change notification
 * only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RalleLin;

namespace FTSUserInterface.Dialogs
{
    class UnitSelectionDialogViewModel : NotifyPropertyChangeBase
    {
        public IEnumerable<ComboBoxValueItem<int>> AvailableUnits
        {
            get;
            private set;
        }

        private int _currentlySelectedUnit;
        public int CurrentUnit
        {
            get
            {
                return _currentlySelectedUnit;
            }
            set
            {
                if (value != _currentlySelectedUnit)
                {
                    _currentlySelectedUnit = value;
                    NotifyPropertyChanged("CurrentUnit");
                }
            }
        }

        /// <summary>
        /// IsSubclassOf excludes baseUnitType itself, and types from other assemblies are never
        /// found. Activator.CreateInstance needs a public parameterless constructor and throws
        /// without one. The list order follows Assembly.GetTypes.
        /// </summary>
        private static List<Unit> ListUnitsInheritingFrom( Type baseUnitType )
        {
            Assembly assembly = Assembly.GetAssembly( typeof( Unit ) );

            List<Unit> unitList = new List<Unit>();
            foreach (var type in assembly.GetTypes())
            {
                if (!type.IsAbstract && type.IsSubclassOf(baseUnitType))
                {
                    Unit unit = (Unit)Activator.CreateInstance(type);
                    unitList.Add(unit);
                }
            }

            return unitList;
        }

        public UnitSelectionDialogViewModel( Type baseUnitType, Unit initialUnit )
        {
            List<Unit> units = ListUnitsInheritingFrom( baseUnitType );

            List<ComboBoxValueItem<int>> comboBoxItemsUnits = new List<ComboBoxValueItem<int>>();
            foreach( var unit in units )
            {
                string unitString =unit.ToString();
                comboBoxItemsUnits.Add(new ComboBoxValueItem<int>(unit.ToInt(), unitString));
            }

            AvailableUnits = comboBoxItemsUnits;
            // Set through the field, so no change notification is raised; the dialog assigns this
            // view model as DataContext only after construction.
            _currentlySelectedUnit = (int)initialUnit;
        }
    }
}
