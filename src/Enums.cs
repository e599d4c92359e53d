/*
 * Three enumerations: a database dialect, a connection kind and an origin or destination side. The
 * last two default to None, and the dialect defaults to SqlServer.
 */
namespace ExtratorCustomizados
{
    public enum TipoBancoDadosEnum
    {
        SqlServer,
        Oracle
    }

    public enum TipoConexaoConceito
    {
        None,
        ArquivoTXT,
        ArquivoXML,
        ConexaoBD,
        DataServer,
        Dll,
        WebService
    }

    public enum TipoOrigemDestino
    {
        None,
        Origem,
        Destino
    }
}
