/*
 * Collects extension and static helpers used across the explorer: string trimming and filtering,
 * lenient parsing, file and folder checks, read-only attribute handling, colour-to-hex conversion,
 * null-separated string lists, and XML extraction from backup and tagged files. Several file
 * helpers catch failures, pass them to ErrorLog.LogException and return a neutral value such as
 * false, 0 or the current time, while others rethrow or do not catch at all. The only shared state
 * is a cached main window handle. Left and Right feed SurroundString, CreateFile feeds
 * IsFolderWriteable, and LoadSIBDocument builds a Root element that GetElement(XDocument) then
 * reads children from.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Linq;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    public static class Extensions
    {
        #region Fields

        /// <summary>
        /// Cached by GetMainWindowHandle; stays zero until a nonzero handle has been read.
        /// </summary>
        static IntPtr mainWindowHandle = IntPtr.Zero;

        /// <summary>
        /// Null character used as separator and terminator in the ToNullTerminatedString results.
        /// </summary>
        private const string CNULLSTR = "\0";
        /// <summary>
        /// Characters removed by NoControlOrBadXMLChars: equals sign, both angle brackets,
        /// ampersand and double quote.
        /// </summary>
        private const string BADXMLCHARS = "=<>&\"";

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Searches level by level: the whole current level is tested first, and only if nothing
        /// matches are the children of every item flattened into one sequence and searched the same
        /// way. A match equal to default(T), such as 0 for an int, cannot be told apart from no
        /// match, so the search continues downward. A null or empty level ends the search with
        /// default(T).
        /// </summary>
        public static T FirstOrDefaultFromMany<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> childrenSelector, Predicate<T> condition)
        {
            try
            {
                if (source == null || !source.Any())
                {
                    return default(T);
                }
                T srcItem = source.FirstOrDefault(t => condition(t));
                if (!object.Equals(srcItem, default(T)))
                {
                    return srcItem;
                }

                return (source.SelectMany(childrenSelector)).FirstOrDefaultFromMany(childrenSelector, condition);
            }
            catch (NullReferenceException)
            {
                // A null reference thrown while testing or expanding items, for example inside the
                // condition, yields default(T) instead of propagating.
                return default(T);
            }
        }

        public static bool IsNumeric(this string text)
        {
            double test;
            // Anything double.TryParse accepts under the current culture counts as numeric,
            // including exponents such as 1e3, surrounding spaces and thousands separators; null
            // and empty give false.
            return double.TryParse(text, out test);
        }

        public static DateTime GetCreationDate(this string path)
        {
            // Returned unchanged when reading the creation time throws, so the caller gets the
            // current time rather than an error.
            DateTime creationTime = DateTime.Now;

            try
            {
                creationTime = Directory.GetCreationTime(path);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return creationTime;
        }

        /// <summary>
        /// If directory path does not already exist, create the directory.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static void CreateDirectory(this string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch
            {
                // The catch only rethrows, so any failure from the existence check or the creation
                // reaches the caller unchanged.
                throw;
            }
        }

        public static void CreateFile(this string fileName, string[] contents)
        {
            try
            {
                // An existing file is left untouched and only a missing one is written, unlike the
                // single-string overload, which always overwrites.
                if (!File.Exists(fileName))
                {
                    File.WriteAllLines(fileName, contents);
                }
            }
            catch
            {
                throw;
            }
        }

        public static void CreateFile(this string fileName, string contents)
        {
            try
            {
                File.WriteAllText(fileName, contents);
            }
            catch (Exception ex)
            {
                // Logs first, so the failure is recorded even though the caller still receives the
                // exception.
                ErrorLog.LogException(ex);
                throw ex;
            }
        }

        public static DateTime? DateFromString(this string dateTime)
        {
            // Null, empty and unparseable text all give null; parsing follows the current culture.
            if (string.IsNullOrEmpty(dateTime))
            {
                return null;
            }

            DateTime value;
            if (DateTime.TryParse(dateTime, out value))
            {
                return value;
            }

            return null;
        }

        public static bool IsFolderWriteable(this string path)
        {
            bool result = false;
            // The probe file sits directly inside the folder and is written through CreateFile,
            // which overwrites any file of that name and logs failures.
            string tempFile = path + @"\test.txt";
            string textToAppend = "test";
            try
            {
                tempFile.CreateFile(textToAppend);
            }
            catch (UnauthorizedAccessException)
            {
                // Only access denial counts as not writeable; other exceptions, such as a missing
                // folder, are logged by CreateFile and then thrown to the caller.
                return false;
            }
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);
                // Writeable is reported only after the probe was seen and deleted; an exception
                // from Delete is not caught here.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Determines if path passed to this function is an empty folder.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsFolderEmpty(this string path)
        {
            // Stops at the first entry found; a folder that does not exist makes the enumeration
            // throw rather than return a result.
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        /// <summary>
        /// Deletes directory whether or not the folder contains additional files or subfolders
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool DeleteDirectory(this string path, bool recycle = true)
        {
            bool success = false;
            try
            {
                // A path that is not an existing directory returns false without attempting
                // anything.
                if (Directory.Exists(path))
                {
                    if (recycle)
                    {
                        // With recycle set, the work goes to NativeMethods.DeleteFileOperation and
                        // its return value is passed through as the result.
                        success = NativeMethods.DeleteFileOperation(path, true);
                    }
                    else
                    {
                        Directory.Delete(path, recursive: true);
                        success = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in either branch is logged and reported as false.
                ErrorLog.LogException(ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Counts the characters before the nth occurrence by decrementing occur at each match and
        /// stopping when it reaches zero. For "a,b,c" with ',' and 2: 'a' keeps 2, the first comma
        /// drops it to 1, 'b' keeps 1, and the second comma drops it to 0 and stops. The count is
        /// 3, the index of the second comma. With fewer occurrences the whole length comes back,
        /// and an occur of 0 or less returns 0.
        /// </summary>
        public static int IndexOfNth(this string input, char find, int occur)
        {
            return input
                .TakeWhile(c => (occur -= (c == find) ? 1 : 0) > 0)
                .Count();
        }

        public static string StringDate(this DateTime? dateTime, char padCharacter, short padding = 9)
        {
            if (dateTime.HasValue)
            {
                // The format gives eight characters, two digits each for month, day and year, with
                // the current culture's date separator in place of each slash. The default padding
                // of 9 therefore appends one pad character. A null value returns null, not a
                // padded blank.
                return dateTime.Value.ToString("MM/dd/yy").PadRight(padding, padCharacter);
            }

            return null;
        }

        /// <summary>
        /// Extension method to use int.TryParse, if the methods fails, then
        /// return the defaultVal provided with it used on it.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="defaultVal"></param>
        /// <returns></returns>
        public static int ParseInt(this string str, int defaultVal)
        {
            // Example: " 7 " parses to 7 because surrounding spaces are allowed, while "12x", null
            // or empty return defaultVal.
            if (string.IsNullOrEmpty(str))
            {
                return defaultVal;
            }

            int value;
            if (int.TryParse(str, out value))
            {
                return value;
            }

            return defaultVal;
        }

        /// <summary>
        /// Returns the leftmost characters of a string.
        /// </summary>
        /// <param name="sValue">String from which to return a part</param>
        /// <param name="iMaxLength">Number of characters to return</param>
        /// <returns>Part of the string from the left side</returns>
        public static string Left(this string sValue, int iMaxLength)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }

            // A negative length is treated as its magnitude, so Left("abcdef", -2) returns "ab";
            // null and empty come back exactly as given.
            iMaxLength = Math.Abs(iMaxLength);

            return (sValue.Length <= iMaxLength
                       ? sValue
                       : sValue.Substring(0, iMaxLength)
                   );
        }

        /// <summary>
        /// Returns the rightmost characters of a string.
        /// </summary>
        /// <param name="sValue">String from which to return a part</param>
        /// <param name="iMaxLength">Number of characters to return</param>
        /// <returns>Part of the string from the right side</returns>
        public static string Right(this string sValue, int iMaxLength)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }

            // Right("abcdef", 2) starts at index 4 and returns "ef"; a length at or above the
            // string's length returns the whole string.
            iMaxLength = Math.Abs(iMaxLength);

            return (sValue.Length <= iMaxLength
                       ? sValue
                       : sValue.Substring(sValue.Length - (iMaxLength), iMaxLength)
            );
        }

        public static string NoControlChars(this string sInput)
        {
            if (string.IsNullOrEmpty(sInput))
            {
                return sInput;
            }

            // char.IsControl also matches tabs, line breaks and nulls, so these are removed along
            // with other control characters.
            return new string((
                    from c in sInput
                    where !char.IsControl(c)
                    select c
                ).ToArray());
        }

        public static string NoControlOrBadXMLChars(this string sInput)
        {
            if (string.IsNullOrEmpty(sInput))
            {
                return sInput;
            }

            // Drops control characters and every BADXMLCHARS character; apostrophes and all other
            // characters pass through.
            return new string((
                    from c in sInput
                    where !char.IsControl(c) && BADXMLCHARS.IndexOf(c) == -1
                    select c
                ).ToArray());
        }

        public static bool PathEqualsIgnoreCase(this string path1, string path2)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(path1) && !string.IsNullOrEmpty(path2))
            {
                // Both sides are expanded with Path.GetFullPath first, so a relative path is
                // resolved against the current directory before the case-insensitive comparison; a
                // null or empty side gives false.
                result = Path.GetFullPath(path1).Equals(Path.GetFullPath(path2), StringComparison.InvariantCultureIgnoreCase);
            }

            return result;
        }

        /// <summary>
        /// Reads the META entries of a backup document into a simple XML document.
        /// If the file cannot be loaded as XML, each line is parsed on its own.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static XDocument LoadSIBDocument(string fileName)
        {
            List<XElement> result = new List<XElement>();
            
            try
            {
                var metaItems = XDocument
                    .Load(fileName)
                    .Descendants("BACKUP")
                    .Elements("META");

                foreach (var item in metaItems)
                {
                    // Each META yields one element named from its first attribute, with spaces
                    // turned into underscores, and valued from its last attribute; a name that is
                    // still invalid in XML throws and sends control to the line-by-line path.
                    string name = item.FirstAttribute.Value.Replace(" ", "_");
                    string value = item.LastAttribute.Value;

                    XElement element = new XElement(name);
                    element.Value = value;
                    result.Add(element);
                }
            }
            catch
            {
                // Runs when loading or walking the document throws: every line is parsed as a
                // complete element on its own, and lines that fail or are not META are skipped
                // silently. Elements added before the failure remain in the list.
                foreach (string line in File.ReadAllLines(fileName))
                {
                    try
                    {
                        XElement element = XElement.Parse(line);
                        if (element.Name == "META")
                        {
                            string name = element.FirstAttribute.Value.Replace(" ", "_");
                            string value = element.LastAttribute.Value;

                            XElement metaElement = new XElement(name);
                            metaElement.Value = value;
                            result.Add(metaElement);
                        }
                    }
                    catch {
                    }
                }
            }

            // Everything is wrapped under a Root element, which is the first node
            // GetElement(XDocument) looks inside.
            return new XDocument(
                new XElement("Root",
                    from e in result
                    select new XElement(e.Name, e.Value)
                )
            );
        }

        public static XElement GetElement(this XDocument xDoc, string element)
        {
            XElement result = null;
            try
            {
                // Looks only at direct children of the first node: it returns null when no child
                // has that name and throws a NullReferenceException when the first node is not an
                // element.
                result = (xDoc.FirstNode as XElement).Element(element);
            }
            catch
            {
                throw;
            }

            return result;
        }

        public static XElement AddElementWithAttribute(this string element, string attributeName, object value)
        {
            XElement result = null;
            // A null value leaves the DATA attribute out entirely instead of writing an empty one.
            if (value == null)
            {
                result = new XElement(element,
                    new XAttribute("NAME", attributeName));
            }
            else
            {
                result = new XElement(element,
                new XAttribute("NAME", attributeName),
                new XAttribute("DATA", value));
            }

            return result;
        }

        public static List<XElement> GetElement(this string path, string element, bool bStripDeletions = false)
        {
            string xmlString = string.Empty;
            string docString = string.Empty;
            List<XElement> elements = new List<XElement>();

            try
            {
                SgmlLibWrapper sg = new SgmlLibWrapper();               // object is created to load our *.REFLK, *.undo, *.bkp and *.csi files
                docString = sg.GetEntireFile(path, false);
                if(bStripDeletions)
                {
                    SIPrntProcWrapper sp = new SIPrntProcWrapper();     
                    try
                    {
                        // A failure while stripping is logged and the unstripped text is used
                        // instead.
                        docString = sp.StripTagAndContents(docString, "<DEL>");                        
                    }
                    catch(Exception ex)
                    {
                        ErrorLog.LogException(ex);
                    }
                }
                
                // Splits the whole text on the opening tag, so each piece after the first begins
                // just after the tag name. For element META and the text <META NAME="A" DATA="1">,
                // the piece NAME="A" DATA="1"> is cut after its first '>'. It becomes <TAI
                // NAME="A" DATA="1"></TAI>, an element carrying the original attributes.
                element = "<" + element;
                string[] items = docString.Split(new string[] { element }, StringSplitOptions.None);
                foreach (string i in items)
                {
                    // Skips the piece holding the XML declaration; other text before the first tag
                    // is still tried and normally fails to parse.
                    if (!i.StartsWith("<?xml"))
                    {
                        int idx = i.IndexOf(">");
                        // Requires at least one character before the first '>', so an occurrence
                        // with nothing between its name and '>' is not collected.
                        if (idx > 0)
                        {
                            xmlString = "<TAI " + i.Substring(0, idx + 1) + "</TAI>";
                            try
                            {
                                elements.Add(XElement.Parse(xmlString));
                            }
                            catch
                            {
                                string currClass = new StackFrame(1).GetMethod().DeclaringType.Name;
                                // A piece that does not form a well-formed element is skipped and
                                // the loop moves on.
                                continue;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure reading the file is logged and whatever elements were gathered so far
                // are returned.
                ErrorLog.LogException(ex);
            }

            return elements;
        }
        #endregion Public Methods

        #region Color preparation methods

        public static string HashtagColor(this PictureNumbers picNumber)
        {
            if (picNumber == PictureNumbers.PIC_NONE)
            {
                // PIC_NONE gives the literal "0", the same marker that HashtagColor(string) passes
                // through unchanged.
                return "0";
            }

            // Casts the enum value to KnownColor, so each PictureNumbers value must line up with a
            // KnownColor member; ToArgb includes alpha, so pure red formats as #ffff0000.
            return string.Format("#{0:x}", System.Drawing.Color.FromKnownColor((KnownColor)picNumber).ToArgb());
        }

        /// <summary>
        /// Color.FromName translates any known colors to #rrggbb.  If an unknown
        /// color is passed in, it (Color.FromName) will return #000 or black color.
        /// If the knownColorName value passed in starts with # or is "0", then simply
        /// return the knownColorName.  Else proceed to determine color and return
        /// color as #rrggbb.
        /// </summary>
        /// <param name="knownColorName"></param>
        /// <returns></returns>
        public static string HashtagColor(this string knownColorName)
        {
            string color = string.Empty;
            // Hex values and the "0" marker pass through untouched, so converting an already
            // converted value returns it unchanged.
            if (knownColorName.StartsWith("#") || knownColorName == "0")
            {
                color = knownColorName;
            }
            else
            {
                // An unrecognised name has an ARGB of 0, which formats as "#0"; a null name throws
                // at StartsWith.
                color = string.Format("#{0:x}", System.Drawing.Color.FromName(knownColorName).ToArgb());
            }

            return color;
        }
        #endregion Color preparation methods

        #region Conversion/Evaluation of strings
        public static string ToNullTerminatedString<T>(this List<T> tList, Func<T, string> selector) where T : class
        {
            string nullTerminatedStrings = string.Empty;
            if (tList == null || !tList.Any())
            {
                // A null or empty list produces exactly two null characters.
                return string.Format("{0}{0}", CNULLSTR);
            }

            var wildCards = tList.Select(s => selector(s));
            if (!wildCards.Any())
            {
                return string.Format("{0}{0}{0}", CNULLSTR);
            }

            foreach (string wc in wildCards)
            {
                // Each selected string is followed by one null, and three more are appended at the
                // end, so the list "*.a", "*.b" becomes *.a\0*.b\0\0\0\0.
                nullTerminatedStrings += string.Format("{0}{1}", wc, CNULLSTR);
            }

            nullTerminatedStrings += string.Format("{0}{0}{0}", CNULLSTR);
            return nullTerminatedStrings;
        }

        public static string ToNullTerminatedString(this string a, string b = "")
        {
            // string.Compare is culture-sensitive and the smaller string goes first: a "zeta" with
            // b "alpha" gives alpha\0zeta\0\0, while a blank b gives a followed by two nulls.
            int compare = string.Compare(a, b);
            if (!string.IsNullOrWhiteSpace(b))
            {
                if (compare <= 0)
                {
                    return a + CNULLSTR + b + CNULLSTR + CNULLSTR;
                }

                return b + CNULLSTR + a + CNULLSTR + CNULLSTR;
            }

            return a + CNULLSTR + CNULLSTR;
        }

        /// <summary>
        /// 1 = file two is newer than file one
        /// 0 = file one is same as file two
        /// -1 = file two is older then file one
        /// </summary>
        /// <param name="sFileOne"></param>
        /// <param name="sFileTwo"></param>
        /// <returns></returns>
        public static int FileDateComparison(string sFileOne, string sFileTwo)
        {
            int iRet = 0;

            try
            {
                FileInfo fi1 = new FileInfo(sFileOne);
                FileInfo fi2 = new FileInfo(sFileTwo);

                // Returns 0 when either file is missing, when the times are equal or after a
                // logged error, so 0 alone does not prove the files match.
                if (fi1.Exists && fi2.Exists)
                {
                    if (fi1.LastWriteTime > fi2.LastWriteTime)
                    {
                        iRet = -1;
                    }
                    else if (fi1.LastWriteTime < fi2.LastWriteTime)
                    {
                        iRet = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                iRet = 0;
            }

            return iRet;
        }

        public static bool IsFileLocked(string sFilePath, FileAccess access = FileAccess.ReadWrite, FileShare share = FileShare.None)
        {
            FileStream stream = null;
            try
            {
                FileInfo file = new FileInfo(sFilePath);
                // Opens with the given sharing, none by default, so any other open handle makes
                // Open fail. FileNotFoundException derives from IOException, so a missing file is
                // also reported as locked, while access denial is not caught and propagates.
                stream = file.Open(FileMode.Open, access, share);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                {
                    // Closes the probe stream so the check itself does not leave the file open.
                    stream.Close();
                }
            }

            return false;
        }

        public static string Denullify(this string sOrigStr)
        {
            if (sOrigStr != null)
            {
                return sOrigStr;
            }

            return string.Empty;
        }

        public static string QuoteString(this string sOrigStr)
        {
            // Example: abc becomes "abc", while a value already quoted at both ends comes back
            // unchanged.
            return SurroundString(sOrigStr, "\"");
        }

        public static string SurroundString(string sOrigStr, string sAdd)
        {
            // A null string or an empty addition returns the input as is.
            if (!string.IsNullOrEmpty(sAdd) && sOrigStr != null)
            {
                bool bBegin = false;
                bool bEnd = false;
                int iFind = 0;
                int iString = 0;

                iFind = sAdd.Length;
                iString = sAdd.Length;

                // Left and Right compare each edge with sAdd, and sAdd is added only where it is
                // missing, so "abc gains only a closing quote and an empty string becomes two
                // copies of sAdd. A value equal to a single sAdd counts as having both edges and
                // stays as it is.
                if (string.IsNullOrEmpty(sOrigStr) || Left(sOrigStr, iFind) != sAdd)
                {
                    bBegin = true;
                }

                if (string.IsNullOrEmpty(sOrigStr) || Right(sOrigStr, iString) != sAdd)
                {
                    bEnd = true;
                }

                sOrigStr = (bBegin ? sAdd : string.Empty) + (sOrigStr + (bEnd ? sAdd : string.Empty));
            }

            return sOrigStr;
        }
        #endregion Conversion/Evaluation of strings

        #region File properties and attributes
        public static void SetFileReadOnly(this string path, bool isReadOnly)
        {
            FileInfo fileInfo = new FileInfo(path);
            // Setting IsReadOnly on a file that does not exist throws FileNotFoundException.
            fileInfo.IsReadOnly = isReadOnly;
        }

        public static bool IsFileReadOnly(this string path)
        {
            if (File.Exists(path))
            {
                FileInfo fileInfo = new FileInfo(path);
                return fileInfo.IsReadOnly;
            }

            // A missing file reports false rather than throwing.
            return false;
        }

        public static void RemoveReadOnlyAttribute(string sPath)
        {
            FileAttributes attributes = File.GetAttributes(sPath);

            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // make the file RW
                attributes = RemoveAttribute(attributes, FileAttributes.ReadOnly);
                // Only the read-only bit is cleared; hidden, archive and other bits are written
                // back as they were.
                File.SetAttributes(sPath, attributes);
            }
        }

        #endregion File properties and attributes

        #region General File and Path Utilities
        /// <summary>
        /// Returns an empty string when the name is acceptable and a user-facing message otherwise,
        /// so callers test for empty rather than for a flag.
        /// </summary>
        public static string ValidateFileName(this string testName)
        {
            string result = string.Empty;
            string invalidList = string.Empty;

            // Any dot after the first character counts as an extension, so report.v2 is rejected,
            // while a name whose only dot is its first character passes this check.
            if (string.IsNullOrEmpty(testName) || testName.IndexOf('.') > 0)
            {
                result = "Please specify a file name with no file extension.";
                return result;
            }

            char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
            foreach (char c in invalidChars)
            {
                if (testName.IndexOf(c.ToString()) > -1)
                {
                    invalidList = (string.IsNullOrEmpty(invalidList)) ? c.ToString() : string.Concat(invalidList, ", ", c.ToString());
                }
            }

            if (invalidList.Length > 0)
            {
                // Plural is decided from the list text, so one bad character gives the singular
                // and two, joined as "<, >", give the plural.
                string plural = (invalidList.Length == 1) ? string.Empty : "s";
                result = ("The file name you specified contains the following invalid character" + plural + ":\n" + invalidList + "\nPlease correct this.");
            }

            return result;
        }

        public static bool PathPunctOK(this string sPath)
        {
            const string CSZSPECIALPUNCTUATION = @"\:_-. !()&#$[]{}";
            bool bRet = true;

            try
            {
                string s = sPath;

                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];

                    // char.IsPunctuation excludes symbols such as +, = and ~, so those pass
                    // without being listed; among punctuation, only the listed characters are
                    // allowed, so C:\a;b fails at the semicolon.
                    if (char.IsPunctuation(c) && CSZSPECIALPUNCTUATION.IndexOf(c) < 0)
                    {
                        bRet = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A null path throws at Length and ends here, logged and reported as false.
                ErrorLog.LogException(ex);
                bRet = false;
            }

            return bRet;
        }

        public static IntPtr GetMainWindowHandle()
        {
            // Retries until a nonzero handle is seen, so a call made before the main window exists
            // returns zero and a later call picks up the real handle.
            if (mainWindowHandle == IntPtr.Zero)
            {
                mainWindowHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            }
            return mainWindowHandle;
        }
        #endregion General File and Path Utilities
        #region Privates
        private static FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            // Masks out the given bits: ReadOnly combined with Archive, minus ReadOnly, leaves
            // Archive.
            return attributes & ~attributesToRemove;
        }
        #endregion Privates
    }
}
