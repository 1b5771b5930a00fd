using System;
using System.Collections.Generic;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// The window of each dialog view model.
    /// </summary>
    public class WindowViewModelMappings : IWindowViewModelMappings
    {
        #region Members

        private readonly IDictionary<Type, Type> mappings;

        #endregion

        /// <summary>
        /// Fills the mappings: view model type to window type.
        /// </summary>
        public WindowViewModelMappings()
        {
            this.mappings = new Dictionary<Type, Type>
            {
                // One entry per dialog view model and its window.
                { typeof(ViewModels.ConnectMastersViewModel), typeof(Views.ConnectMastersView) },
            };
        }

        #region Public Methods

        /// <summary>
        /// Returns the type of the window that shows view models of the given type.
        /// </summary>
        public Type GetWindowTypeFromViewModelType(Type viewModelType)
        {
            Type windowType;

            if (!this.mappings.TryGetValue(viewModelType, out windowType))
            {
                throw new InvalidOperationException("No window is mapped to the view model " + viewModelType.FullName + ".");
            }

            return windowType;
        }

        #endregion
    }
}
