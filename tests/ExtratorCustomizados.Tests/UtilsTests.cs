/*
 * Checks three Utils helpers directly, with no window. ReplaceSpecialChars upper-cases the text
 * and replaces each whitespace character, leading ones included, with the given text. The two enum
 * lookups map exact connection-type and access-mode strings, and anything else gives None.
 */
using Xunit;

namespace ExtratorCustomizados.Tests
{
    public class UtilsTests
    {
        private readonly Utils utils = new Utils();

        [Fact]
        public void ReplaceSpecialChars_TrocaBrancosDesdeOPrimeiroCaractere()
        {
            // The two spaces, the inner space, the tab and the newline all vanish, and the letters
            // are upper-cased: "  a b\tc\n" becomes "ABC".
            Assert.Equal("ABC", utils.ReplaceSpecialChars("  a b\tc\n", ""));
            // With "_", the two leading spaces give "__" and the inner one "_", which yields
            // "__A_B".
            Assert.Equal("__A_B", utils.ReplaceSpecialChars("  a b", "_"));
        }

        [Fact]
        public void GetEnumTipoConexaoConceito_TraduzTiposDeConexao()
        {
            Assert.Equal(TipoConexaoConceito.ArquivoTXT, utils.GetEnumTipoConexaoConceito("ConConceptTXTConnection"));
            Assert.Equal(TipoConexaoConceito.ArquivoXML, utils.GetEnumTipoConexaoConceito("ConConceptXMLConnection"));
            Assert.Equal(TipoConexaoConceito.ConexaoBD, utils.GetEnumTipoConexaoConceito("ConConceptDatabaseConnection"));
            Assert.Equal(TipoConexaoConceito.DataServer, utils.GetEnumTipoConexaoConceito("ConConceptDataServerConnection"));
            Assert.Equal(TipoConexaoConceito.Dll, utils.GetEnumTipoConexaoConceito("ConConceptAssemblyConnection"));
            Assert.Equal(TipoConexaoConceito.WebService, utils.GetEnumTipoConexaoConceito("ConConceptWebServiceConnection"));
            // The lookup is case-sensitive, so the lower-case name maps to None.
            Assert.Equal(TipoConexaoConceito.None, utils.GetEnumTipoConexaoConceito("conconcepttxtconnection"));
        }

        [Fact]
        public void GetEnumTipoOrigemDestino_LeituraEOrigemEscritaEDestino()
        {
            Assert.Equal(TipoOrigemDestino.Origem, utils.GetEnumTipoOrigemDestino("Read"));
            Assert.Equal(TipoOrigemDestino.Destino, utils.GetEnumTipoOrigemDestino("Write"));
            // Only the exact "Read" and "Write" map. "ReadWrite" is neither and gives None.
            Assert.Equal(TipoOrigemDestino.None, utils.GetEnumTipoOrigemDestino("ReadWrite"));
        }
    }
}
