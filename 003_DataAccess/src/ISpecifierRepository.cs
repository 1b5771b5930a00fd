/*
 * Declares reading all specifiers, saving a whole list, and adding a single specifier.
 */
using System.Collections.Generic;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public interface ISpecifierRepository
    {
        List<Specifier> GetAll();
        void Save(List<Specifier> specifierList);
        void AddNew(Specifier specifier);
    }
}
