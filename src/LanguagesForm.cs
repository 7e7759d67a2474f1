using System.Windows.Forms;

namespace RalriTec
{
    public class LanguagesForm : Form
    {
    }
}
