/*
 * Represents one application offered for selection in the application-performance picker. Its icon
 * is loaded lazily from ProcessPath, IsSelected and IsEnabled raise change events under their own
 * names, and Opacity is worked out from IsSelectedApp together with IsSelected.
 */
namespace RalveZa.UI.Models
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Media;

    using RalveZa.UI.Helpers;

    /// <summary>
    /// Data model for the Application Performance select app viewmodel
    /// </summary>
    public class SelectAppModel : INotifyPropertyChanged
    {
        #region Private Fields

        private ImageSource _appIcon;
        private bool _isSelected;
        /// <summary>
        /// Defaults to false, so a new item is not enabled until a caller sets it.
        /// </summary>
        private bool _isEnabled;
        #endregion

        #region Public Properties

        public string Name { get; set; }

        public bool IsSelectedApp { get; set; }

        public string ProcessName { get; set; }

        public string ProcessPath { get; set; }

        public int Priority { get; set; }

        public ApplicationStatus Status { get; set; }

        /// <summary>
        /// Built on first read and cached; once non-null, the icon is kept even if ProcessPath
        /// changes.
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

        /// <summary>
        /// Announces only IsSelected; Opacity is re-read by a binding only when something else
        /// causes it.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsImportFile { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gives 0.4 only when IsSelectedApp and IsSelected are both true; every other combination
        /// gives 0.2.
        /// </summary>
        public double Opacity
        {
            get
            {
                if (IsSelectedApp)
                {
                    if (IsSelected)
                    {
                        return 0.4;
                    }
                    else
                    {
                        return 0.2;
                    }
                }
                else
                {
                    return 0.2;
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling setter's name, so IsSelected and IsEnabled call
        /// this with no argument.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
