/*
 * Checks CarregaDadosBD's dialect branches by running each query through two loaders, one built
 * from Janela's Oracle settings and one from its SQL Server settings, and inspecting the
 * DataTables they return. Most facts expect the same rows from both. Others pin down where the two
 * dialects are meant to differ, such as how a NULL joins text or which rows only one dialect
 * returns.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace ExtratorCustomizados.Tests
{
    /// <summary>
    /// The dialect branches of CarregaDadosBD, run against the stand-in databases.
    /// </summary>
    public class CarregaDadosBDTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each fact, so both loaders are created
        /// again for every test. The Oracle loader is given an empty database name.
        /// </summary>
        private readonly CarregaDadosBD oracle = new CarregaDadosBD(Janela.InstanciaOracle, "", Janela.Usuario, Janela.Senha);
        private readonly CarregaDadosBD sqlServer = new CarregaDadosBD(Janela.ServidorSqlServer, Janela.BaseSqlServer, Janela.Usuario, Janela.Senha);

        private static string[] Coluna(DataTable dt, string coluna)
        {
            // DBNull becomes null so assertions can tell a NULL cell from empty text. Rows keep
            // the order the query returned them in.
            return dt.Rows.Cast<DataRow>().Select(r => r[coluna] == DBNull.Value ? null : r[coluna].ToString()).ToArray();
        }

        [Fact]
        public void Oracle_TiraNolockDasTabelasComApelido()
        {
            DataTable filtros = oracle.dtGFILTROS(TipoBancoDadosEnum.Oracle);

            Assert.Equal(new[] { "RESULTSQL(FIL.SQL01)" }, Coluna(filtros, "VALOR"));
            // The DataSet must hold exactly these six tables, named so and in this order.
            Assert.Equal(new[] { "GCSTINSTPROCESSO", "GCSTINSTCUSTOMBUTTON", "GCSTINSTANEXO", "GCSTINSTACTION", "GCSTINSTEVENTPLUGIN", "GCSTINSTPLUGIN" },
                         oracle.dsGCSTINSTCUSTOM(TipoBancoDadosEnum.Oracle).Tables.Cast<DataTable>().Select(t => t.TableName));
        }

        [Fact]
        public void PFUNC_JuntaCodigoENome()
        {
            // On Oracle every + becomes ||, which joins a NULL as empty text; SQL Server's + gives
            // NULL for the employee without a job.
            DataTable doOracle = oracle.dtPFUNC(TipoBancoDadosEnum.Oracle);
            DataTable doSqlServer = sqlServer.dtPFUNC(TipoBancoDadosEnum.SqlServer);

            foreach (DataTable dt in new[] { doOracle, doSqlServer })
            {
                Assert.Equal(new[] { "A - ATIVO", "D - DEMITIDO", "J - " }, Coluna(dt, "SITUACAO"));
                Assert.Equal(new[] { "N - NORMAL CLT", "T - ESTAGIARIO", "Q - " }, Coluna(dt, "TIPO"));
            }
            Assert.Equal(new[] { "001 - ANALISTA", "002 - GERENTE", " - " }, Coluna(doOracle, "FUNCAO"));
            Assert.Equal(new[] { "001 - ANALISTA", "002 - GERENTE", null }, Coluna(doSqlServer, "FUNCAO"));
        }

        [Fact]
        public void GUSUARIO_MarcaQuemTemFuncionarioAtivo()
        {
            foreach (DataTable dt in new[] { oracle.dtGUSUARIO(TipoBancoDadosEnum.Oracle), sqlServer.dtGUSUARIO(TipoBancoDadosEnum.SqlServer) })
            {
                Assert.Equal(new[] { "ana", "bruno", "mestre" }, Coluna(dt, "CODUSUARIO"));
                // EHFUNC is compared through ToString, so each dialect must return it as a number.
                // A boolean column would read as True or False and fail.
                Assert.Equal(new[] { "1", "0", "0" }, Coluna(dt, "EHFUNC"));
            }
        }

        [Fact]
        public void GCONSSQL_OracleDeixaDeForaCodigosLongosESemAplicacao()
        {
            DataTable doOracle = oracle.dtGCONSSQL(TipoBancoDadosEnum.Oracle);
            DataTable doSqlServer = sqlServer.dtGCONSSQL(TipoBancoDadosEnum.SqlServer);

            // Oracle returns two of the four codes SQL Server returns, in the same relative order.
            Assert.Equal(new[] { "FV.SQL02", "FOR.SQL01" }, Coluna(doOracle, "CODSENTENCA"));
            // Rows are picked by position. Row 1 on Oracle and row 3 on SQL Server are both
            // FOR.SQL01, and their creation dates are expected to differ.
            Assert.Equal(new DateTime(1900, 1, 1), doOracle.Rows[1]["RECCREATEDON"]);
            Assert.Equal(new[] { "FV.SQL02", "SEM.APLIC", "CONSULTA.CODIGO.LONGO", "FOR.SQL01" }, Coluna(doSqlServer, "CODSENTENCA"));
            Assert.Equal(new DateTime(1800, 1, 1), doSqlServer.Rows[3]["RECCREATEDON"]);
        }

        [Fact]
        public void GPLAN_SoSqlServerLePlanNetDataEmXml()
        {
            DataTable doSqlServer = sqlServer.dtGPLAN(TipoBancoDadosEnum.SqlServer);

            Assert.StartsWith("<PLANILHA><CONSSQL><CODCOLIGADA>1</CODCOLIGADA>", doSqlServer.Rows[0]["PLANNETDATA"].ToString());
            // On SQL Server the second row must be DBNull, not empty text. Oracle gives a single
            // space in both rows.
            Assert.Equal(DBNull.Value, doSqlServer.Rows[1]["PLANNETDATA"]);
            Assert.Equal(new[] { " ", " " }, Coluna(oracle.dtGPLAN(TipoBancoDadosEnum.Oracle), "PLANNETDATA"));
        }

        [Fact]
        public void GMDPROJETO_SemLayerECrcUsaConsultaSemElas()
        {
            foreach (DataTable dt in new[] { oracle.dtGMDPROJETO(TipoBancoDadosEnum.Oracle), sqlServer.dtGMDPROJETO(TipoBancoDadosEnum.SqlServer) })
            {
                Assert.Equal(new[] { "PRJ.CADASTROS" }, Coluna(dt, "CODIGO"));
                // Checks that the columns are absent from the result's schema, not merely null.
                Assert.False(dt.Columns.Contains("LAYER"));
                Assert.False(dt.Columns.Contains("CRC"));
            }
        }

        [Fact]
        public void RSELREL_LevaOperadoresComIn()
        {
            foreach (DataTable dt in new[] { oracle.dtRSELREL(TipoBancoDadosEnum.Oracle), sqlServer.dtRSELREL(TipoBancoDadosEnum.SqlServer) })
                Assert.Equal(new[] { "RESULTSQL(SEL.SQL01)", "RESULTSQL(SEL.SQL02)" }, Coluna(dt, "INICIO").OrderBy(v => v));
        }
    }
}
