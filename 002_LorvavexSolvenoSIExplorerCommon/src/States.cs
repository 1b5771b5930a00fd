using System.Collections.Generic;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// The states and territories a change request's address can be in.
    /// </summary>
    public static class States
    {
        /// <summary>
        /// The two-letter postal abbreviations, in alphabetical order.
        /// </summary>
        public static List<string> Abbreviations()
        {
            // A new list is built on every call, so a caller may edit it without affecting others;
            // DC and territories are included, giving 56 entries.
            return new List<string>
            {
                "AK", "AL", "AR", "AS", "AZ", "CA", "CO", "CT", "DC", "DE", "FL", "GA", "GU", "HI", "IA", "ID",
                "IL", "IN", "KS", "KY", "LA", "MA", "MD", "ME", "MI", "MN", "MO", "MP", "MS", "MT", "NC", "ND",
                "NE", "NH", "NJ", "NM", "NV", "NY", "OH", "OK", "OR", "PA", "PR", "RI", "SC", "SD", "TN", "TX",
                "UT", "VA", "VI", "VT", "WA", "WI", "WV", "WY"
            };
        }
    }
}
