using System.Windows.Forms;

namespace CommonResources
{
    /// <summary>
    /// Pagina delle funzioni non ancora disponibili
    /// </summary>
    public class WIPForm : Form
    {
    }
}
