// Stand-in for the platform's data-access layer (Kingdee.BOS.SystemFramework): a named query parameter.
using System.Data;
using MySqlConnector;

namespace Kingdee.BOS.SystemFramework
{
	public class KDParameter
	{
		private readonly IDbDataParameter _parameter;

		public KDParameter(string name, string value)
		{
			_parameter = new MySqlParameter(name, value);
		}

		internal IDbDataParameter Parameter
		{
			get { return _parameter; }
		}
	}
}
