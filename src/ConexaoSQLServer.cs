/*
 * Wraps one SQL Server connection built from a server, database, user and password, and runs text
 * SQL queries into DataTables. getDataTable calls Conectar, which opens the shared connection only
 * when it is closed or broken. An open connection is therefore reused across queries until Fechar
 * closes it, disposes it and sets it to null. The next Conectar then creates a new connection.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace ExtratorCustomizados
{
    public class ConexaoSQLServer
    {
        private SqlCommand com;
        /// <summary>
        /// Starts as an empty connection; Fechar sets it to null, so Conectar must check for null
        /// before reading State.
        /// </summary>
        private SqlConnection con = new SqlConnection();
        private SqlDataAdapter dap = new SqlDataAdapter();

        private string _servidor;
        public string Servidor
        {
            get { return _servidor; }
            set { _servidor = value; }
        }
        private string _baseDados;
        public string BaseDados
        {
            get { return _baseDados; }
            set { _baseDados = value; }
        }
        private string _usuario;
        public string Usuario
        {
            get { return _usuario; }
            set { _usuario = value; }
        }
        private string _senha;
        public string Senha
        {
            get { return _senha; }
            set { _senha = value; }
        }

        public ConexaoSQLServer(string servidor, string baseDados, string usuario, string senha)
        {
            this.Servidor = servidor;
            this.BaseDados = baseDados;
            this.Usuario = usuario;
            this.Senha = senha;
        }

        public void Conectar()
        {
            if (con == null)
            {
                con = new SqlConnection();
            }
            // An Open connection is left untouched, so calling Conectar before every query reopens
            // it only after Fechar or a break.
            if (con.State == ConnectionState.Broken || con.State == ConnectionState.Closed)
            {
                try
                {
                    // With server srv and database db this gives Data Source=srv;Initial
                    // Catalog=db;Persist Security Info=True;User ID=...;Password=...; the
                    // properties are read here, so changes apply only on the next open.
                    string cadeia = string.Format("Data Source={0};Initial Catalog={1};Persist Security Info=True;User ID={2};Password={3}", this.Servidor, this.BaseDados, this.Usuario, this.Senha);
                    con.ConnectionString = cadeia;
                    con.Open();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public void Fechar()
        {
            // Only an Open, Executing or Fetching connection is closed and cleared; in any other
            // state the field is kept as it is.
            if (con != null && (con.State == ConnectionState.Open || con.State == ConnectionState.Executing || con.State == ConnectionState.Fetching))
            {
                con.Close();
                con.Dispose();
                con = null;
            }
        }
        /// <summary>
        /// Fills a new table named nameTable with the rows returned by sql and leaves the
        /// connection open for later calls.
        /// </summary>
        public DataTable getDataTable(string nameTable, string sql)
        {
            try
            {
                DataTable dt = new DataTable(nameTable);
                Conectar();
                com = new SqlCommand(sql, con);
                // Seconds each query may run before it fails.
                com.CommandTimeout = 120;
                com.CommandType = CommandType.Text;
                com.CommandText = sql;
                this.dap.SelectCommand = com;
                dap.Fill(dt);
                dap.Dispose();
                com.Dispose();
                return dt;
            }
            catch (Exception ex)
            {
                // Only the message is carried on; the original exception type and stack are not
                // attached.
                throw new Exception(ex.Message);
            }
        }
    }
}
