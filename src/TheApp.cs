/*
 * Holds static flags with defaults, plus a table pairing code strings with methods that overwrite
 * some of those flags. Each method only assigns fields and returns nothing, so the flags keep
 * their defaults until an entry's method is run. If several entries run, the last one wins for any
 * field they share.
 */
using System.Windows.Forms;
using CommonResources;
using Microsoft.Win32;
using System.Timers;
using System.Net.Mail;
using System.Net.Mime;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Security.Cryptography;
namespace RalriTec
{
  public class TheApp : PWGGlobals.StaticGlobals
  {
    public static bool CreateDataLoggingNode = false;
    public static bool CreateVehiclesNode = true;
    public static bool UseCustomTranslation = false;
    public static bool DisplayCreditReminder = false;
    public static int MinimunCredits = 0;
    public static bool EraseFormCreditPanel = false;
    public static bool enableBackup = false;
    public static bool UseAsStandard = false;
    /// <summary>
    /// Each entry pairs a code string with a parameterless method. The methods read no state, so
    /// running the same entry twice gives the same result.
    /// </summary>
    public static CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS[] CustomTable =
    {
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P9029", P9029),  
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P9342", P9342),   
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P9415", P9415),   
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P9504", P9504),  
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P0000", P0000),
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P9074", P9074),
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P2184", P2184),  
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P2185", P2185),   
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P2186", P2186),   
      new CommonResources.CommonFunctions.s_CUSTOM_FUNCTIONS("P9588", P9588)     
    };

    /// <summary>
    /// The only entry that turns CreateVehiclesNode off and turns UseAsStandard,
    /// UseCustomTranslation and EraseFormCreditPanel on. It sets enableBackup to false explicitly,
    /// which undoes an earlier entry that turned backup on.
    /// </summary>
    static private void P9029()
    {
      CreateDataLoggingNode = true;
      EraseFormCreditPanel = true;
      CreateVehiclesNode = false;
      UseAsStandard = true;
      enableBackup = false;
      UseCustomTranslation = true;
    }
    /// <summary>
    /// Turns the reminder on with MinimunCredits 3 and enables backup. P9415, P9504, P2184, P2185,
    /// P2186 and P9588 make these same three assignments.
    /// </summary>
    static private void P9342()
    {
      DisplayCreditReminder = true;
      MinimunCredits = 3;
      enableBackup = true;
    }
    static private void P9415()
    {
      DisplayCreditReminder = true;
      MinimunCredits = 3;
      enableBackup = true;
    }
    static private void P9504()
    {
      DisplayCreditReminder = true;
      MinimunCredits = 3;
      enableBackup = true;
    }
    /// <summary>
    /// Makes the same three assignments as P9342 and also turns on CreateDataLoggingNode.
    /// </summary>
    static private void P0000()
    {
      DisplayCreditReminder = true;
      MinimunCredits = 3;
      enableBackup = true;
      CreateDataLoggingNode = true;

    }
    /// <summary>
    /// Changes only enableBackup, so DisplayCreditReminder and MinimunCredits keep whatever values
    /// they already hold.
    /// </summary>
    static private void P9074()
    {
      enableBackup = true;
    }
    static private void P2184()
    {
      DisplayCreditReminder = true;
      MinimunCredits = 3;
      enableBackup = true;
    }
    static private void P2185()
    {
      DisplayCreditReminder = true;
      MinimunCredits = 3;
      enableBackup = true;
    }
    static private void P2186()
    {
      DisplayCreditReminder = true;
      MinimunCredits = 3;
      enableBackup = true;
    }
    static private void P9588()
    {
      DisplayCreditReminder = true;
      MinimunCredits = 3;
      enableBackup = true;
    }
  }

}
