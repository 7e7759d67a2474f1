/*
 * Parses a template XML file into an s_TEMPLATE, whose file and setting names are later pushed to
 * the device by the template helpers in StaticGlobals. Single values come from the first child
 * element with the field's name and lists from every child with that name, all trimmed; missing
 * elements give an empty string or an empty list, never null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TRANSLATE;

namespace PWGTEMPLATE
{
    /// <summary>
    /// Contenuto di un template (.TPL): i nomi dei file sono quelli presenti nell'archivio .SLT
    /// </summary>
    public struct s_TEMPLATE
    {
        public string FileName;
        public string VehicleGroup;
        public List<string> Graphics;
        public List<string> Languages;
        public List<string> CustomLanguages;
        public List<string> CustomDatalogging;
        public string Brightness;
        public string ManagementEcu;
        public string Reseller;
        public string StartupLanguage;
        public string VehicleList;

        /// <summary>
        /// Use this constructor rather than default(s_TEMPLATE): the upload helpers treat an empty
        /// string or empty list as "nothing to write" and iterate the lists, which must therefore
        /// not be null.
        /// </summary>
        public s_TEMPLATE(string fileName)
        {
            FileName = fileName;
            VehicleGroup = string.Empty;
            Graphics = new List<string>();
            Languages = new List<string>();
            CustomLanguages = new List<string>();
            CustomDatalogging = new List<string>();
            Brightness = string.Empty;
            ManagementEcu = string.Empty;
            Reseller = string.Empty;
            StartupLanguage = string.Empty;
            VehicleList = string.Empty;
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

        /// <summary>
        /// Legge il template: un elemento TEMPLATE con un figlio per campo di s_TEMPLATE (ripetuto per le liste),
        /// es. &lt;TEMPLATE&gt;&lt;VehicleGroup&gt;CAR&lt;/VehicleGroup&gt;&lt;Graphics&gt;logo.bmp&lt;/Graphics&gt;...&lt;/TEMPLATE&gt;
        /// </summary>
        public void LoadFromXML(string fileName, ref s_TEMPLATE template)
        {
            XElement root = XDocument.Load(fileName).Root;
            // Reads the first child with that name; a missing element gives an empty string, and
            // the text is trimmed.
            Func<string, string> value = name => ((string)root.Element(name) ?? string.Empty).Trim();
            // Collects every child with that name in document order, so a list field is written as
            // a repeated element; none gives an empty list.
            Func<string, List<string>> values = name => root.Elements(name).Select(x => x.Value.Trim()).ToList();

            // Only the name is kept, not the folder the template was read from.
            template.FileName = Path.GetFileName(fileName);
            template.VehicleGroup = value("VehicleGroup");
            template.Graphics = values("Graphics");
            template.Languages = values("Languages");
            template.CustomLanguages = values("CustomLanguages");
            template.CustomDatalogging = values("CustomDatalogging");
            template.Brightness = value("Brightness");
            template.ManagementEcu = value("ManagementEcu");
            template.Reseller = value("Reseller");
            template.StartupLanguage = value("StartupLanguage");
            template.VehicleList = value("VehicleList");
        }
    }
}
