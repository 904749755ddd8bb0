/*
 * Button sets for the message box, numbered 0 to 3 from OK through YesNo; OK is the default value.
 */
namespace DraroNex.Models
{
    public enum MelretroMessageBoxButtonCaption
    {
        OK,
        OKCancel,
        DeleteIgnore,
        YesNo
    }
}
