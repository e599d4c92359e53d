// Stand-in SQL Server. No SQL Server can be had here, so this console program listens on
// 127.0.0.1:1433 and speaks as much TDS as Mono's SqlClient uses to open a connection and to fill
// a table from a text command: PRELOGIN (answered without encryption), LOGIN7 and SQL batches.
// Each login opens a session on the MariaDB stand-in database with the login's user, password and
// database, so a wrong password is refused by MariaDB itself; each batch is rewritten by
// TradutorTSql and run there in sql_mode=MSSQL. Failures go back as ERROR tokens.
// Arguments: [port to listen on, 1433] [MariaDB server, 127.0.0.1] [MariaDB port, 3306].
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;
using MySqlConnector;

namespace ServidorSqlServer
{
    public static class Programa
    {
        public static void Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string servidorMariaDb = args.Length > 1 ? args[1] : "127.0.0.1";
            uint portaMariaDb = args.Length > 2 ? uint.Parse(args[2]) : 3306;

            // Binds only the loopback address, while a real SQL Server listens on the interfaces
            // and port its configuration names.
            TcpListener ouvinte = new TcpListener(IPAddress.Loopback, porta);
            ouvinte.Start();
            Console.WriteLine("Servidor SQL Server (stand-in) em 127.0.0.1:" + porta);
            while (true)
            {
                Sessao sessao = new Sessao(ouvinte.AcceptTcpClient(), servidorMariaDb, portaMariaDb);
                new Thread(sessao.Atender) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>
    /// One client connection: reads TDS messages and answers each with one response message.
    /// </summary>
    public class Sessao
    {
        private const byte PreLogin = 0x12, Login7 = 0x10, LoteSql = 0x01, Atencao = 0x06, Resposta = 0x04;
        // SQL_Latin1_General_CP1_CI_AS
        internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpClient cliente;
        private readonly Stream rede;
        private readonly string servidorMariaDb;
        private readonly uint portaMariaDb;
        private MySqlConnection banco;
        private int tamanhoPacote = 4096;

        public Sessao(TcpClient cliente, string servidorMariaDb, uint portaMariaDb)
        {
            this.cliente = cliente;
            this.rede = cliente.GetStream();
            this.servidorMariaDb = servidorMariaDb;
            this.portaMariaDb = portaMariaDb;
        }

        public void Atender()
        {
            try
            {
                byte tipo, status;
                byte[] mensagem;
                while ((mensagem = LerMensagem(out tipo, out status)) != null)
                {
                    // Only PRELOGIN, LOGIN7, SQL batches and attention are handled. Any other
                    // type, such as the RPC request SqlClient sends for a command with parameters,
                    // gets an error here, where SQL Server would run it.
                    if (tipo == PreLogin)
                        Enviar(RespostaPreLogin());
                    else if (tipo == Login7)
                        Enviar(Entrar(mensagem));
                    else if (tipo == LoteSql)
                        Enviar(Executar(mensagem, status));
                    else if (tipo == Atencao)
                        Enviar(Done(0x0020, 0, 0));
                    else
                        Enviar(Erro(0, "Mensagem TDS não suportada: 0x" + tipo.ToString("X2")));
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (banco != null)
                    banco.Dispose();
                cliente.Close();
            }
        }

        /// <summary>
        /// Joins the packets of one message up to the one marked end of message; null when the
        /// client has closed the connection.
        /// </summary>
        private byte[] LerMensagem(out byte tipo, out byte status)
        {
            MemoryStream mensagem = new MemoryStream();
            byte[] cabecalho = new byte[8];
            tipo = status = 0;
            do
            {
                if (!LerTudo(cabecalho))
                    return null;
                tipo = cabecalho[0];
                status |= cabecalho[1];
                byte[] corpo = new byte[((cabecalho[2] << 8) | cabecalho[3]) - 8];
                if (!LerTudo(corpo))
                    return null;
                mensagem.Write(corpo, 0, corpo.Length);
            }
            while ((cabecalho[1] & 0x01) == 0);
            return mensagem.ToArray();
        }

        private bool LerTudo(byte[] destino)
        {
            int lidos = 0;
            while (lidos < destino.Length)
            {
                int n = rede.Read(destino, lidos, destino.Length - lidos);
                if (n <= 0)
                    return false;
                lidos += n;
            }
            return true;
        }

        private void Enviar(byte[] dados)
        {
            int maximo = tamanhoPacote - 8;
            int posicao = 0;
            byte numero = 1;
            do
            {
                int parte = Math.Min(maximo, dados.Length - posicao);
                bool ultimo = posicao + parte == dados.Length;
                int total = parte + 8;
                byte[] pacote = new byte[total];
                pacote[0] = Resposta;
                pacote[1] = (byte)(ultimo ? 0x01 : 0x00);
                pacote[2] = (byte)(total >> 8);
                pacote[3] = (byte)total;
                pacote[6] = numero++;
                Buffer.BlockCopy(dados, posicao, pacote, 8, parte);
                rede.Write(pacote, 0, total);
                posicao += parte;
            }
            while (posicao < dados.Length);
        }

        /// <summary>
        /// The reply is fixed and ignores the options the client sent. Encryption is always
        /// refused, where SQL Server negotiates it from the client's request and its own settings.
        /// </summary>
        private static byte[] RespostaPreLogin()
        {
            // Options VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID and MARS, each as
            // token, offset and length, then their data.
            return new byte[] {
                0x00, 0x00, 26, 0x00, 6,
                0x01, 0x00, 32, 0x00, 1,
                0x02, 0x00, 33, 0x00, 1,
                0x03, 0x00, 34, 0x00, 0,
                0x04, 0x00, 34, 0x00, 1,
                0xFF,
                13, 0, 0x07, 0xD0, 0, 0,
                0x02,
                0x00,
                0x00 };
        }

        private byte[] Entrar(byte[] login)
        {
            uint versaoTds = BitConverter.ToUInt32(login, 4);
            tamanhoPacote = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(login, 8)));
            string usuario = TextoLogin(login, 40, false);
            string senha = TextoLogin(login, 44, true);
            string baseDados = TextoLogin(login, 68, false);

            try
            {
                MySqlConnectionStringBuilder cadeia = new MySqlConnectionStringBuilder();
                cadeia.Server = servidorMariaDb;
                cadeia.Port = portaMariaDb;
                cadeia.Database = baseDados;
                cadeia.UserID = usuario;
                cadeia.Password = senha;
                banco = new MySqlConnection(cadeia.ConnectionString);
                banco.Open();
                using (MySqlCommand modo = new MySqlCommand("SET SESSION sql_mode = 'MSSQL'", banco))
                    modo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                banco = null;
                // A refused login gives number 18456 as SQL Server does, but with MariaDB's own
                // message appended to the text.
                return Erro(18456, "Login failed for user '" + usuario + "'. " + ex.Message);
            }

            Escritor saida = new Escritor();
            EnvChange(saida, 1, TextoB(baseDados), TextoB(baseDados));
            EnvChange(saida, 7, BytesB(Collation), BytesB(new byte[0]));

            Escritor ack = new Escritor();
            ack.Byte(1);
            ack.Byte((byte)(versaoTds >> 24)); ack.Byte((byte)(versaoTds >> 16)); ack.Byte((byte)(versaoTds >> 8)); ack.Byte((byte)versaoTds);
            ack.Bytes(TextoB("Microsoft SQL Server"));
            ack.Bytes(new byte[] { 13, 0, 0x07, 0xD0 });
            saida.Byte(0xAD);
            saida.UShort(ack.Tamanho);
            saida.Bytes(ack.ToArray());

            EnvChange(saida, 4, TextoB(tamanhoPacote.ToString()), TextoB(tamanhoPacote.ToString()));
            saida.Bytes(Done(0, 0, 0));
            return saida.ToArray();
        }

        /// <summary>
        /// Reads one of LOGIN7's offset and length pairs; the password's bytes come with their
        /// nibbles swapped and XORed with 0xA5, as the protocol sends them.
        /// </summary>
        private static string TextoLogin(byte[] login, int posicao, bool senha)
        {
            int inicio = BitConverter.ToUInt16(login, posicao);
            int tamanho = BitConverter.ToUInt16(login, posicao + 2) * 2;
            byte[] texto = new byte[tamanho];
            Buffer.BlockCopy(login, inicio, texto, 0, tamanho);
            if (senha)
            {
                for (int i = 0; i < texto.Length; i++)
                {
                    int b = texto[i] ^ 0xA5;
                    texto[i] = (byte)(((b << 4) | (b >> 4)) & 0xFF);
                }
            }
            return Encoding.Unicode.GetString(texto);
        }

        private byte[] Executar(byte[] lote, byte status)
        {
            // ALL_HEADERS comes first: its total length, then the headers.
            int cabecalhos = BitConverter.ToInt32(lote, 0);
            string sql = Encoding.Unicode.GetString(lote, cabecalhos, lote.Length - cabecalhos);

            if (banco == null)
                return Erro(18456, "Login failed.");
            // A reset request is only acknowledged. The MariaDB session keeps its variables and
            // any open transaction, while SQL Server would reset the session's state.
            Escritor saida = new Escritor();
            // Status 0x08 or 0x10: the client asks that a pooled connection be reset.
            if ((status & 0x18) != 0)
                EnvChange(saida, 18, BytesB(new byte[0]), BytesB(new byte[0]));

            try
            {
                int posicaoStatus = -1;
                using (MySqlCommand comando = new MySqlCommand(TradutorTSql.Traduzir(sql), banco))
                using (MySqlDataReader leitor = comando.ExecuteReader())
                {
                    do
                    {
                        long linhas = 0;
                        if (leitor.FieldCount > 0)
                        {
                            List<Coluna> colunas = Coluna.Descrever(leitor);
                            saida.Byte(0x81);
                            saida.UShort(colunas.Count);
                            foreach (Coluna coluna in colunas)
                                coluna.EscreverMetadados(saida);
                            while (leitor.Read())
                            {
                                saida.Byte(0xD1);
                                for (int i = 0; i < colunas.Count; i++)
                                    colunas[i].EscreverValor(saida, leitor.IsDBNull(i) ? null : leitor.GetValue(i));
                                linhas++;
                            }
                        }
                        else
                            linhas = Math.Max(0, leitor.RecordsAffected);
                        if (posicaoStatus >= 0)
                            saida.Marcar(posicaoStatus, 0x0011);
                        posicaoStatus = saida.Tamanho + 1;
                        saida.Bytes(Done(0x0010, 0xC1, linhas));
                    }
                    while (leitor.NextResult());
                }
                return saida.ToArray();
            }
            catch (MySqlException ex)
            {
                // Every MariaDB failure comes back as error 50000 at severity 16 with MariaDB's
                // text. SQL Server would give the number and class for that failure, for instance
                // 208 for an unknown object.
                return Erro(50000, ex.Message);
            }
        }

        private static void EnvChange(Escritor saida, byte tipo, byte[] novo, byte[] antigo)
        {
            saida.Byte(0xE3);
            saida.UShort(1 + novo.Length + antigo.Length);
            saida.Byte(tipo);
            saida.Bytes(novo);
            saida.Bytes(antigo);
        }

        private static byte[] Done(int status, int comando, long linhas)
        {
            Escritor saida = new Escritor();
            saida.Byte(0xFD);
            saida.UShort(status);
            saida.UShort(comando);
            saida.Long(linhas);
            return saida.ToArray();
        }

        private static byte[] Erro(int numero, string mensagem)
        {
            Escritor corpo = new Escritor();
            corpo.Int(numero);
            corpo.Byte(1);
            corpo.Byte(16);
            corpo.UShort(mensagem.Length);
            corpo.Bytes(Encoding.Unicode.GetBytes(mensagem));
            corpo.Bytes(TextoB("ServidorSqlServer"));
            corpo.Byte(0);
            corpo.Int(1);

            Escritor saida = new Escritor();
            saida.Byte(0xAA);
            saida.UShort(corpo.Tamanho);
            saida.Bytes(corpo.ToArray());
            saida.Bytes(Done(0x0002, 0, 0));
            return saida.ToArray();
        }

        private static byte[] TextoB(string texto)
        {
            Escritor saida = new Escritor();
            saida.Byte((byte)texto.Length);
            saida.Bytes(Encoding.Unicode.GetBytes(texto));
            return saida.ToArray();
        }

        private static byte[] BytesB(byte[] dados)
        {
            Escritor saida = new Escritor();
            saida.Byte((byte)dados.Length);
            saida.Bytes(dados);
            return saida.ToArray();
        }
    }

