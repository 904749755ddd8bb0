/*
 * Keys for three pages, in the same order as MainTabs' last three members but numbered one lower,
 * for example LevelUpPage 0 against LevelUp 1.
 */
namespace DraroNex.Models
{
    public enum DynamicServerPageKeysEnum
    {
        LevelUpPage,
        ResourcesPage,
        MoreFreeToolsPage
    }
}
