/*
 * Declares the contract for publishing a project section to Word, adding publishing entries from a
 * print process, reading header/footer flags and exiting Word.
 */
using System.Windows;

using Microsoft.Win32;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public interface IWordPublishRepository
    {
        bool PublishToWord(Project proj, string sSectionNameWithoutExt);
        void AddWordPublishingRegistryEntries(PrintProcess printProcess);
		void ExitWord();
		/// <summary>
		/// Results come back through the two ref flags, so callers must pass initialized variables
		/// and read them after the call.
		/// </summary>
		void GetHeaderFooterWordInformation(ref bool headerTruncated, ref bool headerShifted);
    }
}
