// TEMPORARY until PWGBACKUPDEFS lands
namespace RalriTec { public class UploadForm : System.Windows.Forms.Form {} public class DownloadForm : System.Windows.Forms.Form {} }
namespace MD5COMPUTE { public class MD5Comp { public bool Compare(byte[] a, byte[] b) { return true; } } }
