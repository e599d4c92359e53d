/*
 * Wraps one FormMain shown on the test thread and lets tests drive it step by step. Controls are
 * reached by reflection through FormMain's private fields. Each click is followed by DoEvents so
 * its handlers run before the call returns. A 100 ms WinForms timer closes every open message box,
 * records its text in Mensagens, and presses OK on the folder dialog when it is showing. Slow
 * steps are awaited with Esperar, which pumps messages until a condition holds or 120 s pass. The
 * assembly attribute turns off parallel tests because every window shares Application.OpenForms,
 * which the timer scans.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExtratorCustomizados.Tests
{
    /// <summary>
    /// Shows FormMain as the program does and works it as a user would: clicks its buttons, and a
    /// timer answers each message box (keeping its text) and the folder dialog.
    /// </summary>
    public class Janela : IDisposable
    {
        public const string InstanciaOracle = "127.0.0.1/extrator";
        public const string ServidorSqlServer = "127.0.0.1";
        public const string BaseSqlServer = "extrator";
        public const string Usuario = "extrator";
        public const string Senha = "extrator2026";

        public readonly FormMain Form;
        /// <summary>
        /// Message texts are kept in the order the boxes appeared. Tests may clear the list between
        /// steps.
        /// </summary>
        public readonly List<string> Mensagens = new List<string>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public Janela()
        {
            // Work posted back through the synchronization context runs on this thread when
            // DoEvents pumps.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Form = new FormMain();
            // Show rather than ShowDialog, so the constructor returns. DoEvents lets the form
            // finish loading and laying out before the first check.
            Form.Show();
            Application.DoEvents();
            timer.Interval = 100;
            // The timer is a WinForms timer, so it ticks only while messages are pumped. That
            // happens in DoEvents or inside a modal box's own loop.
            timer.Tick += Responder;
            timer.Start();
        }

        public T Campo<T>(string nome)
        {
            // The name must match a private instance field of FormMain. Otherwise GetField returns
            // null and the call throws.
            return (T)typeof(FormMain).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Clicar(string botao)
        {
            // DoEvents runs what the click queued, so the form's state is settled when Clicar
            // returns.
            Campo<Button>(botao).PerformClick();
            Application.DoEvents();
        }

        public void Digitar(string caixa, string texto)
        {
            // Setting Text raises TextChanged as typing would.
            Campo<TextBox>(caixa).Text = texto;
        }

        public void ConectarOracle(string senha)
        {
            Campo<RadioButton>("rbOracle").Checked = true;
            Digitar("tbServidor", InstanciaOracle);
            Digitar("tbUsuario", Usuario);
            Digitar("tbSenha", senha);
            Clicar("btnConnect");
        }

        public void ConectarSqlServer(string senha)
        {
            Campo<RadioButton>("rbSqlServer").Checked = true;
            Digitar("tbServidor", ServidorSqlServer);
            Digitar("tbBase", BaseSqlServer);
            Digitar("tbUsuario", Usuario);
            Digitar("tbSenha", senha);
            Clicar("btnConnect");
        }

        public void EscolherPasta(string pasta)
        {
            // The path is set before clicking, so when the timer presses OK the dialog returns it.
            Campo<FolderBrowserDialog>("fbdDestino").SelectedPath = pasta;
            Clicar("btnFolder");
        }

        public void Esperar(Func<bool> condicao)
        {
            // After 120 s it returns without an error, and the caller's next assertion is what
            // fails.
            DateTime limite = DateTime.Now.AddSeconds(120);
            while (!condicao() && DateTime.Now < limite)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public void Exportar(string pasta)
        {
            EscolherPasta(pasta);
            // The count is taken before the click, so the wait ends on the first new message,
            // normally the export's final box.
            int antes = Mensagens.Count;
            Clicar("btnExport");
            Esperar(() => Mensagens.Count > antes);
        }

        /// <summary>
        /// The first 21 names are the table files in export order. LOG.txt and INFO_GERACAO.xml
        /// come last, and ConferirExportacao depends on that split.
        /// </summary>
        public static readonly string[] ArquivosDoZip = {
            "1-GSISTEMA.xml", "2-RRELAT.xml", "3-RRPTREPORT.xml", "4-GFORMULA.xml", "5.0-GMDPROJETO.xml", "6.0-GWORKFLOW.xml",
            "7-HCCONCEITO.xml", "8-GPLAN.xml", "9-GCONSSQL.xml", "10-RCAMREL.xml", "11-GLAYOUT.xml", "12-GCSTINSTCUSTOM.xml",
            "13-GFILTROS.xml", "14-GGRAFICO.xml", "15-RSELREL.xml", "16-HPARAM.xml", "17-QCUBOX.xml", "18-GCOLIGADA.xml",
            "19-GFILIAL.xml", "20-PFUNC.xml", "21-GUSUARIO.xml", "LOG.txt", "INFO_GERACAO.xml" };

        public static string NovaPasta()
        {
            // A GUID name keeps each folder unique under the temp path. The folder is left in
            // place afterwards.
            string pasta = Path.Combine(Path.GetTempPath(), "extrator-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        public static string Ler(ZipArchive arquivo, string nome)
        {
            using (StreamReader leitor = new StreamReader(arquivo.GetEntry(nome).Open()))
                return leitor.ReadToEnd();
        }

        public static DataTable Tabela(ZipArchive arquivo, string nome)
        {
            DataSet ds = new DataSet();
            // ReadSchema takes the column types, such as DateTime, from the schema inside the
            // file. Only the first table is returned.
            ds.ReadXml(new StringReader(Ler(arquivo, nome)), XmlReadMode.ReadSchema);
            return ds.Tables[0];
        }

        public static string[] Coluna(ZipArchive arquivo, string nome, string coluna)
        {
            // ToString turns DBNull into "", so empty cells compare as "".
            return Tabela(arquivo, nome).Rows.Cast<DataRow>().Select(r => r[coluna].ToString()).ToArray();
        }

        public static InfoConceito Conceito(string icp)
        {
            XmlSerializer serializador = new XmlSerializer(typeof(InfoConceito));
            // ICP holds an encrypted XML form of InfoConceito. It is decrypted with
            // Library.DecryptConcept, then deserialized.
            return (InfoConceito)serializador.Deserialize(new StringReader(Library.DecryptConcept(icp)));
        }

        public static string Descrever(ConexaoConceito c)
        {
            // Null properties are skipped, and enum values print as their names.
            return string.Join(" ", new object[] { c.tipoConexaoConceito, c.nomeConexao, c.tipoOrigemDestino, c.tabela, c.provider,
                c.dataServerName, c.assemblyName, c.typeName, c.webServiceMethod, c.webServiceURL }.Where(v => v != null));
        }

        private void Responder(object sender, EventArgs e)
        {
            // The forms are copied to a list first, because closing a box changes OpenForms during
            // the loop.
            foreach (Form aberto in Application.OpenForms.Cast<Form>().ToList())
            {
                // Message boxes are found by the type and private field names used by the running
                // WinForms implementation.
                if (aberto.GetType().Name == "MessageBoxForm")
                {
                    FieldInfo texto = aberto.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Mensagens.Add(texto.GetValue(aberto) as string);
                    aberto.Close();
                }
            }
            FolderBrowserDialog dialogo = Campo<FolderBrowserDialog>("fbdDestino");
            // The dialog's OK button is visible only while the dialog is open, so closed dialogs
            // are left alone.
            Button ok = (Button)typeof(FolderBrowserDialog).GetField("okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialogo);
            if (ok != null && ok.Visible)
                ok.PerformClick();
        }

        public void Dispose()
        {
            // The timer is stopped first so no tick reaches a disposed form. The form may already
            // be disposed by Fechar.
            timer.Stop();
            if (!Form.IsDisposed)
                Form.Dispose();
            // Pumps once more so messages left by closing and disposing are handled.
            Application.DoEvents();
        }
    }
}
