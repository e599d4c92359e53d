/*
 * Drives the main window end to end through Janela. Each test opens a fresh window, sets radio
 * buttons and text boxes, and clicks buttons. It then checks which group boxes are enabled and
 * which message-box texts Janela captured, in order. The connection tests reach a real Oracle
 * instance and a real SQL Server through Janela's constants, so a wrong password must give exactly
 * one error message and leave gbDestino disabled. Both export tests go through ConferirExportacao,
 * which checks what the two databases produce alike and then hands the open archive to a
 * per-database check. The F1 test needs an X display and xdotool.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ExtratorCustomizados.Tests
{
    public class FormMainTests
    {
        [Fact]
        public void Inicio_MostraJanelaComVersao()
        {
            using (Janela janela = new Janela())
            {
                Assert.True(janela.Form.Visible);
                // Janela has already shown the form. The title must start with this fixed prefix,
                // followed by the version.
                Assert.StartsWith("Extrator de Objetos Customizados - Delivery Center (v ", janela.Form.Text);
                // Connect stays disabled until a database type is chosen.
                Assert.False(janela.Campo<Button>("btnConnect").Enabled);
            }
        }

        [Fact]
        public void EscolhaDoBanco_MudaCamposELiberaLogin()
        {
            using (Janela janela = new Janela())
            {
                // Choosing SQL Server enables Connect and shows the base box. Switching to Oracle
                // below relabels the server field and hides tbBase, so Oracle needs no base.
                janela.Campo<RadioButton>("rbSqlServer").Checked = true;
                Assert.True(janela.Campo<Button>("btnConnect").Enabled);
                Assert.Equal("Servidor", janela.Campo<Label>("lblServidorBancoDados").Text);
                Assert.True(janela.Campo<TextBox>("tbBase").Visible);

                janela.Campo<RadioButton>("rbOracle").Checked = true;
                Assert.Equal("Instância", janela.Campo<Label>("lblServidorBancoDados").Text);
                Assert.False(janela.Campo<TextBox>("tbBase").Visible);
            }
        }

        [Fact]
        public void Validacao_ListaCamposFaltando()
        {
            using (Janela janela = new Janela())
            {
                janela.Campo<RadioButton>("rbSqlServer").Checked = true;
                // A user of only spaces is treated as missing, so this first click reports all
                // four fields.
                janela.Digitar("tbUsuario", "   ");
                janela.Clicar("btnConnect");
                // The second click, on Oracle with server and user filled, reports only the
                // password. Base is not asked for Oracle.
                janela.Campo<RadioButton>("rbOracle").Checked = true;
                janela.Digitar("tbServidor", Janela.InstanciaOracle);
                janela.Digitar("tbUsuario", Janela.Usuario);
                janela.Clicar("btnConnect");

                string nl = Environment.NewLine;
                // Mensagens holds both boxes in order. Each impediment line, the last one
                // included, ends with Environment.NewLine.
                Assert.Equal(new[] {
                    "Foram encontrados os seguintes impeditivos:" + nl + " - O Servidor deve ser informado!" + nl + " - A Base deve ser informada!" + nl +
                    " - O Usuário deve ser informado!" + nl + " - A Senha deve ser informada!" + nl,
                    "Foram encontrados os seguintes impeditivos:" + nl + " - A Senha deve ser informada!" + nl }, janela.Mensagens);
                Assert.False(janela.Campo<GroupBox>("gbDestino").Enabled);
            }
        }

        [Fact]
        public void ConectarOracle_SenhaCertaLiberaDestinoESenhaErradaMostraErro()
        {
            using (Janela janela = new Janela())
            {
                // With the wrong password, there is a single message with the error prefix, and
                // the driver's text names the user.
                janela.ConectarOracle("senha-errada");
                Assert.StartsWith("Erro ao conectar ao Banco de Dados: ", Assert.Single(janela.Mensagens));
                Assert.Contains("extrator", janela.Mensagens[0]);
                Assert.False(janela.Campo<GroupBox>("gbDestino").Enabled);

                // Cleared so the next assertion sees only the message from the second attempt.
                janela.Mensagens.Clear();
                janela.ConectarOracle(Janela.Senha);
                Assert.Equal(new[] { "Conexão efetuada com sucesso!" }, janela.Mensagens);
                Assert.True(janela.Campo<GroupBox>("gbDestino").Enabled);
                // After a successful connection the login group is locked and the destination
                // group is unlocked.
                Assert.False(janela.Campo<GroupBox>("gbLogin").Enabled);
            }
        }

        [Fact]
        public void EscolhaDaPasta_MostraPastaELiberaExportacao()
        {
            string pasta = Janela.NovaPasta();
            using (Janela janela = new Janela())
            {
                janela.ConectarOracle(Janela.Senha);
                // The export group stays locked after connecting until a destination folder is
                // chosen.
                Assert.False(janela.Campo<GroupBox>("gbExecute").Enabled);
                janela.EscolherPasta(pasta);

                Assert.Equal(pasta, janela.Campo<TextBox>("tbDestino").Text);
                Assert.True(janela.Campo<GroupBox>("gbExecute").Enabled);
            }
        }

        [Fact]
        public void ConectarSqlServer_SenhaCertaLiberaDestinoESenhaErradaMostraErro()
        {
            using (Janela janela = new Janela())
            {
                janela.ConectarSqlServer("senha-errada");
                // For SQL Server the driver's login error text follows the prefix directly.
                Assert.StartsWith("Erro ao conectar ao Banco de Dados: Login failed for user 'extrator'.", Assert.Single(janela.Mensagens));
                Assert.False(janela.Campo<GroupBox>("gbDestino").Enabled);

                janela.Mensagens.Clear();
                janela.ConectarSqlServer(Janela.Senha);
                Assert.Equal(new[] { "Conexão efetuada com sucesso!" }, janela.Mensagens);
                Assert.True(janela.Campo<GroupBox>("gbDestino").Enabled);
            }
        }

        [Fact]
        public void ExportarOracle_GeraZipComTabelasReduzidas()
        {
            using (Janela janela = new Janela())
            {
                janela.ConectarOracle(Janela.Senha);
                ConferirExportacao(janela, "ORACLE", arquivo =>
                {
                    // Oracle reads no PLANNETDATA and leaves out the long and application-less
                    // queries, with its out-of-range date as 1900-01-01.
                    Assert.Equal(new[] { "", "" }, Janela.Coluna(arquivo, "8-GPLAN.xml", "PLANNETDATA"));
                    // Oracle keeps only these two queries, in this order.
                    Assert.Equal(new[] { "FV.SQL02", "FOR.SQL01" }, Janela.Coluna(arquivo, "9-GCONSSQL.xml", "CODSENTENCA"));
                    Assert.Equal(new DateTime(1900, 1, 1), Janela.Tabela(arquivo, "9-GCONSSQL.xml").Rows[1]["RECCREATEDON"]);
                });
            }
        }

        [Fact]
        public void ExportarSqlServer_GeraZipDasMesmasLinhas()
        {
            using (Janela janela = new Janela())
            {
                janela.ConectarSqlServer(Janela.Senha);
                ConferirExportacao(janela, "SQLSERVER", arquivo =>
                {
                    Assert.Equal(new[] { "CODCOLIGADA=1;CODSISTEMA=P;CODSENTENCA=PLAN.SQL01/***/CODCOLIGADA=0;CODSISTEMA=G;CODSENTENCA=PLAN.SQL02/***/", "" },
                                 Janela.Coluna(arquivo, "8-GPLAN.xml", "PLANNETDATA"));
                    // All four query rows survive here, against Oracle's two.
                    Assert.Equal(4, Janela.Tabela(arquivo, "9-GCONSSQL.xml").Rows.Count);
                });
            }
        }

        /// <summary>
        /// Exports into a new folder and checks the zip and the columns that both databases
        /// reduce alike.
        /// </summary>
        private static void ConferirExportacao(Janela janela, string tipoBase, Action<ZipArchive> conferirProprios)
        {
            // A fresh folder, so the zip pattern below can only match this export's file.
            string pasta = Janela.NovaPasta();
            janela.Exportar(pasta);

            string zip = Assert.Single(Directory.GetFiles(pasta, "XML_EXTRAIDOS-*.ZIP"));
            // The last box names the zip inside the chosen folder, joined with a backslash and
            // preceded by a blank line.
            Assert.Equal("Arquivo compactado com XMLs gerados disponível em: \r\n\r\n" + pasta + "\\" + Path.GetFileName(zip), janela.Mensagens.Last());
            // The zip is the only entry left in the folder, so the loose XML files and the log are
            // not kept beside it.
            Assert.Single(Directory.GetFileSystemEntries(pasta));
            using (ZipArchive arquivo = ZipFile.OpenRead(zip))
            {
                // Both sides are sorted, so entry order is free, but the set of names must match
                // exactly.
                Assert.Equal(Janela.ArquivosDoZip.OrderBy(n => n), arquivo.Entries.Select(n => n.FullName).OrderBy(n => n));
                Assert.EndsWith("PROCESSO FINALIZADO COM SUCESSO!", Janela.Ler(arquivo, "LOG.txt"));

                DataRow info = Janela.Tabela(arquivo, "INFO_GERACAO.xml").Rows[0];
                Assert.Equal(tipoBase, info["TIPO_BASE_DADOS"]);
                Assert.Equal("1.0.0.0", info["VERSAO_FERRAMENTA"]);
                // ARQUIVOS_EXPORTADOS lists the first 21 names, which are the table files without
                // LOG.txt and INFO_GERACAO.xml. Each name is followed by ';', from
                // "1-GSISTEMA.xml;" to "21-GUSUARIO.xml;".
                Assert.Equal(string.Join(";", Janela.ArquivosDoZip.Take(21)) + ";", info["ARQUIVOS_EXPORTADOS"]);

                Assert.Equal("HPARAM", Janela.Tabela(arquivo, "16-HPARAM.xml").TableName);
                Assert.Equal(new[] { "", "CODCOLIGADA=1;CODSISTEMA=P;CODSENTENCA=RPT.SQL01/***/CODCOLIGADA=0;CODSISTEMA=G;CODSENTENCA=RPT.SQL02/***/" },
                             Janela.Coluna(arquivo, "3-RRPTREPORT.xml", "DATASCHEMA"));
                // Formula references put a space after the first ';', unlike the other tables.
                Assert.Equal(new[] { "", "CODCOLIGADA=1; CODAPLICACAO=P;CODSENTENCA=FOR.SQL01/***/", "CODCOLIGADA=1; CODAPLICACAO=P;CODSENTENCA=FOR.SQL02/***/" },
                             Janela.Coluna(arquivo, "4-GFORMULA.xml", "TEXTO"));
                Assert.Equal(new[] { "CODCOLIGADA=1;CODAPLICACAO=P;CODSENTENCA=FV.SQL01/***/CODCOLIGADA=0;CODAPLICACAO=G;CODSENTENCA=FV.SQL02/***/", "" },
                             Janela.Coluna(arquivo, "6.0-GWORKFLOW.xml", "XOMLDATA"));
                // EXECUTESQLCOUNT matches the references found: 2 for the workflow with two
                // sentences, 0 for the empty one.
                Assert.Equal(new[] { "2", "0" }, Janela.Coluna(arquivo, "6.0-GWORKFLOW.xml", "EXECUTESQLCOUNT"));
                Assert.Equal(new[] { "CODCOLIGADA=1;CODAPLICACAO=P;CODSENTENCA=LAY.SQL01/***/", "" },
                             Janela.Coluna(arquivo, "11-GLAYOUT.xml", "LAYOUTDATA"));
                // SITUACAO is the code, " - ", then its description. A code without a description
                // keeps the trailing "J - ".
                Assert.Equal(new[] { "A - ATIVO", "D - DEMITIDO", "J - " }, Janela.Coluna(arquivo, "20-PFUNC.xml", "SITUACAO"));
                Assert.Equal(new[] { "1", "0", "0" }, Janela.Coluna(arquivo, "21-GUSUARIO.xml", "EHFUNC"));

                // Both concepts, the plain one and the encrypted one, end as the encrypted
                // InfoConceito of their connections; the one without connections is cleared.
                string[] icp = Janela.Coluna(arquivo, "7-HCCONCEITO.xml", "ICP");
                // The third concept has no connections, so its ICP is cleared.
                Assert.Equal("", icp[2]);
                InfoConceito folha = Janela.Conceito(icp[0]);
                Assert.Equal("CONCEITO_FOLHA", folha.nomeConceito);
                // Descrever drops null properties, so each string also shows which properties that
                // connection type fills.
                Assert.Equal(new[] { "ConexaoBD BD_FUNCIONARIOS Origem PFUNC System.Data.SqlClient", "DataServer DS_SECOES Destino FopSecaoData",
                                     "Dll DLL_CALCULO Origem Calculo.Folha.dll Calculo.Folha.Processo", "ArquivoTXT TXT_RETORNO Destino" },
                             folha.lstConexaoConceito.Select(Janela.Descrever));
                InfoConceito integracao = Janela.Conceito(icp[1]);
                Assert.Equal("CONCEITO_INTEGRACAO", integracao.nomeConceito);
                Assert.Equal(new[] { "WebService WS_PEDIDOS Origem ListarPedidos http://localhost:8080/pedidos.asmx", "ArquivoXML XML_SAIDA Destino" },
                             integracao.lstConexaoConceito.Select(Janela.Descrever));

                // Runs while the archive is still open, so the per-database check can read
                // entries.
                conferirProprios(arquivo);
            }
        }

        [Fact]
        public void Fechar_FechaJanelaDepoisDaExportacao()
        {
            using (Janela janela = new Janela())
            {
                // Fechar is disabled until an export has finished.
                Assert.False(janela.Campo<Button>("btnFechar").Enabled);
                janela.ConectarOracle(Janela.Senha);
                janela.Exportar(Janela.NovaPasta());
                janela.Clicar("btnFechar");

                // Fechar closes and disposes the form, which Janela.Dispose then skips.
                Assert.False(janela.Form.Visible);
                Assert.True(janela.Form.IsDisposed);
            }
        }

        [Fact]
        public void Ajuda_F1MostraTextoDeAjuda()
        {
            using (Janela janela = new Janela())
            {
                // A real F1 key press, sent through the X display by xdotool, while the user types
                // in a field.
                janela.Campo<RadioButton>("rbOracle").Checked = true;
                // Focus goes into a text box, and DoEvents applies it before the key arrives.
                janela.Campo<TextBox>("tbServidor").Focus();
                Application.DoEvents();
                // The pointer is moved to a point inside the form's client area, so the synthetic
                // key goes to this window.
                System.Drawing.Point centro = janela.Form.PointToScreen(new System.Drawing.Point(200, 300));
                System.Diagnostics.Process.Start("xdotool", string.Format("mousemove {0} {1} key F1", centro.X, centro.Y)).WaitForExit();
                // The help box comes from a real key event, so the test pumps messages until the
                // timer has captured it, for up to 120 s.
                janela.Esperar(() => janela.Mensagens.Count > 0);
                Assert.StartsWith("Parametros de conexão:", Assert.Single(janela.Mensagens));
            }
        }
    }
}
