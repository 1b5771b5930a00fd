/*
 * Holds an alternate location string, a message text and a flag for whether that alternate locale
 * is active. The parameterless constructor sets both strings to empty and the flag to false, so
 * neither string starts out null.
 */
namespace Lorvavex.Solveno.SIExplorer.Data.Models
{
    public class ProjectExtendedProperties
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public ProjectExtendedProperties()
            : this(string.Empty, string.Empty, false)
        {
        }

        /// <summary>
        /// Overloaded Ctor
        /// </summary>
        /// <param name="sAltLocale">Alternate Locale</param>
        /// <param name="sMsgTxt">Message Text</param>
        public ProjectExtendedProperties(string sAltLocale, string sMsgTxt, bool bIsAlt)
        {
            AlternateLocation = sAltLocale;
            MessageText = sMsgTxt;
            IsActiveAlternateLocale = bIsAlt;
        }

        public string AlternateLocation { get; set; }
        public string MessageText { get; set; }
        public bool IsActiveAlternateLocale { get; set; }
    }
}
