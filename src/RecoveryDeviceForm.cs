using System.Windows.Forms;

namespace RalriTec
{
    public class RecoveryDeviceForm : Form
    {
    }
}