    /// <summary>
    /// One result column with its TDS type, taken from the CLR type and size MariaDB reports.
    /// Strings and binaries over 4000 characters or 8000 bytes go as MAX types.
    /// </summary>
    public class Coluna
    {
        private static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        private string nome;
        private Type tipo;
        private int tamanho;
        private int escala;

        public static List<Coluna> Descrever(MySqlDataReader leitor)
        {
            List<Coluna> colunas = new List<Coluna>();
            foreach (DbColumn esquema in leitor.GetColumnSchema())
            {
                Coluna coluna = new Coluna();
                coluna.nome = esquema.ColumnName;
                coluna.tipo = esquema.DataType;
                coluna.tamanho = Math.Max(1, esquema.ColumnSize ?? int.MaxValue);
                coluna.escala = Math.Min(38, esquema.NumericScale ?? 0);
                colunas.Add(coluna);
            }
            return colunas;
        }

        private bool Inteiro
        {
            get { return tipo == typeof(int) || tipo == typeof(short) || tipo == typeof(sbyte) || tipo == typeof(byte) || tipo == typeof(ushort) || tipo == typeof(bool); }
        }

        private bool InteiroLongo
        {
            get { return tipo == typeof(long) || tipo == typeof(uint) || tipo == typeof(ulong); }
        }

