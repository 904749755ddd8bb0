namespace DraroNex.Interfaces.Models
{
    /// <summary>
    /// Marks the model behind the SaveNewProfile job; the job has no model members of its own.
    /// </summary>
    public interface ISaveNewProfileModel
    {
    }
}
