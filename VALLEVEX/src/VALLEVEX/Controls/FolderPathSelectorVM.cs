/*
 * Holds a folder path for data binding. DirtecoryPath raises PropertyChanged on every set so the
 * bound view refreshes. Cancel puts it back to the path given at construction, which is fixed
 * after that because its setter is private.
 */
using System.ComponentModel;

namespace VALLEVEX.Controls
{
    public class FolderPathSelectorVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts on the default folder.
        /// </summary>
        public FolderPathSelectorVM(string defaultDirectoryPath)
        {
            DefaultDirectoryPath = defaultDirectoryPath;
            DirtecoryPath = defaultDirectoryPath;
        }

        internal void Cancel()
        {
            DirtecoryPath = DefaultDirectoryPath;
        }

        string dirtecoryPath;
        public string DirtecoryPath
        {
            get { return dirtecoryPath; }
            set
            {
                dirtecoryPath = value;
                // The event is raised even when the new value equals the old one.
                NotifyPropertyChanged("DirtecoryPath");
            }
        }

        private void NotifyPropertyChanged(string propertyValue)
        {
            // Copying the event to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler click = PropertyChanged;
            if (click != null)
                click(this, new PropertyChangedEventArgs(propertyValue));
        }

        private string defaultDirectoryPath;
        /// <summary>
        /// The folder given at construction; Cancel returns to it.
        /// </summary>
        public string DefaultDirectoryPath
        {
            get { return defaultDirectoryPath; }
            private set { defaultDirectoryPath = value; }
        }
    }
}
