namespace DraroNex.Models
{
    using Interfaces.Models;

    /// <summary>
    /// Model Implementation for Save New profile
    /// </summary>
    public class SaveNewProfileModel:ISaveNewProfileModel
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveNewProfileModel"/> class.
        /// </summary>
        public SaveNewProfileModel()
        {
        }

        #endregion
    }
}
