/*
 * Main window tabs numbered 0 to 3, with Dashboard first and therefore default(MainTabs).
 */
namespace DraroNex.Models
{
    public enum MainTabs
    {
        Dashboard,
		LevelUp,
		Resources,
		MoreFreeTools
    }
}
