using System.Windows.Forms;

namespace RalriTec
{
    public class EraseForm : Form
    {
        public int TotCredits;
    }
}
