// Stand-in for the Oracle.ManagedDataAccess.Client classes that ConexaoORACLE calls. No Oracle
// server can be had here, so each connection goes to the MariaDB stand-in database through
// MySqlConnector and runs in MariaDB's sql_mode=ORACLE, which reads the Oracle queries as they are
// written. Data Source is "host[:port]/service": the service is MariaDB's database.
using System;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection : IDisposable
    {
        internal MySqlConnection conexao = new MySqlConnection();

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get { return conexao.State; }
        }

        public void Open()
        {
            // Only Data Source, User ID and Password are read, and Data Source only as
            // host[:port]/service. ODP.NET also accepts a TNS alias or a full descriptor, and
            // honors keys such as Connection Timeout and Pooling, which this stub ignores.
            DbConnectionStringBuilder cadeia = new DbConnectionStringBuilder();
            cadeia.ConnectionString = ConnectionString;
            string fonte = Convert.ToString(cadeia["Data Source"]);
            int barra = fonte.IndexOf('/');
            string servidor = barra < 0 ? fonte : fonte.Substring(0, barra);
            int doisPontos = servidor.IndexOf(':');

            MySqlConnectionStringBuilder destino = new MySqlConnectionStringBuilder();
            destino.Server = doisPontos < 0 ? servidor : servidor.Substring(0, doisPontos);
            if (doisPontos >= 0)
                destino.Port = uint.Parse(servidor.Substring(doisPontos + 1));
            destino.Database = barra < 0 ? string.Empty : fonte.Substring(barra + 1);
            destino.UserID = Convert.ToString(cadeia["User ID"]);
            destino.Password = Convert.ToString(cadeia["Password"]);
            conexao.ConnectionString = destino.ConnectionString;
            conexao.Open();
            using (MySqlCommand modo = new MySqlCommand("SET SESSION sql_mode = 'ORACLE'", conexao))
                modo.ExecuteNonQuery();
        }

        public void Close()
        {
            conexao.Close();
        }

        public void Dispose()
        {
            conexao.Dispose();
        }
    }

    public class OracleCommand : IDisposable
    {
        internal MySqlCommand comando;

        public OracleCommand(string sql, OracleConnection con)
        {
            comando = new MySqlCommand(sql, con.conexao);
        }

        public int CommandTimeout
        {
            get { return comando.CommandTimeout; }
            set { comando.CommandTimeout = value; }
        }

        public CommandType CommandType
        {
            get { return comando.CommandType; }
            set { comando.CommandType = value; }
        }

        public string CommandText
        {
            get { return comando.CommandText; }
            set { comando.CommandText = value; }
        }

        public void Dispose()
        {
            comando.Dispose();
        }
    }

    public class OracleDataAdapter : IDisposable
    {
        public OracleCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            using (MySqlDataAdapter adaptador = new MySqlDataAdapter(SelectCommand.comando))
                return adaptador.Fill(dataTable);
        }

        public void Dispose()
        {
        }
    }
}
