namespace DraroNex.Models
{
    /// <summary>
    /// Message box icons used withing the app
    /// </summary>
    public enum MelretroMessageBoxIcon
    {
       /// <summary>
       /// Icon choices for the message box.
       /// </summary>
       Info,
       Warning,
       Error
    }
}
