using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Sends files by e-mail through Simple MAPI (mapi32.dll): the default mail client opens its send
    /// dialog with the files attached.
    /// </summary>
    public static class Email
    {
        #region Members

        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_TO = 1;
        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_USER_ABORT = 1;

        private const string MailHive = @"Software\SpecsIntact\FrontEnd\Mail";
        private const string ClientsMailHive = @"Software\Clients\Mail";

        #endregion

        #region Public Methods

        /// <summary>
        /// "MAPI" when mail can be sent through Simple MAPI: a default mail client is registered and the
        /// FrontEnd Mail setting "Enabled" is "1"; otherwise "None".
        /// </summary>
        public static string GetEmailType()
        {
            RegistryFunctions rf = new RegistryFunctions();
            bool hasClient = !string.IsNullOrEmpty(rf.GetHKLMSingleKeyValue(ClientsMailHive, string.Empty, null))
                || !string.IsNullOrEmpty(rf.GetSingleKeyValueOrDefault(ClientsMailHive, string.Empty));
            bool enabled = rf.GetSingleKeyValue(MailHive, "Enabled", Defaults.DefaultFrontEndMail["Enabled"]) == "1";

            return hasClient && enabled ? "MAPI" : "None";
        }

        /// <summary>
        /// Mails the named files of the folder. Returns how many files were attached and sent.
        /// </summary>
        public static int MAPImail(string folder, List<string> files)
        {
            return SendMail(string.Empty, string.Empty, files.Select(f => Path.Combine(folder, f)));
        }

        /// <summary>
        /// Mails the files of the sections in the folder (a section file is its Name plus ".sec").
        /// Returns how many files were attached and sent.
        /// </summary>
        public static int MAPImail(string folder, List<Section> sections)
        {
            return MAPImail(folder, sections.Select(s => s.Name + (s.Type == SectionTypes.SectionDoc ? ".sec" : string.Empty)).ToList());
        }

        /// <summary>
        /// Mails the error log to SpecsIntact support. Returns how many files were attached and sent.
        /// </summary>
        public static int MAPImailLog(string errorLogPath)
        {
            return SendMail(Defaults.siSOLVENOEmailAddress, "SpecsIntact Error Log", new[] { errorLogPath });
        }

        /// <summary>
        /// Mails a change request, with the error log when its path is given, to SpecsIntact support.
        /// Returns how many files were attached and sent.
        /// </summary>
        public static int MAPImailCR(string crPath, string errorLogPath, bool isEnhancement)
        {
            string subject = isEnhancement ? "SpecsIntact Enhancement Request" : "SpecsIntact Problem Report";

            return SendMail(Defaults.siSOLVENOEmailAddress, subject, new[] { crPath, errorLogPath });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the mail client's send dialog with the existing files attached, addressed when an address is given.
        /// Returns the number of files attached, or 0 when the mail could not be sent.
        /// </summary>
        private static int SendMail(string address, string subject, IEnumerable<string> paths)
        {
            List<string> files = paths.Where(p => !string.IsNullOrEmpty(p) && File.Exists(p)).ToList();
            if (files.Count == 0)
            {
                return 0;
            }

            int fileSize = Marshal.SizeOf(typeof(MapiFileDesc));
            MapiMessage message = new MapiMessage { Subject = subject, Files = Marshal.AllocHGlobal(fileSize * files.Count) };
            try
            {
                for (; message.FileCount < files.Count; message.FileCount++)
                {
                    string path = files[message.FileCount];
                    MapiFileDesc file = new MapiFileDesc { Position = -1, PathName = path, FileName = Path.GetFileName(path) };
                    Marshal.StructureToPtr(file, message.Files + (message.FileCount * fileSize), false);
                }

                if (!string.IsNullOrEmpty(address))
                {
                    MapiRecipDesc recip = new MapiRecipDesc { RecipClass = MAPI_TO, Name = address, Address = "SMTP:" + address };
                    message.Recips = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiRecipDesc)));
                    Marshal.StructureToPtr(recip, message.Recips, false);
                    message.RecipCount = 1;
                }

                Window owner = Application.Current == null ? null : Application.Current.MainWindow;
                IntPtr hwnd = owner == null ? IntPtr.Zero : new WindowInteropHelper(owner).Handle;
                int result = MAPISendMail(IntPtr.Zero, hwnd, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);

                // Closing the mail client's dialog without sending is the user's choice, not a failure.
                return result == SUCCESS_SUCCESS || result == MAPI_USER_ABORT ? files.Count : 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                return 0;
            }
            finally
            {
                for (int i = 0; i < message.FileCount; i++)
                {
                    Marshal.DestroyStructure(message.Files + (i * fileSize), typeof(MapiFileDesc));
                }

                Marshal.FreeHGlobal(message.Files);
                if (message.RecipCount > 0)
                {
                    Marshal.DestroyStructure(message.Recips, typeof(MapiRecipDesc));
                }

                Marshal.FreeHGlobal(message.Recips);
            }
        }

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        #endregion

        #region Native Structures

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int Reserved;
            public string Subject;
            public string NoteText;
            public string MessageType;
            public string DateReceived;
            public string ConversationID;
            public int Flags;
            public IntPtr Originator;
            public int RecipCount;
            public IntPtr Recips;
            public int FileCount;
            public IntPtr Files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int Reserved;
            public int RecipClass;
            public string Name;
            public string Address;
            public int EIDSize;
            public IntPtr EntryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int Reserved;
            public int Flags;
            public int Position;
            public string PathName;
            public string FileName;
            public IntPtr FileType;
        }

        #endregion
    }
}
