using System.Windows.Forms;

namespace CommonResources
{
    /// <summary>
    /// Mostra la pagina indicata da url
    /// </summary>
    public class WebForm : Form
    {
        public string url;
    }
}
