using System.Windows.Forms;

namespace RalriTec
{
    public class DataLoggingForm : Form
    {
    }
}
