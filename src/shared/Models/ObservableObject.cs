using System.ComponentModel;

namespace ruff.Models
{
    /// <summary>Base of the view model and the database helper.</summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
