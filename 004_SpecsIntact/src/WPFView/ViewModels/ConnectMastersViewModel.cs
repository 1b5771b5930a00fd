/*
 * Backs a dialog that lists Masters from the repository, lets the user connect or disconnect them,
 * pick one default, and scan a chosen folder for more. LoadMasters fills the Masters collection
 * from active and inactive repository entries. A BackgroundWorker runs the folder search while a
 * DispatcherTimer shows the elapsed time, and the completion handler merges new finds into
 * Masters. Checkbox changes go through CheckBoxChecked, which enforces unique active names and
 * keeps the default connected. When the dialog's EvaluateInputData runs ValidateData, it requires
 * one active Master before SaveChanges writes every entry back.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// View model for connecting and disconnecting Masters
    /// </summary>
    public class ConnectMastersViewModel : DialogViewModelBase, INotifyPropertyChanged
    {
        private IMasterRepository masterRepository;
        private IHelpRepository helpRepository;
        private Master defaultMaster;
        private IDialogService dialogService;
        private Master selectedMaster;
        private RelayCommand showNewFolderCommand;
        private RelayCommand scanformastersCommand;
        private RelayCommand showHelpCommand;
        private RelayCommand cancelButtonCommand;
        private RelayCommand<Master> checkBoxCheckedCommand;
        private RelayCommand<string> sortOrderCommand;
        private BackgroundWorker backgroundworker;
        private string totalfound;
        private bool scanEnabled;
        private string timeElapsed;
        private DispatcherTimer timer;
        private Stopwatch stopWatch;
        private bool isChecked;
        private ObservableCollection<Master> masters;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectMastersViewModel()
            : this(new MasterRepository(), new HelpRepository(), ServiceLocator.Resolve<IDialogService>())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectMastersViewModel(IMasterRepository masterRepository, IHelpRepository helpRepository, IDialogService dialogService)
        {
            // The worker must be wired before LoadMasters runs, and LoadMasters needs the
            // repository assigned just above.
            this.masterRepository = masterRepository;
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;
            // ValidateData becomes the base class's input check, so saving happens only through
            // that validation path.
            EvaluateInputData = ValidateData;
            InitBackgroundworker();
            LoadMasters();
        }

        public Master DefaultMaster
        {
            get { return defaultMaster; }
            set
            {
                // Equality here is by reference, so a null incoming value while the field is
                // already null returns early and never reaches ResetDefaultMaster, which reads the
                // value's Name and Path.
                if (defaultMaster == value)
                {
                    return;
                }
                // The flags are reset on the current Masters before the field changes, so exactly
                // the entries matching the new default's Name and Path end up flagged.
                ResetDefaultMaster(value);
                defaultMaster = value;
                OnPropertyChanged("DefaultMaster");
            }
        }

        public Master SelectedMaster
        {
            get { return selectedMaster; }
            set
            {
                if (selectedMaster == value)
                {
                    return;
                }
                selectedMaster = value;
                OnPropertyChanged("SelectedMaster");
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public string TotalFound
        {
            get { return totalfound; }
            private set
            {
                if (totalfound != value)
                {
                    totalfound = value;
                    OnPropertyChanged("TotalFound");
                }
            }
        }

        public ObservableCollection<Master> Masters
        {
            get { return masters; }
            set
            {
                if (masters != value)
                {
                    // The incoming collection is copied, so the view holds a new instance, and
                    // ActiveMasters is raised too because it is derived from this collection.
                    masters = new ObservableCollection<Master>(value);
                    OnPropertyChanged("Masters");
                    OnPropertyChanged("ActiveMasters");
                }
            }
        }

        public ObservableCollection<Master> ActiveMasters
        {
            get
            {
                // Returns null rather than an empty collection when there are no Masters, and
                // builds a fresh filtered copy on every read, so edits to the returned collection
                // do not reach Masters.
                if (masters.Count > 0)
                {
                    return new ObservableCollection<Master>(masters.Where(x => x.IsActive));
                }
                return null;
            }
        }

        public string TimeElapsed
        {
            get { return timeElapsed; }
            private set
            {
                if (timeElapsed != value)
                {
                    timeElapsed = value;
                    OnPropertyChanged("TimeElapsed");
                }
            }
        }

        public bool ScanEnabled
        {
            get { return scanEnabled; }
            // No equality check here, so every set raises ScanEnabled; the scan command's
            // CanExecute reads this value.
            set
            {
                scanEnabled = value;
                OnPropertyChanged("ScanEnabled");
            }
        }

        public RelayCommand ShowNewFolderCommand
        {
            get
            {
                return showNewFolderCommand ?? (showNewFolderCommand = new RelayCommand(() => OpenFolderBrowser()));
            }
        }

        public RelayCommand ScanForMastersCommand
        {
            get
            {
                return scanformastersCommand ?? (scanformastersCommand = new RelayCommand(() => ScanForMasters(), () => ScanEnabled));
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() => ShowHelp()));
            }
        }

        public RelayCommand CancelButtonCommand
        {
            get
            {
                return cancelButtonCommand ?? (cancelButtonCommand = new RelayCommand(() => CancelButtonClick()));
            }
        }

        public RelayCommand<Master> CheckBoxCheckedCommand
        {
            get
            {
                return checkBoxCheckedCommand ?? (checkBoxCheckedCommand = new RelayCommand<Master>(CheckBoxChecked));
            }
        }

        public RelayCommand<string> SortOrderCommand
        {
            get
            {
                return sortOrderCommand ?? (sortOrderCommand = new RelayCommand<string>(p => SortOrder(p)));
            }
        }

        /// <summary>
        /// Cancellation is enabled so CancelButtonClick can call CancelAsync, and the two handlers
        /// split the search work from the UI update.
        /// </summary>
        private void InitBackgroundworker()
        {
            backgroundworker = new BackgroundWorker();
            backgroundworker.DoWork += Backgroundworker_DoWork;
            backgroundworker.RunWorkerCompleted += Backgroundworker_RunWorkerCompleted;
            backgroundworker.WorkerReportsProgress = true;
            backgroundworker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Loads the active and inactive Masters
        /// </summary>
        public void LoadMasters()
        {
            List<Master> activeMasters = masterRepository.GetAll();
            List<Master> inactiveMasters = masterRepository.GetInActive();
            // CombineMasters adds non-duplicate inactive entries into activeMasters itself and
            // trims every path, so the Masters built on the next line holds both active and
            // inactive entries, not only the active ones.
            List<Master> combinedMasters = CombineMasters(activeMasters, inactiveMasters);
            Masters = new ObservableCollection<Master>(activeMasters);
            // SingleOrDefault throws if more than one loaded Master is flagged as default, and
            // yields null when none is.
            DefaultMaster = Masters.SingleOrDefault(y => y.IsDefaultMaster);
            TotalFound = combinedMasters.Count().ToString();
            TimeElapsed = "0 Seconds";
            OnPropertyChanged("TotalFound");
            ScanEnabled = true;
        }

        private void OpenFolderBrowser()
        {
            try
            {
                // The chosen folder is wrapped in a WorkingDirectory, but only a repository read
                // follows, and the result is not stored.
                string folder = new SIExtendWrapper().BrowseForFolder(string.Empty, true, false);
                if (!string.IsNullOrEmpty(folder))
                {
                    WorkingDirectory directory = new WorkingDirectory();
                    directory.Path = folder;
                    directory.IsActive = true;
                    directory.IsNew = true;
                    directory.IsDeleted = false;
                    directory.IsDefaultDirectory = false;
                    masterRepository.GetAll();
                }
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Searching for Masters", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private List<Master> CombineMasters(List<Master> active, List<Master> inActive)
        {
            List<Master> combined = new List<Master>();
            // An inactive entry is skipped when an active one has the same Name and Path, compared
            // ignoring case; for example, "ABC" at "C:\Specs\ABC" matches "abc" at "c:\specs\abc".
            foreach (Master master in inActive)
            {
                if (!active.Any(cm => string.Equals(cm.Name, master.Name, StringComparison.CurrentCultureIgnoreCase)
                    && string.Equals(cm.Path, master.Path, StringComparison.CurrentCultureIgnoreCase)))
                {
                    active.Add(master);
                }
            }
            foreach (Master master in active)
            {
                // Each Path is cut at its last backslash, so "C:\Specs\ABC" becomes "C:\Specs"; a
                // path without a backslash makes LastIndexOf return -1, and Substring then throws.
                master.Path = master.Path.Substring(0, master.Path.LastIndexOf("\\"));
                combined.Add(master);
            }
            // The second sort is stable, so it makes IsActive the primary key: active entries come
            // first, and each group stays in Name order.
            return combined.OrderBy(item => item.Name).OrderByDescending(item => item.IsActive).ToList();
        }

        private void RemoveMaster(Master m)
        {
            if (SelectedMaster != null)
            {
                Master master = Masters.SingleOrDefault(y => y == SelectedMaster);
                if (master != null)
                {
                    master.IsDeleted = true;
                }
                OnPropertyChanged("Masters");
            }
        }

        private void ScanForMasters()
        {
            try
            {
                // The busy state is set before the folder browser opens, and the worker starts
                // only when a folder was chosen and no scan is already running.
                UIHelper.SetBusyState();
                string folder = new SIExtendWrapper().BrowseForFolder(string.Empty, true, false);
                if (!string.IsNullOrEmpty(folder) && !backgroundworker.IsBusy)
                {
                    backgroundworker.RunWorkerAsync(folder);
                    // Clearing the flag disables the scan command until the completion handler
                    // sets it back.
                    scanEnabled = false;
                    OnPropertyChanged("ScanEnabled");
                    // The timer is created after RunWorkerAsync, but RunWorkerCompleted is
                    // delivered through the UI thread, so StartTimer has finished before the
                    // handler calls timer.Stop.
                    StartTimer();
                }
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Scanning for Masters", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saves the connected and disconnected Masters
        /// </summary>
        public void SaveChanges()
        {
            // Each Master is written through a freshly created MasterRepository rather than the
            // injected one. Active entries are added, inactive ones removed, and the default is
            // set by name, all over a snapshot list.
            foreach (Master master in Masters.ToList())
            {
                MasterRepository repository = new MasterRepository();
                if (master.IsActive)
                {
                    repository.AddNew(master);
                }
                else
                {
                    repository.Remove(master);
                }
                if (master.IsDefaultMaster)
                {
                    repository.SetDefault(master.Name);
                }
            }
        }

        public void ShowHelp()
        {
            try
            {
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.ConnectMasters);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void StartTimer()
        {
            // A new timer is made for every scan with a 1 ms interval, so the display refreshes as
            // fast as the dispatcher allows.
            timer = new DispatcherTimer();
            timer.Tick += DispatcherTimerTick;
            timer.Interval = new TimeSpan(0, 0, 0, 0, 1);
            stopWatch = new Stopwatch();
            stopWatch.Start();
            timer.Start();
        }

        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            // The format gives minutes, seconds and hundredths; for example, 75.5 seconds shows as
            // "01:15.50".
            TimeElapsed = stopWatch.Elapsed.ToString("mm\\:ss\\.ff");
            OnPropertyChanged("TimeElapsed");
        }

        private void CancelButtonClick()
        {
            // Cancellation is only requested; the dialog closes with a false result whether or not
            // the search has stopped.
            if (backgroundworker.IsBusy)
            {
                backgroundworker.CancelAsync();
            }
            OnRequestClose(false);
        }

        private void CheckBoxChecked(Master m)
        {
            // The Master passed in already carries the checkbox's new IsActive state; a match by
            // exact Name and Path gets that state copied, and an unknown one is appended.
            Master existing = Masters.FirstOrDefault(mstr => mstr.Name == m.Name && mstr.Path == m.Path);
            if (existing != null)
            {
                existing.IsActive = m.IsActive;
            }
            else
            {
                Masters.Add(m);
            }
            string caption = "SpecsIntact";
            MessageBoxButton button = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.Information;
            // Another active entry with the same Name at a different Path blocks the change, so at
            // most one path per Master name stays connected.
            if (Masters.Where(mstr => mstr.Name == m.Name && mstr.Path != m.Path && mstr.IsActive).ToList().Count >= 1)
            {
                string message = "You cannot select more than one Master with the same name";
                dialogService.ShowMessageBox(this, message, caption, button, icon);
                existing = Masters.FirstOrDefault(mstr => mstr.Name == m.Name && mstr.Path == m.Path);
                existing.IsActive = false;
                m.IsActive = false;
            }
            // A default Master is forced back to active after the message, so it cannot be
            // disconnected until another default is chosen.
            if (m.IsDefaultMaster)
            {
                string message = "You cannot disconnect the Default Master.\nPlease select a new Default Master first.";
                dialogService.ShowMessageBox(this, message, caption, button, icon);
                m.IsActive = true;
            }
            // If nothing is left active, the clicked Master becomes the default through the
            // DefaultMaster setter, which updates every flag.
            if (Masters.Where(mstr => mstr.IsActive).ToList().Count == 0)
            {
                m.IsDefaultMaster = true;
                DefaultMaster = m;
            }
        }

        private void ResetDefaultMaster(Master m)
        {
            foreach (Master master in Masters)
            {
                // Entries match only when both Name and Path are equal, compared with case.
                if (master.Name != m.Name || master.Path != m.Path)
                {
                    master.IsDefaultMaster = false;
                }
                else
                {
                    master.IsDefaultMaster = true;
                }
            }
        }

        private void Backgroundworker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cancellation is checked only once, before the search starts; a CancelAsync during
            // SearchPath does not stop it.
            if (((BackgroundWorker)sender).CancellationPending)
            {
                e.Cancel = true;
                TimeElapsed = "Cannot Scan";
                OnPropertyChanged("TimeElapsed");
                return;
            }
            string path = e.Argument.ToString();
            // The search result goes back through e.Result to RunWorkerCompleted, which casts it
            // to List<Master>.
            e.Result = masterRepository.SearchPath(path);
        }

        private void Backgroundworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            timer.Stop();
            // When the search failed, was cancelled or returned null, the total and the list stay
            // as they were, but scanning is enabled again.
            if (e.Error == null && !e.Cancelled && e.Result != null)
            {
                List<Master> found = (List<Master>)e.Result;
                // The count is written to the field directly, and TotalFound is raised once below
                // for every outcome.
                totalfound = found.Count().ToString();
                if (found.Count >= 1)
                {
                    foreach (Master m in found)
                    {
                        // Only entries whose Name and Path are not already listed are added,
                        // compared with case, so scanning the same folder again adds nothing new.
                        if (!Masters.Any(cm => cm.Name == m.Name && cm.Path == m.Path))
                        {
                            Masters.Add(m);
                        }
                    }
                }
                else
                {
                    totalfound = "0";
                }
            }
            OnPropertyChanged("TotalFound");
            scanEnabled = true;
            OnPropertyChanged("ScanEnabled");
        }

        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();
            // At least one active Master is required; otherwise the error is shown and the method
            // returns false without saving.
            if (Masters.FirstOrDefault(y => y.IsActive) == null)
            {
                listMsgs.Add(new Msg("You must have at least 1 Master", MsgCategory.Error));
                dialogService.ShowMessageBox(this, listMsgs.First().Message, "Connect Masters", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (listMsgs.Count == 0)
            {
                SaveChanges();
            }
            // The method returns true only when no message was added, which is also the only case
            // in which SaveChanges ran.
            return listMsgs.Count <= 0;
        }

        private void SortOrder(string col)
        {
            List<Master> sorted;
            switch (col)
            {
                case "Path":
                    sorted = Masters.OrderBy(o => o.Path).ToList();
                    break;
                case "Checked":
                    // Sorting on the boolean puts unchecked entries before checked ones.
                    sorted = Masters.OrderBy(o => o.IsActive).ToList();
                    break;
                case "Name":
                // An unknown column name falls back to sorting by Name.
                default:
                    sorted = Masters.OrderBy(o => o.Name).ToList();
                    break;
            }
            // The Masters setter copies the list and raises both Masters and ActiveMasters, so the
            // bound views refresh.
            Masters = new ObservableCollection<Master>(sorted);
        }
    }
}
