using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonComponents;
using Ionic.Zip;

namespace CommonResources
{
    /// <summary>
    /// Codici di avanzamento inviati con il messaggio 0x8001 (WParam); il valore segue in LParam.
    /// WParam 0 indica invece un testo in LParam.
    /// </summary>
    public enum PROGRESS_MESSAGE
    {
        INIT = 1,
        INCREMENT,
        COMPLETED
    }

    /// <summary>
    /// Funzioni di uso comune alle form dell'applicazione
    /// </summary>
    public class CommonFunctions
    {
        /// <summary>
        /// Associa un codice cliente alla funzione che ne imposta le opzioni
        /// </summary>
        public struct s_CUSTOM_FUNCTIONS
        {
            public string Code;
            public Action Function;

            public s_CUSTOM_FUNCTIONS(string code, Action function)
            {
                Code = code;
                Function = function;
            }
        }

        /// <summary>
        /// Stile del menu ad albero (sotto Mono resta quello di default)
        /// </summary>
        public void SetExplorerTheme(TreeMenu tree)
        {
            tree.ItemHeight = 24;
        }

        /// <summary>
        /// Consegna il messaggio alla WndProc della finestra indicata, anche dove user32 non la raggiunge
        /// </summary>
        public IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            Control c = Control.FromHandle(hWnd);
            if (c == null)
                return IntPtr.Zero;
            Message m = Message.Create(hWnd, (int)msg, wParam, lParam);
            if (c.InvokeRequired)
                return (IntPtr)c.Invoke(new Func<IntPtr>(() => SendMessage(hWnd, msg, wParam, lParam)));
            object[] args = { m };
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, args);
            return ((Message)args[0]).Result;
        }

        /// <summary>
        /// Esegue la funzione associata al codice cliente, se presente
        /// </summary>
        public void ExecuteCustomFunction(string ownerId, s_CUSTOM_FUNCTIONS[] table)
        {
            foreach (s_CUSTOM_FUNCTIONS f in table.Where(x => x.Code == ownerId))
                f.Function();
        }

        /// <summary>
        /// Cancella la cartella (deleteFolder true) oppure solo il suo contenuto
        /// </summary>
        public void DeleteDirectory(string path, bool deleteFolder)
        {
            if (!Directory.Exists(path))
                return;
            if (deleteFolder)
            {
                Directory.Delete(path, true);
                return;
            }
            foreach (string f in Directory.GetFiles(path))
                File.Delete(f);
            foreach (string d in Directory.GetDirectories(path))
                Directory.Delete(d, true);
        }

        /// <summary>
        /// Estrae l'entry indicata nello stream; restituisce il suo indice, negativo se fallisce
        /// </summary>
        public int ExtractZipEntry(ZipFile zip, string entryName, MemoryStream stream)
        {
            try
            {
                int index = zip.Entries.ToList().FindIndex(x => x.FileName == entryName);
                if (index < 0)
                    return -1;
                stream.SetLength(0);
                zip[index].Extract(stream);
                stream.Position = 0;
                return index;
            }
            catch (Exception)
            {
                return -2;
            }
        }

        public string GetEnumDefaultValue(Enum value)
        {
            DefaultValueAttribute a = GetEnumAttribute<DefaultValueAttribute>(value);
            return a != null ? a.Value.ToString() : value.ToString();
        }

        public string GetEnumDescriptionFromValue(Enum value)
        {
            DescriptionAttribute a = GetEnumAttribute<DescriptionAttribute>(value);
            return a != null ? a.Description : value.ToString();
        }

        private T GetEnumAttribute<T>(Enum value) where T : Attribute
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            return fi == null ? null : (T)fi.GetCustomAttributes(typeof(T), false).FirstOrDefault();
        }

        /// <summary>
        /// Accorcia un percorso lungo lasciando visibili l'inizio e il nome del file
        /// </summary>
        public string FileNameEllipsis(string fileName)
        {
            const int maxLength = 60;
            if (fileName == null || fileName.Length <= maxLength)
                return fileName;
            string name = Path.GetFileName(fileName);
            int keep = Math.Max(0, maxLength - name.Length - 4);
            return fileName.Substring(0, keep) + "...\\" + name;
        }

        /// <summary>
        /// Aggiorna la barra di avanzamento con un messaggio 0x8001
        /// </summary>
        public void ProgressMessage(Message m, ProgressBar bar)
        {
            switch ((PROGRESS_MESSAGE)(int)m.WParam)
            {
                case PROGRESS_MESSAGE.INIT:
                    bar.Value = 0;
                    bar.Maximum = Math.Max(1, (int)m.LParam);
                    break;
                case PROGRESS_MESSAGE.INCREMENT:
                    bar.Value = Math.Min(bar.Maximum, bar.Value + (int)m.LParam);
                    break;
                case PROGRESS_MESSAGE.COMPLETED:
                    bar.Value = bar.Maximum;
                    break;
            }
        }

        public bool BitValue(uint value, int bit)
        {
            return ((value >> bit) & 1) == 1;
        }
    }

    /// <summary>
    /// Conversioni dei valori letti dal dispositivo
    /// </summary>
    public class ConvertValue
    {
        public ushort ReverseUInt16(ushort value)
        {
            return (ushort)((value >> 8) | (value << 8));
        }

        /// <summary>
        /// 0x0123 diventa "1.23"
        /// </summary>
        public string WordToVersionNumber(ushort value)
        {
            return value.ToString("X3").Insert(1, ".");
        }
    }
}
