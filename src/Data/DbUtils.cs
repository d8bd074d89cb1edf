using System;
using System.Data;
using System.Data.OleDb;

namespace Kingdee.ERP.HRMS.Data
{
    public static class DbUtils
    {
        public static string ConnectionString { get; }
        public static OleDbConnection GetConnection() { throw new NotImplementedException(); }
        public static IDbDataParameter MakeGuidInParam(string name, Guid value) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeNVarCharInParam(string name, string value, int size) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeVarCharInParam(string name, string value, int size) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeLongVarWCharInParam(string name, string value) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeTextInParam(string name, string value) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeInt32InParam(string name, int value) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeInt16InParam(string name, short value) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeDecimalInParam(string name, decimal value) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeDecimalInParam(string name) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeFloatInParam(string name, float value) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeBitInParam(string name, bool value) { throw new NotImplementedException(); }
        public static IDbDataParameter MakeDateTimeInParam(string name, DateTime value) { throw new NotImplementedException(); }
        public static void RunCommand(string sql, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static void RunCommand(string sql, string connectionString, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static void RunSelectCommand(string sql, out DataTable table, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static void RunSelectCommand(string sql, Isolation isolation, out DataTable table, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static void RunSelectCommand(string sql, string connectionString, out DataTable table, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static object RunScalarCommand(string sql, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static object RunScalarCommand(string sql, Isolation isolation, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static void RunStoredProcedure(string procedureName, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static void GetValue(DataRow row, string column, out Guid value) { throw new NotImplementedException(); }
        public static void GetValue(DataRow row, string column, out string value) { throw new NotImplementedException(); }
        public static void GetValue(DataRow row, string column, out int value) { throw new NotImplementedException(); }
        public static void GetValue(DataRow row, string column, out int value, int defaultValue) { throw new NotImplementedException(); }
        public static void GetValue(DataRow row, string column, out decimal value) { throw new NotImplementedException(); }
        public static void GetValue(DataRow row, string column, out DateTime value) { throw new NotImplementedException(); }
        public static void GetValue(DataRow row, string column, out bool value) { throw new NotImplementedException(); }
        public static object GetValue(object value) { throw new NotImplementedException(); }
        public static int GetInt32Value(object value) { throw new NotImplementedException(); }
        public static int GetInt32Value(object value, int defaultValue) { throw new NotImplementedException(); }
        public static short GetInt16Value(string value) { throw new NotImplementedException(); }
        public static short GetInt16Value(string value, short defaultValue) { throw new NotImplementedException(); }
        public static Guid GetGuidValue(object value) { throw new NotImplementedException(); }
        public static string GetStringValue(object value) { throw new NotImplementedException(); }
        public static DateTime GetDateTimeValue(object value) { throw new NotImplementedException(); }
        public static float GetFloatValue(object value) { throw new NotImplementedException(); }
        public static float GetFloatValue(string value, float defaultValue) { throw new NotImplementedException(); }
        public static object GetNullValue(object value) { throw new NotImplementedException(); }
    }
}
