/*
 * Reads a fixed set of system tables from either a SQL Server or an Oracle database into ADO.NET
 * DataTables. CarregaDadosBD keeps the connection settings given to its constructor. Each public
 * dt method builds a SELECT for one table and passes it, with the database type, to getDataTable.
 * That method removes the SQL Server "(NOLOCK)" hint for Oracle and hands the query to a
 * per-provider helper, which opens a new connection, fills the table and closes the connection in
 * finally. The remaining classes are plain property holders for input settings, collected tables,
 * generation results and concept connection details.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace ExtratorCustomizados
{
    /// <summary>
    /// Holds the credentials and exposes one query method per table. Every call builds and closes
    /// its own connection, so the methods share only the four read-only settings and can be called
    /// in any order.
    /// </summary>
    public class CarregaDadosBD
    {
        /// <summary>
        /// Used as the server for both providers.
        /// </summary>
        private string server;
        /// <summary>
        /// Passed only to the SQL Server connection; the Oracle connection constructors never
        /// receive it.
        /// </summary>
        private string database;
        private string userBD;
        private string pswBD;

        /// <summary>
        /// Stores the four values as given, with no checks, so null or empty values only surface
        /// later when a connection is attempted.
        /// </summary>
        public CarregaDadosBD(string server, string database, string userBD, string pswBD)
        {
            this.server = server;
            this.database = database;
            this.userBD = userBD;
            this.pswBD = pswBD;
        }

        /// <summary>
        /// Opens a SQL Server connection and closes it again without running a query. Completing
        /// without an exception means Conectar succeeded with the stored settings.
        /// </summary>
        public void ConectarSQLServer()
        {
            ConexaoSQLServer conexao = null;

            try
            {
                conexao = new ConexaoSQLServer(this.server, this.database, this.userBD, this.pswBD);
                conexao.Conectar();
            }
            catch (Exception ex)
            {
                // Rethrows to the caller; the finally block still calls Fechar on the connection
                // as the exception leaves the method.
                throw ex;
            }
            finally
            {
                conexao.Fechar();
            }
        }

        /// <summary>
        /// Oracle counterpart of ConectarSQLServer. The connection is built from server, user and
        /// password only, so the database field plays no part here.
        /// </summary>
        public void ConectarORACLE()
        {
            ConexaoORACLE conexao = null;

            try
            {
                conexao = new ConexaoORACLE(this.server, this.userBD, this.pswBD);
                conexao.Conectar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conexao.Fechar();
            }
        }

        /// <summary>
        /// Dispatches on the database type: SqlServer goes to the SQL Server helper, and any other
        /// enum value is treated as Oracle.
        /// </summary>
        private DataTable getDataTable(string sql, string tableName, TipoBancoDadosEnum tipoBancoDadosEnum)
        {
            if (tipoBancoDadosEnum == TipoBancoDadosEnum.SqlServer)
            {
                return getDataTableSQLServer(sql, tableName);
            }
            else
            {
                // The replace is case-sensitive and matches the text anywhere in the query. For
                // example, " FROM GSISTEMA (NOLOCK) ORDER BY" becomes " FROM GSISTEMA   ORDER BY".
                // This lets the callers write one SQL Server style query and still run it on
                // Oracle, but a lowercase "(nolock)" would be left in place.
                sql = sql.Replace("(NOLOCK)", " ");

                return getDataTableORACLE(sql, tableName);
            }
        }

        /// <summary>
        /// Runs one query on its own SQL Server connection. The result is computed before the
        /// finally block closes the connection, so the returned DataTable is already filled and
        /// does not depend on the open connection.
        /// </summary>
        private DataTable getDataTableSQLServer(string sql, string tableName)
        {
            ConexaoSQLServer conexao = null;

            try
            {
                conexao = new ConexaoSQLServer(this.server, this.database, this.userBD, this.pswBD);
                conexao.Conectar();

                // The connection's getDataTable takes the table name first and the SQL second, the
                // reverse of this method's own parameter order.
                return conexao.getDataTable(tableName, sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conexao.Fechar();
            }
        }

        /// <summary>
        /// Oracle twin of getDataTableSQLServer with the same open, fill and close sequence. By the
        /// time the query gets here, getDataTable has already removed any "(NOLOCK)" text.
        /// </summary>
        private DataTable getDataTableORACLE(string sql, string tableName)
        {
            ConexaoORACLE conexao = null;

            try
            {
                conexao = new ConexaoORACLE(this.server, this.userBD, this.pswBD);
                conexao.Conectar();

                return conexao.getDataTable(tableName, sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                conexao.Fechar();
            }
        }

        /// <summary>
        /// Returns GSISTEMA ordered by CODSISTEMA. The same text serves both providers because the
        /// hint is removed for Oracle.
        /// </summary>
        public System.Data.DataTable dtGSISTEMA(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	CODSISTEMA, DESCRICAO, VERSAOMINIMA, NOMESISTEMA, RECMODIFIEDBY, RECMODIFIEDON" +
                         " FROM	  GSISTEMA (NOLOCK)" +
                         " ORDER BY CODSISTEMA";

            return getDataTable(sql, "GSISTEMA", tipoBancoDadosEnum);
        }

        public System.Data.DataTable dtRRELAT(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	CODCOLIGADA, CODAPLIC, CODRELATORIO, DESCRELATORIO, ID, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON" +
                         " FROM	  RRELAT (NOLOCK)" +
                         " ORDER BY CODCOLIGADA, CODAPLIC, CODRELATORIO";

            return getDataTable(sql, "RRELAT", tipoBancoDadosEnum);
        }

        public System.Data.DataTable dtRRPTREPORT(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	CODCOLIGADA, CODAPLICACAO, CODIGO, DESCRICAO, DATASCHEMA, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON" +
                         " FROM	  RRPTREPORT (NOLOCK)" +
                         " ORDER BY CODCOLIGADA, CODAPLICACAO, CODIGO";

            return getDataTable(sql, "RRPTREPORT", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Uses separate SQL per provider. The Oracle branch casts APLICACAO, CODIGO and TITULO to
        /// VARCHAR2 of lengths 10, 30 and 200, so those columns arrive as bounded strings; the SQL
        /// Server branch reads them unchanged.
        /// </summary>
        public System.Data.DataTable dtGFORMULA(TipoBancoDadosEnum tipoBancoDadosEnum)
        {
            string sql = string.Empty;

            if (tipoBancoDadosEnum == TipoBancoDadosEnum.SqlServer)
            {
                sql = " SELECT	CODCOLIGADA, APLICACAO, CODIGO, TITULO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON, TEXTO" +
                      " FROM GFORMULA (NOLOCK)" +
                      " ORDER BY CODCOLIGADA, APLICACAO, CODIGO";
            }
            else
            {
                sql = " SELECT	CODCOLIGADA, " +
                      "          CAST(APLICACAO AS VARCHAR2(10)) AS APLICACAO, " +
                      "          CAST(CODIGO AS VARCHAR2(30)) AS CODIGO, " +
                      "          CAST(TITULO AS VARCHAR2(200)) AS TITULO, " +
                      "          RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON," +
                      "          TEXTO" +
                      "      FROM GFORMULA " +
                      "      ORDER BY CODCOLIGADA, APLICACAO, CODIGO";
            }

            return getDataTable(sql, "GFORMULA", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Tries a column list that includes LAYER and CRC first. If that query throws, it retries
        /// with the same list minus those two columns. The returned table can therefore have either
        /// shape, and callers reading LAYER or CRC must check that the column exists.
        /// </summary>
        public System.Data.DataTable dtGMDPROJETO(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	CODIGO, CODAPRESENTACAO, CAMADA, ATIVO, ROTULO, MODULO, IDSEGURANCA, " +
                         "		                          CRIACAO, ALTERACAO, DOCUMENTACAO, RECMODIFIEDBY, RECMODIFIEDON, LAYER, CRC,"+
                         "			                        RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON" +
                         "              FROM	  GMDPROJETO (NOLOCK)";

            DataTable dt = null;

            try
            {
                // Any exception from the first attempt triggers the retry, not only a missing
                // column; a connection failure, for example, is simply tried again with the
                // shorter query.
                dt  = getDataTable(sql, "GMDPROJETO", tipoBancoDadosEnum);
            }
            catch(Exception)
            {
                try
                {
                    // Identical to the first query except that LAYER and CRC are dropped. An
                    // exception here is the one the caller finally sees.
                    sql = " SELECT	CODIGO, CODAPRESENTACAO, CAMADA, ATIVO, ROTULO, MODULO, IDSEGURANCA, " +
                          "		                      CRIACAO, ALTERACAO, DOCUMENTACAO, RECMODIFIEDBY, RECMODIFIEDON,"+
                          "			                    RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON" +
                         "              FROM	  GMDPROJETO (NOLOCK)";

                    return getDataTable(sql, "GMDPROJETO", tipoBancoDadosEnum);

                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            // Reached only when the first query succeeded; the fallback path returns from inside
            // the catch block.
            return dt;
            
        }

        public System.Data.DataTable dtGWORKFLOW(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            // Adds a constant column EXECUTESQLCOUNT that is 0 on every row, so consumers always
            // find it present.
            string sql = " SELECT 	CODCOLIGADA, ID, NOME, DESCRICAO, ATIVO, XOMLDATA, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON, 0 AS EXECUTESQLCOUNT" +
                         " FROM	  GWORKFLOW (NOLOCK)";


            return getDataTable(sql, "GWORKFLOW", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Loads HCCONCEITO and then rewrites the ICP column row by row, decrypting values that are
        /// not already XML text.
        /// </summary>
        public System.Data.DataTable dtHCCONCEITO(TipoBancoDadosEnum tipoBancoDadosEnum)
        {
            string sql = " SELECT  IDCONCEITO, NOME, DATAALTERACAO, NOMEACTION, APLICACAO, READONLY, " +
                         "              RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON, ICP" +
                         "      FROM    HCCONCEITO (NOLOCK)";

            DataTable dt = getDataTable(sql, "HCCONCEITO", tipoBancoDadosEnum);

            foreach(DataRow dr in dt.Rows)
            {
                // A database NULL turns into an empty string here. An empty string does not start
                // with "<?xml", so it is also passed to Library.DecryptConcept.
                string valor = dr["ICP"].ToString();

                try
                {
                    // Leading whitespace is skipped and the prefix test ignores case under the
                    // current culture. For example, "  <?XML version=..." is left unchanged, while
                    // any other text is decrypted.
                    if(!(valor.TrimStart().StartsWith("<?xml", StringComparison.CurrentCultureIgnoreCase)))
                    {
                        dr["ICP"] = Library.DecryptConcept(valor);
                    }
                }
                catch
                {
                    // Any failure in decryption replaces that row's ICP with the text "Erro na
                    // Leitura". One unreadable row therefore does not stop the loop or the method.
                    dr["ICP"] = "Erro na Leitura";
                }
            }

            return dt;

        }

        /// <summary>
        /// Uses separate SQL per provider because the PLANNETDATA column is handled differently on
        /// each.
        /// </summary>
        public System.Data.DataTable dtGPLAN(TipoBancoDadosEnum tipoBancoDadosEnum)
        {
            if (tipoBancoDadosEnum == TipoBancoDadosEnum.SqlServer)
            {
                // On SQL Server, PLANNETDATA is converted to text only when its first byte is
                // 0x3C, which the query's own comment identifies as "<". Any other content comes
                // back as NULL. The \r\n pairs only affect how the SQL text is laid out.
                string sql = " SELECT CODCOLIGADA, CODAPLIC, IDPLAN, PLANNOME, PLANNET, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON,\r\n" +
                                "                            CASE \r\n" +
                                "                                /* Compara o primeiro byte se é '<' identificando que se trata de um XML */\r\n" +
                                "                                WHEN CONVERT(VARBINARY(1), SUBSTRING(PLANNETDATA, 1, 1)) = 0x3C \r\n" +
                                "                                THEN CONVERT(VARCHAR(MAX), CONVERT(VARBINARY(MAX), PLANNETDATA)) \r\n" +
                                "                                ELSE NULL \r\n" +
                                "                            END AS PLANNETDATA\r\n" +
                                "                        FROM \r\n" +
                                "                            GPLAN (NOLOCK)\r\n" +
                                "                        ORDER BY \r\n" +
                                "                            CODCOLIGADA, CODAPLIC, IDPLAN";
                return getDataTable(sql, "GPLAN", tipoBancoDadosEnum);            
            }
            else
            {
                // On Oracle, PLANNETDATA is the constant ' ' on every row, so no plan content is
                // read. The "(NOLOCK)" left in this text is removed by getDataTable.
                string sql = " SELECT  CODCOLIGADA, CODAPLIC, IDPLAN, PLANNOME, PLANNET, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON," +
                             "                ' ' PLANNETDATA" +
                             "        FROM    GPLAN (NOLOCK)" +
                             "        ORDER BY CODCOLIGADA, CODAPLIC, IDPLAN";
                return getDataTable(sql, "GPLAN", tipoBancoDadosEnum);
            }
        }

        /// <summary>
        /// Uses separate SQL per provider; only the Oracle branch reshapes dates and filters rows.
        /// </summary>
        public System.Data.DataTable dtGCONSSQL(TipoBancoDadosEnum tipoBancoDadosEnum)
        {
            string sql = string.Empty;

            if (tipoBancoDadosEnum == TipoBancoDadosEnum.SqlServer)
            {
                sql = " SELECT CODCOLIGADA, APLICACAO, CODSENTENCA, TITULO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON" +
                      " FROM GCONSSQL (NOLOCK)" +
                      " ORDER BY CODCOLIGADA, APLICACAO, CODSENTENCA";
            }
            else
            {
                // On Oracle, a RECCREATEDON or RECMODIFIEDON outside the years 1901 to 2099 is
                // replaced with 1900-01-01. For example, a year-2150 value becomes 1900-01-01. A
                // NULL date makes the NOT BETWEEN test unknown, so it falls to ELSE and stays
                // NULL. Rows with CODSENTENCA longer than 16 characters, or with a NULL APLICACAO,
                // are excluded, so Oracle can return fewer rows than SQL Server for the same data.
                sql = " SELECT	CODCOLIGADA, " +
                      "              CAST(APLICACAO AS VARCHAR2(10)) AS APLICACAO, " +
                      "              CAST(CODSENTENCA AS VARCHAR2(30)) AS CODSENTENCA, " +
                      "              CAST(TITULO AS VARCHAR2(255)) AS TITULO, " +
                      "              RECCREATEDBY, " +
                      "              CASE " +
                      "                WHEN TO_NUMBER(TO_CHAR(RECCREATEDON, 'YYYY')) NOT BETWEEN 1901 AND 2099" +
                      "                  OR TO_NUMBER(TO_CHAR(RECCREATEDON, 'HH24')) >= 24" +
                      "                THEN TO_DATE('1900-01-01', 'YYYY-MM-DD')" +
                      "                ELSE RECCREATEDON" +
                      "              END AS RECCREATEDON," +
                      "              RECMODIFIEDBY, " +
                      "              CASE " +
                      "                WHEN TO_NUMBER(TO_CHAR(RECMODIFIEDON, 'YYYY')) NOT BETWEEN 1901 AND 2099 " +
                      "                  OR TO_NUMBER(TO_CHAR(RECMODIFIEDON, 'HH24')) >= 24" +
                      "                THEN TO_DATE('1900-01-01', 'YYYY-MM-DD')" +
                      "                ELSE RECMODIFIEDON" +
                      "              END AS RECMODIFIEDON" +
                      "            FROM GCONSSQL " +
                      "            WHERE LENGTH(CODSENTENCA) <= 16" +
                      "            AND APLICACAO IS NOT NULL" +
                      "            ORDER BY CODCOLIGADA, APLICACAO, CODSENTENCA";
            }

            return getDataTable(sql, "GCONSSQL", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Returns every GLAYOUT row including the LAYOUTDATA column, ordered by company, name and
        /// description.
        /// </summary>
        public System.Data.DataTable dtGLAYOUT(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT  CODCOLIGADA, NOME, DESCRICAO, IDINTERNO, LAYOUTDATA, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON" +
                         "      FROM    GLAYOUT (NOLOCK)" +
                         "      ORDER BY CODCOLIGADA, NOME, DESCRICAO";

            return getDataTable(sql, "GLAYOUT", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Returns QCUBOX rows with their data source id and parameters, ordered by CODCOLIGADA, ID
        /// and NOME.
        /// </summary>
        public System.Data.DataTable dtQCUBOX(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	CODCOLIGADA, ID, NOME, DESCRICAO, IDFONTEDADOS, PARAMSFONTEDADOS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON" +
                         " FROM	  QCUBOX (NOLOCK)" +
                         " ORDER BY CODCOLIGADA, ID, NOME";

            return getDataTable(sql, "QCUBOX", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Reads the GCOLIGADA table, which is also the name given to the resulting DataTable.
        /// </summary>
        public System.Data.DataTable dtGColigada(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	CODCOLIGADA, NOMEFANTASIA, NOME, CGC, INSCRICAOESTADUAL, ATIVO, IMPORTADA, " +
                         "		                      RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON" +
                         "        FROM	  GCOLIGADA (NOLOCK)" +
                         "        ORDER BY CODCOLIGADA";


            return getDataTable(sql, "GCOLIGADA", tipoBancoDadosEnum);
        }

        public System.Data.DataTable dtGFILIAL(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	CODCOLIGADA, CODFILIAL, NOMEFANTASIA, NOME, CGC, INSCRICAOESTADUAL, CODMUNICIPIO," +
                         "		                      RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON" +
                         "                FROM	GFILIAL (NOLOCK)" +
                         "                ORDER BY CODCOLIGADA,CODFILIAL";

            return getDataTable(sql, "GFILIAL", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Joins GFILTROS to GCONDICAO on company and filter id, keeping only conditions whose
        /// OPERADOR is exactly 'IN'. GROUP BY collapses repeated (company, application, value)
        /// triples into one row.
        /// </summary>
        public System.Data.DataTable dtGFILTROS(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	F.CODCOLIGADA, F.CODAPLICACAO, C.VALOR" +
                         "        FROM	  GFILTROS F (NOLOCK), GCONDICAO C (NOLOCK)" +
                         "        WHERE	  F.CODCOLIGADA = C.CODCOLIGADA" +
                         "        AND		  F.ID = C.IDFILTRO" +
                         "        AND		  C.OPERADOR     = 'IN'" +
                         "        GROUP BY F.CODCOLIGADA, F.CODAPLICACAO, C.VALOR";

            return getDataTable(sql, "GFILTROS", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Keeps only charts whose data source has CLASSEFONTE equal to the given class string.
        /// This query carries no NOLOCK hint, so it runs as written on both providers.
        /// </summary>
        public System.Data.DataTable dtGGRAFICO(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	GGRAFICO.ID, GGRAFICO.NOME, GGRAFICO.PARAMSFONTEDADOS" +
                         "        FROM	  GGRAFICO INNER JOIN GFONTEDADOS" +
                         "				                                ON GGRAFICO.IDFONTEDADOS = GFONTEDADOS.ID" +
                         "        WHERE	  GFONTEDADOS.CLASSEFONTE = 'RM.Glb.DataProvider.GlbConsultaSQLProvider'";

            return getDataTable(sql, "GGRAFICO", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Joins report selections to their reports by report id and company. The provider-specific
        /// predicate is appended afterwards.
        /// </summary>
        public System.Data.DataTable dtRSELREL(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT  S.CODCOLIGADA, S.INICIO" +
                         "        FROM	  RRELAT R (NOLOCK), RSELREL S (NOLOCK) " +
                         "        WHERE	  R.ID = S.IDRELATORIO" +
                         "        AND		  R.CODCOLIGADA = S.CODCOLIGADA ";

            // Both branches keep rows whose OPERADOR contains 'IN' anywhere, using CHARINDEX on
            // SQL Server and INSTR on Oracle. As a result, 'NOT IN' matches as well as 'IN'.
            if (tipoBancoDadosEnum == TipoBancoDadosEnum.SqlServer)
            {
                sql += "AND" + "\t" + "CHARINDEX('IN',S.OPERADOR) <> 0 ";
            }
            else
            {
                sql += "AND INSTR(S.OPERADOR,'IN') <> 0 ";
            }
            // Appended after the predicate so that GROUP BY follows the WHERE clause on both
            // providers. It returns each (company, INICIO) pair once.
            sql += " GROUP BY S.CODCOLIGADA, S.INICIO";

            return getDataTable(sql, "RSELREL", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Returns HPARAM with no ordering, so row order is whatever the server produces.
        /// </summary>
        public System.Data.DataTable dtHPARAM(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT  CODCOLIGADA, APLICACAO, CODSENTENCA " +
                         "        FROM    HPARAM (NOLOCK) ";

            return getDataTable(sql, "HPARAM", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Builds display strings of the form "code - label". For example, CODSITUACAO 'F' gives "F
        /// - FERIAS" and CODTIPO 'N' gives "N - NORMAL CLT". A code not listed gives the code
        /// followed by " - " and an empty label. FUNCAO comes from a LEFT JOIN to PFUNCAO, so
        /// employees without a matching function are still returned.
        /// </summary>
        public System.Data.DataTable dtPFUNC(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	PFUNC.CODCOLIGADA, " +
                         "		                          PFUNC.CODSITUACAO +  ' - ' +" +
                         "		                          CASE PFUNC.CODSITUACAO" +
                         "			                          WHEN 'A' THEN 'ATIVO'" +
                         "			                          WHEN 'C' THEN 'CONTRATO SUSPENSO'" +
                         "			                          WHEN 'D' THEN 'DEMITIDO'" +
                         "			                          WHEN 'E' THEN 'LICENCA MATERNIDADE'" +
                         "			                          WHEN 'F' THEN 'FERIAS'" +
                         "			                          WHEN 'G' THEN 'RECESSO REM. ESTAGIO'" +
                         "			                          WHEN 'I' THEN 'APOSENTADORIA INVALIDEZ'" +
                         "			                          WHEN 'K' THEN 'CESSAO REQUISICAO'" +
                         "			                          WHEN 'L' THEN 'LICENCA SEM VENCIMENTO'" +
                         "			                          WHEN 'M' THEN 'SERVICO MILITAR'" +
                         "			                          WHEN 'N' THEN 'MANDATO SINDICAL'" +
                         "			                          WHEN 'O' THEN 'DOENCA OCUPACIONAL'" +
                         "			                          WHEN 'P' THEN 'AF. PREVIDENCIA'" +
                         "			                          WHEN 'Q' THEN 'PRISAO CARCERE'" +
                         "			                          WHEN 'R' THEN 'LICENCA REMUNERADA'" +
                         "			                          WHEN 'S' THEN 'MANDATO SINDICAL'" +
                         "			                          WHEN 'T' THEN 'AFASTADO AC. TRABALHO'" +
                         "			                          WHEN 'U' THEN 'OUTROS'" +
                         "			                          WHEN 'V' THEN 'AVISO PREVIO'" +
                         "			                          WHEN 'W' THEN 'LICENCA MAT. COMPL.'" +
                         "			                          WHEN 'X' THEN 'COM DEMISSAO NO MES'" +
                         "			                          WHEN 'Y' THEN 'LICENCA PATERNIDADE'" +
                         "			                          WHEN 'Z' THEN 'ADMISSAO PROX. MES'" +
                         "			                          ELSE ''" +
                         "		                          END SITUACAO," +
                         "		                          PFUNC.CODTIPO + ' - ' +" +
                         "		                          CASE PFUNC.CODTIPO" +
                         "			                          WHEN 'A' THEN 'AUTONOMO'" +
                         "			                          WHEN 'B' THEN 'TEMPORÁRIO REDUCAO ENCARGOS'" +
                         "			                          WHEN 'C' THEN 'CONSELHEIRO'" +
                         "			                          WHEN 'D' THEN 'DIRETOR'" +
                         "			                          WHEN 'E' THEN 'ESTATUARIO'" +
                         "			                          WHEN 'F' THEN 'TEMPORARIO COMISSIONISTA'" +
                         "			                          WHEN 'I' THEN 'CEDIDO'" +
                         "			                          WHEN 'M' THEN 'MISTO'" +
                         "			                          WHEN 'N' THEN 'NORMAL CLT'" +
                         "			                          WHEN 'O' THEN 'COMISSIONISTA'" +
                         "			                          WHEN 'P' THEN 'TEMPORARIO'" +
                         "			                          WHEN 'R' THEN 'RURAL'" +
                         "			                          WHEN 'S' THEN 'PENSIONISTA'" +
                         "			                          WHEN 'T' THEN 'ESTAGIARIO'" +
                         "			                          WHEN 'U' THEN 'OUTROS'" +
                         "			                          WHEN 'X' THEN 'EXPATRIADO'" +
                         "			                          WHEN 'Z' THEN 'APRENDIZ'" +
                         "			                          ELSE ''" +
                         "		                          END TIPO," +
                         "		                          PFUNCAO.CODIGO + ' - ' + PFUNCAO.NOME FUNCAO, " +
                         "		                          PFUNC.RECCREATEDBY, PFUNC.RECCREATEDON, PFUNC.RECMODIFIEDBY, PFUNC.RECMODIFIEDON" +
                         "                      FROM	PFUNC (NOLOCK)" +
                         "                              LEFT JOIN PFUNCAO (NOLOCK)	ON	PFUNCAO.CODCOLIGADA = PFUNC.CODCOLIGADA" +
                         "									                                      AND	PFUNCAO.CODIGO = PFUNC.CODFUNCAO" +
                         "                      ORDER BY CODCOLIGADA, CODSITUACAO, CODTIPO, CODFUNCAO, RECMODIFIEDON";

            // Every "+" in this SQL is a string concatenation, so replacing all of them gives
            // Oracle's "||" operator. Oracle's "||" treats NULL as empty, while SQL Server's "+"
            // yields NULL. For an employee with no matching PFUNCAO, FUNCAO is therefore " - " on
            // Oracle but NULL on SQL Server.
            if (tipoBancoDadosEnum == TipoBancoDadosEnum.Oracle)
            {
                sql = sql.Replace("+", "||");
            }

            return getDataTable(sql, "PFUNC", tipoBancoDadosEnum);
        }

        /// <summary>
        /// EHFUNC is 1 when the user is linked through PPESSOA to at least one PFUNC with
        /// CODSITUACAO 'A', and 0 otherwise through ISNULL or NVL. GROUP BY over the remaining
        /// selected columns returns each user row once.
        /// </summary>
        public System.Data.DataTable dtGUSUARIO(TipoBancoDadosEnum tipoBancoDadosEnum)
        {
            string sql = string.Empty;

            if (tipoBancoDadosEnum == TipoBancoDadosEnum.SqlServer)
            {
                sql = " SELECT	G.CODUSUARIO, G.STATUS, " +
                      "                    ISNULL(" +
                      "		                    (" +
                      "			                    SELECT	TOP 1 1" +
                      "			                    FROM	PPESSOA (NOLOCK)" +
                      "						                    JOIN PFUNC (NOLOCK) ON PFUNC.CODPESSOA = PPESSOA.CODIGO" +
                      "			                    WHERE	PPESSOA.CODUSUARIO = G.CODUSUARIO" +
                      "                         AND		PFUNC.CODSITUACAO = 'A'" +
                      "		                    ), 0) EHFUNC," +
                      "		                    G.RECCREATEDBY, G.RECCREATEDON, G.RECMODIFIEDBY, G.RECMODIFIEDON" +
                      "             FROM  GUSUARIO G (NOLOCK)" +
                      "             GROUP BY G.CODUSUARIO, G.STATUS, G.RECCREATEDBY, G.RECCREATEDON, G.RECMODIFIEDBY, G.RECMODIFIEDON" +
                      "             ORDER BY G.STATUS, G.CODUSUARIO";
            }
            else
            {
                // The Oracle branch uses ROWNUM = 1 where SQL Server uses TOP 1 to stop at the
                // first match. The "(NOLOCK)" hints still in this text are removed by getDataTable
                // before it runs.
                sql = " SELECT	G.CODUSUARIO, G.STATUS, " +
                      "                    NVL (" +
                      "		                    (" +
                      "			                    SELECT	1" +
                      "			                    FROM	  PPESSOA (NOLOCK)" +
                      "						                      JOIN PFUNC (NOLOCK) ON PFUNC.CODPESSOA = PPESSOA.CODIGO" +
                      "			                    WHERE		ROWNUM = 1" +
                      "                     AND     PPESSOA.CODUSUARIO = G.CODUSUARIO" +
                      "                     AND		PFUNC.CODSITUACAO = 'A'" +
                      "		                    ), 0) EHFUNC," +
                      "		                    G.RECCREATEDBY, G.RECCREATEDON, G.RECMODIFIEDBY, G.RECMODIFIEDON" +
                      "             FROM  GUSUARIO G (NOLOCK)" +
                      "             GROUP BY G.CODUSUARIO, G.STATUS, G.RECCREATEDBY, G.RECCREATEDON, G.RECMODIFIEDBY, G.RECMODIFIEDON" +
                      "             ORDER BY G.STATUS, G.CODUSUARIO";
            }

            return getDataTable(sql, "GUSUARIO", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Returns only RCAMREL rows whose TIPOCAMPO is 11, ordered by company and report id.
        /// </summary>
        public System.Data.DataTable dtRCAMREL(TipoBancoDadosEnum tipoBancoDadosEnum)
        {

            string sql = " SELECT	CODCOLIGADA, IDRELATORIO, DESCCAMPO" +
                         "                  FROM	  RCAMREL (NOLOCK)" +
                         "                  WHERE   TIPOCAMPO = 11" +
                         "                  ORDER BY CODCOLIGADA, IDRELATORIO";

            return getDataTable(sql, "RCAMREL", tipoBancoDadosEnum);
        }

        /// <summary>
        /// Runs six queries one after another, each on its own connection, and adds each result to
        /// a new DataSet in this order. Each table has a distinct name, which DataSet.Tables.Add
        /// requires. If any query throws, the exception reaches the caller and the partly filled
        /// DataSet is not returned.
        /// </summary>
        public DataSet dsGCSTINSTCUSTOM(TipoBancoDadosEnum tipoBancoDadosEnum)
        {
            DataSet source = new DataSet();

            string sql = "SELECT ID, IDACTION, IDMASTERACTION FROM GCSTINSTPROCESSO (NOLOCK)";

            source.Tables.Add(getDataTable(sql, "GCSTINSTPROCESSO", tipoBancoDadosEnum));

            sql = "SELECT ID, IDACTION, FORMNAME FROM GCSTINSTCUSTOMBUTTON (NOLOCK)";

            source.Tables.Add(getDataTable(sql, "GCSTINSTCUSTOMBUTTON", tipoBancoDadosEnum));

            sql = "SELECT ID, IDACTION, IDMASTERACTION, MASTERFIELD, DETAILFIELD, EXTENDER FROM GCSTINSTANEXO (NOLOCK)";

            source.Tables.Add(getDataTable(sql, "GCSTINSTANEXO", tipoBancoDadosEnum));

            sql = "SELECT ID, IDACTION, ACTIVE, TIPOACTION, SECURITYKEY FROM GCSTINSTACTION (NOLOCK)";

            source.Tables.Add(getDataTable(sql, "GCSTINSTACTION", tipoBancoDadosEnum));

            sql = "SELECT ID, IDORIGINALCLASS, IDINTERFACE, IDEVENT, SECURITYKEY FROM GCSTINSTEVENTPLUGIN (NOLOCK)";

            source.Tables.Add(getDataTable(sql, "GCSTINSTEVENTPLUGIN", tipoBancoDadosEnum));

            sql = "SELECT ID, IDORIGINALCLASS, ASSEMBLYNAME, ACTIVE FROM GCSTINSTPLUGIN (NOLOCK)";

            source.Tables.Add(getDataTable(sql, "GCSTINSTPLUGIN", tipoBancoDadosEnum));

            return source;
        }
    }

    /// <summary>
    /// Property bag with the same four values the CarregaDadosBD constructor takes. Nothing in this
    /// class checks them.
    /// </summary>
    public class ParamsInput
    {
        public string server { get; set; }
        public string database { get; set; }
        public string userBD { get; set; }
        public string pswBD { get; set; }
    }

    /// <summary>
    /// Holds an error message and one DataTable per extracted table, plus the custom-install
    /// DataSet. All properties are plain settable values that stay null until assigned;
    /// CarregaDadosBD does not write to them.
    /// </summary>
    public class ParamsOutput
    {
        public string mensagemErro { get; set; }
        public DataTable dtGSISTEMA { get; set; }
        public DataTable dtRRELAT { get; set; }
        public DataTable dtRRPTREPORT { get; set; }
        public DataTable dtGFORMULA { get; set; }
        public DataTable dtGMDPROJETO { get; set; }
        public DataTable dtGMDAPRESENTACAO { get; set; }
        public DataTable dtGMDNEGOCIO { get; set; }
        public DataTable dtGMDNEGOCIOTABELA { get; set; }
        public DataTable dtGMDTABELA { get; set; }
        public DataTable dtGMDATRIBUTO { get; set; }
        public DataTable dtGMDATRIBUTOTIPO { get; set; }
        public DataTable dtGMDCONSTRAINT { get; set; }
        public DataTable dtGMDINDICE { get; set; }
        public DataTable dtGMDCAMADA { get; set; }
        public DataTable dtGWORKFLOW { get; set; }
        public DataTable dtGACTIONWORKFLOW { get; set; }
        public DataTable dtGASSEMBLYWORKFLOW { get; set; }
        public DataTable dtGATIVIDADESWORKFLOW { get; set; }
        public DataTable dtGCATEGORIAWORKFLOW { get; set; }
        public DataTable dtGCATWORKFLOWPERFIL { get; set; }
        public DataTable dtGDATASERVERWORKFLOW { get; set; }
        public DataTable dtGDATASERVERWORKFLOWITEM { get; set; }
        public DataTable dtGDATASERVERWORKFLOWSTATE { get; set; }
        public DataTable dtGGATILHOWORKFLOW { get; set; }
        public DataTable dtHCCONCEITO { get; set; }
        public DataTable dtGPLAN { get; set; }
        public DataTable dtGCONSSQL { get; set; }
        public DataTable dtRCAMREL { get; set; }
        public DataTable dtGLAYOUT { get; set; }
        public DataTable dtQCUBOX { get; set; }
        public DataTable dtGCOLIGADA { get; set; }
        public DataTable dtGFILIAL { get; set; }
        public DataTable dtGFILTROS { get; set; }
        public DataTable dtGGRAFICO { get; set; }
        public DataTable dtRSELREL { get; set; }
        public DataTable dtPFUNC { get; set; }
        public DataTable dtGUSUARIO { get; set; }
        public DataTable dtHPARAM { get; set; }

        public DataSet dsGCSTINSTCUSTOM { get; set; }

    }

    /// <summary>
    /// Describes the result of one generation run.
    /// </summary>
    public class InfoGeracao
    {
        /// <summary>
        /// Creates the list up front so callers can add exported file names without a null check;
        /// the string properties start as null.
        /// </summary>
        public InfoGeracao()
        {
            listaArquivosExportados = new List<string>();
        }
        public string versaoFerramenta { get; set; }
        public TipoBancoDadosEnum tipoBancoDadosEnum { get; set; }
        public List<string> listaArquivosExportados { get; set; }
        public string listaWarnings { get; set; }
        public string statusFinal { get; set; }
    }

    /// <summary>
    /// Groups a concept name with the connections found for it.
    /// </summary>
    public class InfoConceito
    {
        /// <summary>
        /// Starts with an empty connection list so entries can be added directly.
        /// </summary>
        public InfoConceito()
        {
            lstConexaoConceito = new List<ConexaoConceito>();
        }

        public string nomeConceito { get; set; }
        public List<ConexaoConceito> lstConexaoConceito { get; set; }
    }

    /// <summary>
    /// Describes one connection of a concept: its kind, direction, target table, provider, data
    /// server, assembly and type, and web service details. Every property starts at its default
    /// value until it is set.
    /// </summary>
    public class ConexaoConceito
    {
        public TipoConexaoConceito tipoConexaoConceito { get; set; }
        public string nomeConexao { get; set; }
        public TipoOrigemDestino tipoOrigemDestino { get; set; }
        public string tabela { get; set; }
        public string provider { get; set; }
        public string dataServerName { get; set; }
        public string assemblyName { get; set; }
        public string typeName { get; set; }
        public string webServiceMethod { get; set; }
        public string webServiceURL { get; set; }
    }
}
