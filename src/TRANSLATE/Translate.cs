using System;
using System.Windows.Forms;

namespace TRANSLATE
{
    /// <summary>
    /// Traduce gli id delle stringhe con la regola impostata e mostra i messaggi all'utente.
    /// Un testo che non e' un id noto viene mostrato cosi' com'e'.
    /// </summary>
    public class Translate
    {
        public delegate string translateRule(string id);

        private translateRule rule;

        public void SetRule(translateRule newRule)
        {
            rule = newRule;
        }

        public string GetString(string id)
        {
            if (string.IsNullOrEmpty(id) || rule == null)
                return id;
            return rule(id) ?? id;
        }

        public string GetString(string id, params object[] args)
        {
            return string.Format(GetString(id), args);
        }

        public void ErrorMessage(string id, params object[] args)
        {
            ShowMessage(id, args, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void WarningMessage(string id, params object[] args)
        {
            ShowMessage(id, args, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void WaitMessage(string id, params object[] args)
        {
            ShowMessage(id, args, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public DialogResult QuestionMessage(string id, params object[] args)
        {
            return ShowMessage(id, args, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        private DialogResult ShowMessage(string id, object[] args, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Un messaggio chiesto da un thread di lavoro viene mostrato dal thread della finestra principale
            Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (main != null && main.InvokeRequired)
                return (DialogResult)main.Invoke(new Func<DialogResult>(() => ShowMessage(id, args, buttons, icon)));
            string text = args.Length > 0 ? GetString(id, args) : GetString(id);
            return MessageBox.Show(text, Application.ProductName, buttons, icon);
        }
    }
}
