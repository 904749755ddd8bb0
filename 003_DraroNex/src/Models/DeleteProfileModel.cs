/*
 * Empty model that implements IDeleteProfileModel and holds no state.
 */
using DraroNex.Interfaces.Models;

namespace DraroNex.Models
{
    public class DeleteProfileModel : IDeleteProfileModel
    {
        #region C-Tor

        public DeleteProfileModel()
        {
        }

        #endregion C-Tor
    }
}
