/*
 * Holds the display state of one application profile in the performance list. Status and
 * IsProfileEnabled are the main inputs: the computed flags, StatusText, ActionBarWidth and the
 * score checks are all read from them, from the two scores and from IsBenchmarkFinished. Because
 * computed properties have no setters, the Status and IsProfileEnabled setters raise change events
 * for each dependent name so bindings re-read them. The icon is loaded lazily from ProcessPath.
 * ItemOpacity combines the item's own IsEnabled and IsInEditMode with a static edit-mode flag
 * shared by every instance.
 */
namespace RalveZa.UI.Models
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Media;

    using Caliburn.Micro;

    using RalveZa.UI.Helpers;
    using RalveZa.UI.Strings;

    /// <summary>
    /// Data model for Application Profile View
    /// </summary>
    public class ApplicationModel : PropertyChangedBase, INotifyPropertyChanged
    {
        #region Private Fields
        /// <summary>
        /// Starts at None, so StatusText is an empty string until a status is assigned.
        /// </summary>
        private ApplicationStatus _status = ApplicationStatus.None;
        private bool _isProfileEnabled = true;
        private bool _isEnabled = true;
        /// <summary>
        /// Static, so one value is shared by every ApplicationModel; see IsEditModeOn for how
        /// changes reach the view.
        /// </summary>
        private static bool _isEditModeOn = false;
        private double _cpuPercentScore;
        private double _storagePercentScore;
        private ImageSource _appIcon;
        private bool _isInEditMode = false;
        #endregion

        #region Public Properties

        public string Name { get; set; }

        public ApplicationStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // Every property computed from Status must be listed below for its bindings to
                // refresh; a new derived property needs a matching call here.
                _status = value;
                NotifyPropertyChanged("Status");
                NotifyPropertyChanged("StatusText");
                NotifyPropertyChanged("IsPaused");
                NotifyPropertyChanged("IsLearning");
                NotifyPropertyChanged("IsOptimized");
                NotifyPropertyChanged("IsDeactivated");
                NotifyPropertyChanged("IsExportable");
                NotifyPropertyChanged("IsImported");
                NotifyPropertyChanged("ShowEnable");
                NotifyPropertyChanged("ShowDisable");
                NotifyPropertyChanged("IsScoreAvailable");
                NotifyPropertyChanged("ActionBarWidth");
            }
        }

        public Guid ProfileGuid { get; set; }

        public string ProcessName { get; set; }

        public string ProcessPath { get; set; }

        public int Priority { get; set; }

        public double PercentLearned { get; set; }

        /// <summary>
        /// Plain auto-property with no change event. Score-dependent properties see a new value
        /// only when a later Status or IsProfileEnabled change announces them, so set this before
        /// those.
        /// </summary>
        public bool IsBenchmarkFinished { get; set; }

        /// <summary>
        /// Raises an event only for its own name. StatusText and the score-availability flags pick
        /// up a new score on the next Status or IsProfileEnabled change.
        /// </summary>
        public double CpuPercentScore
        {
            get { return _cpuPercentScore; }
            set
            {
                _cpuPercentScore = value;
                NotifyPropertyChanged();
            }
        }

        public double StoragePercentScore
        {
            get { return _storagePercentScore; }
            set
            {
                _storagePercentScore = value;
                NotifyPropertyChanged();
            }
        }

        public double OverallPercentScore { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// Enabling announces IsOptimized and disabling announces IsDeactivated; which one is
        /// raised depends on the new value.
        /// </summary>
        public bool IsProfileEnabled
        {
            get { return _isProfileEnabled; }
            set
            {
                _isProfileEnabled = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("ShowEnable");
                NotifyPropertyChanged("ShowDisable");
                NotifyPropertyChanged("Status");
                NotifyPropertyChanged("IsScoreAvailable");
                NotifyPropertyChanged("IsCpuScoreAvailable");
                NotifyPropertyChanged("IsMemoryAvailable");
                if (_isProfileEnabled)
                {
                    NotifyPropertyChanged("IsOptimized");
                }
                else
                {
                    NotifyPropertyChanged("IsDeactivated");
                }

                NotifyPropertyChanged("StatusText");
                NotifyPropertyChanged("ActionBarWidth");
            }
        }

        /// <summary>
        /// Built on first read and cached; a later change to ProcessPath does not replace a
        /// non-null icon.
        /// </summary>
        public ImageSource AppIcon
        {
            get
            {
                // Don't create the icon until it is needed
                if (_appIcon == null)
                {
                    _appIcon = IconHelper.GetIcon(ProcessPath, false, false);
                }

                return _appIcon;
            }
        }

        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            set
            {
                _isInEditMode = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("ItemOpacity");
            }
        }

        /// <summary>
        /// Setting this raises no event. Each item sees the new value only when ItemOpacity is
        /// re-read, which happens when that item's IsEnabled or IsInEditMode setter announces
        /// ItemOpacity.
        /// </summary>
        public static bool IsEditModeOn
        {
            get { return _isEditModeOn; }
            set
            {
                _isEditModeOn = value;
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("ItemOpacity");
            }
        }

        /// <summary>
        /// For Optimized, the CPU score comes first, formatted as a whole percentage: 0.237 gives
        /// 24% in an en-US culture. If no CPU score is shown, a disabled profile shows the
        /// deactivated text and an enabled one the optimized text. Imported and any status not
        /// listed fall through to an empty string.
        /// </summary>
        public string StatusText
        {
            get
            {
                switch (Status)
                {
                    case ApplicationStatus.Learning:
                        return Resources.AppPerformance_Item_Status_Learning;
                    case ApplicationStatus.Paused:
                        return Resources.AppPerformance_Item_Status_Paused;
                    case ApplicationStatus.Optimized:
                        // IsCpuScoreAvailable already requires IsProfileEnabled, so a disabled
                        // profile never reaches the percentage and always gets the deactivated
                        // text.
                        if (IsCpuScoreAvailable)
                        {
                            return CpuPercentScore.ToString("P0");
                        }
                        else if (!IsProfileEnabled)
                        {
                            return Resources.AppPerformance_OptimizationStatus_Deactivated;
                        }
                        return Resources.AppPerformance_Item_Status_Optimized;
                    case ApplicationStatus.RestartPC:
                        return Resources.AppPerformance_Item_Status_RestartPC;
                    case ApplicationStatus.None:
                        return "";
                    default:
                        return "";
                }
            }
        }

        public bool IsEmptySlot { get; set; }

        public bool NeedsRestart
        {
            get
            {
                return Status == ApplicationStatus.RestartPC;
            }
        }

        public bool IsLearning
        {
            get
            {
                return Status == ApplicationStatus.Learning;
            }
        }

        public bool IsOptimized
        {
            get
            {
                return Status == ApplicationStatus.Optimized;
            }
        }

        public bool IsPaused
        {
            get
            {
                return Status == ApplicationStatus.Paused;
            }
        }

        /// <summary>
        /// Deactivated is not a status of its own; it is an Optimized status with the profile
        /// switched off.
        /// </summary>
        public bool IsDeactivated
        {
            get
            {
                return (Status == ApplicationStatus.Optimized && !IsProfileEnabled);
            }
        }

        public bool IsImported
        {
            get
            {
                return Status == ApplicationStatus.Imported;
            }
        }

        /// <summary>
        /// Returns false for every status.
        /// </summary>
        public bool IsExportable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Either score is enough here. Example: Optimized, enabled, benchmark finished, CPU 0 and
        /// storage 0.15 gives true, while IsCpuScoreAvailable is false, so StatusText shows the
        /// optimized text and ActionBarWidth is 172.
        /// </summary>
        public bool IsScoreAvailable
        {
            get
            {
                return IsOptimized && IsProfileEnabled && IsBenchmarkFinished && (CpuPercentScore > 0 || StoragePercentScore > 0);
            }
        }

        public bool IsCpuScoreAvailable
        {
            get
            {
                return IsOptimized && IsProfileEnabled && IsBenchmarkFinished && CpuPercentScore > 0;
            }
        }

        public bool IsMemoryAvailable
        {
            get
            {
                return IsOptimized && IsProfileEnabled && IsBenchmarkFinished && StoragePercentScore > 0;
            }
        }

        /// <summary>
        /// ShowEnable and ShowDisable are never both true, and both are false unless the status is
        /// Optimized.
        /// </summary>
        public bool ShowEnable
        {
            get
            {
                return IsOptimized && !IsProfileEnabled;
            }
        }

        public bool ShowDisable
        {
            get
            {
                return IsOptimized && IsProfileEnabled;
            }
        }

        /// <summary>
        /// The bar is 172 only when a score is available; every other case, optimized or not, gives
        /// 138.
        /// </summary>
        public int ActionBarWidth
        {
            get
            {
                if (IsOptimized)
                {
                    if (IsScoreAvailable)
                    {
                        return 172;
                    }
                    else
                    {
                        return 138;
                    }
                }
                else
                {
                    return 138;
                }
            }
        }

        /// <summary>
        /// A disabled item is always dimmed to 0.4. While edit mode is on for all items, only the
        /// item being edited stays at 1 and the others drop to 0.4; with edit mode off, enabled
        /// items are at 1.
        /// </summary>
        public double ItemOpacity
        {
            get
            {
                if (!IsEnabled)
                {
                    return 0.4;
                }
                if (IsEditModeOn)
                {
                    if (IsInEditMode)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0.4;
                    }
                }
                else
                {
                    return 1;
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters call this without
        /// arguments to announce themselves.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
