/*
 * Declares what a database wrapper supplies: open and close, transactions at a chosen isolation
 * level, data set fills, non-query commands that return affected rows, data adapter create, fill
 * and update, and schema version checks.
 */
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;

namespace DRAVIREX
{
    /// <summary>
    /// Hidden from editor completion and property grids.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    internal interface IDatabase
    {
        void Open();
        void Close();
        void Dispose();
        void BeginTransaction(IsolationLevel isoLevel);
        void CommitTransaction();
        void RollbackTransaction();
        bool IsTransactionValid();
        System.Data.DataSet FillDataSet(string sqlCommand, string dataMember);
        int ExecuteNonQuery(string sqlCommand);
        void CreateDataAdapter(string sqlCommand);
        int FillDataAdapter(System.Data.DataSet ds);
        int UpdateDataAdapter(System.Data.DataSet ds);
        int UpdateDataAdapter(System.Data.DataTable dt);
        int CompareSchemaVersions(string connectionString);
        bool UpdateSchema(string connectionString);
    }
}
