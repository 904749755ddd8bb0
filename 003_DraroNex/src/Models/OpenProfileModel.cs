namespace DraroNex.Models
{
    using Interfaces.Models;
    using TracerX;

    /// <summary>
    /// Class which has implementation for Open Profile
    /// </summary>
    public class OpenProfileModel:IOpenProfileModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenProfileModel"/> class.
        /// </summary>
        public OpenProfileModel()
        {
        }
    }
}
