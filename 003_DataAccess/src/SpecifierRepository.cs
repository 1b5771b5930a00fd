/*
 * Stores specifier names as string values under one registry key, each value named "Specifier"
 * followed by a number. GetAll reads every value back into a Specifier, taking the Id from that
 * number. AddNew writes a value under the next number above the highest in use. Remove deletes a
 * value by matching its data against the name. Save rewrites the whole set by removing the current
 * entries and then adding the given list in order.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class SpecifierRepository : ISpecifierRepository
    {
        #region Members

        private const string SpecifiersHive = @"Software\SpecsIntact\FrontEnd\Specifiers";

        #endregion

        #region Public Methods

        public List<Specifier> GetAll()
        {
            List<Specifier> specifierList = new List<Specifier>();
            var specifiers = this.GetSpecifiers();
            foreach (var specifierItem in specifiers)
            {
                var newSpecfierItem = new Specifier();
                // Substring(9) drops the nine letters of "Specifier", so "Specifier12" gives Id
                // 12; a non-numeric suffix leaves Id at its default.
                if(specifierItem.Item1.Substring(9).IsNumeric())
                {
                    newSpecfierItem.Id = Convert.ToInt32(specifierItem.Item1.Substring(9));
                }
                newSpecfierItem.Name = specifierItem.Item2.ToString();
                newSpecfierItem.IsNew = false;
                specifierList.Add(newSpecfierItem);
            }

            return specifierList;
        }

        private List<Tuple<string, object, Microsoft.Win32.RegistryValueKind>> GetSpecifiers()
        {
            return new RegistryFunctions().GetKeyKind(SpecifiersHive);
        }

        public void AddNew(Specifier specifier)
        {
            RegistryFunctions registryFunctions = new RegistryFunctions();
            var valueName = string.Empty;
            var startsWithValue = "Specifier";
            var regKey =
                (from s in registryFunctions.GetKey(SpecifiersHive) where s.Key.StartsWith(startsWithValue) select s)
                    .ToDictionary(pair => pair.Key, pair => pair.Value);
            // Starting at -1 makes an empty key yield "Specifier0"; with Specifier0 and Specifier3
            // present, the new value is Specifier4.
            var highestNumber = -1;
            foreach (var keyValuePair in regKey)
            {
                var currentVal = Convert.ToInt32(keyValuePair.Key.Replace(startsWithValue, string.Empty));
                if (currentVal > highestNumber)
                {
                    highestNumber = currentVal;
                }
            }
            valueName = string.Format("{0}{1}", startsWithValue, highestNumber = highestNumber + 1);
            registryFunctions.AddNewKeyAndValue(SpecifiersHive, valueName, specifier.Name, Microsoft.Win32.RegistryValueKind.String);
        }

        public void Save(List<Specifier> specifierList)
        {
            // Removing first means the added entries are numbered afresh, in the order of the list
            // given.
            this.RemoveAll();
            foreach (var specifierItem in specifierList)
            {
                this.AddNew(specifierItem);
            }
        }

        private void RemoveAll()
        {
            var specifierList = this.GetAll();
            foreach(var specifier in specifierList)
            {
                this.Remove(specifier);
            }
        }

        public void Remove(Specifier specifier)
        {
            RegistryFunctions registryFunctions = new RegistryFunctions();
            var valueName = string.Empty;
            var regKey = registryFunctions.GetKey(SpecifiersHive).ToDictionary(pair => pair.Key, pair => pair.Value);
            // Matching is by stored name, so when names repeat each call removes only the first
            // match found.
            var subject = (from y in regKey where y.Value.ToString() == specifier.Name select y).FirstOrDefault();
            registryFunctions.RemoveKey(SpecifiersHive, subject.Key);
        }

        #endregion
    }
}
