// Stand-in for the platform's data-access layer (Kingdee.BOS.SystemFramework): who is connected to which database.
using System.Globalization;

namespace Kingdee.BOS.SystemFramework
{
	public class KDConnectionInfo
	{
		public string ConnectionString { get; set; }
		public CultureInfo CurrentCultureInfo { get; set; }
		public DB DataBaseType { get; set; }
		public string UserID { get; set; }
		public string UserName { get; set; }
	}
}
