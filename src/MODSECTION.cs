/*
 * Defines MODSECTION, a value type that bundles a number, an s_MOD value and a SECTION_ID with the
 * description text box and the delete and browse buttons shown for that entry.
 */
using PWGBACKUPDEFS;
using PWGGlobals;
using System.ComponentModel;
using System.Windows.Forms;
using Ionic.Zip;

namespace RalriTec
{
    internal struct MODSECTION
    {
        public int Number;
        public PWGBACKUPDEFS.s_MOD Structure;
        public PWGBACKUPDEFS.SECTION_ID SectionID;
        public TextBox Description;
        public Button Delete;
        public Button Browse;

        /// <summary>
        /// Copies each argument into the field of the same name; the controls are stored as
        /// references.
        /// </summary>
        public MODSECTION(int Number, s_MOD Structure, SECTION_ID SectionID, TextBox Description, Button Delete, Button Browse)
        {
            this.Number = Number;
            this.Structure = Structure;
            this.SectionID = SectionID;
            this.Description = Description;
            this.Delete = Delete;
            this.Browse = Browse;
        }
    }
}
