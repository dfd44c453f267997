using System.Windows.Forms;

namespace GuiTemplates
{
    /// <summary>
    /// The class LinkLabelTemplate is the LinkLabel of the dialogs' links.
    /// </summary>
    public class LinkLabelTemplate : LinkLabel
    {
    }
}
