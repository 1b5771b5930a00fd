/*
 * Reads and writes the files that describe a job folder under a working directory's Jobs folder: a
 * fixed-width binary header (wjob.hdr), a second binary record (wjob2.hdr), a driver text file
 * (wjob.drv) and a text outline (job.otl), all kept beside the section files in the job's pulldata
 * folder. GetAll lists job folders; on remote drives with the fast-load setting on, it fills
 * placeholder values instead of opening each job's files. GetByNameandPath builds a full Job from
 * the header, the second record and the driver file, and can also merge the pull table with the
 * outline section by section. CreateNewJob and SaveExistingJob write the same files back in a
 * fixed order. The section add and remove methods change the pull table first and then rewrite the
 * outline so both list the same sections. Most errors are logged through ErrorLog and turned into
 * defaults, empty results or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using Lorvavex.Solveno.SIExplorer.Common;
using Microsoft.VisualBasic;
namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Builds on ProjectRepository members such as AppRepo, GenerateProjectPullTable,
    /// AdjustProjectPullTable and the extended-property serialisation. It keeps no instance fields
    /// of its own, only the three path format constants below.
    /// </summary>
    public class JobRepository : ProjectRepository, IJobRepository
    {
        /// <summary>
        /// Section file inside a job's pulldata folder: {0} is the working directory, {1} the job
        /// name, {2} the section name.
        /// </summary>
        const string PullDataSectionFilename = @"{0}\Jobs\{1}\pulldata\{2}.sec";
        /// <summary>
        /// Section file in any folder: {0} is the folder and {1} the section name. For example,
        /// folder C:\W\Jobs\A\pulldata and name 01 42 00 give C:\W\Jobs\A\pulldata\01 42 00.sec.
        /// </summary>
        const string SectionPathName = @"{0}\{1}.sec";
        /// <summary>
        /// Same layout as PullDataSectionFilename but without the .sec extension, so {2} must
        /// already be a full file name.
        /// </summary>
        const string PullDataFilename = @"{0}\Jobs\{1}\pulldata\{2}";

        /// <summary>
        /// Returns an empty list when the working directory or its Jobs subfolder is missing. Only
        /// folders that contain pulldata\pull.tbl become jobs, or, on a remote drive, folders that
        /// contain pulldata\wjob.hdr.
        /// </summary>
        public System.Collections.Generic.List<Job> GetAll(string workingDirectory)
        {
            List<Job> jobs = new List<Job>();
            if (Directory.Exists(workingDirectory))
            {
                //1. Check FastNetworkLoad
                bool isRemoteDrive = NativeMethods.GetDriveTypeFromPath(workingDirectory) == SI_GLOBALS.DRIVE_REMOTE;
                // True only on a remote drive when there is no AppRepo or the FASTNETWORKLOAD
                // setting is 1, with 1 used when the setting is absent. When true, each job's
                // files are not opened and placeholder values are filled instead.
                bool readJobOutline = isRemoteDrive && (AppRepo == null || AppRepo.GetINISettingInt("FASTNETWORKLOAD", 1) == 1);
                // The trailing backslash matters because the folder name is later found by
                // removing this prefix from each enumerated path.
                string jobDirectory = workingDirectory + @"\Jobs\";

                //2. Get Jobs
                if (Directory.Exists(jobDirectory))
                {
                    // If enumerating the Jobs folder fails, the error is logged and the jobs
                    // collected so far are returned.
                    try
                    {
                        var jobdirectories = Directory.EnumerateDirectories(jobDirectory);
                        foreach (var dir in jobdirectories)
                        {
                            // Each folder has its own try block, so one unreadable job is logged
                            // and skipped without stopping the listing.
                            try
                            {
                                Job job = new Job();

                                // For example, C:\W\Jobs\ABC becomes the name ABC.
                                job.Name = dir.Replace(jobDirectory, string.Empty);
                                job.Path = dir;
                                // A pull table marks a folder as a job. On remote drives a header
                                // file alone is also enough.
                                if (System.IO.File.Exists(job.Path + @"\pulldata\pull.tbl") || (isRemoteDrive && System.IO.File.Exists(job.Path + @"\pulldata\wjob.hdr")))
                                {
                                    if (readJobOutline)
                                    {
                                        // Placeholder values keep the list fast on network drives.
                                        // IsLoaded stays false so callers can tell the job still
                                        // needs a full read through GetByNameandPath.
                                        job.Title = "(Select Job to See Job Information)";
                                        job.Contract = "(not loaded)";
                                        job.Source = "(not loaded)";
                                        job.MainSpecifier = string.Empty;
                                        job.CreateDate = DateTime.Now;
                                        job.Location = "(not loaded)";
                                        job.AmendmentLevel = "(not loaded)";
                                        job.ReviewStatusIndex = 0;
                                        job.SubType = true;
                                        job.ViewPrefs = 0x70000002;
                                        job.Comments = string.Empty;
                                        job.NextDueDate = DateTime.Now;
                                        job.CoverPagePath = string.Empty;
                                        job.HasCoverPage = 0;
                                        job.IsLoaded = false;
                                    }
                                    else
                                    {

                                        // Full read: the folder's creation date, then title,
                                        // contract, source and main specifier from wjob.hdr, then
                                        // the wjob2.hdr fields.
                                        job.CreateDate = job.Path.GetCreationDate();
                                        FillJobHeaderInfo(ref job);
                                        JOB_OTH_RECORD jobOthRecord = new JOB_OTH_RECORD();

                                        // Returns default values when wjob2.hdr is missing or
                                        // empty, so the fields below are always assigned.
                                        jobOthRecord = GetJobOtherInformation(job.Path);

                                        job.Location = jobOthRecord.Location;
                                        job.AmendmentLevel = jobOthRecord.AmendLevel;
                                        job.ReviewStatusIndex = 0;
                                        try
                                        {
                                            // Status is a single character. A null Status converts
                                            // to 0, while a non-numeric character throws; that is
                                            // logged and the index stays 0.
                                            job.ReviewStatusIndex = Convert.ToInt16(jobOthRecord.Status);
                                        }
                                        catch (Exception ex) { ErrorLog.LogException(ex); }

                                        job.SubType = jobOthRecord.SubType == 1 ? true : false;
                                        job.Location = jobOthRecord.Location;
                                        job.ViewPrefs = (uint)jobOthRecord.ViewPrefs;
                                        job.Comments = jobOthRecord.Cmnts;
                                        // Specifiers are stored in two fields, the first 17 in
                                        // specifier and the rest in specifiers1749, each ending in
                                        // '|'. For example, "A|B|" plus "C|" gives "A|B|C|", which
                                        // splits into A, B, C and a trailing empty entry.
                                        string specifier = jobOthRecord.specifier + jobOthRecord.specifiers1749;
                                        job.DivisionSpecifiers = specifier.Split('|');
                                        job.NextDueDate = jobOthRecord.NextDate.DateFromString();
                                        job.CoverPagePath = jobOthRecord.CvrPgPath;
                                        // The cover-page flag is derived from whether the stored
                                        // path is non-empty, not from the stored Coverpage
                                        // character.
                                        job.HasCoverPage = string.IsNullOrEmpty(jobOthRecord.CvrPgPath) ? 0 : 1;
                                    }

                                    // Placeholder jobs and fully read jobs are both added.
                                    jobs.Add(job);
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorLog.LogException(ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogException(ex);
                    }
                }
            }
            return jobs;
        }

        /// <summary>
        /// Builds a fully loaded Job from the job folder at path. Pass bReadSections false to skip
        /// reading the pull table and outline.
        /// </summary>
        public Job GetByNameandPath(string name, string path, bool bReadSections = true)
        {
            Job job = new Job();
            job.Path = path;
            job.Name = name;
            job.CreateDate = path.GetCreationDate();
            JOB_HDR_RECORD jobHdrRecord = new JOB_HDR_RECORD();

            // Fills Title, Contract, Source and MainSpecifier on the job, and returns the raw
            // record so its revision lines can be copied below.
            jobHdrRecord = FillJobHeaderInfo( ref job );

            // Five slots, matching the five revision lines in wjob.hdr. When the header could not
            // be read, hdrRevline is null and every slot stays null.
            job.JobCycleArray = new JobCycle[5];
            int i = 0;
            if (jobHdrRecord.hdrRevline != null)
            {
                foreach (HDR_REV_LINE hdr in jobHdrRecord.hdrRevline)
                {
                    job.JobCycleArray[i] = new JobCycle();
                    job.JobCycleArray[i].Operator = hdr.soperator;
                    job.JobCycleArray[i].Percentage = hdr.pct;
                    job.JobCycleArray[i].Hours = hdr.hours;
                    job.JobCycleArray[i].DateDelivered = hdr.dateDelvd.DateFromString();
                    job.JobCycleArray[i].DateDue = hdr.dateDue.DateFromString();
                    job.JobCycleArray[i].DateReceived = hdr.dateRecvd.DateFromString();
                    i++;
                }
            }
            JOB_OTH_RECORD jobOthRecord = new JOB_OTH_RECORD();

            jobOthRecord = GetJobOtherInformation(path);
            job.SubType = jobOthRecord.SubType == 1 ? true : false;
            // Each string from wjob2.hdr passes through Denullify before use, unlike the same
            // fields in GetAll.
            job.Location = jobOthRecord.Location.Denullify();
            job.ViewPrefs = (uint)jobOthRecord.ViewPrefs;
            // True only when every bit of VP_CSI_CURRENT is set in ViewPrefs.
            job.CSIFormatCurrent = ((job.ViewPrefs & (uint)VIEWPREFS.VP_CSI_CURRENT) == (uint)VIEWPREFS.VP_CSI_CURRENT);
            job.Comments = jobOthRecord.Cmnts.Denullify();
            string specifier = jobOthRecord.specifier.Denullify() + jobOthRecord.specifiers1749.Denullify();
            job.DivisionSpecifiers = specifier.Denullify().Split('|');
            job.NextDueDate = jobOthRecord.NextDate.Denullify().DateFromString();
            job.AmendmentLevel = jobOthRecord.AmendLevel.Denullify();
            job.ReviewStatusIndex = 0;
            // The empty check means only a non-empty Status reaches Convert.ToInt16; a non-numeric
            // character is still logged and leaves 0.
            if (!string.IsNullOrEmpty(jobOthRecord.Status))
            {
                try
                {
                    job.ReviewStatusIndex = Convert.ToInt16(jobOthRecord.Status);
                }
                catch (Exception ex) { ErrorLog.LogException(ex); }
            }
            job.CoverPagePath = jobOthRecord.CvrPgPath.Denullify();
            job.HasCoverPage = string.IsNullOrEmpty(jobOthRecord.CvrPgPath) ? 0 : 1;
            // Null or empty when wjob.drv is missing, unreadable or empty. In that case defaults
            // are set and the file is written so the next load finds it.
            string jobDrvInfo = GetJobDrvInfo(path);
            if (string.IsNullOrEmpty(jobDrvInfo))
            {
                job.PrimaryMaster = "UNKNOWN";
                job.SubmittalRegisterFormat = (int)SubmittalRegister.UFGS;
                // The synthetic line is then parsed below like a read one: pos is 7, PrimaryMaster
                // becomes UNKNOWN and the format is parsed from "4".
                jobDrvInfo = "UNKNOWN" + '\0' + "4";
                CreatewJobDrvFile(job);
            }

            // Index of the first NUL character, or -1 when there is none.
            int pos = jobDrvInfo.IndexOf((char)0);
            // There are two layouts. The padded one is six spaces, a 9-character NUL-padded master
            // name and a format digit at index 15. For example, master "MASTER" gives pos 12 and
            // Substring(6, 6) = "MASTER". The plain one is the name, a NUL and the digit.
            if (jobDrvInfo.StartsWith(new string(' ', 6)))
            {
                if (pos > 0)
                {
                    job.PrimaryMaster = jobDrvInfo.Substring(6, pos - 6);
                    job.SubmittalRegisterFormat = jobDrvInfo.Substring(15, 1).ParseInt(1);
                }
                else
                {
                    // No NUL at all: the master is taken as the nine characters after the spaces,
                    // and the format digit as the line's last character.
                    job.PrimaryMaster = jobDrvInfo.Substring(6, 9);
                    job.SubmittalRegisterFormat = jobDrvInfo.Substring(jobDrvInfo.Length - 1, 1).ParseInt(1);
                }
            }
            else
            {
                // Plain layout: for "UNKNOWN\04", pos is 7, the master is "UNKNOWN" and the digit
                // is read at index 8.
                job.PrimaryMaster = jobDrvInfo.Substring(0, pos);
                job.SubmittalRegisterFormat = jobDrvInfo.Substring(pos + 1, 1).ParseInt(1);
            }
            // strip spaces
            job.PrimaryMaster = job.PrimaryMaster.Trim();
            // Each pull table entry is enriched from the matching job.otl line; the pull table
            // stays the source of which sections the job has.
            if (bReadSections)
            {
                bool isCSI = false;
                SectionRepository SectionRepository = new SectionRepository();
                List<Section> pullTable = SectionRepository.GetPullTbl(job.SectionsPath, ref isCSI);
                // When job.otl is missing, this returns a single empty record whose section name
                // matches no pull table entry.
                List<JOB_OTL_RECORD> outlines = ReadJobOutline(job.SectionsPath);
                job.Sections = new List<Section>();
                foreach (Section pullTableItem in pullTable)
                {
                    string sectionpath = string.Format(SectionPathName, job.SectionsPath, pullTableItem.Name);
                    // Matching is by exact section name. The outline supplies status and source,
                    // and supplies the title only when the pull table has none.
                    int index = outlines.FindIndex(o => o.Section == pullTableItem.Name);
                    if (index >= 0)
                    {
                        pullTableItem.Status = outlines[index].Status;
                        pullTableItem.Source = outlines[index].Source;
                        if (string.IsNullOrEmpty(pullTableItem.Title))
                        {
                            pullTableItem.Title = outlines[index].Title;
                        }
                    }
                    else
                    {
                        // Sections missing from the outline get plain-text status and source
                        // "Unknown", and their title is read from the section file itself.
                        pullTableItem.Status = JobOtlRecordType.SECT_TXT;
                        pullTableItem.Source = "Unknown";
                        if (string.IsNullOrEmpty(pullTableItem.Title))
                        {
                            pullTableItem.Title = SectionRepository.GetSectionTitle(sectionpath);
                        }
                    }
                }
                // The pull table entries were changed in place, so this list replaces the empty
                // list assigned above.
                job.Sections = pullTable;
            }

            // Editor switches and extended properties are loaded last, after the path, name and
            // sections are set on the job.
            job.EditorSectionSwitches = GetSwitches(job, true);

            DeserializeExtendedProperties(job);

            job.IsLoaded = true;
            return job;
        }

        /// <summary>
        /// Trimming whitespace and trailing backslashes lets GetFileName return the folder name.
        /// For example, " C:\W\Jobs\abc\ " gives path C:\W\Jobs\abc and name ABC.
        /// </summary>
        public Job GetByPath(string sPath, bool bReadSections = true)
        {
            sPath = sPath.Trim().TrimEnd(new char[] { '\\' });
            string name = Path.GetFileName(sPath).ToUpper();
            return GetByNameandPath(name, sPath,bReadSections);
        }

        /// <summary>
        /// The order matters. Folders come first, then the three job files go into SectionsPath,
        /// then sections are copied from SelectedMaster. The pull table is built from the copied
        /// files, and the outline from job.Sections, listing only sections whose master file
        /// exists.
        /// </summary>
        public void CreateNewJob(Job job)
        {
            job.ProjectDirectory.CreateDirectory();
            job.ProcessedFilesPath.CreateDirectory();
            job.SectionsPath.CreateDirectory();
            CreateWjobHdrFile(job);
            CreatewJobDrvFile(job);
            CreateWJob2Hdr(job);
            CopySections(job);
            GenerateProjectPullTable(job.SectionsPath, true);
            CreateJobOtlFile(job);
            SerializeExtendedProperties(job);
        }

        /// <summary>
        /// Rewrites the three job files and the extended properties only. Sections, pull table and
        /// outline are not touched.
        /// </summary>
        public void SaveExistingJob(Job job)
        {
            CreateWjobHdrFile(job);
            CreatewJobDrvFile(job);
            CreateWJob2Hdr(job);
            SerializeExtendedProperties(job);
        }

        /// <summary>
        /// True only when WorkDir\Jobs\jobName exists as a folder. Exceptions, such as invalid path
        /// characters, are logged and give false.
        /// </summary>
        public bool JobExists(string workDirPath, string jobName)
        {
            bool jobExists = false;
            try
            {
                if (Directory.Exists(Path.Combine(workDirPath, @"Jobs", jobName)))
                {
                    jobExists = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return jobExists;
        }

        /// <summary>
        /// Only wjob2.hdr is rewritten; it holds ReviewStatusIndex along with the job's other
        /// secondary fields.
        /// </summary>
        public void UpdateJobStatus(Job job)
        {
            CreateWJob2Hdr(job);
        }

        /// <summary>
        /// jobRootPath is the job folder, and pulldata is appended here. The record starts from
        /// defaults, so a missing or empty file returns defaults. A read that fails partway keeps
        /// the fields read before the exception.
        /// </summary>
        public JOB_OTH_RECORD GetJobOtherInformation(string jobRootPath)
        {
            JOB_OTH_RECORD jobOthRecord = new JOB_OTH_RECORD();
            this.GetDefaultJobOtherValues(ref jobOthRecord);

            if (!string.IsNullOrEmpty(jobRootPath) && Directory.Exists(jobRootPath))
            {
                FileStream fs = null;
                string wjob2filePath = jobRootPath + @"\pulldata\wjob2.hdr";
                try
                {
                    if (System.IO.File.Exists(wjob2filePath) && new FileInfo(wjob2filePath).Length > 0)
                    {
                        // FileShare.None makes the open fail while another handle has the file
                        // open. That failure is logged and the defaults are returned.
                        fs = new FileStream(jobRootPath + @"\pulldata\wjob2.hdr", FileMode.OpenOrCreate, FileAccess.Read, FileShare.None);
                        using (BinaryReader br = new BinaryReader(fs))
                        {
                            // The reader now owns the stream. Clearing fs leaves the finally block
                            // to dispose the stream only when the reader was never created.
                            fs = null;

                            // Byte layout: Int16 subtype, 50 location, 1 cover flag, 256 cover
                            // path, 1 editor, Int32 view prefs, 1 status, 30 amendment, 10 next
                            // date, 510 specifiers. Then comes a 2-byte length with the comment
                            // text, then 990 more specifiers. The fixed widths match the padding
                            // in CreateWJob2Hdr.
                            jobOthRecord.SubType = br.ReadInt16();
                            jobOthRecord.Location = System.Text.Encoding.ASCII.GetString(br.ReadBytes(50)).Replace("\0", string.Empty);
                            jobOthRecord.Coverpage = System.Text.Encoding.ASCII.GetString(br.ReadBytes(1)).Replace("\0", string.Empty);
                            jobOthRecord.CvrPgPath = System.Text.Encoding.ASCII.GetString(br.ReadBytes(256)).Replace("\0", string.Empty).Trim();
                            jobOthRecord.Editor = System.Text.Encoding.ASCII.GetString(br.ReadBytes(1)).Replace("\0", string.Empty);
                            jobOthRecord.ViewPrefs = br.ReadInt32();

                            // Status keeps any NUL byte.
                            jobOthRecord.Status = System.Text.Encoding.ASCII.GetString(br.ReadBytes(1));
                            jobOthRecord.AmendLevel = System.Text.Encoding.ASCII.GetString(br.ReadBytes(30)).Replace("\0", string.Empty);
                            jobOthRecord.NextDate = System.Text.Encoding.ASCII.GetString(br.ReadBytes(10)).Replace("\0", string.Empty);
                            jobOthRecord.specifier = System.Text.Encoding.ASCII.GetString(br.ReadBytes(510)).Replace("\0", string.Empty);

                            byte[] bytesLength = br.ReadBytes(2);
                            // Little-endian length prefix. For example, bytes 0x2C and 0x01 give
                            // 1*256 + 44 = 300 bytes of comments.
                            int commentsBytesToRead = (Convert.ToInt32(bytesLength[1].ToString()) * 256) + Convert.ToInt32(bytesLength[0].ToString());
                            jobOthRecord.Cmnts = System.Text.Encoding.ASCII.GetString(br.ReadBytes(commentsBytesToRead));
                            // This field follows the variable-length comments, so its offset
                            // depends on the length read above.
                            jobOthRecord.specifiers1749 = System.Text.Encoding.ASCII.GetString(br.ReadBytes(990)).Replace("\0", string.Empty);
                        }
                    }
                }
                catch (Exception exc)
                {
                    ErrorLog.LogException(exc);
                    ErrorLog.LogException(string.Format("Error reading information from file: {0}", wjob2filePath));
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                }
            }

            return jobOthRecord;
        }

        /// <summary>
        /// Fills Name and Path from the optional arguments only when the job lacks them. The header
        /// is read only when both are set; otherwise an empty record, with null revision lines, is
        /// returned and the job's header fields are left as they were.
        /// </summary>
        public JOB_HDR_RECORD FillJobHeaderInfo(ref Job job, string jobName=null, string jobPath=null)
        {
            JOB_HDR_RECORD jobHdrRecord=new JOB_HDR_RECORD();
            if (string.IsNullOrEmpty(job.Name))
            {
                job.Name = jobName;
            }
            if (string.IsNullOrEmpty(job.Path))
            {
                job.Path = jobPath;
            }

            if (!string.IsNullOrEmpty(job.Name) && !string.IsNullOrEmpty(job.Path))
            {
                jobHdrRecord = GetJobHeader(job.Name,job.Path);
                job.Title = jobHdrRecord.Title;
                job.Contract = jobHdrRecord.Contract;
                job.Source = jobHdrRecord.disc;
                job.MainSpecifier = jobHdrRecord.pSpecifier;
            }

            return jobHdrRecord;
        }

        /// <summary>
        /// Brings job.otl in line with the pull table. For example, pull table {A, B} and outline
        /// {B, C} give {B, A} after adding and {B, A} again after C is dropped, and WriteOTLFile
        /// then writes them sorted by name. The empty record returned for a missing outline matches
        /// no section and is dropped too.
        /// </summary>
        public bool ProcessJobPullTableAndOutline(Project selectedJob)
        {
            SectionRepository sectionRepository = new SectionRepository();
            bool isCSI = false;
            List<Section> pulltableInfo = sectionRepository.GetPullTbl(selectedJob.SectionsPath, ref isCSI);
            List<JOB_OTL_RECORD> outlines = ReadJobOutline(selectedJob.SectionsPath);
            //check for missing outlines and remove non-existent outlines
            foreach (Section pullTableItem in pulltableInfo)
            {
                int matchIndex = outlines.FindIndex(o => o.Section == pullTableItem.Name);
                if (matchIndex < 0)
                {
                    JOB_OTL_RECORD missingOutline = new JOB_OTL_RECORD();
                    missingOutline.Section = pullTableItem.Name;
                    missingOutline.Source = "Unknown";
                    missingOutline.Status = JobOtlRecordType.SECT_TXT;
                    if (string.IsNullOrEmpty(pullTableItem.Title))
                    {
                        // The title comes from the section file only when the pull table entry has
                        // none.
                        string sectionpath = selectedJob.SectionsPath + @"\" + pullTableItem.Name + @".SEC";
                        missingOutline.Title = sectionRepository.GetSectionTitle(sectionpath);
                    }
                    else
                    {
                        missingOutline.Title = pullTableItem.Title;
                    }
                    outlines.Add(missingOutline);
                }
            }
            // Stale records are collected first and removed afterwards, because removing from a
            // list while a foreach walks it throws.
            List<JOB_OTL_RECORD> settled = new List<JOB_OTL_RECORD>(); ;
            foreach (JOB_OTL_RECORD item in outlines)
            {
                if (pulltableInfo.FindIndex(y => y.Name == item.Section) < 0)
                {
                    settled.Add(item);
                }
            }
            if (settled.Count > 0)
            {
                foreach (JOB_OTL_RECORD item in settled)
                {
                     outlines.Remove(item);
                }
            }
            return WriteJobOutline(outlines.ToSections(), selectedJob.SectionsPath);
        }

        /// <summary>
        /// path is a pulldata folder. Each line holds an unused first character, a status marker,
        /// the source up to a colon, then the section number and title. Division lines and empty
        /// lines are skipped. A null path or missing file yields one empty record.
        /// </summary>
        public List<JOB_OTL_RECORD> ReadJobOutline(string path)
        {
            List<JOB_OTL_RECORD> outlines = new List<JOB_OTL_RECORD>();
            if (path != null && System.IO.File.Exists(path + @"\job.otl"))
            {
                try
                {
                    string[] lines = System.IO.File.ReadAllLines(path + @"\job.otl");
                    int n = 0;
                    foreach (string s in lines)
                    {
                        if (!string.IsNullOrEmpty(s) && !s.Contains(": DIVISION"))
                        {
                            JOB_OTL_RECORD r = new JOB_OTL_RECORD();
                            // n is the index of the last character.
                            n = s.Length-1;
                            int p = -1;
                            try
                            {
                                switch (s.Substring(1, 1))
                                {
                                    case ">":
                                        r.Status = JobOtlRecordType.SECT_TXT;
                                        break;
                                    case " ":
                                        r.Status = JobOtlRecordType.DIVISION;
                                        break;
                                    case "*":
                                        r.Status = JobOtlRecordType.SECT_PUL;
                                        break;
                                    default:
                                        r.Status = JobOtlRecordType.INVALID;
                                        break;
                                }
                                // Written lines put the colon at index 10 (space, marker, 8-wide
                                // source), so searching from index 9 finds it. Lines with no colon
                                // from there on are skipped.
                                p = s.IndexOf(":", 9);
                                if (p > -1)
                                {
                                    r.Source = s.Substring(2, p - 2).Trim();
                                    // Two spaces follow the colon. For " >MASTER  :  01 42 00
                                    // Title", p is 10, the section column is the 14 characters
                                    // from index 13, and the title starts at 10+4+8 = 22. A line
                                    // too short for these substrings throws and only that line is
                                    // logged and skipped.
                                    r.Section = ExtractSectionNumber(s.Substring(p + 3, Math.Min(n, 14)));
                                    r.Title = s.Substring(p + 4 + r.Section.Length).Trim();
                                    outlines.Add(r);
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorLog.LogException(ex);
                                ErrorLog.LogException(string.Format("Error reading job outline: {0}", path + @"\job.otl"));
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    ErrorLog.LogException(exc);
                    ErrorLog.LogException(string.Format("Error reading job outline: {0}", path + @"\job.otl"));
                }
            }
            else
            {
                // Callers look records up by section name; this default record has no name set.
                outlines.Add(new JOB_OTL_RECORD());
            }
            return outlines;
        }

        /// <summary>
        /// Errors that WriteOTLFile catches and logs itself do not reach this catch, so they do not
        /// turn the result false.
        /// </summary>
        public bool WriteJobOutline(List<Section> sectionList, string path)
        {
            bool status = true;
            try
            {
                WriteOTLFile(sectionList, path);
            }
            catch
            {
                status = false;
            }
            return status;
        }

        #region AddRemoveSections
        /// <summary>
        /// Items marked Add, Overwrite and Add Template are passed to SectionRepository in that
        /// order. Every item not marked Delete, including items with other actions, is written to
        /// the outline. Returns the submittals list from SectionRepository.
        /// </summary>
        public List<TreeItem> AddSections(List<TreeItem> sections, string path, string basetype)
        {
            List<TreeItem> additionalSections = new List<TreeItem>();
            List<TreeItem> addSections = sections.Where(x => x.Action == "Add Template").ToList();
            additionalSections.AddRange(sections.Where(x => x.Action == "Add").ToList());
            additionalSections.AddRange(sections.Where(x => x.Action == "Overwrite").ToList());
            additionalSections.AddRange(addSections);
            List<TreeItem> includedSections = sections.Where(x => x.Action != "Delete").ToList();

            SectionRepository sectionRepository = new SectionRepository();
            List<TreeItem> submittals = sectionRepository.AddSections(additionalSections, path, basetype);
            // The pull table and outline live in pulldata, so it is appended unless "pulldata"
            // already appears anywhere in the path, in any case.
            if (!path.ToLower().Contains("pulldata")) path = path + @"\pulldata";
            AdjustProjectPullTable(path, additionalSections);
            WriteOTLFile(includedSections.ToSections(), path);
            return submittals;
        }

        /// <summary>
        /// Copies Add and Overwrite sections from one project to another. The pull table and
        /// outline are updated only when at least one section was added. Returns that count, or 0
        /// after a logged exception.
        /// </summary>
        public int AddSections(List<Section> sections, string sFromProjType, string sFromProjName, string sFromSecPath, string sToProjType, string sToProjName, string sToSecPath)
        {
            int nCountSectionsAdded = 0;
            try
            {
                List<Section> additionalSections = sections.Where(x => x.Action == "Add").ToList();
                additionalSections.AddRange(sections.Where(x => x.Action == "Overwrite").ToList());
                SectionRepository sr = new SectionRepository();
                nCountSectionsAdded = sr.AddSectionsOrSIDocs(additionalSections, sFromProjType, sFromProjName, sFromSecPath, sToProjType, sToProjName, sToSecPath);
                if (nCountSectionsAdded > 0)
                {
                    AdjustProjectPullTable(sToSecPath, additionalSections);
                    AddSectionsToExistingOutline(ref sr, additionalSections, sToProjName, sToSecPath);
                }
            }
            catch (Exception exc)
            {
               ErrorLog.LogException(exc);
            }
            return nCountSectionsAdded;
        }

        /// <summary>
        /// The pull table is rebuilt from the folder first. Restored sections missing from job.otl
        /// are then appended to it.
        /// </summary>
        public void AddSectionstoJobOutline(List<Section> sections, string path)
        {
            try
            {
                GenerateProjectPullTable(path);
                AddSectionsFromRestoreToExistingOutline(sections, path);
            }
            catch (Exception exc)
            {
                ErrorLog.LogException(exc);
            }
        }

        /// <summary>
        /// The outline is written from job.Sections, so the removed sections leave job.otl only
        /// when job.Sections no longer holds them.
        /// </summary>
        public void RemoveSections(Job job, List<Section> selectedSections)
        {
            AdjustProjectPullTable(job.SectionsPath, selectedSections);
            WriteOTLFile(job.Sections, job.SectionsPath);
        }

        /// <summary>
        /// A folder that is already gone counts as success. Otherwise the result of
        /// NativeMethods.DeleteFileOperation is returned, or false after a logged exception.
        /// </summary>
        public bool DeleteJob(Job job)
        {
            bool status = false;
            if (Directory.Exists(job.Path))
            {
                try
                {
                    status = NativeMethods.DeleteFileOperation(job.Path, true);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    status = false;
                }
            }
            else status = true;
            return status;
        }
        
        /// <summary>
        /// Copies the template file into SectionsPath as &lt;Name&gt;.tpl, overwriting any existing
        /// one. Returns false and logs the message when the copy fails.
        /// </summary>
        public bool AddTemplateToJob(Template template, Project project )
        {
            bool status = true;
            string source = template.Path;
            string destination = project.SectionsPath + @"\" + template.Name + @".tpl";
            try
            {
                System.IO.File.Copy(source, destination, true);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex.Message);
                status = false;
            }
            return status;
        }
        #endregion Add/Remove Sections

        #region PrivateMethod
        /// <summary>
        /// Merges the entries of suppAddr.ref, found in the "Supp Ref Path" setting folder, into
        /// the given section file. Returns the count from SIPrntProcWrapper, or 0 when there is no
        /// AppRepo, the setting is empty, the file is missing or an error is logged.
        /// </summary>
        private int AddLocalAddressesToAddressSection(string AddSecPath)
        {
            int nCountAddr = 0;
            try
            {
                if (ProjectRepository.AppRepo != null)
                {
                    string szSupAddrPath = ProjectRepository.AppRepo.GetSingleSetting( "Supp Ref Path" ).ToString();
                    if (!string.IsNullOrEmpty(szSupAddrPath))
                    {
                        string supAddrFile = System.IO.Path.Combine(szSupAddrPath, "suppAddr.ref");
                        if (System.IO.File.Exists(supAddrFile))
                        {
                            SIPrntProcWrapper sIPrntProc = new SIPrntProcWrapper();
                            nCountAddr = sIPrntProc.MergeLocalAddressesIntoAddrSect(AddSecPath, supAddrFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return nCountAddr;
        }

        /// <summary>
        /// NUL-pads every field to the widths GetJobHeader reads: 66, 17, 22, five lines of 4, 9,
        /// 9, 9, 5 and 21, then 51. Title, Contract, Source and five JobCycleArray entries must be
        /// present, because padding happens before the try.
        /// </summary>
        private void CreateWjobHdrFile(Job job)
        {
            JOB_HDR_RECORD jobHdrRecord = new JOB_HDR_RECORD();
            jobHdrRecord.Title = job.Title.PadRight(66,'\0');
            jobHdrRecord.Contract = job.Contract.PadRight(17, '\0');
            jobHdrRecord.disc = job.Source.PadRight(22,'\0');
            HDR_REV_LINE[] revLines = new HDR_REV_LINE[5];
            for (int i = 0; i < 5; i++)
            {
                revLines[i].pct = job.JobCycleArray[i].Percentage.PadRight(4,'\0');
                revLines[i].dateRecvd = job.JobCycleArray[i].DateReceived.StringDate('\0', 9);
                revLines[i].dateDue = job.JobCycleArray[i].DateDue.StringDate('\0', 9);
                revLines[i].dateDelvd = job.JobCycleArray[i].DateDelivered.StringDate('\0', 9);
                revLines[i].hours = job.JobCycleArray[i].Hours.PadRight(5,'\0');
                revLines[i].soperator = job.JobCycleArray[i].Operator.PadRight(21,'\0');
            }
            jobHdrRecord.hdrRevline = revLines;
            jobHdrRecord.pSpecifier = (job.MainSpecifier != null) ? job.MainSpecifier.PadRight(51, '\0') : new string('\0', 51);
            try
            {
                string filePath = job.SectionsPath + @"\wjob.hdr";
                SgmlLibWrapper sgmlLib = new SgmlLibWrapper();
                sgmlLib.WriteJobHeader(filePath, jobHdrRecord);
            }
            catch (Exception exc)
            {
                ErrorLog.LogException(exc);
            }
        }

        /// <summary>
        /// Values used when wjob2.hdr is absent. The last specifier assignment wins: Take(17) on an
        /// empty string yields nothing, so specifier is just "|", which splits into two empty
        /// entries.
        /// </summary>
        private void GetDefaultJobOtherValues(ref JOB_OTH_RECORD jobOthRecord)
        {
            jobOthRecord.SubType = 1;
            jobOthRecord.Location = string.Empty;
            jobOthRecord.Coverpage = string.Empty;
            jobOthRecord.CvrPgPath = new string('\0', 256);
            jobOthRecord.Editor = "0";
            jobOthRecord.ViewPrefs = 0x70000002;
            jobOthRecord.AmendLevel = new string('\0', 30);
            jobOthRecord.NextDate = new string('\0', 10);
            jobOthRecord.specifier = string.Empty;
            jobOthRecord.specifier = new string('\0', 510);
            jobOthRecord.specifier = string.Join("|", string.Empty.Take(17)) + "|";
            jobOthRecord.Cmnts = string.Empty;
            jobOthRecord.specifiers1749 = new string('\0', 990);
        }

        /// <summary>
        /// Writes a single division 01 line plus one line per job section whose file exists in the
        /// selected master folder. The source is the master name padded to 8, so the colon lands
        /// where ReadJobOutline looks for it.
        /// </summary>
        private void CreateJobOtlFile(Job job)
        {
            //Creating job outline
            string paddedSource = string.Format("{0, -8}", job.SelectedMaster.Name);
            List<string> outlinelist = new List<string>();
            outlinelist.Add(" <" + paddedSource + ": DIVISION 01 GENERAL REQUIREMENTS");
            string path = job.SelectedMaster.Path;
            foreach (Section section in job.Sections)
            {
                if (System.IO.File.Exists(string.Format(SectionPathName, path, section.Name)))
                {
                    outlinelist.Add(" >" + paddedSource + ":  " + string.Format("{0, -15}", section.Name) + string.Format("{0, -25}", section.Title));
                }
            }
            Extensions.CreateFile(job.SectionsPath + @"\JOB.OTL", outlinelist.ToArray());
        }

        /// <summary>
        /// Writes two lines: the padded layout, then the plain "name NUL digit" layout.
        /// GetJobDrvInfo returns the second line when the file has exactly two lines. For master
        /// MASTER and format 2, the second line is "MASTER\02".
        /// </summary>
        private void CreatewJobDrvFile(Job job)
        {
            string drvString = job.PrimaryMaster;
            // Pads the name with NULs to nine characters or cuts it to nine, so the format digit
            // always lands at index 15 of the first line.
            if (drvString.Length < 9) { drvString += new string('\0', 9 - drvString.Length); }
            else { drvString = drvString.Substring(0, 9); }
            drvString = new string(' ', 6) + drvString + job.SubmittalRegisterFormat.ToString() + '\0' + '\0';
            drvString = drvString + Environment.NewLine + job.PrimaryMaster + '\0' + job.SubmittalRegisterFormat.ToString();
            string szDRVPullTableFile = string.Empty;
            if (!string.IsNullOrWhiteSpace(drvString))
            {
                // Removes one trailing backslash from job.Path; the job object itself is changed.
                if (job.Path.Trim().EndsWith("\\"))
                {
                    job.Path = job.Path.Remove(job.Path.Length - 1);
                }
                szDRVPullTableFile = job.SectionsPath + @"\wjob.drv";
                try
                {
                    Extensions.CreateFile(szDRVPullTableFile, drvString);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    szDRVPullTableFile = string.Empty;
                }
            }
        }

        /// <summary>
        /// Fields are padded to the fixed widths GetJobOtherInformation reads, then written in one
        /// FilePut through Visual Basic file number 2. Exceptions reach the caller, but the finally
        /// block always closes file 2.
        /// </summary>
        private void CreateWJob2Hdr(Job job)
        {
            JOB_OTH_RECORD jobOthRecord = new JOB_OTH_RECORD();
            jobOthRecord.SubType = job.SubType ? (Int16)1 : (Int16)0;
            jobOthRecord.Location = job.Location.PadRight(50, '\0');
            jobOthRecord.Coverpage = job.HasCoverPage.ToString();
            // The cover path is padded with spaces rather than NULs; the reader trims it.
            jobOthRecord.CvrPgPath = job.CoverPagePath == null ? new string('\0', 256) : job.CoverPagePath.PadRight(256);
            jobOthRecord.Editor = "0";
            jobOthRecord.ViewPrefs = (int)job.ViewPrefs;
            jobOthRecord.Status = job.ReviewStatusIndex.ToString();
            jobOthRecord.AmendLevel = job.AmendmentLevel.PadRight(30, '\0');
            jobOthRecord.NextDate = job.NextDueDate.StringDate('\0', 10);
            // The first 17 specifiers go here and the rest into specifiers1749, each list ending
            // in '|'. With 20 entries the split is 17 and 3. With 17 or fewer, specifiers1749 is
            // just "|".
            jobOthRecord.specifier = string.Join("|", job.DivisionSpecifiers.Take(17)) + "|";
            jobOthRecord.specifier = jobOthRecord.specifier.PadRight(510, '\0');
            jobOthRecord.Cmnts = job.Comments;
            jobOthRecord.specifiers1749 = string.Join("|", job.DivisionSpecifiers.Skip(17)) + "|";
            jobOthRecord.specifiers1749 = jobOthRecord.specifiers1749.PadRight(990, '\0');
           
            try
            {
                string jobOthFile = job.SectionsPath + @"\Wjob2.hdr";
                FileSystem.FileOpen(2, jobOthFile, OpenMode.Binary, OpenAccess.Write, OpenShare.Default, -1);
                FileSystem.FilePut(2, jobOthRecord);
            }
            finally
            {
                FileSystem.FileClose(2);
            }
        }

        /// <summary>
        /// Accepts either the job folder or its pulldata folder. Returns the second line when the
        /// file has exactly two lines, otherwise the first. An empty file gives null from ReadLine,
        /// and a missing or unreadable file gives null after logging.
        /// </summary>
        private string GetJobDrvInfo(string jobRootPath)
        {
            string drvPullTableEntry = string.Empty;
            string drvPullTableFile = string.Empty;
            if (jobRootPath.ToLower().Contains("pulldata"))
            {
                drvPullTableFile = jobRootPath + @"\wjob.drv";
            }
            else
            {
                drvPullTableFile = jobRootPath + @"\pulldata\wjob.drv";
            }
            try
            {
                using (StreamReader pullTableReader = new StreamReader(drvPullTableFile))
                {
                    if(File.ReadLines(drvPullTableFile).Count() == 2)
                    {
                        drvPullTableEntry = File.ReadLines(drvPullTableFile).Skip(1).Take(1).First();
                    }
                    else
                    {
                        drvPullTableEntry = pullTableReader.ReadLine();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                drvPullTableEntry = null;
            }

            return drvPullTableEntry;
        }

        /// <summary>
        /// Reads the fixed widths that CreateWjobHdrFile writes and strips NULs. ReadBytes returns
        /// fewer bytes at end of file, so a short file gives empty strings instead of an error. On
        /// failure, the record holds only an error title and null revision lines.
        /// </summary>
        private JOB_HDR_RECORD GetJobHeader(string name, string path)
        {
            JOB_HDR_RECORD jobHdr = new JOB_HDR_RECORD();
            string hdrFilePath = FixPath(path, "wjob.hdr");
           
            FileStream fs = null;
            try
            {
                var size = Marshal.SizeOf(jobHdr);
                fs = new FileStream(hdrFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
                using (BinaryReader br = new BinaryReader(fs))
                {
                    fs = null;
                    jobHdr.Title = Encoding.ASCII.GetString(br.ReadBytes(66)).Replace("\0", string.Empty);
                    jobHdr.Contract = Encoding.ASCII.GetString(br.ReadBytes(17)).Replace("\0", string.Empty);
                    jobHdr.disc = Encoding.ASCII.GetString(br.ReadBytes(22)).Replace("\0", string.Empty);
                    jobHdr.hdrRevline = new HDR_REV_LINE[5];
                    for (int r = 0; r < 5; r++)
                    {
                        jobHdr.hdrRevline[r].pct = Encoding.ASCII.GetString(br.ReadBytes(4)).Replace("\0", string.Empty);
                        jobHdr.hdrRevline[r].dateRecvd = Encoding.ASCII.GetString(br.ReadBytes(9)).Replace("\0", string.Empty);
                        jobHdr.hdrRevline[r].dateDue = Encoding.ASCII.GetString(br.ReadBytes(9)).Replace("\0", string.Empty);
                        jobHdr.hdrRevline[r].dateDelvd = Encoding.ASCII.GetString(br.ReadBytes(9)).Replace("\0", string.Empty);
                        jobHdr.hdrRevline[r].hours = Encoding.ASCII.GetString(br.ReadBytes(5)).Replace("\0", string.Empty);
                        jobHdr.hdrRevline[r].soperator = Encoding.ASCII.GetString(br.ReadBytes(21)).Replace("\0", string.Empty);
                    }
                    jobHdr.pSpecifier = Encoding.ASCII.GetString(br.ReadBytes(51)).Replace("\0", string.Empty);
                }

                // An empty file with no title gets a generated title asking the user to review the
                // job settings.
                if (new FileInfo(hdrFilePath).Length == 0 && string.IsNullOrEmpty(jobHdr.Title))
                {
                    jobHdr.Title = "SpecsIntact-Generated Title – Please Review All Project Settings.";
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                ErrorLog.LogException(ex);
                jobHdr = new JOB_HDR_RECORD();
                jobHdr.Title = "ERROR: You Do Not Have Windows Permissions to Read Job " + name;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                jobHdr = new JOB_HDR_RECORD();
                jobHdr.Title = "ERROR: Unable to Read Job " + name;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
            return jobHdr;
        }

        /// <summary>
        /// Copies each job section from the selected master folder, overwriting any copy already in
        /// the job. Sections with no master file are skipped. Section 01 42 00 also gets local
        /// addresses merged in. One exception stops the remaining copies and is logged.
        /// </summary>
        private void CopySections(Job job)
        {
            try
            {
                string path = job.SelectedMaster.Path;
                foreach (Section section in job.Sections)
                {
                    string masterPath = string.Format(SectionPathName, path, section.Name);
                    string jobPath = string.Format(SectionPathName, job.SectionsPath, section.Name);
                    
                    if (System.IO.File.Exists(masterPath))
                    {
                        System.IO.File.Copy(masterPath, jobPath, true);
                        if (section.Name == @"01 42 00")
                        {
                            AddLocalAddressesToAddressSection(jobPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
        }

        /// <summary>
        /// Input is the 14-character section column. If its first space is at index 2 and the first
        /// 8 characters form a valid name, the longest valid prefix of length 8, 11 or 14 is
        /// returned. For example, "01 42 00      " gives "01 42 00". Otherwise the trimmed text is
        /// returned, or the text unchanged when it has no space after index 0.
        /// </summary>
        private string ExtractSectionNumber(string section)
        {
            string sectionNumber = section;
            int remainingLength = section.Length;
            int spacecount = section.IndexOf((char)32);
            string checkNumber = string.Empty;
            SectionRepository sr = new SectionRepository();
            // if the line is not space padded to 15, then we have an empty section 
            //  - we have encountered this in 2015 output files    
            if (spacecount > 0)
            {
                sectionNumber = section.Trim();
                if (spacecount == 2)
                {
                    checkNumber = section.Substring(0, 8);
                    if (sr.IsValidCurrentMFSectionName(checkNumber))
                    {
                        sectionNumber = checkNumber;
                        if (remainingLength > 8)
                        {
                            checkNumber = section.Substring(0, 11);
                            if (sr.IsValidCurrentMFSectionName(checkNumber))
                            {
                                sectionNumber = checkNumber;
                            }
                            if (remainingLength > 11)
                            {
                                checkNumber = section.Substring(0, 14);
                                if (sr.IsValidCurrentMFSectionName(checkNumber))
                                {
                                    sectionNumber = checkNumber;
                                }
                            }
                        }
                    }
                }
            }
            return sectionNumber;
        }

        /// <summary>
        /// For example, ("C:\W\Jobs\A", "wjob.hdr") gives C:\W\Jobs\A\pulldata\wjob.hdr, and a path
        /// already containing pulldata only gets "\wjob.hdr" appended. An empty filename adds no
        /// separator.
        /// </summary>
        private string FixPath(string path, string filename)
        {
            if (filename != string.Empty)
                filename = "\\" + filename;

            if (!path.ToLower().Contains("pulldata"))
                path = path + @"\pulldata" + filename;
            else
                path = path + filename;
            return path;
        }

        /// <summary>
        /// Adds records only for sections not already named in the outline, using each section's
        /// own source and title. Existing records are written back unchanged.
        /// </summary>
        private void AddSectionsFromRestoreToExistingOutline(List<Section> sectionsToAdd,string sectionPath)
        {
            List<JOB_OTL_RECORD> outlines = ReadJobOutline(sectionPath);
            foreach (Section sec in sectionsToAdd)
            {
                int matchIndex = outlines.FindIndex(o => o.Section == sec.Name);
                if (matchIndex < 0)
                {
                    JOB_OTL_RECORD missingOutline = new JOB_OTL_RECORD();
                    missingOutline.Section = sec.Name;
                    missingOutline.Source = sec.Source;
                    missingOutline.Title = sec.Title;
                    outlines.Add(missingOutline);
                }
            }
        
            WriteOTLFile(outlines.ToSections(), sectionPath);
        }

        /// <summary>
        /// Rebuilds the outline from the section files on disk. Each file first takes its source
        /// from the current outline; then entries for added sections are replaced by the added
        /// ones, and the list is sorted by name before writing.
        /// </summary>
        private void AddSectionsToExistingOutline(ref SectionRepository sr, List<Section> sectionsToAdd, string sJobName, string sSecPath)
        {
            List<JOB_OTL_RECORD> outlines = ReadJobOutline(sSecPath);
            List<Section> existingSections = sr.GetJobSectionsWithSources(sSecPath);

            foreach (JOB_OTL_RECORD jr in outlines)
            {
                int hitSource = existingSections.FindIndex(x => x.Name == jr.Section);
                if (hitSource > -1)
                {
                    existingSections[hitSource].Source = jr.Source;
                }
            }

            foreach (Section s in sectionsToAdd)
            {
                int hitAdded = existingSections.FindIndex(x => x.Name == s.Name);
                if (hitAdded > -1)
                {
                    existingSections.RemoveAt(hitAdded);
                }
            }

            existingSections.AddRange(sectionsToAdd);
            existingSections = existingSections.OrderBy(x => x.Name).ToList();
            WriteOTLFile(existingSections, sSecPath);
        }

        /// <summary>
        /// Sorts by name and writes a division line whenever the first two characters of a section
        /// name change, then one line per section with the name padded to 14. For example, 01 10
        /// 00, 01 20 00 and 02 41 00 give: division 01, two sections, division 02, one section.
        /// Each division line shows the source of its first section.
        /// </summary>
        private void WriteOTLFile(List<Section> sections, string path)
        {
            string jobOutlineFixedPath = FixPath(path, "job.otl");
            try
            {
                List<Section> newSections = sections.OrderBy(o => o.Name).ToList();
                List<string> list = new List<string>();
                if (newSections.Count > 0)
                {
                    DivisionRepository divRepo = new DivisionRepository();
                    Section section = newSections.FirstOrDefault();
                    int divisionNumber = divRepo.GetDivisionNumber(section.Name);
                    string divisionName = divRepo.GetDivisionTitle(divisionNumber, true, true);
                    string source = section.Source;
                    string divisionLine = string.Format(" <{0,-8}: {1}", source, divisionName.Trim());
                    list.Add(divisionLine);
                    string sectionLine = string.Empty;
                    foreach (Section item in newSections)
                    {
                        // Empty sources are set to "Unknown" on the caller's Section objects. The
                        // first division line is formatted before this step, so it shows the first
                        // section's source as it was given.
                        if (string.IsNullOrEmpty(item.Source))
                            item.Source = "Unknown";

                        if (item.Name.Substring(0, 2) != section.Name.Substring(0, 2))
                        {
                            divisionNumber = divRepo.GetDivisionNumber(item.Name);
                            divisionName = divRepo.GetDivisionTitle(divisionNumber, true, true);
                            source = item.Source;
                            divisionLine = string.Format(" <{0,-8}: {1}", source, divisionName.Trim());
                            list.Add(divisionLine);
                        }
                        sectionLine = string.Format(" >{0,-8}:  {1, -14} {2}", item.Source, item.Name.Trim(), item.Title == null ? string.Empty : item.Title.Trim());
                        list.Add(sectionLine);
                        section = item;
                    }
                    // The previous job.otl is kept as job.otl.old, but only when there is at least
                    // one section to write.
                    string destFileName = jobOutlineFixedPath + ".old";
                    if (File.Exists(jobOutlineFixedPath))
                    {
                        File.Copy(jobOutlineFixedPath, destFileName, true);
                    }
                }
                // With no sections the list is empty, so job.otl is overwritten with an empty
                // file.
                StreamWriter writer = new StreamWriter(jobOutlineFixedPath);
                foreach (string line in list)
                {
                    writer.WriteLine(line);
                }
                writer.Close();
            }
            catch (Exception exc)
            {
                ErrorLog.LogException(exc);
            }
        }

        /// <summary>
        /// Formats the file's last write time as month/day/two-digit year with 24-hour time,
        /// without leading zeros on month and day.
        /// </summary>
        private string GetFileModifiedOn(string path)
        {
            FileInfo fi = new FileInfo(path);
            return fi.LastWriteTime.ToString("M/d/yy HH:mm");
        }
        #endregion
        
    }
}
