using System.ComponentModel;

namespace ALNERA.Services
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// propertyName must equal the bound property's name exactly, or listeners for that
        /// property ignore the event.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            // check property have subscriber (whic in xaml code)
            if (null != PropertyChanged)
            {
                // call property changed event
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
