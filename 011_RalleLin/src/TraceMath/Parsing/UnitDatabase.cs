/*
 * Maps every accepted spelling of a unit to the unit object and a prefix order, filled once in the
 * constructor. Units that allow SI prefixes get a set of spellings per prefix order, the others
 * get their plain text in original, lower and upper case. The first unit to claim a spelling keeps
 * it, so the insertion order in the constructor decides conflicts.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.TraceMath.Parsing
{
    internal sealed class UnitDatabase : IUnitDatabase
    {

        Dictionary<string, UnitDescription> unitDictionary;

        private struct UnitDescription
        {
            public Unit unit;
            public int prefixOrder;

            public UnitDescription(Unit unit, int order)
            {
                this.unit = unit;
                this.prefixOrder = order;
            }
        }
        
        public UnitDatabase()
        {
            unitDictionary = new Dictionary<string, UnitDescription>();
            InsertUnitWithPrefixes(new PowerdBm());
            InsertUnitWithPrefixes(new MilliWatt());
            InsertUnitWithPrefixes(new Percent());
            InsertUnitWithPrefixes(new dBUnit());
            InsertUnitWithPrefixes(new ElectronVolts());
            InsertUnitWithPrefixes(new TeraHertz());
            InsertUnitWithPrefixes(new Wavenumbers());
            InsertUnitWithPrefixes(new Centimeter());
            InsertUnitWithPrefixes(new NanometersAir());
            InsertUnitWithPrefixes(new NanometersVacuum());
            // There are multiple ways to write this in Thorlabs OSA,
            // But as we don't have a function battery for this, I'll go with this singular example right now,
            // Inserting just one of these instead of multiple
            InsertUnit("cm-1", new Wavenumbers());
        }

        public bool IsValidUnit(string token)
        {
            return unitDictionary.ContainsKey(token);
        }

        /// <summary>
        /// Both lookups use the dictionary indexer, which throws KeyNotFoundException for an
        /// unknown token, so a token should pass IsValidUnit first.
        /// </summary>
        public Unit GetUnit(string token)
        {
            return unitDictionary[token].unit;
        }

        public int GetPrefixOrder(string token)
        {
            return unitDictionary[token].prefixOrder;
        }

        private static string MakeInputFriendly(string token)
        {
            // Micro is sometimes written mu when it should be µ, we accept both.
            return token.Replace("µ", "u");
        }

        private void InsertUnitWithPrefixes(Unit unit)
        {
            if (unit.CanUseSIPrefix())
            {
                var prefixes = new RalleLin.Units.SIPrefix();
                var prefixOrders = new[] { -18, -15, -12, -9, -6, -3, -2, 0, 2, 3, 6, 9, 12, 15, 18 };

                // The array is refilled on every prefix order; InsertUnit stores all six strings
                // before the next pass overwrites them.
                var variationsOfUnit = new string[6];

                foreach (var netPrefixOrder in prefixOrders)
                {
                    variationsOfUnit[0] = prefixes.GetSIPrefix(netPrefixOrder) + unit.ToStringWithoutPrefix();
                    // Odd entries swap µ for u in the prefix; for prefixes without µ they equal
                    // the even entries and the duplicates are skipped on insert.
                    variationsOfUnit[1] = MakeInputFriendly(prefixes.GetSIPrefix(netPrefixOrder)) + unit.ToStringWithoutPrefix();

                    variationsOfUnit[2] = prefixes.GetSIPrefix(netPrefixOrder) + unit.ToStringWithoutPrefix().ToLower();
                    variationsOfUnit[3] = MakeInputFriendly(prefixes.GetSIPrefix(netPrefixOrder)) + unit.ToStringWithoutPrefix().ToLower();

                    variationsOfUnit[4] = prefixes.GetSIPrefix(netPrefixOrder) + unit.ToStringWithoutPrefix().ToUpper();
                    variationsOfUnit[5] = MakeInputFriendly(prefixes.GetSIPrefix(netPrefixOrder)) + unit.ToStringWithoutPrefix().ToUpper();
                    // The stored order is the written prefix order minus the unit's own prefix
                    // order; for a written order of 3 and a unit order of -3 the stored value is
                    // 6.
                    var prefixOrderOfThisUnit = netPrefixOrder - unit.PrefixOrder();
                    InsertUnit(variationsOfUnit, unit, prefixOrderOfThisUnit);

                }
            }
            else
            {
                this.InsertUnit(unit.ToString(), unit);
            }
        }

        private void InsertUnit(string unitString, Unit unit)
        {
            // Unprefixed spellings always get prefix order 0.
            var betterThanNothingVariationOnStringCapitalization = new[] { unitString, unitString.ToLower(), unitString.ToUpper() };
            this.InsertUnit(betterThanNothingVariationOnStringCapitalization, unit, 0);
        }

        private void InsertUnit(IEnumerable<string> variationsOnString, Unit unit, int prefixOrder)
        {
            foreach (var uString in variationsOnString)
            {
                this.InsertIntoDictionary(uString, unit, prefixOrder);
            }
        }

        private void InsertIntoDictionary(string unitString, Unit unit, int prefixOrder)
        {
            // Existing keys are left untouched, so the first registration of a spelling wins and
            // duplicates raise no exception.
            if (!this.unitDictionary.ContainsKey(unitString))
            {
                this.unitDictionary.Add(unitString, new UnitDescription(unit, prefixOrder));
            }
        }
    }
}
