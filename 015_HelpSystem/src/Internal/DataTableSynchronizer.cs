using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;

namespace HelpSystem.Internal {

    /// <summary>
    /// Synchronizes a DataTable with a dbase, data provider is specific
    /// Should be used as follows:
    /// 
    /// If only changes you have made are to be reflected in the db use
    /// SyncTable(true, false).
    /// If only changes coming from db are to be reflected in opened instance
    /// of a DataTable that holds your backup data use SyncTable(false, true).
    /// To synchronize both ways use SyncTable(true, true).
    ///
    /// If you are responsible for syncing a DataTable that lives during the
    /// application session use StartBackgroundReceiveChanges to pull from db.
    /// That way local data are usable while transfer for changed data are
    /// running on a background thread. To use the background updated table
    /// call ProcessBackgroundReceiveChanges a bit later.
    /// </summary>
    internal class DataTableSynchronizer {
        DataTable table;
        string selectSQL;
        string connectionString;
        DbProviderFactory provider;

        public DataTableSynchronizer(DataTable table, string selectSQL, string connectionString, DbProviderFactory provider) {
            this.table = table;
            this.selectSQL = selectSQL;
            this.connectionString = connectionString;
            this.provider = provider;
        }

        /// <summary>
        /// Synchronizes DataTable usually with SQL database, data provider dependent.
        /// </summary>
        /// <param name="sendChanges">true to transfer local changes to db</param>
        /// <param name="receiveChanges">true to transfer changes from db
        /// to local DataTable</param>
        public void SyncTable(bool sendChanges, bool receiveChanges) {
            // Stop any pending background operation.
            var receiveThread = backgroundReceiveThread;
            // A fetch in flight or a result still waiting is thrown away, so
            // ProcessBackgroundReceiveChanges cannot later apply data older than this sync.
            if (receiveThread != null && receiveThread.IsAlive)
                receiveThread.Abort();
            backgroundRemoteData = null;


            // Perform receive if necessary.
            if (receiveChanges)
                RefreshTable(LoadRemoteData(), table);

            // Perform send if necessary.
            if (sendChanges) {
                // Create and open a connection object.
                DbDataAdapter adapter = provider.CreateDataAdapter();
                using (DbConnection connection = provider.CreateConnection()) {
                    connection.ConnectionString = connectionString;
                    connection.Open();

                    // Create a dataadapter w/ SqlCommand & connection.
                    DbCommand command = provider.CreateCommand();
                    command.CommandText = selectSQL;
                    command.CommandType = CommandType.Text;
                    command.Connection = connection;
                    // 600 seconds is ten minutes; LoadRemoteData sets no timeout and keeps the
                    // provider default.
                    command.CommandTimeout = 600;
                    adapter.SelectCommand = command;
                    adapter.UpdateBatchSize = 100;
                    adapter.ContinueUpdateOnError = false;

                    // Create the commands.
                    DbCommandBuilder builder = provider.CreateCommandBuilder();
                    // The command builder derives INSERT, UPDATE and DELETE from selectSQL, so the
                    // query must read a single table and return its key columns. Update sends up
                    // to 100 rows per batch, stops with an exception at the first failure, and
                    // leaves the rows it wrote Unchanged.
                    builder.DataAdapter = adapter;
                    adapter.Update(table);
                }
            }
        }

        #region BackgroundChanges

        Thread backgroundReceiveThread;
        volatile DataTable backgroundRemoteData;

        /// <summary>
        /// Begin asynchronously checking for changes on the remote server.
        /// </summary>
        public void StartBackgroundReceiveChanges() {
            // Only one fetch runs at a time; the worker clears this field when it ends, so a call
            // made meanwhile is ignored.
            if (backgroundReceiveThread != null)
                return;

            backgroundRemoteData = null;
            backgroundReceiveThread = new Thread(BackgroundReceiveChangesWorker);
            backgroundReceiveThread.IsBackground = true;
            backgroundReceiveThread.Start();
        }

