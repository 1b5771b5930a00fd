using Microsoft.Win32;
using Xunit;

// The repositories share fixed registry hives and one error log file: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpecsIntact.Tests.Data
{
    /// <summary>
    /// The fixed registry hives the repositories use, under HKEY_CURRENT_USER. Tests that touch them
    /// are in the "Registry" collection, so they never run at the same time.
    /// </summary>
    internal static class Hives
    {
        /// <summary>
        /// The trailing backslash lets hive names be appended directly.
        /// </summary>
        public const string FrontEnd = @"Software\SpecsIntact\FrontEnd\";

        /// <summary>
        /// Deletes each named FrontEnd hive with all it holds.
        /// </summary>
        public static void Delete(params string[] names)
        {
            foreach (string name in names)
            {
                // false makes a missing hive no error, so cleaning up before first use is fine.
                Registry.CurrentUser.DeleteSubKeyTree(FrontEnd + name, false);
            }
        }
    }
}
