// Stand-in for the platform's data-access layer (Kingdee.BOS.SystemFramework): the database kinds a connection names.
namespace Kingdee.BOS.SystemFramework
{
	public enum DB
	{
		SQLServer,
		ORACLE
	}
}
