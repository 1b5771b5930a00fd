using System;

namespace AcroDistill
{
    public static class Extensions
    {
        /// <summary>
        /// Returns at most Math.Abs(iMaxLength) leading characters; null, empty or shorter strings
        /// come back unchanged.
        /// </summary>
        public static string Left(this string sValue, int iMaxLength)
        {
            //Check if the value is valid
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }
            else if (sValue.Length > (iMaxLength = Math.Abs(iMaxLength)))
            {
                //Make the string no longer than the max length
                sValue = sValue.Substring(0, iMaxLength);
            }
            //Return the string
            return sValue;
        }
    }
}
