/*
 * Holds one search string as bindable properties. Each setter stores its value and raises
 * PropertyChanged with the property's name. ConfigureSearchViewModel relies on that event for
 * IsSelected to detect unsaved selection changes. The class is serializable so DeepClone can copy
 * lists of it into profiles.
 */
using System;
using DraroNex.ViewModels;

namespace DraroNex.Helper
{
    /// <summary>
    /// One search string: a named, categorised definition of comma-separated LIKE patterns.
    /// </summary>
    [Serializable]
    public class SearchStringSetting : ViewModelBase
    {
        private int _id;
        private string _category;
        private string _name;
        private string _definition;
        private bool _isSelected;

        /// <summary>
        /// Profile operations find a string by Id, as DeleteString does across all profiles.
        /// </summary>
        public int Id { get => _id; set { _id = value; NotifyPropertyChanged("Id"); } }
        public string Category { get => _category; set { _category = value; NotifyPropertyChanged("Category"); } }
        public string Name { get => _name; set { _name = value; NotifyPropertyChanged("Name"); } }
        public string Definition { get => _definition; set { _definition = value; NotifyPropertyChanged("Definition"); } }
        public bool IsSelected { get => _isSelected; set { _isSelected = value; NotifyPropertyChanged("IsSelected"); } }
    }
}
