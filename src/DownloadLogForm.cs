using System.Windows.Forms;

namespace RalriTec
{
    public class DownloadLogForm : Form
    {
    }
}