        /// <summary>
        /// If remote changes were detected by a background thread, refresh the local table.
        /// </summary>
        /// <returns>true if local changes were made, false otherwise</returns>
        public bool ProcessBackgroundReceiveChanges() {
            if (backgroundRemoteData != null) {
                RefreshTable(backgroundRemoteData, table);
                backgroundRemoteData = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Worker method that asynchronously checks for changes on the remote server.
        /// </summary>
        private void BackgroundReceiveChangesWorker() {
            try {
                // If loading fails, backgroundRemoteData stays null,
                // ProcessBackgroundReceiveChanges reports no change and the local table is left as
                // it was.
                backgroundRemoteData = LoadRemoteData();
            } catch (Exception) {

            } finally {
                backgroundReceiveThread = null;
            }
        }

        #endregion

        #region ReceiveChanges

        /// <summary>
        /// Load a local DataTable with the remote data (requires select SQL be set).
        /// </summary>
        /// <returns>The DataTable containing the remote data</returns>
        DataTable LoadRemoteData() {
            // Create and open a connection object.
            using (DbConnection connection = provider.CreateConnection()) {
                connection.ConnectionString = connectionString;
                connection.Open();

                // Create a query command w/ SqlCommand & connection.
                DbCommand command = provider.CreateCommand();
                command.CommandText = selectSQL;
                command.CommandType = CommandType.Text;
                command.Connection = connection;

                DbDataReader reader = command.ExecuteReader();
                DataTable result = new DataTable();
                result.Load(reader);
                return result;
            }
        }

        /// <summary>
        /// Refresh the DataTable with the newest changes from the remote DataTable.
        /// </summary>
        /// <param name="remoteData">DataTable of new changes</param>
        /// <param name="localData">Table needing to be synched</param>
        static void RefreshTable(DataTable remoteData, DataTable localData) {
            // Be certain to copy the enumerator as the foreach loop below
            // might be changed due to deferred deletes.
            DataRow[] oldRows = new DataRow[localData.Rows.Count];
            localData.Rows.CopyTo(oldRows, 0);
            // Rows.Find needs a primary key on remoteData, and a table filled from a reader may
            // have none, so the local key columns are matched by name. If localData has no primary
            // key either, Find throws MissingPrimaryKeyException.
            if (remoteData.PrimaryKey.Length == 0) {
                DataColumn[] newPrimaryKey = new DataColumn[localData.PrimaryKey.Length];
                for (int i = 0; i < localData.PrimaryKey.Length; i++) {
                    newPrimaryKey[i] = remoteData.Columns[localData.PrimaryKey[i].ColumnName];
                }
                remoteData.PrimaryKey = newPrimaryKey;
            }
            // Delete the rows that have been removed.
            foreach (DataRow row in oldRows) {
                // Added and Modified rows carry local edits not yet sent, so they are kept even
                // when the remote copy is gone. A Deleted row missing remotely is removed
                // outright, so the next send issues no DELETE for it.
                if (row.RowState == DataRowState.Unchanged
                    || row.RowState == DataRowState.Deleted) {
                    DataRow found = remoteData.Rows.Find(GetPrimaryKey(row));
                    if (found == null)
                        localData.Rows.Remove(row);
                }
            }
            //
            // Add/update the other rows.
            try {
                // PreserveChanges writes the remote values into each row's Original version and
                // leaves Current untouched. Rows with unsent local edits therefore stay Modified
                // and are still sent by a later SyncTable(true, …), while rows new to the local
                // table arrive as Unchanged.
                localData.Load(remoteData.CreateDataReader(), LoadOption.PreserveChanges);
            } catch (ConstraintException e) {
                Trace.TraceError("A Constraint Exception occurred: {0}", e.Message);
                DataRow[] rows = localData.GetErrors();
                foreach (DataRow row in rows) {
                    // The first column is logged as the row's Id; the exception is rethrown once
                    // every error row is logged.
                    Trace.TraceError("Id = {0}; Error = \"{1}\"", row.ItemArray[0], row.RowError);
                }
                throw;
            }
        }

        /// <summary>
        /// Get the values that comprise this row's primary key.
        /// </summary>
        /// <param name="row">Row in question</param>
        /// <returns>the values</returns>
        static object[] GetPrimaryKey(DataRow row) {
            DataColumn[] columns = row.Table.PrimaryKey;
            object[] values = new object[columns.Length];

            if (row.RowState == DataRowState.Deleted)
                // The row is deleted from the table, so its current version
                // is not present.
                for (int i = 0; i < columns.Length; i++)
                    values[i] = row[columns[i], DataRowVersion.Original];
            else
                for (int i = 0; i < columns.Length; i++)
                    values[i] = row[columns[i]];

            return values;
        }

        #endregion
    }
}
