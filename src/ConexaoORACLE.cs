/*
 * Wraps one Oracle connection built from an instance, user and password, and runs text SQL queries
 * into DataTables. getDataTable calls Conectar, which opens the shared connection only when it is
 * closed or broken. An open connection is therefore reused across queries until Fechar closes it,
 * disposes it and sets it to null. The next Conectar then creates a new connection.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;

namespace ExtratorCustomizados
{
    public class ConexaoORACLE
    {
        private OracleCommand com;
        /// <summary>
        /// Starts as an empty connection; Fechar sets it to null, so Conectar must check for null
        /// before reading State.
        /// </summary>
        private OracleConnection con = new OracleConnection();
        private OracleDataAdapter dap = new OracleDataAdapter();

        private string _instancia;
        public string Instancia
        {
            get { return _instancia; }
            set { _instancia = value; }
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

        public ConexaoORACLE(string instancia, string usuario, string senha)
        {
            this.Instancia = instancia;
            this.Usuario = usuario;
            this.Senha = senha;
        }

        public void Conectar()
        {
            if (con == null)
            {
                con = new OracleConnection();
            }
            // An Open connection is left untouched, so calling Conectar before every query reopens
            // it only after Fechar or a break.
            if (con.State == ConnectionState.Broken || con.State == ConnectionState.Closed)
            {
                try
                {
                    // With instance ORCL and user app this gives Data Source=ORCL;User
                    // ID=app;Password=...; the properties are read here, so changes apply only on
                    // the next open.
                    string cadeia = string.Format("Data Source={0};User ID={1};Password={2};", this.Instancia, this.Usuario, this.Senha);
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
                com = new OracleCommand(sql, con);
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
