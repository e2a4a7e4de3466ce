using System.ComponentModel;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Place of the registration template settings in the tool list of the template editor.
    /// </summary>
    [DisplayName("Registration template")]
    [Basics.DisplayIconName("Tools1")]
    [Description("Registration template settings.")]
    [ImageToolReadOnly]
    public class ImageTool_RegistrationTemplate : ImageToolBase
    {
    }
}
