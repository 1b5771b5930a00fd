using Lorvavex.Solveno.SIExplorer.Common;
using System;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Defines the required behavior of a WordPublishRepository class.
    /// </summary>
    public interface IWordPublishRepository : IDisposable
    {
        void AddWordPublishingRegistryEntries(PrintProcess printProcess);

        /// <summary>
        /// As ref parameters, both flags must be assigned before the call and may be overwritten.
        /// </summary>
        void GetHeaderFooterWordInformation(ref bool headerTruncated, ref bool headerShifted);

        void ExitWord();

        /// <summary>
        /// The section name is passed without its file extension.
        /// </summary>
        bool PublishToWord(Project proj, string sSectionNameWithoutExt);
    }
}
