using System;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Tells which window shows a view model.
    /// </summary>
    public interface IWindowViewModelMappings
    {
        /// <summary>
        /// Returns the type of the window that shows view models of the given type.
        /// </summary>
        Type GetWindowTypeFromViewModelType(Type viewModelType);
    }
}
