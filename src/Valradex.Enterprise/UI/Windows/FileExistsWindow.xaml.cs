/*
 * Asks for a new name when an upload's filename is already taken, binding to itself as its
 * DataContext. Setting UploadFile records the original name and seeds the editable one. Save
 * writes the edited name back and closes with a true dialog result, while Escape closes without
 * setting one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Valradex.Enterprise.Annotations;
using Valradex.Enterprise.Framework.Entities;

namespace Valradex.Enterprise.UI.Windows
{

    public partial class FileExistsWindow : Window, INotifyPropertyChanged
    {
        private UploadFile _uploadFile;
        private string _newFilename;
        private string _originalFilename;

        public UploadFile UploadFile
        {
            get => _uploadFile;
            set
            {
                _uploadFile = value;
                // The setter reads value.Filename at once, so assigning null throws.
                _originalFilename = string.Copy(_uploadFile.Filename);
                NewFilename = string.Copy(_uploadFile.Filename);
                OnPropertyChanged();
                // NewFilename's own setter raises only OverwriteText and IsValid, so its change is
                // announced here.
                OnPropertyChanged(nameof(NewFilename));
            }
        }

        public string NewFilename
        {
            get => _newFilename;
            set
            {
                _newFilename = value;
                OnPropertyChanged("OverwriteText");
                OnPropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// Compared by value and case-sensitively: "Report.pdf" against an original "report.pdf" is
        /// a save, not an overwrite.
        /// </summary>
        public bool IsOverwrite => NewFilename == _originalFilename;

        /// <summary>
        /// Names that are empty or whitespace-only are invalid.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(NewFilename);

        public string OverwriteText => IsOverwrite ? "Overwrite" : "Save";

        public FileExistsWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            UploadFile.Filename = NewFilename;
            DialogResult = true;
            Close();
        }

        private void FileExistsWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
