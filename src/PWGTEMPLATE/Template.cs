using System;
using TRANSLATE;

namespace PWGTEMPLATE
{
    /// <summary>
    /// Contenuto di un template (.TPL)
    /// </summary>
    public struct s_TEMPLATE
    {
        public string FileName;
        public string VehicleGroup;

        public s_TEMPLATE(string fileName)
        {
            FileName = fileName;
            VehicleGroup = string.Empty;
        }
    }

    /// <summary>
    /// Lettura dei template del dispositivo
    /// </summary>
    public class Template
    {
        public string DefaultLanguageFileName = "Language";
        public string DefaultDataloggingLanguage = "DataloggingLanguage";
        private Translate LOC;

        public void SetTranslate(Translate loc)
        {
            LOC = loc;
        }

        public void LoadFromXML(string fileName, ref s_TEMPLATE template)
        {
            throw new NotImplementedException();
        }
    }
}
