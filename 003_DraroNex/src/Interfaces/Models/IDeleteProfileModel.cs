namespace DraroNex.Interfaces.Models
{
    /// <summary>
    /// Marks the model behind the DeleteProfile job; the job has no model members of its own.
    /// </summary>
    public interface IDeleteProfileModel
    {
    }
}
