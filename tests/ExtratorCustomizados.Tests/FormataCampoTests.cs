/*
 * Calls FormMain's private FormataCampo* methods directly, by reflection, each on one small table.
 * The checks cover how each method rewrites its column in place and what it writes to a shared
 * warning builder. Formatar builds the table with the fixed key columns the methods read and
 * stores it in the named ParamsOutput property. It then invokes the method with that output and
 * the builder. Results are compared as raw cell values, so "" and DBNull differ.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text;
using Xunit;

namespace ExtratorCustomizados.Tests
{
    /// <summary>
    /// The branches of FormMain's FormataCampo* methods that the stand-in rows do not take:
    /// unreadable values, and values the rules clear.
    /// </summary>
    public class FormataCampoTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with an empty builder.
        /// </summary>
        private readonly StringBuilder avisos = new StringBuilder();

        /// <summary>
        /// Runs the named method of a new FormMain over one table of the given column and values,
        /// and returns the column afterwards.
        /// </summary>
        private DataTable Formatar(string metodo, string propriedade, string coluna, params object[] valores)
        {
            DataTable dt = new DataTable();
            // CODCOLIGADA, APLICACAO and CODIGO feed the references the methods build.
            // EXECUTESQLCOUNT is an int so count updates can be compared as numbers.
            dt.Columns.Add("CODCOLIGADA");
            dt.Columns.Add("APLICACAO");
            dt.Columns.Add("CODIGO");
            dt.Columns.Add("EXECUTESQLCOUNT", typeof(int));
            if (!dt.Columns.Contains(coluna))
                dt.Columns.Add(coluna);
            foreach (object valor in valores)
            {
                DataRow linha = dt.Rows.Add(1, "P", "F01", 5);
                linha[coluna] = valor;
            }
            ParamsOutput saida = new ParamsOutput();
            // The property is looked up by name on ParamsOutput and must exist, or GetProperty
            // returns null and the call throws.
            typeof(ParamsOutput).GetProperty(propriedade).SetValue(saida, dt);
            using (FormMain form = new FormMain())
            {
                object[] argumentos = { saida, avisos };
                // Each method takes the output and the warning builder, in that order, and edits
                // the table it finds in the output.
                typeof(FormMain).GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, argumentos);
            }
            // The same table instance is returned, now holding the rewritten values.
            return dt;
        }

        private static object[] Valores(DataTable dt, string coluna)
        {
            object[] valores = new object[dt.Rows.Count];
            for (int i = 0; i < valores.Length; i++)
                valores[i] = dt.Rows[i][coluna];
            return valores;
        }

        [Fact]
        public void DataSchema_EsquemaIlegivelMarcaErro()
        {
            DataTable dt = Formatar("FormataCampoDataSchemaRmReports", "dtRRPTREPORT", "DATASCHEMA", "<xs:schema CODSENTENCA", DBNull.Value);

            // An unreadable schema becomes "Erro na Leitura", DBNull becomes "", and the warning
            // starts with the method name.
            Assert.Equal(new object[] { "Erro na Leitura", "" }, Valores(dt, "DATASCHEMA"));
            Assert.StartsWith("FormataCampoDataSchemaRmReports: ", avisos.ToString());
        }

        [Fact]
        public void TextoFormula_SoReferenciaSentencaDoProprioCodigo()
        {
            // The first two rows match F01 despite different case, spacing and quote marks. 'F011'
            // is a different code, so that row and the null row are cleared.
            DataTable dt = Formatar("FormataCampoTextoFormulaRM", "dtGFORMULA", "TEXTO",
                                    "x = ProxRegSql( 'f01' )", "PROXREGSQL(\"F01\")", "RESULTSQL('F011')", DBNull.Value);

            string referencia = "CODCOLIGADA=1; CODAPLICACAO=P;CODSENTENCA=F01/***/";
            Assert.Equal(new object[] { referencia, referencia, "", "" }, Valores(dt, "TEXTO"));
            // Clearing unmatched formulas writes no warning.
            Assert.Equal("", avisos.ToString());
        }

        [Fact]
        public void Workflow_XomlIlegivelMarcaErroSemContar()
        {
            DataTable dt = Formatar("FormataCampoDataSchemaFV", "dtGWORKFLOW", "XOMLDATA", "<Fluxo><RMSExecuteSQLActivity>", "");

            Assert.Equal(new object[] { "Erro na Leitura", "" }, Valores(dt, "XOMLDATA"));
            // Unreadable XOML is marked as an error while EXECUTESQLCOUNT keeps its 5 on both
            // rows, the empty-text row included.
            Assert.Equal(new object[] { 5, 5 }, Valores(dt, "EXECUTESQLCOUNT"));
            Assert.StartsWith("FormataCampoDataSchemaFV: ", avisos.ToString());
        }

        [Fact]
        public void Conceito_ErroDeLeituraFicaEIcpSemConexaoELimpo()
        {
            DataTable dt = Formatar("FormataCampoIpcConceito", "dtHCCONCEITO", "ICP",
                                    "Erro na Leitura", "<?xml version=\"1.0\"?><ConConcept><Name>X</Name></ConConcept>", "<ConConceptConnection>");

            // An existing "Erro na Leitura" stays as it is, a concept with no connections is
            // cleared, and broken XML is marked.
            Assert.Equal(new object[] { "Erro na Leitura", "", "Erro na Leitura" }, Valores(dt, "ICP"));
            // The warnings start with a line holding only the method name, followed by one with
            // the name and a colon.
            Assert.StartsWith("FormataCampoIpcConceito" + Environment.NewLine + "FormataCampoIpcConceito: ", avisos.ToString());
        }

        [Fact]
        public void PlanNetData_SemTabelaConssqlMarcaErroEBrancoELimpo()
        {
            DataTable dt = Formatar("FormataCampoPlanNetData", "dtGPLAN", "PLANNETDATA",
                                    "<PLANILHA><CODSENTENCE>X</CODSENTENCE></PLANILHA>", "   ", DBNull.Value);

            // Without a GCONSSQL table in the output, a plan that references a sentence is marked
            // as an error. Whitespace and null become "".
            Assert.Equal(new object[] { "Erro na Leitura", "", "" }, Valores(dt, "PLANNETDATA"));
            Assert.StartsWith("FormataCampoPlanNetData: ", avisos.ToString());
        }

        [Fact]
        public void Layout_SoContextoSqlComoPrimeiroAtributoELido()
        {
            DataTable dt = Formatar("FormataCampoLayoutDataGeradorSaida", "dtGLAYOUT", "LAYOUTDATA",
                                    "<L><ContextType Nome=\"c\" Type=\"ConsSQLContextType\"><CodSentenca>S1</CodSentenca></ContextType></L>",
                                    "<L><ContextType Type=\"ConsSQLContextType\"><CodColigada>1</CodColigada></ContextType></L>",
                                    "<L><ContextType Type=\"ConsSQLContextType\"><CodSentenca>S1</CodSentenca></L>");

            // The first two layouts end as "": one has Nome before Type, the other has no
            // CodSentenca. The third is broken XML and is marked as an error.
            Assert.Equal(new object[] { "", "", "Erro na Leitura" }, Valores(dt, "LAYOUTDATA"));
            Assert.StartsWith("FormataCampoLayoutDataGeradorSaida: ", avisos.ToString());
        }
    }
}
