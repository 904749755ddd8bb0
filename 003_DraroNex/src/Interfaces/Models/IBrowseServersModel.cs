/*
 * Contract with a single operation that gathers server machine information and returns nothing.
 */
namespace DraroNex.Interfaces.Models
{
    public interface IBrowseServersModel
    {
        void GetServerMachinesInfo();
    }
}
