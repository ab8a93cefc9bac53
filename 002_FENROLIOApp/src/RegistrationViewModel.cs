/*
 * A view model that exposes a submit command and a bindable RegistrationNumber. Running the
 * command overwrites the number with a fixed message, and the property setter raises
 * PropertyChanged.
 */
namespace ALNERA.Services
{
    public class RegistrationViewModel : ViewModelBase
    {
        public RegistrationViewModel()
        {
            // Nothing here sets IsEnabled, so the command reports CanExecute false until other
            // code enables it.
            _submitCommand = new Command(submit);
        }
        #region commanding

        private Command _submitCommand;
        public Command SubmitCommand
        {
            get
            {
                return _submitCommand;
            }
        }
        string _RegistrationNumber = string.Empty;
        public string RegistrationNumber
        {
            set
            {
                _RegistrationNumber = value;
                OnPropertyChanged("RegistrationNumber");
            }
            get
            {
                return _RegistrationNumber;
            }
        }



        private void submit()
        {
            RegistrationNumber = "Form Submitted";
        }
        #endregion
    }
}
