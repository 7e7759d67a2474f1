using System;

namespace PWGDBDEFS
{
    /// <summary>
    /// Regole dei database DBDiff
    /// </summary>
    public static class PWGDBDiff
    {
        /// <summary>
        /// Protocolli i cui database il dispositivo registra con la DLL DBReg: passano dalla memoria di massa
        /// </summary>
        private static readonly string[] DBRegDLLProtocols = { "210", "211" };

        /// <summary>
        /// Il protocollo (caratteri 4-6 del nome del pacchetto, es. ABC210 -> 210) usa la DLL DBReg
        /// </summary>
        public static bool UseDBRegDLLForThisProtocol(string protocol)
        {
            return Array.IndexOf(DBRegDLLProtocols, protocol) >= 0;
        }
    }
}
