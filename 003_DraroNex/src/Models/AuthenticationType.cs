/*
 * Two authentication modes; Windows is value 0 and so is default(AuthenticationType).
 */
namespace DraroNex.Models
{
    public enum AuthenticationType
    {
        Windows,
        SQLServer
    }
}
