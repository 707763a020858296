// Stand-in for the Oracle data provider (Oracle.DataAccess.Client): no served package loads on
// net48 and there is no Oracle server here. Only the members the data layer calls; the
// connection refuses to open, so every command and adapter fails with an OracleException.
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleException : DbException
    {
        internal OracleException(string message) : base(message) { }
    }

    public sealed class OracleConnection : DbConnection
    {
        public OracleConnection(string connectionString) { ConnectionString = connectionString; }
        public override string ConnectionString { get; set; }
        public override string Database => string.Empty;
        public override string DataSource => string.Empty;
        public override string ServerVersion => string.Empty;
        /// <summary>
        /// State is fixed at Closed in this stub, while the real OracleConnection reports Open
        /// after a successful Open.
        /// </summary>
        public override ConnectionState State => ConnectionState.Closed;
        public override void Open() { throw new OracleException("No Oracle client or server is available."); }
        public override void Close() { }
        public override void ChangeDatabase(string databaseName) { Open(); }
        public override DataTable GetSchema(string collectionName, string[] restrictionValues) { Open(); return null; }
        public override DataTable GetSchema(string collectionName) { return GetSchema(collectionName, null); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { Open(); return null; }
        public new OracleCommand CreateCommand() { return new OracleCommand(null) { Connection = this }; }
        protected override DbCommand CreateDbCommand() { return CreateCommand(); }
    }

    public sealed class OracleTransaction : DbTransaction
    {
        private OracleTransaction() { }
        protected override DbConnection DbConnection => null;
        public override IsolationLevel IsolationLevel => IsolationLevel.Unspecified;
        public override void Commit() { }
        public override void Rollback() { }
    }

    public sealed class OracleCommand : DbCommand
    {
        public OracleCommand(string commandText) { CommandText = commandText; }
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Parameters gives null in this stub, unlike the real OracleCommand, which always gives a
        /// collection that parameters can be added to.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection => null;
        public override void Cancel() { }
        public override void Prepare() { }
        /// <summary>
        /// CreateParameter gives null here instead of a new OracleParameter as the real command
        /// returns.
        /// </summary>
        protected override DbParameter CreateDbParameter() { return null; }
        private void refuse() { (Connection ?? new OracleConnection(null)).Open(); }
        public override int ExecuteNonQuery() { refuse(); return 0; }
        public override object ExecuteScalar() { refuse(); return null; }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { refuse(); return null; }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }
        public OracleDataAdapter(string selectCommandText, OracleConnection connection)
            : this(new OracleCommand(selectCommandText) { Connection = connection }) { }
    }

    public sealed class OracleCommandBuilder : DbCommandBuilder
    {
        public OracleCommandBuilder(OracleDataAdapter adapter) { DataAdapter = adapter; }
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }
        protected override string GetParameterName(int parameterOrdinal) { return ":p" + parameterOrdinal; }
        protected override string GetParameterName(string parameterName) { return ":" + parameterName; }
        protected override string GetParameterPlaceholder(int parameterOrdinal) { return GetParameterName(parameterOrdinal); }
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter) { }
    }
}
