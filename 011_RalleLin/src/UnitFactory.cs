/*
 * Maps integer codes and display strings to unit instances, using a table built once by reflection
 * over the executing assembly. The first lookup fills a static dictionary keyed by ToInt with one
 * instance of every concrete Unit subclass that loads. Later calls return those same shared
 * instances. Unknown codes yield a new UnknownUnit, while unknown or null strings throw.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RalleLin
{
    /// <summary>
    /// Unit factory creates instances of all units.
    /// </summary>
    /// 
    internal sealed class UnitFactory : IUnitFactory
    {
        private static Dictionary<int, Unit> s_list;

        private static Dictionary<int, Unit> GetListOfKnownUnits()
        {
            if (s_list == null)
            {
                BuildListOfUnits();
            }
            return s_list;
        }
        private static void BuildListOfUnits()
        {
            s_list = new Dictionary<int, Unit>();

            Type[] types;
            try
            {
                types = Assembly.GetExecutingAssembly().GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // A runtime without the WPF assemblies cannot load the WPF views of this
                // assembly; the unit types load all the same.
                types = e.Types;
            }
            foreach (Type type in types)
            {
                // e.Types holds null for types that failed to load, hence the null check; each
                // concrete unit needs a public parameterless constructor for CreateInstance.
                if(type != null && !type.IsAbstract && type.IsSubclassOf(typeof(Unit)))
                {
                    Unit tmp = (Unit) Activator.CreateInstance(type);
                    // Dictionary.Add throws on a repeated key, so two units reporting the same
                    // code make the whole build fail.
                    s_list.Add(tmp.ToInt(), tmp);
                }
            }
        }

        /// <inheritdoc />
        public Unit Create(int integerValue)
        {
            var knownUnits = GetListOfKnownUnits();
            if (knownUnits.ContainsKey(integerValue))
            {
                return knownUnits[integerValue];
            }
            else
            {
                return new UnknownUnit();
            }
        }

        /// <inheritdoc />
        public Unit Create(string description)
        {
            if (description == null)
            {
                throw new ArgumentNullException(nameof(description), @"Unit.Create cannot create a unit from a null string.");
            }

            foreach (Unit unit in GetListOfKnownUnits().Values)
            {
                // Exact, case-sensitive match on the display string; if two units share a string,
                // the first one enumerated wins.
                if (description.Equals(unit.ToString()))
                {
                    return Create(unit.ToInt());
                }
            }

            throw new ArgumentException(@"Provided unit string (" + description + @") does not represent a known unit.", nameof(description));
        }
    }
}
