/*
 * Keeps the app's local state in one SQLite file. That state covers the signed-in user, company
 * and token, synced documents and their product lines, inventory counts, warehouses, locations and
 * several one-value scratch slots. The constructor fixes the file path and builds every table when
 * the file does not exist yet. Each database method after TextParameter first checks the shared
 * sqlite field. If no open connection is there, it opens one inside a using block and calls itself
 * again so the work runs on that connection; the block disposes the connection on return. Helpers
 * called while a connection is open, such as Command from SetUser, reuse it, so one method's
 * several statements share a connection. When an ObjectDisposedException escapes, the field is
 * cleared and the whole call is repeated.
 */
using control_inventario_ce.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;

namespace control_inventario_ce.Data
{
    /// <summary>
    /// Wraps one SQLite file and one shared connection field behind typed read and write methods.
    /// Read methods map rows by column position, so their ordinals depend on the column order fixed
    /// in CreateDatabase, or on the explicit column list of their own SELECT where one is given.
    /// </summary>
    public class Data
    {
        /// <summary>
        /// Shared connection that nested calls reuse. Each method assigns it inside its using
        /// block. After the outermost method returns, the field still refers to the disposed
        /// connection until the next call replaces it, or until an ObjectDisposedException handler
        /// sets it to null.
        /// </summary>
        private System.Data.SQLite.SQLiteConnection sqlite;
        /// <summary>
        /// Full path of the database file. Every connection string is built from it when that
        /// connection opens, so assigning a new path redirects later calls. Table creation does not
        /// run again for the new file.
        /// </summary>
        public string DbPath;

        /// <summary>
        /// Fixes the file path and makes sure the schema exists before any other method touches the
        /// file.
        /// </summary>
        public Data()
        {
            // Joins the per-user application data folder, the platform's directory separator and
            // the fixed file name; for a folder F the result is F, then the separator, then
            // data0412.sqlite.
            DbPath = string.Format("{0}{1}data0412.sqlite", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.DirectorySeparatorChar);
            CreateDatabase();
        }

        /// <summary>
        /// Returns the stored current document when its type is entrada, otherwise a blank entrada
        /// document, so the result is never null. The blank one has zero entry, number and finish,
        /// empty partner and warehouse fields, and today's date as two-digit day, two-digit month
        /// and four-digit year joined by hyphens.
        /// </summary>
        public DocumentItem Input()
        {
            DocumentItem input = InputDocument();

            // InputDocument gives null both when the document table is empty and when its single
            // row has another type, so both cases end in the placeholder below.
            if(input == null)
            {
                // itemcode, name, sub_type, currency and doc_total are not set here, so they keep
                // whatever DocumentItem assigns by default.
                return new DocumentItem() { 
                    cardcode = "",
                    cardname = "",
                    date = DateTime.Now.ToString("dd-MM-yyyy"),
                    doc_entry = 0,
                    doc_num = 0,
                    finish = 0,
                    initial_warehouse = "",
                    target_warehouse = "",
                    type = "entrada"
                };
            }

            return input;
        }

        /// <summary>
        /// Same as Input for the salida type. It returns the stored current document if that
        /// document has this type, else a blank salida document dated today.
        /// </summary>
        public DocumentItem Output()
        {
            DocumentItem output = OutputDocument();

            if (output == null)
            {
                return new DocumentItem()
                {
                    cardcode = "",
                    cardname = "",
                    date = DateTime.Now.ToString("dd-MM-yyyy"),
                    doc_entry = 0,
                    doc_num = 0,
                    finish = 0,
                    initial_warehouse = "",
                    target_warehouse = "",
                    type = "salida"
                };
            }

            return output;
        }

        /// <summary>
        /// Same pattern for the _transferencia_ type. The placeholder's type string must match the
        /// literal TransferDocument filters on, including the underscores, for the stored and blank
        /// documents to agree.
        /// </summary>
        public DocumentItem Transfer()
        {
            DocumentItem transfer = TransferDocument();

            if (transfer == null)
            {
                return new DocumentItem()
                {
                    cardcode = "",
                    cardname = "",
                    date = DateTime.Now.ToString("dd-MM-yyyy"),
                    doc_entry = 0,
                    doc_num = 0,
                    finish = 0,
                    initial_warehouse = "",
                    target_warehouse = "",
                    type = "_transferencia_"
                };
            }

            return transfer;
        }

        /// <summary>
        /// Builds the whole schema, but only when the database file is missing. An existing file is
        /// left untouched, so a table or column added here appears only in files created from then
        /// on.
        /// </summary>
        private void CreateDatabase()
        {
            if (File.Exists(DbPath) == false)
            {
                // Creates the empty file that the connection below opens.
                System.Data.SQLite.SQLiteConnection.CreateFile(DbPath);

                // The connection goes into the shared field, so every Command call below finds it
                // open and runs on it instead of opening its own. The boolean results of these
                // CREATE statements are not checked.
                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();

                    // Product lines of the synced documents, each identified by the text id and
                    // tied to a document through document_number and document_type. Products and
                    // GetSameProductDestination read this table with SELECT * and fixed ordinals 0
                    // to 24. Inserting a column in the middle would shift every ordinal after it.
                    this.Command(@"CREATE TABLE products (
                        id VARCHAR(50) NOT NULL,
                        reference_number INTEGER NULL,
                        itemcode VARCHAR(100) NULL,
                        sku VARCHAR(150) NULL,
                        name VARCHAR(200) NULL,
                        stock_document INTEGER NULL,
                        stock_read INTEGER NULL,
                        manage_batch INTEGER NULL,
                        manage_serie INTEGER NULL,
                        document_number VARCHAR(100) NULL,
                        document_type VARCHAR(50) NULL,
                        warehouse_origin VARCHAR(200) NULL,
                        warehouse_destination VARCHAR(200) NULL,
                        location TEXT NULL,
                        location_type VARCHAR(20) NULL,
                        location_quantity INTEGER NULL,
                        batch_serie_number VARCHAR(100) NULL,
                        batch_serie_expiration VARCHAR(100) NULL,
                        batch_serie_quantity INTEGER NULL,
                        linenum INTEGER NULL,
                        swap INTEGER NULL,
                        pickentry INTEGER NULL,
                        is_additional INTEGER NULL,
                        barcodes VARCHAR(250) NULL,
                        line_total VARCHAR(250) NULL);");

                    // Counted lines of inventory counts. A line is identified by document_number,
                    // itemcode, warehouse and location together. batchs holds the batch data as
                    // text.
                    this.Command(@"CREATE TABLE inventory_count (
                        document_number VARCHAR(100) NULL,
                        itemcode VARCHAR(100) NULL,
                        sku VARCHAR(100) NULL,
                        name VARCHAR(200) NULL,
                        quantity INTEGER NULL,
                        stock INTEGER NULL,
                        warehouse VARCHAR(100) NULL,
                        location VARCHAR(100) NULL,
                        batchs TEXT NULL,
                        linenum INTEGER NULL,
                        manage_batch INTEGER NULL,
                        manage_serie INTEGER NULL);");

                    // Locations belonging to an inventory count, one row per warehouse and
                    // location pair, with no uniqueness constraint.
                    this.Command(@"CREATE TABLE inventory_count_locations (
                        document_number VARCHAR(100) NULL,
                        warehouse VARCHAR(100) NULL,
                        location VARCHAR(100) NULL);");

                    // Stock snapshot filled by SaveProductInventory and SaveProductsInventory and
                    // emptied by CleanInventory. The locations column is plain text.
                    this.Command(@"CREATE TABLE inventory (
                        itemcode VARCHAR(100) NULL,
                        sku VARCHAR(150) NULL,
                        name VARCHAR(200) NULL,
                        stock INTEGER NULL,
                        warehouse VARCHAR(200) NULL,
                        manage_batch INTEGER NULL,
                        manage_serie INTEGER NULL,
                        locations TEXT NULL);");

                    // Signed-in user. isAuth treats any row here as a logged-in state, and SetUser
                    // always writes the password column as an empty string.
                    this.Command(@"CREATE TABLE user (
                        id VARCHAR(100) NOT NULL,
                        active INTEGER NOT NULL,
                        empid INTEGER NOT NULL,
                        empcode INTEGER NOT NULL,
                        first_name VARCHAR(100) NULL,
                        last_name VARCHAR(100) NULL,
                        position VARCHAR(200) NULL,
                        area VARCHAR(50) NULL,
                        phone VARCHAR(50) NULL,
                        email VARCHAR(50) NULL,
                        rut VARCHAR(20) NULL,
                        password VARCHAR(50) NULL);");

                    // documents holds every synced document, of several types side by side. The
                    // identically laid out document table below holds the one document currently
                    // open. Readers of both use ordinals 0 to 13 in this column order.
                    this.Command(@"CREATE TABLE documents (
                        doc_entry INTEGER NULL,
                        type VARCHAR(30) NULL,
                        doc_num INTEGER NULL,
                        cardname VARCHAR(200) NULL,
                        cardcode VARCHAR(200) NULL,
                        date VARCHAR(30) NULL,
                        initial_warehouse VARCHAR(50) NULL,
                        target_warehouse VARCHAR(50) NULL,
                        finish INTEGER DEFAULT 0,
                        itemcode TEXT NULL,
                        name VARCHAR(200) NULL,
                        sub_type VARCHAR(30) NULL,
                        currency VARCHAR(30) NULL,
                        doc_total TEXT NULL);");

                    // Current document table. SetDocument deletes every row before inserting one.
                    // Document, InputDocument, OutputDocument and TransferDocument read it, and
                    // CleanDocument uses its row to find the matching rows in documents and
                    // products.
                    this.Command(@"CREATE TABLE document (
                        doc_entry INTEGER NULL,
                        type VARCHAR(30) NULL,
                        doc_num INTEGER NULL,
                        cardname VARCHAR(200) NULL,
                        cardcode VARCHAR(200) NULL,
                        date VARCHAR(30) NULL,
                        initial_warehouse VARCHAR(50) NULL,
                        target_warehouse VARCHAR(50) NULL,
                        finish INTEGER DEFAULT 0,
                        itemcode VARCHAR (100) NULL,
                        name VARCHAR(200) NULL,
                        sub_type VARCHAR(30) NULL,
                        currency VARCHAR(30) NULL,
                        doc_total TEXT NULL);");

                    // Sync records appended by SetLastSync. LastSync returns the last row it
                    // reads.
                    this.Command(@"CREATE TABLE sync (
                        total INTEGER NULL,
                        time_at VARCHAR(100) NULL);");

                    // Single flag row seeded at the end of this method. FinishInitialLoad and
                    // ResetInitialLoad update that row instead of inserting, so they depend on it
                    // being there.
                    this.Command(@"CREATE TABLE initial_load (
                        finish INTEGER);");

                    // Scratch list of batch or serial numbers, replaced as a whole by
                    // SetBatchSerieTemp and cleared by RemoveBatchSerieTemp.
                    this.Command(@"CREATE TABLE batch_serie_temp (
                        number VARCHAR(100) NULL,
                        quantity INTEGER NULL,
                        expiration VARCHAR(10) NULL,
                        warehouse VARCHAR(100) NULL,
                        location VARCHAR(200) NULL,
                        itemcode VARCHAR(100) NULL);");

                    // Warehouse list replaced by SaveWarehouses. Warehouses reads manage_bin with
                    // GetInt32.
                    this.Command(@"CREATE TABLE warehouses (
                        code VARCHAR(100) NULL,
                        name VARCHAR(200) NULL,
                        manage_bin INTEGER NULL);");

                    // Bin locations per warehouse, written in multi-row batches by SaveLocations
                    // and searched by GetLocationsByWarehouse and ValidateLocation.
                    this.Command(@"CREATE TABLE locations (
                        code VARCHAR(200) NULL,
                        warehouse VARCHAR(100) NULL);");

                    // Plain list of location codes, replaced as a whole by SaveTransientLocations.
                    this.Command(@"CREATE TABLE transient_locations (
                        code VARCHAR(200) NULL);");

                    // company, read_location and token each get a value appended by a Set method
                    // and read back as the first column of the first row returned.
                    this.Command(@"CREATE TABLE company (
                        code VARCHAR(100) NULL);");

                    this.Command(@"CREATE TABLE read_location (
                        code VARCHAR(100) NULL);");

                    // Folio data per document id. SetFolioInformation deletes the id's row before
                    // inserting, so that path leaves at most one row per id.
                    this.Command(@"CREATE TABLE folio_info (
                        type VARCHAR(100) NULL,
                        folio VARCHAR(100) NULL,
                        tasa_cambio REAL NULL,
                        document_id VARCHAR(100) NOT NULL);");

                    this.Command(@"CREATE TABLE token (
                        value TEXT NULL);");

                    // Selected picking entries. SetPickingSelected appends to this table and no
                    // method here deletes from it.
                    this.Command(@"CREATE TABLE pickings_selected (
                        doc_entry INTEGER NULL);");

                    // One-row holders for the current inventory count line number and a JSON list
                    // of locations. Each is replaced by a delete followed by an insert.
                    this.Command(@"CREATE TABLE temp_inventory_count_linenum (linenum INTEGER NULL);");

                    this.Command(@"CREATE TABLE temp_locations (value TEXT NULL);");

                    // Seeds the single initial_load row with 0. IsInitialLoadFinished therefore
                    // starts out false, and the later UPDATE statements have a row to change.
                    this.Command("INSERT INTO initial_load (finish) VALUES (0);");
                }
            }
        }

