/*
 * A single-method contract for reloading a page, inherited by the level-up, resources and
 * more-free-tools view contracts.
 */
namespace DraroNex.Interfaces.Views
{
    public interface INotifyReloadPage
	{
		void ReloadPage();
	}
}
