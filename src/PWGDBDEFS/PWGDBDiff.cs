using System;

namespace PWGDBDEFS
{
    /// <summary>
    /// Regole dei database DBDiff
    /// </summary>
    public static class PWGDBDiff
    {
        public static bool UseDBRegDLLForThisProtocol(string protocol)
        {
            throw new NotImplementedException();
        }
    }
}