        /// <summary>
        /// Binds any value as text through Convert.ToString, which turns a null into an empty
        /// string. Nullable strings therefore reach the database as '' rather than NULL, and
        /// numbers passed here go in as their string form.
        /// </summary>
        private static SQLiteParameter TextParameter(string name, object value)
        {
            return new SQLiteParameter(name, Convert.ToString(value));
        }

        /// <summary>
        /// Runs one statement without parameters and reports whether it changed at least one row. A
        /// DELETE on an empty table or an UPDATE matching nothing therefore returns false, which
        /// callers such as SetUser pass straight back.
        /// </summary>
        public bool Command(string sql)
        {
            try
            {
                // Reuses the shared connection when an outer call already opened it, so statements
                // issued from inside another method run on that method's connection.
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand(sql, sqlite);
                    var result = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    // ExecuteNonQuery gives the affected row count, and 1 or more maps to true:
                    // deleting 3 rows gives true, deleting none gives false.
                    return result >= 1 ? true : false;
                }

                // No open connection: open one for this call, run the method again so it takes the
                // branch above, and dispose the connection when that second run returns.
                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return Command(sql);
                }
            }
            catch (ObjectDisposedException ex)
            {
                // Clearing the field makes the retry take the opening branch with a fresh
                // connection instead of touching the disposed one again.
                sqlite = null;
                return Command(sql);
            }
        }

        private bool Command(string sql, params SQLiteParameter[] parameters)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand(sql, sqlite);
                    cmd.Parameters.AddRange(parameters);
                    var result = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    return result >= 1 ? true : false;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return Command(sql, parameters);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return Command(sql, parameters);
            }
        }

        /// <summary>
        /// Runs several statements in order on one command object and one connection, and stops at
        /// the first statement that changes no rows. The result is false in that case, or true when
        /// every statement changed a row. An empty list yields true because the loop body never
        /// runs.
        /// </summary>
        public bool Commands(List<string> sql)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand(sqlite);
                    var result = true;

                    foreach (var c in sql)
                    {
                        // Only the command text is swapped between statements; the command object
                        // and the connection stay the same.
                        cmd.CommandText = c;
                        var r = cmd.ExecuteNonQuery();
                        result = r >= 1 ? true : false;

                        // Statements after one that changed nothing are not run. Those already run
                        // stay applied, since no transaction is opened around the loop.
                        if (!result)
                            break;
                    }

                    cmd.Dispose();
                    return result;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return Commands(sql);
                }
            }
            catch (Exception ex)
            {
                // Unlike the single-statement versions, any exception is passed on to the caller
                // after the field is cleared, so the next call opens a new connection.
                sqlite = null;
                throw ex;
            }
        }

        /// <summary>
        /// Runs one parameterised statement once per row of parameters, so three rows mean three
        /// executions of the same INSERT. It stops at the first execution that changes no rows and
        /// returns false. Otherwise it returns true, including for an empty row list.
        /// </summary>
        private bool Commands(string sql, List<SQLiteParameter[]> rows)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand(sql, sqlite);
                    var result = true;

                    foreach (var row in rows)
                    {
                        // Clears the previous row's values so each execution sees only its own
                        // parameters. Their names must match the placeholders in sql.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(row);
                        var r = cmd.ExecuteNonQuery();
                        result = r >= 1 ? true : false;

                        if (!result)
                            break;
                    }

                    cmd.Dispose();
                    return result;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return Commands(sql, rows);
                }
            }
            catch (Exception ex)
            {
                // Rethrows every exception after clearing the field. SaveProductsInventory is the
                // caller that turns such a failure into false.
                sqlite = null;
                throw ex;
            }
        }

        /// <summary>
        /// Reports whether the user table has any row at all. The row's contents are not read, so a
        /// stored user with any values counts as authenticated.
        /// </summary>
        public bool isAuth()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM user;", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }
                    
                    cmd.Dispose();
                    reader.Close();
                    return false;
                }

                // Opens a connection for this check only and reruns it on that connection.
                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return isAuth();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return isAuth();
            }
        }

        /// <summary>
        /// With null, empties the user table and returns whether anything was deleted, so clearing
        /// an already empty table gives false. Otherwise it inserts the user without removing
        /// earlier rows. Clearing first with null is what keeps the table at a single user.
        /// </summary>
        public bool SetUser(User user)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    if (user == null)
                    {
                        return this.Command("DELETE FROM user");
                    }
                    else
                    {
                        // active, empid and empcode are formatted into the SQL text as numbers.
                        // The remaining fields go in as text parameters, and password is written
                        // as an empty literal.
                        return this.Command($@"INSERT INTO user (id, active, empid, empcode, first_name, last_name, position, area, phone, email, rut, password) VALUES (@id, {user.active}, {user.empid}, {user.empcode}, @first_name, @last_name, @position, @area, @phone, @email, @rut, '');",
                            TextParameter("@id", user.id),
                            TextParameter("@first_name", user.first_name),
                            TextParameter("@last_name", user.last_name),
                            TextParameter("@position", user.position),
                            TextParameter("@area", user.area),
                            TextParameter("@phone", user.phone),
                            TextParameter("@email", user.email),
                            TextParameter("@rut", user.rut));
                    }
                }

                // The rerun below finds this connection open, so both the branch choice and the
                // nested Command call run on it.
                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SetUser(user);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SetUser(user);
            }
        }

        /// <summary>
        /// Builds a User from every row and keeps the last one built, returning null for an empty
        /// table. Columns are read by position in the user table's order. password is set to an
        /// empty string instead of being read.
        /// </summary>
        public User User()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM user;", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        User user = null;
                        
                        // Each pass overwrites user, so with several rows the last one read wins.
                        while (reader.Read())
                        {
                            user = new User()
                            {
                                id = reader.GetString(0),
                                active = reader.GetInt32(1),
                                empid = reader.GetInt32(2),
                                empcode = reader.GetInt32(3),
                                first_name = reader.GetString(4),
                                last_name = reader.GetString(5),
                                position = reader.GetString(6),
                                area = reader.GetString(7),
                                phone = reader.GetString(8),
                                email = reader.GetString(9),
                                rut = reader.GetString(10),
                                password = ""
                            };
                        }

                        cmd.Dispose();
                        reader.Close();
                        return user;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.User();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.User();
            }
        }

        /// <summary>
        /// Null empties the company table. Any other code is appended, so the table can hold
        /// several rows, while Company returns only the first one read.
        /// </summary>
        public bool SetCompany(string CompanyCode)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    if (CompanyCode == null)
                    {
                        return this.Command("DELETE FROM company");
                    }
                    else
                    {
                        return this.Command("INSERT INTO company (code) VALUES (@code);", TextParameter("@code", CompanyCode));
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SetCompany(CompanyCode);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SetCompany(CompanyCode);
            }
        }

        /// <summary>
        /// Returns the first column of the first company row, or null when the table is empty.
        /// </summary>
        public string Company()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM company;", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        // Only one row is read; any further rows are left unread.
                        reader.Read();
                        var result = reader.GetString(0);
                        cmd.Dispose();
                        reader.Close();
                        return result;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.Company();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.Company();
            }
        }

        /// <summary>
        /// Same pattern as SetCompany for read_location: null clears the table, and a code is
        /// appended.
        /// </summary>
        public bool SetReadLocation(string Code)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    if (Code == null)
                    {
                        return this.Command("DELETE FROM read_location");
                    }
                    else
                    {
                        return this.Command("INSERT INTO read_location (code) VALUES (@code);", TextParameter("@code", Code));
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SetReadLocation(Code);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SetReadLocation(Code);
            }
        }

        /// <summary>
        /// Returns the first stored read_location code, or null when none is stored.
        /// </summary>
        public string ReadLocation()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM read_location;", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        reader.Read();
                        var result = reader.GetString(0);
                        cmd.Dispose();
                        reader.Close();
                        return result;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.ReadLocation();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.ReadLocation();
            }
        }

        /// <summary>
        /// Replaces the folio data for one document id. The id's existing row is deleted first,
        /// then a new row is inserted only when folio is not null. A null folio therefore just
        /// clears the id and returns true; otherwise the insert's result is returned.
        /// </summary>
        public bool SetFolioInformation(string id, string type, string folio, decimal? tasaCambio)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    // The delete's result is not checked, since a new id has nothing to delete.
                    this.Command("DELETE FROM folio_info WHERE document_id = @id;", TextParameter("@id", id));

                    if (folio != null)
                    {
                        // A null tasaCambio goes through TextParameter as an empty string, which
                        // stays text in the REAL column. A number is stored from its string form.
                        return this.Command("INSERT INTO folio_info (type, folio, tasa_cambio, document_id) VALUES (@type, @folio, @tasa_cambio, @id);",
                            TextParameter("@type", type),
                            TextParameter("@folio", folio),
                            TextParameter("@tasa_cambio", tasaCambio),
                            TextParameter("@id", id));
                    }

                    return true;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SetFolioInformation(id, type, folio, tasaCambio);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SetFolioInformation(id, type, folio, tasaCambio);
            }
        }

        /// <summary>
        /// Reads the folio row for a document id and packs it into one string, type then folio then
        /// rate, joined by colons. It returns null when the id has no row. A row with type T, folio
        /// 100 and no rate gives T:100:0.
        /// </summary>
        public string ReadFolioInformation(string id)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    // The rate is cast to text so that a stored number and a stored empty string
                    // can both be read with GetString and handled by the same parse step.
                    var cmd = new System.Data.SQLite.SQLiteCommand("SELECT type, folio, CAST(tasa_cambio AS TEXT) FROM folio_info WHERE document_id = @id;", sqlite);
                    cmd.Parameters.Add(TextParameter("@id", id));
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        reader.Read();

                        string type = reader.GetString(0);
                        string folio = reader.GetString(1);
                        double tasaCambio = 0;

                        // The rate stays 0 when the column is NULL or blank, or when the helper's
                        // TryParseDouble fails. Only a successful parse replaces it.
                        if(!reader.IsDBNull(2))
                        {
                            string val = reader.GetString(2);
                            if(val != null && val.Trim() != "")
                            {
                                double temp;
                                if(val.TryParseDouble(out temp))
                                {
                                    tasaCambio = temp;
                                }
                            }
                        }

                        cmd.Dispose();
                        reader.Close();

                        return $"{type}:{folio}:{tasaCambio}";
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ReadFolioInformation(id);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ReadFolioInformation(id);
            }
        }

        /// <summary>
        /// Null removes every stored token. A value is appended as a new row, and Token returns the
        /// first row read, so clearing before setting leaves the new value as the only one.
        /// </summary>
        public bool SetToken(string Token)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    if (Token == null)
                    {
                        return this.Command("DELETE FROM token");
                    }
                    else
                    {
                        return this.Command("INSERT INTO token (value) VALUES (@value);", TextParameter("@value", Token));
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SetToken(Token);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SetToken(Token);
            }
        }

        /// <summary>
        /// Returns the first stored token, or null when none is stored.
        /// </summary>
        public string Token()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM token;", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        reader.Read();
                        var result = reader.GetString(0);
                        cmd.Dispose();
                        reader.Close();
                        return result;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.Token();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.Token();
            }
        }

        /// <summary>
        /// True when the current-document table holds a row, whatever its type.
        /// </summary>
        public bool ExistDocument()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM document;", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }

                    cmd.Dispose();
                    reader.Close();
                    return false;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ExistDocument();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ExistDocument();
            }
        }

        /// <summary>
        /// Checks documents for any row, or for a row of the given type when type is non-empty;
        /// null and empty both mean any type. LIMIT 1 ends the query at the first match.
        /// </summary>
        public bool ExistDocuments(string type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    // The WHERE clause and its parameter are added under the same condition. The
                    // trailing space keeps LIMIT apart from the placeholder.
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM documents {(String.IsNullOrEmpty(type) ? "" : "WHERE type = @type ")}LIMIT 1;", sqlite);
                    if (!String.IsNullOrEmpty(type))
                    {
                        cmd.Parameters.Add(TextParameter("@type", type));
                    }
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }

                    cmd.Dispose();
                    reader.Close();
                    return false;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ExistDocuments(type);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ExistDocuments(type);
            }
        }

        /// <summary>
        /// True when documents holds a row with both this type and this doc_entry.
        /// </summary>
        public bool ExistDocumentById(string type, string docentry)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand("SELECT * FROM documents WHERE type = @type AND doc_entry = @docentry LIMIT 1;", sqlite);
                    cmd.Parameters.Add(TextParameter("@type", type));
                    // docentry is bound as the string given, not through TextParameter. Because
                    // the column has INTEGER affinity, SQLite compares numerically, so the text 42
                    // matches a stored 42.
                    cmd.Parameters.Add(new SQLiteParameter("@docentry", docentry));
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }

                    cmd.Dispose();
                    reader.Close();
                    return false;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ExistDocumentById(type, docentry);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ExistDocumentById(type, docentry);
            }
        }

        /// <summary>
        /// Makes the given document the current one by deleting whatever the document table holds
        /// and then inserting this one. The insert's result is returned. The delete's result is
        /// ignored, so an empty table is not treated as a failure.
        /// </summary>
        public bool SetDocument(DocumentItem document)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    this.Command("DELETE FROM document;");

                    // doc_entry, doc_num and finish are formatted into the SQL text as numbers.
                    // Every other field is a text parameter, so a null field is stored as an empty
                    // string and reads back as one.
                    var sql = $"INSERT INTO document (doc_entry, type, doc_num, cardname, cardcode, date, initial_warehouse, target_warehouse, finish, itemcode, name, sub_type, currency, doc_total) VALUES ({document.doc_entry}, @type, {document.doc_num}, @cardname, @cardcode, @date, @initial_warehouse, @target_warehouse, {document.finish}, @itemcode, @name, @sub_type, @currency, @doc_total);";
                    return this.Command(sql,
                        TextParameter("@type", document.type),
                        TextParameter("@cardname", document.cardname),
                        TextParameter("@cardcode", document.cardcode),
                        TextParameter("@date", document.date),
                        TextParameter("@initial_warehouse", document.initial_warehouse),
                        TextParameter("@target_warehouse", document.target_warehouse),
                        TextParameter("@itemcode", document.itemcode),
                        TextParameter("@name", document.name),
                        TextParameter("@sub_type", document.sub_type),
                        TextParameter("@currency", document.currency),
                        TextParameter("@doc_total", document.doc_total));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SetDocument(document);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SetDocument(document);
            }
        }

        /// <summary>
        /// Appends the document to documents without checking for an existing row with the same
        /// entry and type. ExistDocumentById answers that question when duplicates matter.
        /// </summary>
        public bool AddDocument(DocumentItem document)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var sql = $"INSERT INTO documents (doc_entry, type, doc_num, cardname, cardcode, date, initial_warehouse, target_warehouse, finish, itemcode, name, sub_type, currency, doc_total) VALUES ({document.doc_entry}, @type, {document.doc_num}, @cardname, @cardcode, @date, @initial_warehouse, @target_warehouse, {document.finish}, @itemcode, @name, @sub_type, @currency, @doc_total)";
                    return this.Command(sql,
                        TextParameter("@type", document.type),
                        TextParameter("@cardname", document.cardname),
                        TextParameter("@cardcode", document.cardcode),
                        TextParameter("@date", document.date),
                        TextParameter("@initial_warehouse", document.initial_warehouse),
                        TextParameter("@target_warehouse", document.target_warehouse),
                        TextParameter("@itemcode", document.itemcode),
                        TextParameter("@name", document.name),
                        TextParameter("@sub_type", document.sub_type),
                        TextParameter("@currency", document.currency),
                        TextParameter("@doc_total", document.doc_total));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return AddDocument(document);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return AddDocument(document);
            }
        }

        /// <summary>
        /// Rewrites the current document row whose doc_entry matches the given one. doc_total is
        /// not in the SET list, so it keeps its stored value. The result is false when no row has
        /// that entry, for example after SetDocument stored a different document.
        /// </summary>
        public bool UpdateDocument(DocumentItem document)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var sql = $@"
                        UPDATE document
                        SET 
                            type = @type,
                            doc_num = {document.doc_num},
                            cardname = @cardname,
                            cardcode = @cardcode,
                            date = @date,
                            initial_warehouse = @initial_warehouse,
                            target_warehouse = @target_warehouse,
                            finish = {document.finish},
                            itemcode = @itemcode,
                            name = @name,
                            sub_type = @sub_type,
                            currency = @currency
                        WHERE doc_entry = {document.doc_entry};";
                    // Only ten text parameters are passed; doc_total has no placeholder in this
                    // statement.
                    return this.Command(sql,
                        TextParameter("@type", document.type),
                        TextParameter("@cardname", document.cardname),
                        TextParameter("@cardcode", document.cardcode),
                        TextParameter("@date", document.date),
                        TextParameter("@initial_warehouse", document.initial_warehouse),
                        TextParameter("@target_warehouse", document.target_warehouse),
                        TextParameter("@itemcode", document.itemcode),
                        TextParameter("@name", document.name),
                        TextParameter("@sub_type", document.sub_type),
                        TextParameter("@currency", document.currency));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return UpdateDocument(document);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return UpdateDocument(document);
            }
        }

        /// <summary>
        /// Reads the current document and keeps the last row read if several exist, or returns null
        /// when the table is empty. All fourteen columns are read by position, the text columns
        /// through GetString.
        /// </summary>
        public DocumentItem Document()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM document;", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        DocumentItem document = null;

                        // Each row read replaces the previous object, so only the final row
                        // survives the loop.
                        while (reader.Read())
                        {
                            document = new DocumentItem()
                            {
                                doc_entry = reader.GetInt32(0),
                                type = reader.GetString(1),
                                doc_num = reader.GetInt32(2),
                                cardname = reader.GetString(3),
                                cardcode = reader.GetString(4),
                                date = reader.GetString(5),
                                initial_warehouse = reader.GetString(6),
                                target_warehouse = reader.GetString(7),
                                finish = reader.GetInt32(8),
                                itemcode = reader.GetString(9),
                                name = reader.GetString(10),
                                sub_type = reader.GetString(11),
                                currency = reader.GetString(12),
                                doc_total = reader.GetString(13)
                            };
                        }

                        cmd.Dispose();
                        reader.Close();
                        return document;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.Document();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.Document();
            }
        }

        /// <summary>
        /// Returns the current document only when its type is entrada, else null. Only the first
        /// nine columns are read: itemcode, name and sub_type are set to empty strings, and
        /// currency and doc_total are not set.
        /// </summary>
        public DocumentItem InputDocument()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM document WHERE type = 'entrada';", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        DocumentItem document = null;

                        while (reader.Read())
                        {
                            document = new DocumentItem()
                            {
                                doc_entry = reader.GetInt32(0),
                                type = reader.GetString(1),
                                doc_num = reader.GetInt32(2),
                                cardname = reader.GetString(3),
                                cardcode = reader.GetString(4),
                                date = reader.GetString(5),
                                initial_warehouse = reader.GetString(6),
                                target_warehouse = reader.GetString(7),
                                finish = reader.GetInt32(8),
                                itemcode = "",
                                name = "",
                                sub_type = ""
                            };
                        }

                        cmd.Dispose();
                        reader.Close();
                        return document;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.InputDocument();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.InputDocument();
            }
        }

        /// <summary>
        /// Same reader as InputDocument, filtered on the salida type; Output supplies a placeholder
        /// when this returns null.
        /// </summary>
        public DocumentItem OutputDocument()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM document WHERE type = 'salida';", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        DocumentItem document = null;

                        while (reader.Read())
                        {
                            document = new DocumentItem()
                            {
                                doc_entry = reader.GetInt32(0),
                                type = reader.GetString(1),
                                doc_num = reader.GetInt32(2),
                                cardname = reader.GetString(3),
                                cardcode = reader.GetString(4),
                                date = reader.GetString(5),
                                initial_warehouse = reader.GetString(6),
                                target_warehouse = reader.GetString(7),
                                finish = reader.GetInt32(8),
                                itemcode = "",
                                name = "",
                                sub_type = ""
                            };
                        }

                        cmd.Dispose();
                        reader.Close();
                        return document;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.OutputDocument();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.OutputDocument();
            }
        }

        /// <summary>
        /// Same reader filtered on the _transferencia_ type; Transfer supplies a placeholder when
        /// this returns null.
        /// </summary>
        public DocumentItem TransferDocument()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM document WHERE type = '_transferencia_';", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        DocumentItem document = null;

                        while (reader.Read())
                        {
                            document = new DocumentItem()
                            {
                                doc_entry = reader.GetInt32(0),
                                type = reader.GetString(1),
                                doc_num = reader.GetInt32(2),
                                cardname = reader.GetString(3),
                                cardcode = reader.GetString(4),
                                date = reader.GetString(5),
                                initial_warehouse = reader.GetString(6),
                                target_warehouse = reader.GetString(7),
                                finish = reader.GetInt32(8),
                                itemcode = "",
                                name = "",
                                sub_type = ""
                            };
                        }

                        cmd.Dispose();
                        reader.Close();
                        return document;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.TransferDocument();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.TransferDocument();
            }
        }

        /// <summary>
        /// True when documents has at least one row of any type, the same answer ExistDocuments
        /// gives for an empty type.
        /// </summary>
        public bool WithPendients()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM documents LIMIT 1;", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return false;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return WithPendients();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return WithPendients();
            }
        }

        /// <summary>
        /// Lists documents of one type, or all documents when type is null or empty, in the order
        /// SQLite returns them. An empty table gives an empty list, not null.
        /// </summary>
        public List<DocumentItem> Documents(string type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    // Builds either an unfiltered select or one with a type placeholder. The
                    // parameter below is added only in the second case, matching the text.
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM documents{(string.IsNullOrEmpty(type) == true ? ";" : " WHERE type = @type;")}", sqlite);
                    if (!string.IsNullOrEmpty(type))
                    {
                        cmd.Parameters.Add(TextParameter("@type", type));
                    }
                    var reader = cmd.ExecuteReader();
                    // Created before the row check so both branches return a list.
                    var documents = new List<DocumentItem>();

                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            DocumentItem document = new DocumentItem()
                            {
                                doc_entry = reader.GetInt32(0),
                                type = reader.GetString(1),
                                doc_num = reader.GetInt32(2),
                                cardname = reader.GetString(3),
                                cardcode = reader.GetString(4),
                                date = reader.GetString(5),
                                initial_warehouse = reader.GetString(6),
                                target_warehouse = reader.GetString(7),
                                finish = reader.GetInt32(8),
                                itemcode = reader.GetString(9),
                                name = reader.GetString(10),
                                sub_type = reader.GetString(11),
                                currency = reader.GetString(12),
                                doc_total = reader.GetString(13),
                            };
                            documents.Add(document);
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                    }

                    return documents;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return Documents(type);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return Documents(type);
            }
        }

        /// <summary>
        /// True when a product line with this itemcode exists under the given document number and
        /// type. All three values are compared as text.
        /// </summary>
        public bool ExistProduct(string itemcode, string doc_number, string type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    string sql = "SELECT itemcode FROM products WHERE itemcode = @itemcode AND document_number = @doc_number AND document_type = @type;";
                    var cmd = new System.Data.SQLite.SQLiteCommand(sql, sqlite);
                    cmd.Parameters.Add(TextParameter("@itemcode", itemcode));
                    cmd.Parameters.Add(TextParameter("@doc_number", doc_number));
                    cmd.Parameters.Add(TextParameter("@type", type));

                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }

                    cmd.Dispose();
                    reader.Close();
                    return false;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ExistProduct(itemcode, doc_number, type);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ExistProduct(itemcode, doc_number, type);
            }
        }

        /// <summary>
        /// True when a product line with this id exists.
        /// </summary>
        public bool ExistProductById(string id)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    string sql = "SELECT itemcode FROM products WHERE id = @id;";
                    var cmd = new System.Data.SQLite.SQLiteCommand(sql, sqlite);
                    cmd.Parameters.Add(TextParameter("@id", id));

                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }

                    cmd.Dispose();
                    reader.Close();
                    return false;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ExistProductById(id);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ExistProductById(id);
            }
        }

        /// <summary>
        /// Lists every stored warehouse. It returns null rather than an empty list when none are
        /// stored, so the result needs a null check, unlike Documents or GetLocationsByWarehouse.
        /// </summary>
        public List<Warehouse> Warehouses()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM warehouses;", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (!reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }

                    var warehouses = new List<Warehouse>();

                    while (reader.Read())
                    {
                        warehouses.Add(new Warehouse()
                        {
                            code = reader.GetString(0),
                            name = reader.GetString(1),
                            manage_bin = reader.GetInt32(2)
                        });
                    }

                    cmd.Dispose();
                    reader.Close();
                    return warehouses;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return Warehouses();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return Warehouses();
            }
        }

        /// <summary>
        /// True when the document has at least one product line of this type. LIMIT 1 stops the
        /// query at the first match.
        /// </summary>
        public bool ExistProducts(string doc_number, string type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand("SELECT * FROM products WHERE document_number = @doc_number AND document_type = @type LIMIT 1;", sqlite);
                    cmd.Parameters.Add(TextParameter("@doc_number", doc_number));
                    cmd.Parameters.Add(TextParameter("@type", type));
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return false;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ExistProducts(doc_number, type);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ExistProducts(doc_number, type);
            }
        }

        /// <summary>
        /// Sets the read quantity of one product line by id, with stock formatted into the SQL
        /// text. The result is false when no line has that id.
        /// </summary>
        public bool UpdateStock(int stock, string id)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var sql = $"UPDATE products SET stock_read = {stock} WHERE id = @id;";
                    return this.Command(sql, TextParameter("@id", id));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return UpdateStock(stock, id);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return UpdateStock(stock, id);
            }
        }

        /// <summary>
        /// Moves a product line to another destination warehouse. In the same statement it sets
        /// location and location_type to NULL and location_quantity to 0. Products later reads
        /// those NULLs back as empty strings.
        /// </summary>
        public bool UpdateWarehouse(string id, string warehouse)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var sql = "UPDATE products SET warehouse_destination = @warehouse, location = NULL, location_quantity = 0, location_type = NULL WHERE id = @id;";
                    return this.Command(sql, TextParameter("@warehouse", warehouse), TextParameter("@id", id));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return UpdateWarehouse(id, warehouse);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return UpdateWarehouse(id, warehouse);
            }
        }

        /// <summary>
        /// Sets the location and its quantity on one product line by id, leaving location_type as
        /// it was.
        /// </summary>
        public bool UpdateLocation(string location, int location_quantity, string id)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var sql = $"UPDATE products SET location = @location, location_quantity = {location_quantity} WHERE id = @id;";
                    return this.Command(sql, TextParameter("@location", location), TextParameter("@id", id));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return UpdateLocation(location, location_quantity, id);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return UpdateLocation(location, location_quantity, id);
            }
        }

        /// <summary>
        /// Writes the product's location, location type and quantity onto the row with its id. It
        /// returns true even when no row matched, because the Command result is not used.
        /// </summary>
        public bool UpdatePositions(Product product)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    string sql = $"UPDATE products SET location = @location, location_type = @location_type, location_quantity = {product.location_quantity} WHERE id = @id;";
                    this.Command(sql,
                        TextParameter("@location", product.location),
                        TextParameter("@location_type", product.location_type),
                        TextParameter("@id", product.id));
                    return true;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return UpdatePositions(product);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return UpdatePositions(product);
            }
        }

        /// <summary>
        /// Writes batch or serial number, expiration and quantity onto the row with the product's
        /// id. Like UpdatePositions, it returns true whatever the update matched.
        /// </summary>
        public bool UpdateBatchSeries(Product product)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    string sql = $"UPDATE products SET batch_serie_number = @batch_serie_number, batch_serie_expiration = @batch_serie_expiration, batch_serie_quantity = {product.batch_serie_quantity} WHERE id = @id;";
                    this.Command(sql,
                        TextParameter("@batch_serie_number", product.batch_serie_number),
                        TextParameter("@batch_serie_expiration", product.batch_serie_expiration),
                        TextParameter("@id", product.id));
                    return true;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return UpdateBatchSeries(product);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return UpdateBatchSeries(product);
            }
        }

        /// <summary>
        /// Reads the scratch batch list, or returns null when it is empty. The table has no
        /// document or line columns, so those fields are set to null and 0.
        /// </summary>
        public List<BatchSerieNumber> GetBatchSerieTemp()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand("SELECT * FROM batch_serie_temp", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (!reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }

                    var items = new List<BatchSerieNumber>();

                    while (reader.Read())
                    {
                        var item = new BatchSerieNumber
                        {
                            number = reader.GetString(0),
                            quantity = reader.GetInt32(1),
                            expiration = reader.GetString(2),
                            warehouse = reader.GetString(3),
                            location = reader.GetString(4),
                            itemcode = reader.GetString(5),
                            document_number = null,
                            document_type = null,
                            linenum = 0
                        };

                        items.Add(item);
                    }

                    // The reader is disposed here instead of closed; both release it.
                    cmd.Dispose();
                    reader.Dispose();

                    return items;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return GetBatchSerieTemp();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return GetBatchSerieTemp();
            }
        }

        /// <summary>
        /// Replaces the scratch batch list by deleting all rows and then inserting one per item. It
        /// returns true whatever the inserts report. items must not be null, since it is enumerated
        /// without a check.
        /// </summary>
        public bool SetBatchSerieTemp(List<BatchSerieNumber> items)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    // Clearing first makes the table match the new list exactly, including ending
                    // up empty for an empty list.
                    this.Command("DELETE FROM batch_serie_temp;");

                    foreach (var item in items)
                    {
                        // quantity is formatted into the SQL text; the other fields are text
                        // parameters.
                        this.Command($"INSERT INTO batch_serie_temp (number, quantity, expiration, warehouse, location, itemcode) VALUES (@number, {item.quantity}, @expiration, @warehouse, @location, @itemcode);",
                            TextParameter("@number", item.number),
                            TextParameter("@expiration", item.expiration),
                            TextParameter("@warehouse", item.warehouse),
                            TextParameter("@location", item.location),
                            TextParameter("@itemcode", item.itemcode));
                    }

                    return true;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SetBatchSerieTemp(items);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SetBatchSerieTemp(items);
            }
        }

        /// <summary>
        /// Empties the scratch batch list and returns nothing, whether or not rows were there.
        /// </summary>
        public void RemoveBatchSerieTemp()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    this.Command("DELETE FROM batch_serie_temp;");
                    return;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    RemoveBatchSerieTemp();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                RemoveBatchSerieTemp();
            }
        }

        /// <summary>
        /// Replaces the warehouse list. A null list just empties the table, and the method returns
        /// true either way.
        /// </summary>
        public bool SaveWarehouses(List<Warehouse> warehouses)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    this.Command("DELETE FROM warehouses;");

                    if (warehouses != null)
                    {
                        foreach (var item in warehouses)
                        {
                            // manage_bin is formatted into the SQL text; code and name are
                            // parameters.
                            this.Command($"INSERT INTO warehouses (code, name, manage_bin) VALUES (@code, @name, {item.manage_bin});",
                                TextParameter("@code", item.code),
                                TextParameter("@name", item.name));
                        }
                    }

                    return true;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SaveWarehouses(warehouses);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SaveWarehouses(warehouses);
            }
        }

        /// <summary>
        /// Inserts one product line. Integer fields are formatted into the SQL text and text fields
        /// are parameters, so null strings are stored as empty strings. The column list puts
        /// pickentry before swap, unlike the table, and the values follow the list's order.
        /// </summary>
        public bool AddProduct(Product product)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var sql = $"INSERT INTO products (id, reference_number, itemcode, sku, name, stock_document, stock_read, manage_batch, manage_serie, document_number, document_type, warehouse_origin, warehouse_destination, location, location_type, location_quantity, batch_serie_number, batch_serie_expiration, batch_serie_quantity, linenum, pickentry, swap, is_additional, barcodes, line_total) VALUES (@id, {product.reference_number}, @itemcode, @sku, @name, {product.stock_document}, {product.stock_read}, {product.manage_batch}, {product.manage_serie}, @document_number, @document_type, @warehouse_origin, @warehouse_destination, @location, @location_type, {product.location_quantity}, @batch_serie_number, @batch_serie_expiration, {product.batch_serie_quantity}, {product.linenum}, {product.pickentry}, {product.swap}, {product.is_additional}, @barcodes, @line_total);";
                    return this.Command(sql,
                        TextParameter("@id", product.id),
                        TextParameter("@itemcode", product.itemcode),
                        TextParameter("@sku", product.sku),
                        TextParameter("@name", product.name),
                        TextParameter("@document_number", product.document_number),
                        TextParameter("@document_type", product.document_type),
                        TextParameter("@warehouse_origin", product.warehouse_origin),
                        TextParameter("@warehouse_destination", product.warehouse_destination),
                        TextParameter("@location", product.location),
                        TextParameter("@location_type", product.location_type),
                        TextParameter("@batch_serie_number", product.batch_serie_number),
                        TextParameter("@batch_serie_expiration", product.batch_serie_expiration),
                        TextParameter("@barcodes", product.barcodes),
                        TextParameter("@line_total", product.line_total));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return AddProduct(product);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return AddProduct(product);
            }
        }

        /// <summary>
        /// Inserts one inventory snapshot row. stock and the two manage flags are formatted into
        /// the SQL text.
        /// </summary>
        public bool SaveProductInventory(InventoryItem product)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    return this.Command($"INSERT INTO inventory (itemcode, sku, name, stock, warehouse, manage_batch, manage_serie, locations) VALUES (@itemcode, @sku, @name, {product.stock}, @warehouse, {product.manage_batch}, {product.manage_serie}, @locations);",
                        TextParameter("@itemcode", product.itemcode),
                        TextParameter("@sku", product.sku),
                        TextParameter("@name", product.name),
                        TextParameter("@warehouse", product.warehouse),
                        TextParameter("@locations", product.locations));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SaveProductInventory(product);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SaveProductInventory(product);
            }
        }

        /// <summary>
        /// Inserts many inventory rows through one INSERT that is run once per item. Numeric fields
        /// are bound as typed parameters and text fields through TextParameter. The result is true
        /// when every insert added a row or the list is empty, and false when an insert adds
        /// nothing or throws.
        /// </summary>
        public bool SaveProductsInventory(List<InventoryItem> products)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var inserts = new List<SQLiteParameter[]>();

                    foreach (var item in products)
                    {
                        // Each array's parameter names must match the placeholders of the INSERT
                        // passed to Commands below.
                        inserts.Add(new SQLiteParameter[]
                        {
                            TextParameter("@itemcode", item.itemcode),
                            TextParameter("@sku", item.sku),
                            TextParameter("@name", item.name),
                            new SQLiteParameter("@stock", item.stock),
                            TextParameter("@warehouse", item.warehouse),
                            new SQLiteParameter("@manage_batch", item.manage_batch),
                            new SQLiteParameter("@manage_serie", item.manage_serie),
                            TextParameter("@locations", item.locations)
                        });
                    }

                    return this.Commands("INSERT INTO inventory (itemcode, sku, name, stock, warehouse, manage_batch, manage_serie, locations) " +
                        "VALUES (@itemcode, @sku, @name, @stock, @warehouse, @manage_batch, @manage_serie, @locations);", inserts);
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SaveProductsInventory(products);
                }
            }
            catch (Exception ex)
            {
                // A disposed connection leads to a full retry. Any other failure, including one
                // rethrown by Commands, ends in false with the field cleared. Rows inserted before
                // the failure stay in the table.
                if (ex is System.ObjectDisposedException)
                {
                    sqlite = null;
                    return SaveProductsInventory(products);
                }

                sqlite = null;

                return false;
            }
        }

        /// <summary>
        /// Empties the inventory snapshot. The result is false when the table was already empty.
        /// </summary>
        public bool CleanInventory()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {

                    return this.Command("DELETE FROM inventory;");
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return CleanInventory();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return CleanInventory();
            }
        }

        /// <summary>
        /// Totals the read quantity of each document line and returns the lines whose total differs
        /// from the document quantity. Rows are grouped by linenum; each group keeps the largest
        /// stock_document seen and the sum of its read values. The returned products carry only
        /// itemcode, stock_document and stock_read, and their linenum stays 0.
        /// </summary>
        public List<Product> ProductsWithDifference(string doc_number, string type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    string sql = "";

                    // For picking and transferencia, the read value of a row is stock_read as
                    // stored.
                    if (type == "picking" || type == "transferencia")
                    {
                        sql = "SELECT linenum, itemcode, stock_document, stock_read FROM products WHERE document_number = @doc_number AND document_type = @type;";
                    }
                    else
                    {
                        // Other types take the first non-zero of location_quantity and
                        // batch_serie_quantity, then stock_read, then 0. A row with
                        // location_quantity 0, batch_serie_quantity 3 and stock_read 5 counts as
                        // 3. A row with both quantities 0 and stock_read NULL counts as 0.
                        sql = "SELECT linenum, itemcode, stock_document, COALESCE((CASE WHEN location_quantity = 0 THEN NULL ELSE location_quantity END), (CASE WHEN batch_serie_quantity = 0 THEN NULL ELSE batch_serie_quantity END), stock_read, 0) FROM products WHERE document_number = @doc_number AND document_type = @type;";
                    }

                    var cmd = new System.Data.SQLite.SQLiteCommand(sql, sqlite);
                    cmd.Parameters.Add(TextParameter("@doc_number", doc_number));
                    cmd.Parameters.Add(TextParameter("@type", type));

                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        // Keyed by the line number as text, so all rows of one line merge into one
                        // entry.
                        Dictionary<string, Product> productsByLine = new Dictionary<string, Product>();

                        while (reader.Read())
                        {
                            string linenum = reader.GetInt32(0).ToString();

                            string itemcode = reader.GetString(1);

                            int stock_document = reader.GetInt32(2);
                            int stock_read = reader.GetInt32(3);

                            // The first row of a line creates its entry with zero counts; the two
                            // steps below then fold in this row and each later row.
                            if (!productsByLine.ContainsKey(linenum))
                            {
                                var prod = new Product
                                {
                                    reference_number = 0,
                                    itemcode = itemcode,
                                    stock_document = 0,
                                    stock_read = 0,
                                    manage_batch = 0,
                                    manage_serie = 0,
                                    linenum = 0,
                                    batch_serie_quantity = 0,
                                    location_quantity = 0
                                };

                                productsByLine.Add(linenum, prod);
                            }

                            // Keeps the largest document quantity instead of adding: rows of a
                            // line with 10 and 10 keep 10, not 20.
                            if (productsByLine[linenum].stock_document < stock_document)
                            {
                                productsByLine[linenum].stock_document = stock_document;
                            }

                            // Read values add up across the line's rows, so rows reading 4 and 3
                            // give 7.
                            productsByLine[linenum].stock_read += stock_read;
                        }

                        var listProd = productsByLine.Values.ToList();

                        // Keeps only the mismatched lines. For transferencia, the read total is
                        // halved with integer division first: reads of 10 and 10 against a
                        // document quantity of 10 give 20 / 2 = 10, a match, and a total of 21
                        // also gives 10. Other types compare the total directly, so 7 read against
                        // 10 is kept.
                        listProd = listProd.Where(i => i.stock_document != (type == "transferencia" ? i.stock_read / 2 : i.stock_read)).ToList();

                        cmd.Dispose();
                        reader.Close();

                        return listProd;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return new List<Product>();
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.ProductsWithDifference(doc_number, type);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.ProductsWithDifference(doc_number, type);
            }
        }

        /// <summary>
        /// Lists every product line of one document and type, with all columns read by position.
        /// Lines are ordered by itemcode except for picking and transferencia, which come in the
        /// order SQLite returns them. The nullable location and batch columns read as empty strings
        /// or 0, and no match gives an empty list.
        /// </summary>
        public List<Product> Products(string doc_number, string type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    // The ORDER BY is appended only for types other than picking and
                    // transferencia.
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM products WHERE document_number = @doc_number AND document_type = @type{(type == "picking" || type == "transferencia" ? "" : " ORDER BY itemcode ASC")};", sqlite);
                    cmd.Parameters.Add(TextParameter("@doc_number", doc_number));
                    cmd.Parameters.Add(TextParameter("@type", type));
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        var products = new List<Product>();

                        while (reader.Read())
                        {
                            // Ordinals follow the products table's column order. Columns 11 to 18
                            // are the nullable warehouse, location and batch fields, and each one
                            // is checked for NULL before it is read.
                            Product product = new Product()
                            {
                                id = reader.GetString(0),
                                reference_number = reader.GetInt32(1),
                                itemcode = reader.GetString(2),
                                sku = reader.GetString(3),
                                name = reader.GetString(4),
                                stock_document = reader.GetInt32(5),
                                stock_read = reader.GetInt32(6),
                                manage_batch = reader.GetInt32(7),
                                manage_serie = reader.GetInt32(8),
                                document_number = reader.GetString(9),
                                document_type = reader.GetString(10),
                                warehouse_origin = reader.IsDBNull(11) ? "" : reader.GetString(11),
                                warehouse_destination = reader.IsDBNull(12) ? "" : reader.GetString(12),
                                location = reader.IsDBNull(13) ? "" : reader.GetString(13),
                                location_type = reader.IsDBNull(14) ? "" : reader.GetString(14),
                                location_quantity = reader.IsDBNull(15) ? 0 : reader.GetInt32(15),
                                batch_serie_number = reader.IsDBNull(16) ? "" : reader.GetString(16),
                                batch_serie_expiration = reader.IsDBNull(17) ? "" : reader.GetString(17),
                                batch_serie_quantity = reader.IsDBNull(18) ? 0 : reader.GetInt32(18),
                                linenum = reader.GetInt32(19),
                                swap = reader.GetInt32(20),
                                pickentry = reader.GetInt32(21),
                                is_additional = reader.GetInt32(22),
                                barcodes = reader.GetString(23),
                                line_total = reader.GetString(24)
                            };

                            products.Add(product);
                        }

                        cmd.Dispose();
                        reader.Close();

                        return products;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return new List<Product>();
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return this.Products(doc_number, type);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return this.Products(doc_number, type);
            }
        }

        /// <summary>
        /// Discards an inventory count: its counted lines, its locations, its entry in documents
        /// with type recuento, and the whole current-document table. Only the last delete's result
        /// is returned, so the method reports whether a current document existed.
        /// </summary>
        public bool CleanInventoryCount(string number)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    this.Command("DELETE FROM inventory_count WHERE document_number = @number", TextParameter("@number", number));
                    this.Command("DELETE FROM inventory_count_locations WHERE document_number = @number", TextParameter("@number", number));
                    // doc_entry has INTEGER affinity, so the text number bound here is compared
                    // numerically and matches the stored integer.
                    this.Command("DELETE FROM documents WHERE doc_entry = @number AND type = 'recuento'", TextParameter("@number", number));
                    return this.Command("DELETE FROM document");
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return CleanInventoryCount(number);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return CleanInventoryCount(number);
            }
        }

        /// <summary>
        /// Returns the counted lines of one inventory count, or null when it has none. The SELECT
        /// lists its columns with sku last, so the ordinals below follow that list rather than the
        /// table.
        /// </summary>
        public List<InventoryCountItem> InventoryCountOpen(string number)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand("SELECT document_number, itemcode, name, quantity, stock, warehouse, location, batchs, linenum, manage_batch, manage_serie, sku FROM inventory_count WHERE document_number = @number;", sqlite);
                    cmd.Parameters.Add(TextParameter("@number", number));
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        var items = new List<InventoryCountItem>();

                        while (reader.Read())
                        {
                            items.Add(new InventoryCountItem
                            {
                                document_number = reader.GetString(0),
                                itemcode = reader.GetString(1),
                                name = reader.GetString(2),
                                quantity = reader.GetInt32(3),
                                stock = reader.GetInt32(4),
                                warehouse = reader.GetString(5),
                                location = reader.GetString(6),
                                batchs = reader.GetString(7),
                                linenum = reader.GetInt32(8),
                                manage_batch = reader.GetInt32(9),
                                manage_serie = reader.GetInt32(10),
                                sku = reader.GetString(11)
                            });
                        }

                        cmd.Dispose();
                        reader.Close();

                        return items;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return InventoryCountOpen(number);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return InventoryCountOpen(number);
            }
        }

        /// <summary>
        /// True when the count already has a line for this item at this warehouse and location.
        /// These four values together identify a line for UpdateInventoryCountItem and
        /// RemoveInventoryCountItem.
        /// </summary>
        public bool ExistInInventoryCount(string number, string itemcode, string warehouse, string location)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand("SELECT * FROM inventory_count WHERE document_number = @number AND itemcode = @itemcode AND warehouse = @warehouse AND location = @location;", sqlite);
                    cmd.Parameters.Add(TextParameter("@number", number));
                    cmd.Parameters.Add(TextParameter("@itemcode", itemcode));
                    cmd.Parameters.Add(TextParameter("@warehouse", warehouse));
                    cmd.Parameters.Add(TextParameter("@location", location));
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return false;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ExistInInventoryCount(number, itemcode, warehouse, location);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ExistInInventoryCount(number, itemcode, warehouse, location);
            }
        }

        /// <summary>
        /// Adds one warehouse and bin pair to a count's location list, without checking whether
        /// that pair is already stored.
        /// </summary>
        public bool AddInventoryCountLocationItem(string document_number, StockLocationRemote item)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    return this.Command("INSERT INTO inventory_count_locations (document_number, warehouse, location) VALUES (@document_number, @warehouse, @location);",
                        TextParameter("@document_number", document_number),
                        TextParameter("@warehouse", item.Warehouse),
                        TextParameter("@location", item.BinCode));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return AddInventoryCountLocationItem(document_number, item);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return AddInventoryCountLocationItem(document_number, item);
            }
        }

        /// <summary>
        /// Returns a count's stored locations, or null when there are none. Stock is set to 0
        /// because the table has no stock column.
        /// </summary>
        public List<StockLocationRemote> InventoryCountOpenLocations(string number)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand("SELECT document_number, warehouse, location FROM inventory_count_locations WHERE document_number = @number;", sqlite);
                    cmd.Parameters.Add(TextParameter("@number", number));
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        var items = new List<StockLocationRemote>();

                        while (reader.Read())
                        {
                            items.Add(new StockLocationRemote
                            {
                                BinCode = reader.GetString(2),
                                Warehouse = reader.GetString(1),
                                Stock = 0
                            });
                        }

                        cmd.Dispose();
                        reader.Close();

                        return items;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return InventoryCountOpenLocations(number);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return InventoryCountOpenLocations(number);
            }
        }

        /// <summary>
        /// Inserts one counted line. quantity, stock, linenum and the manage flags are formatted
        /// into the SQL text, and the rest are text parameters.
        /// </summary>
        public bool AddInventoryCountItem(InventoryCountItem item)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    return this.Command($"INSERT INTO inventory_count (document_number, itemcode, sku, name, quantity, stock, warehouse, location, batchs, linenum, manage_batch, manage_serie) VALUES (@document_number, @itemcode, @sku, @name, {item.quantity}, {item.stock}, @warehouse, @location, @batchs, {item.linenum}, {item.manage_batch}, {item.manage_serie});",
                        TextParameter("@document_number", item.document_number),
                        TextParameter("@itemcode", item.itemcode),
                        TextParameter("@sku", item.sku),
                        TextParameter("@name", item.name),
                        TextParameter("@warehouse", item.warehouse),
                        TextParameter("@location", item.location),
                        TextParameter("@batchs", item.batchs));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return AddInventoryCountItem(item);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return AddInventoryCountItem(item);
            }
        }

        /// <summary>
        /// Overwrites stock, quantity and batch text on every line matching itemcode, warehouse,
        /// location and document number. The result is false when no line matches.
        /// </summary>
        public bool UpdateInventoryCountItem(InventoryCountItem item)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var sql = $"UPDATE inventory_count SET stock = {item.stock}, quantity = {item.quantity}, batchs = @batchs WHERE itemcode = @itemcode AND warehouse = @warehouse AND location = @location AND document_number = @document_number;";
                    return this.Command(sql,
                        TextParameter("@batchs", item.batchs),
                        TextParameter("@itemcode", item.itemcode),
                        TextParameter("@warehouse", item.warehouse),
                        TextParameter("@location", item.location),
                        TextParameter("@document_number", item.document_number));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return UpdateInventoryCountItem(item);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return UpdateInventoryCountItem(item);
            }
        }

        /// <summary>
        /// Deletes the lines matching the same four keys UpdateInventoryCountItem uses, and returns
        /// false when there was nothing to delete.
        /// </summary>
        public bool RemoveInventoryCountItem(InventoryCountItem item)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var sql = "DELETE FROM inventory_count WHERE itemcode = @itemcode AND warehouse = @warehouse AND location = @location AND document_number = @document_number;";
                    return this.Command(sql,
                        TextParameter("@itemcode", item.itemcode),
                        TextParameter("@warehouse", item.warehouse),
                        TextParameter("@location", item.location),
                        TextParameter("@document_number", item.document_number));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return RemoveInventoryCountItem(item);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return RemoveInventoryCountItem(item);
            }
        }

        /// <summary>
        /// Deletes product rows matching a document, item, line number, batch or serial number and
        /// location type, with linenum formatted into the SQL text. Rows whose batch_serie_number
        /// or location_type is NULL never match, because = with NULL is never true.
        /// </summary>
        public bool RemoveSameProductDestination(string itemcode, string batch_serie_number, int linenum, string document_number, string document_type, string location_type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    string sql = $"DELETE FROM products WHERE document_type = @document_type AND document_number = @document_number AND itemcode = @itemcode AND linenum = {linenum} AND batch_serie_number = @batch_serie_number AND location_type = @location_type;";

                    return this.Command(sql,
                        TextParameter("@document_type", document_type),
                        TextParameter("@document_number", document_number),
                        TextParameter("@itemcode", itemcode),
                        TextParameter("@batch_serie_number", batch_serie_number),
                        TextParameter("@location_type", location_type));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return RemoveSameProductDestination(itemcode, batch_serie_number, linenum, document_number, document_type, location_type);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return RemoveSameProductDestination(itemcode, batch_serie_number, linenum, document_number, document_type, location_type);
            }
        }

        /// <summary>
        /// Returns the first product row matching the same six values RemoveSameProductDestination
        /// deletes by, or null when none matches. line_total is not read, so it keeps the Product
        /// default.
        /// </summary>
        public Product GetSameProductDestination(string itemcode, string batch_serie_number, int linenum, string document_number, string document_type, string location_type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new SQLiteCommand();
                    string sql = $"SELECT * FROM products WHERE document_type = @document_type AND document_number = @document_number AND itemcode = @itemcode AND linenum = {linenum} AND batch_serie_number = @batch_serie_number AND location_type = @location_type;";
                    cmd.CommandText = sql;
                    cmd.Connection = sqlite;
                    cmd.Parameters.Add(TextParameter("@document_type", document_type));
                    cmd.Parameters.Add(TextParameter("@document_number", document_number));
                    cmd.Parameters.Add(TextParameter("@itemcode", itemcode));
                    cmd.Parameters.Add(TextParameter("@batch_serie_number", batch_serie_number));
                    cmd.Parameters.Add(TextParameter("@location_type", location_type));

                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        // Only the first matching row is mapped; further matches are ignored.
                        reader.Read();
                        var product = new Product()
                        {
                            id = reader.GetString(0),
                            reference_number = reader.GetInt32(1),
                            itemcode = reader.GetString(2),
                            sku = reader.GetString(3),
                            name = reader.GetString(4),
                            stock_document = reader.GetInt32(5),
                            stock_read = reader.GetInt32(6),
                            manage_batch = reader.GetInt32(7),
                            manage_serie = reader.GetInt32(8),
                            document_number = reader.GetString(9),
                            document_type = reader.GetString(10),
                            warehouse_origin = reader.IsDBNull(11) ? "" : reader.GetString(11),
                            warehouse_destination = reader.IsDBNull(12) ? "" : reader.GetString(12),
                            location = reader.IsDBNull(13) ? "" : reader.GetString(13),
                            location_type = reader.IsDBNull(14) ? "" : reader.GetString(14),
                            location_quantity = reader.IsDBNull(15) ? 0 : reader.GetInt32(15),
                            batch_serie_number = reader.IsDBNull(16) ? "" : reader.GetString(16),
                            batch_serie_expiration = reader.IsDBNull(17) ? "" : reader.GetString(17),
                            batch_serie_quantity = reader.IsDBNull(18) ? 0 : reader.GetInt32(18),
                            linenum = reader.GetInt32(19),
                            swap = reader.GetInt32(20),
                            pickentry = reader.GetInt32(21),
                            is_additional = reader.GetInt32(22),
                            barcodes = reader.GetString(23)
                        };

                        cmd.Dispose();
                        reader.Close();

                        return product;
                    }

                    cmd.Dispose();
                    reader.Close();

                    return null;
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return GetSameProductDestination(itemcode, batch_serie_number, linenum, document_number, document_type, location_type);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return GetSameProductDestination(itemcode, batch_serie_number, linenum, document_number, document_type, location_type);
            }
        }

        /// <summary>
        /// Deletes an item's rows from one document. When location_type is non-empty, only rows of
        /// that location type are removed; when it is null or empty, rows of every location type
        /// go.
        /// </summary>
        public bool RemoveProduct(string itemcode, string document_number, string document_type, string location_type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    string sql = "DELETE FROM products WHERE document_type = @document_type AND document_number = @document_number AND itemcode = @itemcode";
                    var parameters = new List<SQLiteParameter>
                    {
                        TextParameter("@document_type", document_type),
                        TextParameter("@document_number", document_number),
                        TextParameter("@itemcode", itemcode)
                    };

                    // The location filter and its parameter are added together, keeping the
                    // placeholder list in step with the SQL text.
                    if (!string.IsNullOrEmpty(location_type))
                    {
                        sql = $"{sql} AND location_type = @location_type;";
                        parameters.Add(TextParameter("@location_type", location_type));
                    }

                    return this.Command(sql, parameters.ToArray());
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return RemoveProduct(itemcode, document_number, document_type, location_type);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return RemoveProduct(itemcode, document_number, document_type, location_type);
            }
        }

        /// <summary>
        /// Deletes one product line by id, and returns false when the id is not present.
        /// </summary>
        public bool RemoveProductById(string id)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    string sql = "DELETE FROM products WHERE id = @id;";

                    return this.Command(sql, TextParameter("@id", id));
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return RemoveProductById(id);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return RemoveProductById(id);
            }
        }


        /// <summary>
        /// Deletes every product row with this line number across all documents and types. The
        /// number is formatted into the SQL text.
        /// </summary>
        public bool RemoveProductByLineNum(int LineNum)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    string sql = $"DELETE FROM products WHERE linenum = {LineNum};";

                    return this.Command(sql);
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return RemoveProductByLineNum(LineNum);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return RemoveProductByLineNum(LineNum);
            }
        }

        /// <summary>
        /// Empties documents, products and the current-document table. Each delete runs whether or
        /// not the previous one removed anything.
        /// </summary>
        public void CleanDocuments()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    this.Command("DELETE FROM documents;");
                    this.Command("DELETE FROM products;");
                    this.Command("DELETE FROM document;");
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        CleanDocuments();
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                CleanDocuments();
            }
        }

        /// <summary>
        /// Removes the current document everywhere. Its entry in documents and its product lines
        /// are found through the doc_entry and type of the document row, and then that row itself
        /// is deleted.
        /// </summary>
        public void CleanDocument()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    // These subqueries read the document table, so it has to be emptied last;
                    // deleting it first would leave nothing to match. With an empty document table
                    // the subqueries yield NULL, and nothing is removed.
                    this.Command("DELETE FROM documents WHERE doc_entry = (SELECT document.doc_entry FROM document LIMIT 1) AND type = (SELECT document.type FROM document LIMIT 1);");
                    this.Command("DELETE FROM products WHERE document_number = (SELECT document.doc_entry FROM document LIMIT 1) AND document_type = (SELECT document.type FROM document LIMIT 1);");
                    this.Command("DELETE FROM document;");
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        CleanDocument();
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                CleanDocument();
            }
        }

        /// <summary>
        /// Deletes one document's entry and its product lines by number and type, and leaves the
        /// current-document table as it is.
        /// </summary>
        public void RemoveDocument(string document_number, string type)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    this.Command("DELETE FROM documents WHERE doc_entry = @document_number AND type = @type;", TextParameter("@document_number", document_number), TextParameter("@type", type));
                    this.Command("DELETE FROM products WHERE document_number = @document_number AND document_type = @type;", TextParameter("@document_number", document_number), TextParameter("@type", type));
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        RemoveDocument(document_number, type);
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                RemoveDocument(document_number, type);
            }
        }

        /// <summary>
        /// Null empties the sync table. An item is appended, with total formatted into the SQL text
        /// and time_at bound as a parameter.
        /// </summary>
        public bool SetLastSync(SyncItem item)
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    if (item == null)
                    {
                        return this.Command("DELETE FROM sync");
                    }
                    else
                    {
                        return this.Command($"INSERT INTO sync (total, time_at) VALUES ({item.total}, @time_at);", TextParameter("@time_at", item.time_at));
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return SetLastSync(item);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return SetLastSync(item);
            }
        }

        /// <summary>
        /// Returns the last sync row read, or null when none is stored.
        /// </summary>
        public SyncItem LastSync()
        {
            try
            {
                if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
                {
                    var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT * FROM sync", sqlite);
                    var reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        SyncItem item = null;

                        // Each row replaces the previous item, so with several rows only the final
                        // one is returned.
                        while (reader.Read())
                        {
                            item = new SyncItem
                            {
                                total = reader.GetInt32(0),
                                time_at = reader.GetString(1)
                            };
                        }
                        cmd.Dispose();
                        reader.Close();
                        return item;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return LastSync();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return LastSync();
            }
        }

        /// <summary>
        /// Keeps a single stored line number: the table is emptied and then the new value is
        /// inserted, formatted into the SQL text.
        /// </summary>
        public void SaveCurrentInventoryCountLineNum(int linenum)
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    this.Command($"DELETE FROM temp_inventory_count_linenum");
                    this.Command("INSERT INTO temp_inventory_count_linenum (linenum) VALUES (" + linenum + ");");
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        SaveCurrentInventoryCountLineNum(linenum);
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                SaveCurrentInventoryCountLineNum(linenum);
            }
        }

        /// <summary>
        /// Returns the stored line number, or -1 when none has been saved. Only the first row is
        /// read.
        /// </summary>
        public int GetCurrentInventoryCountLineNum()
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    var cmd = new SQLiteCommand($"SELECT linenum FROM temp_inventory_count_linenum", sqlite);
                    var reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        reader.Read();
                        var result = reader.GetInt32(0);
                        cmd.Dispose();
                        reader.Close();
                        return result;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return -1;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return GetCurrentInventoryCountLineNum();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return GetCurrentInventoryCountLineNum();
            }
        }

        /// <summary>
        /// Stores the whole list as one JSON string in a single row, replacing the previous one. A
        /// null list is serialised as JSON null and comes back as null from GetTempLocations.
        /// </summary>
        public void SaveTempLocations(List<StockLocation> locations)
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    this.Command($"DELETE FROM temp_locations");
                    this.Command("INSERT INTO temp_locations (value) VALUES (@value);", TextParameter("@value", JsonConvert.SerializeObject(locations)));
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        SaveTempLocations(locations);
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                SaveTempLocations(locations);
            }
        }

        /// <summary>
        /// Turns the stored JSON back into a list, or returns null when nothing was saved.
        /// </summary>
        public List<StockLocation> GetTempLocations()
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    var cmd = new SQLiteCommand($"SELECT value FROM temp_locations", sqlite);
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        reader.Read();
                        var result = reader.GetString(0);
                        cmd.Dispose();
                        reader.Close();
                        return JsonConvert.DeserializeObject<List<StockLocation>>(result);
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return null;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return GetTempLocations();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return GetTempLocations();
            }
        }

        /// <summary>
        /// Replaces all locations. The table is emptied first, and a null list leaves it empty.
        /// Inserts are grouped into multi-row INSERT statements of up to 100 rows, so 250 locations
        /// run as three statements of 100, 100 and 50 rows, and an empty list runs none.
        /// </summary>
        public void SaveLocations(List<StockLocation> locations)
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    this.Command("DELETE FROM locations");

                    if (locations != null)
                    {
                        int batchSize = 100;
                        for (int i = 0; i < locations.Count; i += batchSize)
                        {
                            // Skip and Take select the next slice of the list, and the last slice
                            // may be shorter than the batch size.
                            var batch = locations.Skip(i).Take(batchSize); 

                            var sqlBuilder = new StringBuilder("INSERT INTO locations (code, warehouse) VALUES ");
                            var parameters = new List<SQLiteParameter>();
                            // Placeholder numbering restarts for each batch, so names run from
                            // @code0 to at most @code99 within one statement and never repeat
                            // inside it.
                            int index = 0;

                            bool first = true;

                            foreach (var item in batch)
                            {
                                if (!first)
                                {
                                    sqlBuilder.Append(", ");
                                }

                                // Each row gets its own numbered pair of placeholders, and the
                                // item's position is stored as the location code.
                                sqlBuilder.Append("(@code" + index + ", @warehouse" + index + ")");
                                parameters.Add(TextParameter("@code" + index, item.position));
                                parameters.Add(TextParameter("@warehouse" + index, item.warehouse));
                                index++;
                                first = false;                                
                            }

                            sqlBuilder.Append(";"); 

                            // The result of each batch insert is not checked.
                            this.Command(sqlBuilder.ToString(), parameters.ToArray());
                        }
                    }
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        SaveLocations(locations);
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                SaveLocations(locations);
            }
        }

        /// <summary>
        /// Lists the codes stored for one warehouse as StockLocation items, filling the warehouse
        /// field from the argument. No match gives an empty list.
        /// </summary>
        public List<StockLocation> GetLocationsByWarehouse(string warehouse)
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    var cmd = new SQLiteCommand("SELECT code FROM locations WHERE warehouse = @warehouse", sqlite);
                    cmd.Parameters.Add(TextParameter("@warehouse", warehouse));
                    var reader = cmd.ExecuteReader();

                    List<StockLocation> locations = new List<StockLocation>();

                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            string code = reader.GetString(0);

                            locations.Add(new StockLocation()
                            {
                                warehouse = warehouse,
                                position = code
                            });
                        }

                        cmd.Dispose();
                        reader.Close();
                        return locations;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return new List<StockLocation>();
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return GetLocationsByWarehouse(warehouse);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return GetLocationsByWarehouse(warehouse);
            }
        }

        /// <summary>
        /// True when the code exists in locations for any warehouse; the warehouse is not part of
        /// the match.
        /// </summary>
        public bool ValidateLocation(string location)
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    var cmd = new SQLiteCommand("SELECT code FROM locations WHERE code = @location", sqlite);
                    cmd.Parameters.Add(TextParameter("@location", location));
                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return false;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ValidateLocation(location);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ValidateLocation(location);
            }
        }

        /// <summary>
        /// Replaces the transient location list with one insert per code. A null list leaves the
        /// table empty.
        /// </summary>
        public void SaveTransientLocations(List<string> locations)
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    this.Command("DELETE FROM transient_locations");

                    if (locations != null)
                    {
                        foreach (var item in locations)
                        {
                            this.Command("INSERT INTO transient_locations (code) VALUES (@code);", TextParameter("@code", item));

                        }
                    }
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        SaveTransientLocations(locations);
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                SaveTransientLocations(locations);
            }
        }

        /// <summary>
        /// Returns every stored transient code, or an empty list when there are none.
        /// </summary>
        public List<string> GetTransientLocations()
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    var cmd = new SQLiteCommand($"SELECT code FROM transient_locations", sqlite);
                    var reader = cmd.ExecuteReader();

                    List<string> locations = new List<string>();

                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            string code = reader.GetString(0);

                            locations.Add(code);
                        }

                        cmd.Dispose();
                        reader.Close();
                        return locations;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return new List<string>();
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return GetTransientLocations();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return GetTransientLocations();
            }
        }

        /// <summary>
        /// Sets the seeded flag row to 1. Without that row, the update changes nothing.
        /// </summary>
        public void FinishInitialLoad()
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    this.Command("UPDATE initial_load SET finish = 1");
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        FinishInitialLoad();
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                FinishInitialLoad();
            }
        }

        /// <summary>
        /// Sets the flag back to 0, so IsInitialLoadFinished reports false afterwards.
        /// </summary>
        public void ResetInitialLoad()
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    this.Command("UPDATE initial_load SET finish = 0");
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        ResetInitialLoad();
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                ResetInitialLoad();
            }
        }

        /// <summary>
        /// True when any initial_load row has finish set to 1.
        /// </summary>
        public bool IsInitialLoadFinished()
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    var cmd = new SQLiteCommand("SELECT finish FROM initial_load WHERE finish = 1", sqlite);
                    var reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return false;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return IsInitialLoadFinished();
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return IsInitialLoadFinished();
            }
        }

        /// <summary>
        /// Appends the entry number, formatted into the SQL text. The same number can be stored
        /// more than once, because no existing row is checked.
        /// </summary>
        public void SetPickingSelected(int docEntry)
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    this.Command("INSERT INTO pickings_selected (doc_entry) VALUES (" + docEntry + ");");
                }
                else
                {
                    using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                    {
                        sqlite.Open();
                        SetPickingSelected(docEntry);
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                SetPickingSelected(docEntry);
            }
        }

        /// <summary>
        /// True when SetPickingSelected has stored this entry number at least once. The number is
        /// formatted into the SQL text.
        /// </summary>
        public bool ExistPickingSelected(int docEntry)
        {
            try
            {
                if (sqlite != null && sqlite.State == ConnectionState.Open)
                {
                    var cmd = new SQLiteCommand($"SELECT * FROM pickings_selected WHERE doc_entry = {docEntry};", sqlite);
                    var reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        cmd.Dispose();
                        reader.Close();
                        return true;
                    }
                    else
                    {
                        cmd.Dispose();
                        reader.Close();
                        return false;
                    }
                }

                using (sqlite = new System.Data.SQLite.SQLiteConnection(string.Format("DataSource={0};Version=3;", DbPath)))
                {
                    sqlite.Open();
                    return ExistPickingSelected(docEntry);
                }
            }
            catch (ObjectDisposedException ex)
            {
                sqlite = null;
                return ExistPickingSelected(docEntry);
            }
        }
    }
}
