/*
 * Defines the level-up page view: a settable visibility flag plus ReloadPage inherited from
 * INotifyReloadPage.
 */
namespace DraroNex.Interfaces.Views
{
    public interface ILevelUpView : INotifyReloadPage
	{
		bool MakeVisible { get; set; }
    }
}
