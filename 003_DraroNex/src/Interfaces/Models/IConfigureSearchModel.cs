namespace DraroNex.Interfaces.Models
{
    /// <summary>
    /// Marks the model behind the ConfigureSearch job; the job has no model members of its own.
    /// </summary>
    public interface IConfigureSearchModel
    {
    }
}