        private bool Binario
        {
            get { return tipo == typeof(byte[]); }
        }

        private bool Max
        {
            get { return Binario ? tamanho > 8000 : tamanho > 4000; }
        }

        public void EscreverMetadados(Escritor saida)
        {
            saida.Int(0);
            // Every column is flagged nullable, while SQL Server reports each column's own
            // nullability.
            saida.UShort(0x0001);
            // Types are chosen by CLR type, not by the column's declared SQL type. Bool, byte and
            // short go as 4-byte integers rather than bit, tinyint and smallint. Float goes as 8
            // bytes rather than real, and every decimal gets precision 38. Every date and time
            // goes as the old datetime, and all text as nvarchar with one fixed collation.
            if (Inteiro || InteiroLongo)
            {
                saida.Byte(0x26);
                saida.Byte((byte)(Inteiro ? 4 : 8));
            }
            else if (tipo == typeof(decimal))
            {
                saida.Byte(0x6A);
                saida.Byte(17);
                saida.Byte(38);
                saida.Byte((byte)escala);
            }
            else if (tipo == typeof(double) || tipo == typeof(float))
            {
                saida.Byte(0x6D);
                saida.Byte(8);
            }
            else if (tipo == typeof(DateTime))
            {
                saida.Byte(0x6F);
                saida.Byte(8);
            }
            else if (Binario)
            {
                saida.Byte(0xA5);
                saida.UShort(Max ? 0xFFFF : tamanho);
            }
            else
            {
                saida.Byte(0xE7);
                saida.UShort(Max ? 0xFFFF : tamanho * 2);
                saida.Bytes(Sessao.Collation);
            }
            saida.Byte((byte)nome.Length);
            saida.Bytes(Encoding.Unicode.GetBytes(nome));
        }

