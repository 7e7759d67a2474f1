using System.Windows.Forms;
using TRANSLATE;

namespace AvailableVehiclesForm
{
    /// <summary>
    /// Elenco dei veicoli supportati letto dalla lista indicata
    /// </summary>
    public class AvailableVehiclesForm : Form
    {
        public string TitleIDS;
        public string VehiclesFileName;
        public Label labelTitle = new Label();
        private Translate LOC;

        public AvailableVehiclesForm(bool custom)
        {
        }

        public void SetTranslate(Translate loc)
        {
            LOC = loc;
        }
    }
}
