/*
 * Defines the more-free-tools page view: a settable visibility flag plus ReloadPage inherited from
 * INotifyReloadPage.
 */
namespace DraroNex.Interfaces.Views
{
    public interface IMoreFreeToolsView : INotifyReloadPage
	{
		bool MakeVisible { get; set; }
	}
}