        public void EscreverValor(Escritor saida, object valor)
        {
            if (Inteiro || InteiroLongo)
            {
                if (valor == null)
                    saida.Byte(0);
                else if (Inteiro)
                {
                    saida.Byte(4);
                    saida.Int(Convert.ToInt32(valor));
                }
                else
                {
                    saida.Byte(8);
                    saida.Long(Convert.ToInt64(valor));
                }
            }
            else if (tipo == typeof(decimal))
            {
                if (valor == null)
                {
                    saida.Byte(0);
                    return;
                }
                decimal numero = (decimal)valor;
                int[] partes = decimal.GetBits(numero);
                BigInteger inteiro = ((new BigInteger((uint)partes[2]) << 64) | (new BigInteger((uint)partes[1]) << 32) | (uint)partes[0]);
                int escalaValor = (partes[3] >> 16) & 0xFF;
                inteiro = escala >= escalaValor ? inteiro * BigInteger.Pow(10, escala - escalaValor) : inteiro / BigInteger.Pow(10, escalaValor - escala);
                byte[] bytes = new byte[16];
                byte[] origem = inteiro.ToByteArray();
                Buffer.BlockCopy(origem, 0, bytes, 0, Math.Min(16, origem.Length));
                saida.Byte(17);
                saida.Byte((byte)(numero < 0 ? 0 : 1));
                saida.Bytes(bytes);
            }
            else if (tipo == typeof(double) || tipo == typeof(float))
            {
                if (valor == null)
                    saida.Byte(0);
                else
                {
                    saida.Byte(8);
                    saida.Bytes(BitConverter.GetBytes(Convert.ToDouble(valor)));
                }
            }
            else if (tipo == typeof(DateTime))
            {
                if (valor == null)
                {
                    saida.Byte(0);
                    return;
                }
                DateTime data = (DateTime)valor;
                int dias = (data.Date - Base1900).Days;
                long tiques = (long)Math.Round(data.TimeOfDay.TotalMilliseconds * 0.3);
                if (tiques >= 25920000)
                {
                    dias++;
                    tiques = 0;
                }
                saida.Byte(8);
                saida.Int(dias);
                saida.Int((int)tiques);
            }
            else
            {
                byte[] dados = valor == null ? null : Binario ? (byte[])valor : Encoding.Unicode.GetBytes(Convert.ToString(valor));
                if (Max)
                {
                    // PLP: total length, one chunk, then the zero-length terminator.
                    if (dados == null)
                    {
                        saida.Long(-1);
                        return;
                    }
                    saida.Long(dados.Length);
                    if (dados.Length > 0)
                    {
                        saida.Int(dados.Length);
                        saida.Bytes(dados);
                    }
                    saida.Int(0);
                }
                else if (dados == null)
                    saida.UShort(0xFFFF);
                else
                {
                    saida.UShort(dados.Length);
                    saida.Bytes(dados);
                }
            }
        }
    }

    /// <summary>
    /// Builds a TDS message in memory, little-endian as the protocol's tokens are.
    /// </summary>
    public class Escritor
    {
        private readonly MemoryStream dados = new MemoryStream();

        public int Tamanho
        {
            get { return (int)dados.Length; }
        }

        public void Byte(byte valor)
        {
            dados.WriteByte(valor);
        }

        public void Bytes(byte[] valor)
        {
            dados.Write(valor, 0, valor.Length);
        }

        public void UShort(int valor)
        {
            Bytes(BitConverter.GetBytes((ushort)valor));
        }

        public void Int(int valor)
        {
            Bytes(BitConverter.GetBytes(valor));
        }

        public void Long(long valor)
        {
            Bytes(BitConverter.GetBytes(valor));
        }

        /// <summary>
        /// Rewrites the USHORT at posicao, for a DONE whose status is known only later.
        /// </summary>
        public void Marcar(int posicao, int valor)
        {
            byte[] buffer = dados.GetBuffer();
            buffer[posicao] = (byte)valor;
            buffer[posicao + 1] = (byte)(valor >> 8);
        }

        public byte[] ToArray()
        {
            return dados.ToArray();
        }
    }
}
