/*
 * Empty model implementing IConfigureSearchModel; it adds no members.
 */
namespace DraroNex.Models
{
   public class ConfigureSearchModel : Interfaces.Models.IConfigureSearchModel
    {
    }
}
