/*
 * Drives a database export in three steps, each unlocked by the one before: connect, pick a
 * destination folder, then export. The chosen engine in tipoBancoDadosEnum and the login fields
 * feed a CarregaDadosBD instance, first to test the connection and then, on a BackgroundWorker, to
 * load one DataTable per source table plus one DataSet, collecting per-table errors instead of
 * stopping. Back on the UI thread the completion handler rewrites selected columns so they hold
 * only the extracted query references, writes every table as a schema-bearing XML file, logs the
 * run to LOG.txt and INFO_GERACAO.xml, and finally moves all XML and TXT files into a timestamped
 * ZIP.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using ExtratorCustomizados.Properties;
using System.ComponentModel;
using System.IO.Compression;

namespace ExtratorCustomizados
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Created anew for each export; bgw_CarregaDados also uses this field to report progress,
        /// so it must be assigned before RunWorkerAsync.
        /// </summary>
        private BackgroundWorker bgw;
        /// <summary>
        /// Ticks every second while an export runs to refresh lblTime; a new instance is made per
        /// export and only stopped, not reused.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Start of the current export, set by IniciaContadorTempo and read by timer_tick to
        /// compute elapsed time.
        /// </summary>
        private DateTime dataIniProc;
        /// <summary>
        /// Snapshot of the login fields taken on the UI thread, so the worker thread never reads
        /// the text boxes itself.
        /// </summary>
        private ParamsInput paramsInput;

        /// <summary>
        /// Set only by rbDBType_CheckedChanged; read by the worker to choose the query dialect and
        /// by the completion handler for INFO_GERACAO.xml, so it must not change while an export
        /// runs.
        /// </summary>
        private TipoBancoDadosEnum tipoBancoDadosEnum;

       
        public object XMLReader { get; private set; }

        /// <summary>
        /// AssociaAjuda must run after InitializeComponent, because it walks the control tree that
        /// InitializeComponent builds.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            AssociaAjuda(this.Controls);
        }

        /// <summary>
        /// Mono raises F1's HelpRequested on the focused control alone and does not pass it on to
        /// the form, so every control gets the form's help handler too. Where the control's
        /// handler runs, the request counts as handled and is not passed on again.
        /// </summary>
        private void AssociaAjuda(Control.ControlCollection controles)
        {
            // Recursion into each control's Controls reaches the text boxes and buttons nested
            // inside the group boxes, not only the top-level controls.
            foreach (Control controle in controles)
            {
                controle.HelpRequested += new HelpEventHandler(FormMain_HelpRequested);
                AssociaAjuda(controle.Controls);
            }
        }

        /// <summary>
        /// Wired to both radio buttons, so a switch can invoke it once per button; since it reads
        /// the current Checked states, repeated calls give the same result.
        /// </summary>
        private void rbDBType_CheckedChanged(object sender, EventArgs e)
        {
            // Until either engine is picked, the designer leaves the login fields and the connect
            // button disabled; the first choice unlocks them all at once.
            EnableControlsAfterDBChanged();
            if (this.rbSqlServer.Checked)
            {
                // SQL Server needs a database name, so the database label and box are shown here
                // and hidden again for Oracle.
                this.lblServidorBancoDados.Text = "Servidor";
                this.lblServidorBaseDados.Visible = true;
                this.tbBase.Visible = true;
                this.tipoBancoDadosEnum = TipoBancoDadosEnum.SqlServer;
            }
            else if (this.rbOracle.Checked)
            {
                // For Oracle the server box holds an instance or alias; tbBase is only hidden, and
                // whatever text it still holds is passed along to CarregaDadosBD anyway.
                this.lblServidorBancoDados.Text = "Instância";
                this.lblServidorBaseDados.Visible = false;
                this.tbBase.Visible = false;
                this.tipoBancoDadosEnum = TipoBancoDadosEnum.Oracle;
            }
        }

        /// <summary>
        /// Enables the labels as well as the inputs, including lblServidorBaseDados and tbBase,
        /// whose visibility the caller sets separately.
        /// </summary>
        private void EnableControlsAfterDBChanged()
        {
            this.lblServidorBancoDados.Enabled = true;
            this.tbServidor.Enabled = true;
            this.lblServidorBaseDados.Enabled = true;
            this.tbBase.Enabled = true;
            this.lblUsuarioBancoDados.Enabled = true;
            this.tbUsuario.Enabled = true;
            this.lblSenhaBancoDados.Enabled = true;
            this.tbSenha.Enabled = true;
            this.btnConnect.Enabled = true;
        }

        /// <summary>
        /// Collects every failing field into one message instead of stopping at the first, and
        /// returns true only when that message is empty.
        /// </summary>
        private bool ValidateImputParameters()
        {
            string rtnMsg = string.Empty;
            string newLine = System.Environment.NewLine;
            if (this.rbSqlServer.Checked)
            {
                // Trim makes a value of spaces only count as missing, for example "   " has length
                // 0 after trimming and adds the server line.
                rtnMsg += (this.tbServidor.Text.Trim().Length <= 0 ? " - O Servidor deve ser informado!" + newLine : string.Empty);
                rtnMsg += (this.tbBase.Text.Trim().Length <= 0 ? " - A Base deve ser informada!" + newLine : string.Empty);
            }
            else
            {
                // Any state other than SQL Server checked is validated as Oracle, which needs only
                // the instance field and no database name.
                rtnMsg += (this.tbServidor.Text.Trim().Length <= 0 ? " - A Instância/Alias deve ser informada!" + newLine : string.Empty);
            }
            rtnMsg += (this.tbUsuario.Text.Trim().Length <= 0 ? " - O Usuário deve ser informado!" + newLine : string.Empty);
            // Whitespace-only passwords are rejected too, because the check trims before measuring
            // length.
            rtnMsg += (this.tbSenha.Text.Trim().Length <= 0 ? " - A Senha deve ser informada!" + newLine : string.Empty);
            // With two missing fields the box lists both lines, each prefixed by " - " and ended
            // by a newline, under one heading.
            if (rtnMsg.Length > 0)
                MessageBox.Show("Foram encontrados os seguintes impeditivos:" + newLine + rtnMsg, "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Hand);

            // The same length test that decides whether the warning box appears also gives the
            // result, so a false return always comes after a warning.
            return rtnMsg.Length == 0;
        }

        /// <summary>
        /// Only a validated form reaches a connection attempt; the radio state decides which of the
        /// two connect paths runs.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (ValidateImputParameters())
            {
                if (this.rbSqlServer.Checked)
                {
                    ExecuteSQLConnection();
                }
                else
                {
                    ExecuteORACLEConnection();
                }
            }
        }

        /// <summary>
        /// The connection is only a test: the CarregaDadosBD instance is dropped afterwards and the
        /// export builds its own from paramsInput.
        /// </summary>
        private void ExecuteSQLConnection()
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // tbBase.Text is passed for both engines; for SQL Server it was already required
                // to be non-blank by ValidateImputParameters.
                CarregaDadosBD carregaDadosBD = new CarregaDadosBD(this.tbServidor.Text, this.tbBase.Text, this.tbUsuario.Text, this.tbSenha.Text);
                carregaDadosBD.ConectarSQLServer();

                // On success the login group is locked so the credentials used later match the
                // tested ones; the export group stays off until a folder is picked.
                this.gbLogin.Enabled = false;
                this.gbDestino.Enabled = true;
                this.gbExecute.Enabled = false;

                MessageBox.Show("Conexão efetuada com sucesso!", "Extrator de Objetos Customizados", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }
            catch (Exception ex)
            {
                // Any exception from the connection leaves only the login group usable so the user
                // can correct the fields and retry.
                this.gbLogin.Enabled = true;
                this.gbDestino.Enabled = false;
                this.gbExecute.Enabled = false;

                MessageBox.Show("Erro ao conectar ao Banco de Dados: " + ex.Message, "Extrator de Objetos Customizados", MessageBoxButtons.OK, MessageBoxIcon.Hand);

            }
            finally
            {
                // Restored in finally so the wait cursor clears whether the connection succeeded
                // or threw.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Same flow as ExecuteSQLConnection but calls ConectarORACLE; a change to the
        /// enable/disable rules must be made in both methods.
        /// </summary>
        private void ExecuteORACLEConnection()
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                CarregaDadosBD carregaDadosBD = new CarregaDadosBD(this.tbServidor.Text, this.tbBase.Text, this.tbUsuario.Text, this.tbSenha.Text);
                carregaDadosBD.ConectarORACLE();

                this.gbLogin.Enabled = false;
                this.gbDestino.Enabled = true;
                this.gbExecute.Enabled = false;

                MessageBox.Show("Conexão efetuada com sucesso!", "Extrator de Objetos Customizados", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }
            catch (Exception ex)
            {
                this.gbLogin.Enabled = true;
                this.gbDestino.Enabled = false;
                this.gbExecute.Enabled = false;

                MessageBox.Show("Erro ao conectar ao Banco de Dados: " + ex.Message, "Extrator de Objetos Customizados", MessageBoxButtons.OK, MessageBoxIcon.Hand);

            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Cancelling the folder dialog leaves the previous destination and the export group state
        /// unchanged.
        /// </summary>
        private void btnFolder_Click(object sender, EventArgs e)
        {
            if (fbdDestino.ShowDialog() == DialogResult.OK)
            {
                this.tbDestino.Text = this.fbdDestino.SelectedPath;
                // A folder must be chosen before exporting, since every output path in the
                // completion handler is built from tbDestino.Text.
                this.gbExecute.Enabled = true;
            }
        }

        
        
        /// <summary>
        /// Disables the destination group and the export button first so no second export or folder
        /// change can start while the worker runs.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            this.gbDestino.Enabled = false;
            this.btnExport.Enabled = false;
            this.paramsInput = new ParamsInput();
            this.paramsInput.server = this.tbServidor.Text;
            this.paramsInput.database = this.tbBase.Text;
            this.paramsInput.userBD = this.tbUsuario.Text;
            this.paramsInput.pswBD = this.tbSenha.Text;

            // A fresh worker per export, with handlers attached before RunWorkerAsync;
            // WorkerReportsProgress must be true or ReportProgress would throw.
            bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(bgw_CarregaDados);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_CarregaDados_Completed);
            bgw.ProgressChanged += new ProgressChangedEventHandler(bgw_AtualizaTela);
            bgw.WorkerReportsProgress = true;
            // The ParamsInput instance arrives in bgw_CarregaDados as e.Argument.
            bgw.RunWorkerAsync(this.paramsInput);

            // Safe to start the marquee and timer after RunWorkerAsync, because the completion
            // event is raised through the UI message loop and cannot run before this method
            // returns.
            HabilitaProgressBar();
            IniciaContadorTempo();
        }


        /// <summary>
        /// Runs on a worker thread; it touches no controls and talks to the UI only through
        /// ReportProgress and e.Result.
        /// </summary>
        private void bgw_CarregaDados(object sender, DoWorkEventArgs e)
        {
            ParamsInput paramsInput = (ParamsInput)e.Argument;
            ParamsOutput paramsOutput = new ParamsOutput();
            // Each load below sits in its own try, so one failing table adds an entry here and the
            // remaining tables are still queried.
            List<string> listaErros = new List<string>();

            try
            {
                // Failures outside the per-table blocks, such as in this constructor, fall to the
                // outer catch and replace the whole message with that exception's text.
                CarregaDadosBD carregaDadosBD = new CarregaDadosBD(paramsInput.server, paramsInput.database, paramsInput.userBD, paramsInput.pswBD);
                try
                {
                    paramsOutput.dtGSISTEMA = carregaDadosBD.dtGSISTEMA(this.tipoBancoDadosEnum);
                }
                catch (Exception exG)
                {
                    // Entries are tagged with the table name, for example "[GSISTEMA] " followed
                    // by the exception message, so the final list shows which load failed.
                    listaErros.Add("[GSISTEMA] " + exG.Message);
                }
                // The percentages are fixed milestones, not measured work; they only drive
                // lblPercent through bgw_AtualizaTela.
                bgw.ReportProgress(5);
                try
                {
                    paramsOutput.dtRRELAT = carregaDadosBD.dtRRELAT(this.tipoBancoDadosEnum);
                }
                catch (Exception exR)
                {
                    listaErros.Add("[RRELAT] " + exR.Message);
                }
                bgw.ReportProgress(15);
                try
                {
                    paramsOutput.dtRRPTREPORT = carregaDadosBD.dtRRPTREPORT(this.tipoBancoDadosEnum);
                }
                catch (Exception exRR)
                {
                    listaErros.Add("[RRPTREPORT] " + exRR.Message);
                }
                bgw.ReportProgress(25);
                try
                {
                    paramsOutput.dtGFORMULA = carregaDadosBD.dtGFORMULA(this.tipoBancoDadosEnum);
                }
                catch (Exception exGF)
                {
                    listaErros.Add("[GFORMULA] " + exGF.Message);
                }
                bgw.ReportProgress(35);
                try
                {
                    paramsOutput.dtGMDPROJETO = carregaDadosBD.dtGMDPROJETO(this.tipoBancoDadosEnum);
                }
                catch (Exception exMD)
                {
                    listaErros.Add("[GMDPROJETO] " + exMD.Message);
                }
                bgw.ReportProgress(40);
                try
                {
                    paramsOutput.dtGWORKFLOW = carregaDadosBD.dtGWORKFLOW(this.tipoBancoDadosEnum);
                }
                catch (Exception exWF)
                {
                    listaErros.Add("[GWORKFLOW] " + exWF.Message);
                }
                bgw.ReportProgress(50);
                try
                {
                    paramsOutput.dtHCCONCEITO = carregaDadosBD.dtHCCONCEITO(this.tipoBancoDadosEnum);
                }
                catch (Exception exCO)
                {
                    listaErros.Add("[HCCONCEITO] " + exCO.Message);
                }
                bgw.ReportProgress(60);
                try
                {
                    paramsOutput.dtGPLAN = carregaDadosBD.dtGPLAN(this.tipoBancoDadosEnum);
                }
                catch (Exception exPL)
                {
                    listaErros.Add("[GPLAN] " + exPL.Message);
                }
                bgw.ReportProgress(70);
                try
                {
                    paramsOutput.dtGCONSSQL = carregaDadosBD.dtGCONSSQL(this.tipoBancoDadosEnum);
                }
                catch (Exception exSQ)
                {
                    listaErros.Add("[GCONSSQL] " + exSQ.Message);
                }
                bgw.ReportProgress(80);
                try
                {
                    paramsOutput.dtRCAMREL = carregaDadosBD.dtRCAMREL(this.tipoBancoDadosEnum);
                }
                catch (Exception exCR)
                {
                    listaErros.Add("[RCAMREL] " + exCR.Message);
                }
                bgw.ReportProgress(85);
                try
                {
                    paramsOutput.dtGLAYOUT = carregaDadosBD.dtGLAYOUT(this.tipoBancoDadosEnum);
                }
                catch (Exception exGG)
                {
                    listaErros.Add("[GLAYOUT] " + exGG.Message);
                }
                bgw.ReportProgress(95);
                try
                {
                    paramsOutput.dtQCUBOX = carregaDadosBD.dtQCUBOX(this.tipoBancoDadosEnum);
                }
                catch (Exception exQC)
                {
                    // No progress is reported after QCUBOX or during the filter and GCSTINSTCUSTOM
                    // loads, so lblPercent stays at 95% until the jump to 100%.
                    listaErros.Add("[QCUBOX] " + exQC.Message);
                }


                // Filtros

                #region Filtros

                try
                {
                    // These filter tables load the same way as the main ones; their DataTable
                    // fields stay unset if the query throws.
                    paramsOutput.dtGCOLIGADA = carregaDadosBD.dtGColigada(this.tipoBancoDadosEnum);
                }
                catch (Exception exc)
                {
                    listaErros.Add("[GCOLIGADA] " + exc.Message);
                }
                try
                {
                    paramsOutput.dtGFILIAL = carregaDadosBD.dtGFILIAL(this.tipoBancoDadosEnum);
                }
                catch (Exception exf)
                {
                    listaErros.Add("[GFILIAL] " + exf.Message);
                }

                try
                {
                    paramsOutput.dtGFILTROS = carregaDadosBD.dtGFILTROS(this.tipoBancoDadosEnum);
                }
                catch (Exception exgf)
                {
                    listaErros.Add("[GFILTROS] " + exgf.Message);
                }

                try
                {
                    paramsOutput.dtGGRAFICO = carregaDadosBD.dtGGRAFICO(this.tipoBancoDadosEnum);
                }
                catch (Exception exgg)
                {
                    listaErros.Add("[GGRAFICO] " + exgg.Message);
                }

                try
                {
                    paramsOutput.dtRSELREL = carregaDadosBD.dtRSELREL(this.tipoBancoDadosEnum);
                }
                catch (Exception exrs)
                {
                    listaErros.Add("[RSELREL] " + exrs.Message);
                }

                try
                {
                    paramsOutput.dtHPARAM = carregaDadosBD.dtHPARAM(this.tipoBancoDadosEnum);
                }
                catch (Exception exhp)
                {
                    listaErros.Add("[HPARAM] " + exhp.Message);
                }

                try
                {
                    paramsOutput.dtPFUNC = carregaDadosBD.dtPFUNC(this.tipoBancoDadosEnum);
                }
                catch (Exception excfunc)
                {
                    listaErros.Add("[PFUNC] " + excfunc.Message);
                }

                try
                {
                    paramsOutput.dtGUSUARIO = carregaDadosBD.dtGUSUARIO(this.tipoBancoDadosEnum);
                }
                catch (Exception excusr)
                {
                    listaErros.Add("[GUSUARIO] " + excusr.Message);
                }
                #endregion

                #region GCSTINSTCUSTOM
                try
                {
                    // Unlike the other loads this yields a DataSet, which is later written as a
                    // single XML file holding all its tables.
                    paramsOutput.dsGCSTINSTCUSTOM = carregaDadosBD.dsGCSTINSTCUSTOM(this.tipoBancoDadosEnum);
                }
                catch (Exception excstinstcustom)
                {
                    listaErros.Add("[GCSTINSTCUSTOM] " + excstinstcustom.Message);
                }
                #endregion



                // Reported before the result is set, so 100% shows just before the completion
                // handler runs.
                bgw.ReportProgress(100);

                // An empty message is the success signal the completion handler tests; any single
                // table error makes it non-empty and blocks every file from being written.
                paramsOutput.mensagemErro = string.Empty;
                if (listaErros.Count > 0)
                {
                    paramsOutput.mensagemErro = "Foram encontrados os seguintes erros durante o processamento: " + Environment.NewLine;
                    // With two failures the message is the heading, a newline, then "[RRELAT] ..."
                    // and "[GFORMULA] ..." on separate lines.
                    paramsOutput.mensagemErro += string.Join(Environment.NewLine, listaErros);
                }
                e.Result = paramsOutput;
            }
            catch (Exception ex)
            {
                // The partly filled paramsOutput is still returned so e.Result is always a
                // ParamsOutput and the completion handler's cast does not fail.
                paramsOutput.mensagemErro = ex.Message;
                e.Result = paramsOutput;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the worker ends; it is the only place that writes files, and
        /// it relies on every DataTable being present when mensagemErro is empty.
        /// </summary>
        private void bgw_CarregaDados_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // Filled as the files are written, so INFO_GERACAO.xml records exactly the files that
            // were written before any failure.
            InfoGeracao infoGeracao = new InfoGeracao();
            infoGeracao.tipoBancoDadosEnum = this.tipoBancoDadosEnum;

            // Progress display and timer are stopped first, so they stop on both the error and the
            // success path.
            DesabilitaProgressBar();
            EncerraContadorTempo();

            ParamsOutput paramsOutput = (ParamsOutput)e.Result;
            // On error only a message box appears; no files are written or zipped, and the export
            // and destination controls stay disabled.
            if (paramsOutput.mensagemErro != string.Empty)
            {
                MessageBox.Show("Erro durante o processo: " + paramsOutput.mensagemErro);
            }
            else
            {

                // Cleared here because the log box content becomes LOG.txt at the end of this run.
                this.rtbLog.Clear();

                string destino = this.tbDestino.Text;
                try
                {

                    StringBuilder sbWarning = new StringBuilder();

                    //
                    // Gerando arquivos XML
                    //

                    string bancoDados = string.Empty;
                    // Chosen from the radio button here, while LoadInfoFerramenta uses the saved
                    // enum; both agree because the login group is locked after connecting.
                    if (this.rbSqlServer.Checked)
                        bancoDados = "SQLSERVER";
                    else
                        bancoDados = "ORACLE";

                    // The log starts with the engine name and a blank line, followed by one line
                    // per file written.
                    rtbLog.AppendText(string.Format("Base de Dados: {0}", bancoDados) + Environment.NewLine + Environment.NewLine);

                    // [1-GSISTEMA]
                    paramsOutput.dtGSISTEMA.WriteXml(destino + "\\1-GSISTEMA.xml", XmlWriteMode.WriteSchema);
                    // Paths use a backslash separator, so file names are fixed and written in this
                    // order; a failed write stops the sequence and later files are skipped.
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\1-GSISTEMA.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("1-GSISTEMA.xml");

                    // [2-RRELAT]
                    paramsOutput.dtRRELAT.WriteXml(destino + "\\2-RRELAT.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\2-RRELAT.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("2-RRELAT.xml");

                    // [3-RRPTREPORT]
                    FormataCampoDataSchemaRmReports(paramsOutput, ref sbWarning);
                    // FormataCampoDataSchemaRmReports has already replaced each DATASCHEMA value,
                    // so the file holds the extracted references rather than the raw schema.
                    paramsOutput.dtRRPTREPORT.WriteXml(destino + "\\3-RRPTREPORT.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\3-RRPTREPORT.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("3-RRPTREPORT.xml");

                    // [4-GFORMULA]
                    FormataCampoTextoFormulaRM(paramsOutput, ref sbWarning);
                    // TEXTO was rewritten just before, leaving either a reference string, an empty
                    // string or the error marker.
                    paramsOutput.dtGFORMULA.WriteXml(destino + "\\4-GFORMULA.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\4-GFORMULA.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("4-GFORMULA.xml");

                    // [5-GMDPROJETO]
                    paramsOutput.dtGMDPROJETO.WriteXml(destino + "\\5.0-GMDPROJETO.xml", XmlWriteMode.WriteSchema);
                    // GMDPROJETO is written as loaded, with no column rewriting.
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\5.0-GMDPROJETO.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("5.0-GMDPROJETO.xml");

                    // [6-GWORKFLOW]
                    FormataCampoDataSchemaFV(paramsOutput, ref sbWarning);
                    // XOMLDATA and EXECUTESQLCOUNT were rewritten just before this write.
                    paramsOutput.dtGWORKFLOW.WriteXml(destino + "\\6.0-GWORKFLOW.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\6.0-GWORKFLOW.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("6.0-GWORKFLOW.xml");

                    // [7-HCCONCEITO]
                    FormataCampoIpcConceito(paramsOutput, ref sbWarning);
                    // ICP now holds the value returned by ConverterEmXmlBinario, an empty string
                    // or the error marker.
                    paramsOutput.dtHCCONCEITO.WriteXml(destino + "\\7-HCCONCEITO.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\7-HCCONCEITO.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("7-HCCONCEITO.xml");

                    // [8-GPLAN]
                    FormataCampoPlanNetData(paramsOutput, ref sbWarning);
                    // PLANNETDATA was reduced to its CONSSQL references just before this write.
                    paramsOutput.dtGPLAN.WriteXml(destino + "\\8-GPLAN.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\8-GPLAN.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("8-GPLAN.xml");

                    // [9-GCONSSQL]
                    paramsOutput.dtGCONSSQL.WriteXml(destino + "\\9-GCONSSQL.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\9-GCONSSQL.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("9-GCONSSQL.xml");

                    // [10-RCAMREL]
                    paramsOutput.dtRCAMREL.WriteXml(destino + "\\10-RCAMREL.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\10-RCAMREL.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("10-RCAMREL.xml");

                    // [11-GLAYOUT]
                    FormataCampoLayoutDataGeradorSaida(paramsOutput, ref sbWarning);
                    // LAYOUTDATA was reduced to its SQL context references, or cleared, just
                    // before this write.
                    paramsOutput.dtGLAYOUT.WriteXml(destino + "\\11-GLAYOUT.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\11-GLAYOUT.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("11-GLAYOUT.xml");

                    // [12-GCSTINSTCUSTOM]
                    paramsOutput.dsGCSTINSTCUSTOM.WriteXml(destino + "\\12-GCSTINSTCUSTOM.xml", XmlWriteMode.WriteSchema);
                    // Writing the DataSet puts all of its tables into one file, unlike the
                    // single-table files around it.
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\12-GCSTINSTCUSTOM.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("12-GCSTINSTCUSTOM.xml");


                    // [13-GFILTROS]
                    paramsOutput.dtGFILTROS.WriteXml(destino + "\\13-GFILTROS.xml", XmlWriteMode.WriteSchema);
                    // From here on the tables are written exactly as loaded.
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\13-GFILTROS.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("13-GFILTROS.xml");

                    // [14-GGRAFICO]
                    paramsOutput.dtGGRAFICO.WriteXml(destino + "\\14-GGRAFICO.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\14-GGRAFICO.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("14-GGRAFICO.xml");

                    // [15-RSELREL]
                    paramsOutput.dtRSELREL.WriteXml(destino + "\\15-RSELREL.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\15-RSELREL.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("15-RSELREL.xml");

                    // [16-HPARAM]
                    paramsOutput.dtHPARAM.WriteXml(destino + "\\16-HPARAM.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\16-HPARAM.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("16-HPARAM.xml");


                    // [17-QCUBOX]
                    paramsOutput.dtQCUBOX.WriteXml(destino + "\\17-QCUBOX.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\17-QCUBOX.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("17-QCUBOX.xml");

                    //Filtros

                    // [18-GCOLIGADA]
                    paramsOutput.dtGCOLIGADA.WriteXml(destino + "\\18-GCOLIGADA.xml", XmlWriteMode.WriteSchema);
                    // The filter tables come last and are not rewritten.
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\18-GCOLIGADA.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("18-GCOLIGADA.xml");
                    
                    // [19-GFILIAL]
                    paramsOutput.dtGFILIAL.WriteXml(destino + "\\19-GFILIAL.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\19-GFILIAL.xml" + Environment.NewLine);
                    
                    infoGeracao.listaArquivosExportados.Add("19-GFILIAL.xml");

                    // [20-PFUNC]
                    paramsOutput.dtPFUNC.WriteXml(destino + "\\20-PFUNC.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\20-PFUNC.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("20-PFUNC.xml");

                    // [21-GUSUARIO]
                    paramsOutput.dtGUSUARIO.WriteXml(destino + "\\21-GUSUARIO.xml", XmlWriteMode.WriteSchema);
                    rtbLog.AppendText("Gerando arquivo: " + destino + "\\21-GUSUARIO.xml" + Environment.NewLine);
                    infoGeracao.listaArquivosExportados.Add("21-GUSUARIO.xml");

                    // Log de Warnings
                    infoGeracao.listaWarnings = sbWarning.ToString();
                    // Each formatter appends one line per row it could not parse, so an empty
                    // builder means every row was read without error.
                    if (sbWarning.Length == 0)
                    {
                        rtbLog.AppendText(Environment.NewLine + "Warnings: 0" + Environment.NewLine + Environment.NewLine);
                    }
                    else
                    {
                        rtbLog.AppendText(Environment.NewLine + "Warnings: " + Environment.NewLine);
                        rtbLog.AppendText(sbWarning.ToString() + Environment.NewLine + Environment.NewLine);
                    }

                    // Set only when every write above succeeded; the catch overwrites it with the
                    // error text instead.
                    infoGeracao.statusFinal = "PROCESSO FINALIZADO COM SUCESSO!";
                    rtbLog.AppendText("PROCESSO FINALIZADO COM SUCESSO!");
                    // LOG.txt is saved only on this success path, before the zip step picks up all
                    // .txt files in the folder.
                    rtbLog.SaveFile(destino + "\\LOG.txt", RichTextBoxStreamType.PlainText);

                    // The close button is enabled only after a fully successful export.
                    this.btnFechar.Enabled = true;
                }
                catch (Exception exp)
                {
                    // A write failure leaves the files already written in place; they are still
                    // recorded and zipped below.
                    MessageBox.Show("Erro ao gerar arquivos XML: " + exp.Message, "Extrator de Objetos Customizados", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    infoGeracao.statusFinal = "Erro ao gerar arquivos XML: " + exp.Message;
                }
                finally
                {
                    // Gerando XML com os dados da geração
                    DataTable dtInfoFerramenta = this.LoadInfoFerramenta(infoGeracao);
                    // Inside finally, INFO_GERACAO.xml is written whether or not the export
                    // succeeded; an exception here is not caught and ends the handler before the
                    // zip step.
                    dtInfoFerramenta.WriteXml(destino + "\\INFO_GERACAO.xml", XmlWriteMode.WriteSchema);

                }
                // Runs after both success and a caught write failure, so a partial export is
                // zipped as well.
                this.CompactaArquivos();
            }
        }

        /// <summary>
        /// Every .xml and .txt at the top level of the destination folder is moved, including ones
        /// left there from earlier runs, not just this run's files.
        /// </summary>
        private void CompactaArquivos()
        {
            try
            {
                string pastaArquivosXMLs = this.tbDestino.Text;
                // The temporary folder sits inside the destination; CreateDirectory does nothing
                // if it already exists.
                string pastaArquivosTemporario = this.tbDestino.Text + "\\temp";
                Directory.CreateDirectory(pastaArquivosTemporario);
                var arquivos = Directory.GetFiles(pastaArquivosXMLs, "*.*", SearchOption.TopDirectoryOnly)
                                         .Where(s => s.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ||
                                                     s.EndsWith(".txt", StringComparison.OrdinalIgnoreCase));
                foreach (string arquivo in arquivos)
                {
                    // File.Move throws if a file of the same name is already in the temporary
                    // folder; the catch then shows the error and the zip is not made.
                    File.Move(arquivo, Path.Combine(pastaArquivosTemporario, Path.GetFileName(arquivo)));
                }

                // The leading backslash lets the name be appended straight to the folder path; for
                // example a run at 14:05:09 on 3 Feb 2024 yields
                // "\XML_EXTRAIDOS-03022024140509.ZIP".
                string nomeArquivoZip = string.Format(@"\XML_EXTRAIDOS-{0}.ZIP", DateTime.Now.ToString("ddMMyyyyHHmmss"));
                // The zip is created in the destination folder itself, outside the folder being
                // zipped, and the .ZIP extension is not matched by the move filter.
                ZipFile.CreateFromDirectory(pastaArquivosTemporario, pastaArquivosXMLs + nomeArquivoZip);
                // Recursive delete removes the moved originals, so after success only the zip
                // holds the exported files.
                Directory.Delete(pastaArquivosTemporario, true);
                MessageBox.Show("Arquivo compactado com XMLs gerados disponível em: \r\n" + "\r\n" + pastaArquivosXMLs + nomeArquivoZip, "Extrator de Objetos Customizados", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao compactar arquivos XML: " + ex.Message, "Extrator de Objetos Customizados", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Builds a one-row table describing the run; it is called from a finally block, so it must
        /// work with a partly filled InfoGeracao.
        /// </summary>
        private DataTable LoadInfoFerramenta(InfoGeracao infoGeracao)
        {
            DataTable dtRetorno = this.CarregaEstruturaDataTable();
            DataRow row = dtRetorno.NewRow();
            row["VERSAO_FERRAMENTA"] = Resources.VERSAO_FERRAMENTA;
            // Any value other than SqlServer is written as ORACLE.
            row["TIPO_BASE_DADOS"] = infoGeracao.tipoBancoDadosEnum == TipoBancoDadosEnum.SqlServer ? "SQLSERVER" : "ORACLE";
            // The column starts as DBNull, which turns into an empty string when concatenated, so
            // files a and b give "a;b;" with a trailing semicolon; with no files the value stays
            // DBNull.
            foreach (string arquivo in infoGeracao.listaArquivosExportados)
                row["ARQUIVOS_EXPORTADOS"] += arquivo + ";";
            row["LISTA_WARNINGS"] = infoGeracao.listaWarnings;
            row["STATUS_FINAL_PROC"] = infoGeracao.statusFinal;
            dtRetorno.Rows.Add(row);
            return dtRetorno;
        }

        /// <summary>
        /// Defines the five string columns LoadInfoFerramenta fills; the table name becomes the
        /// element name in INFO_GERACAO.xml.
        /// </summary>
        private DataTable CarregaEstruturaDataTable()
        {
            DataTable dtRetorno = new DataTable("INFO_GERACAO");
            dtRetorno.Columns.Add("VERSAO_FERRAMENTA", typeof(string));
            dtRetorno.Columns.Add("TIPO_BASE_DADOS", typeof(string));
            dtRetorno.Columns.Add("ARQUIVOS_EXPORTADOS", typeof(string));
            dtRetorno.Columns.Add("LISTA_WARNINGS", typeof(string));
            dtRetorno.Columns.Add("STATUS_FINAL_PROC", typeof(string));
            return dtRetorno;
        }

        /// <summary>
        /// Replaces each DATASCHEMA value in place with the query references found in it, so the
        /// raw schema never reaches the output file.
        /// </summary>
        private void FormataCampoDataSchemaRmReports(ParamsOutput paramsOutput, ref StringBuilder sbWarning)
        {
            foreach (DataRow row in paramsOutput.dtRRPTREPORT.Rows)
            {
                string schemaStr = row["DATASCHEMA"].ToString();
                string resultado = string.Empty;
                // A schema without the text CODSENTENCA cannot hold a reference, so it is blanked
                // without parsing.
                if (schemaStr == string.Empty || schemaStr.IndexOf("CODSENTENCA") == -1)
                    row["DATASCHEMA"] = string.Empty;
                else
                {
                    try
                    {
                        StringReader strRdr = new StringReader(schemaStr);
                        DataSet ds = new DataSet();
                        // Only the schema is read; the references live in the extended properties
                        // that the schema gives each table.
                        ds.ReadXmlSchema(strRdr);

                        foreach (DataTable dataTable in ds.Tables)
                        {
                            // A table counts only if it has all three properties; tables with just
                            // some of them are skipped silently.
                            if (dataTable.ExtendedProperties.ContainsKey("CODCOLIGADA") &&
                                dataTable.ExtendedProperties.ContainsKey("CODSISTEMA") &&
                                dataTable.ExtendedProperties.ContainsKey("CODSENTENCA"))
                            {
                                resultado += "CODCOLIGADA=" + dataTable.ExtendedProperties["CODCOLIGADA"].ToString() + ";" +
                                             "CODSISTEMA=" + dataTable.ExtendedProperties["CODSISTEMA"].ToString() + ";" +
                                             "CODSENTENCA=" + dataTable.ExtendedProperties["CODSENTENCA"].ToString() + "/***/";
                            }
                        }
                        row["DATASCHEMA"] = resultado;
                    }
                    catch (Exception ex)
                    {
                        // The marker replaces the value and the warning line names the method and
                        // the parser error; the remaining rows are still processed.
                        row["DATASCHEMA"] = "Erro na Leitura";
                        sbWarning.AppendLine("FormataCampoDataSchemaRmReports: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a formula's text only when it calls one of three SQL functions with the formula's
        /// own code; otherwise the text is blanked.
        /// </summary>
        private void FormataCampoTextoFormulaRM(ParamsOutput paramsOutput, ref StringBuilder sbWarning)
        {
            Utils utils = new Utils();

            foreach (DataRow row in paramsOutput.dtGFORMULA.Rows)
            {
                try
                {
                    string textoFormula = row["TEXTO"].ToString();
                    // Upper-casing both sides makes the match case-insensitive; the text first
                    // passes through Utils.ReplaceSpecialChars.
                    textoFormula = utils.ReplaceSpecialChars(textoFormula, "").ToUpper();

                    string codigo = row["CODIGO"].ToString().ToUpper();

                    // For CODIGO "abc" the code becomes "ABC", and text containing EXECSQL('ABC')
                    // or RESULTSQL("ABC") matches; a call naming another code does not.
                    if (textoFormula.Contains(string.Format("EXECSQL(\"{0}\")", codigo)) ||
                        textoFormula.Contains(string.Format("EXECSQL('{0}')", codigo)) ||
                        textoFormula.Contains(string.Format("RESULTSQL(\"{0}\")", codigo)) ||
                        textoFormula.Contains(string.Format("RESULTSQL('{0}')", codigo)) ||
                        textoFormula.Contains(string.Format("PROXREGSQL(\"{0}\")", codigo)) ||
                        textoFormula.Contains(string.Format("PROXREGSQL('{0}')", codigo))
                        )
                        row["TEXTO"] = "CODCOLIGADA=" + row["CODCOLIGADA"].ToString() +
                                      "; CODAPLICACAO=" + row["APLICACAO"].ToString() +
                                      ";CODSENTENCA=" + row["CODIGO"].ToString() + "/***/";
                    else
                        row["TEXTO"] = string.Empty;
                }
                catch (Exception ex)
                {
                    // A failure in one row marks only that row and adds a warning; the loop
                    // continues.
                    row["TEXTO"] = "Erro na Leitura";
                    sbWarning.AppendLine("FormataCampoTextoFormulaRM: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reduces each workflow's XOMLDATA to its query references and counts
        /// RMSExecuteSQLActivity elements into EXECUTESQLCOUNT.
        /// </summary>
        private void FormataCampoDataSchemaFV(ParamsOutput paramsOutput, ref StringBuilder sbWarning)
        {
            foreach (DataRow row in paramsOutput.dtGWORKFLOW.Rows)
            {
                string xomlData = row["XOMLDATA"].ToString();
                string resultado = string.Empty;
                int execSQLCount = 0;

                // Rows with no data keep their EXECUTESQLCOUNT value, since only parsed rows set
                // it.
                if (xomlData == string.Empty)
                    row["XOMLDATA"] = string.Empty;
                else
                {
                    try
                    {
                        XmlReader reader = XmlReader.Create(new StringReader(xomlData));
                        // A forward-only scan, so every matching element at any depth is counted
                        // in document order.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (reader.LocalName == "RMSConsSQLActivity")
                                {
                                    // A missing attribute comes back as null and concatenates as
                                    // empty, giving for example "CODCOLIGADA=;" rather than an
                                    // error.
                                    resultado += "CODCOLIGADA=" + reader.GetAttribute("CodColigada") + ";" +
                                                 "CODAPLICACAO=" + reader.GetAttribute("CodAplicacao") + ";" +
                                                 "CODSENTENCA=" + reader.GetAttribute("CodSentenca") + "/***/";
                                }
                                else if (reader.LocalName == "RMSExecuteSQLActivity")
                                {
                                    // Counted only, with no references extracted for these
                                    // elements.
                                    execSQLCount++;
                                }
                            }
                        }
                        row["XOMLDATA"] = resultado;
                        // Both columns are set together only after the whole document parses; a
                        // parse error leaves the count unchanged and marks XOMLDATA.
                        row["EXECUTESQLCOUNT"] = execSQLCount;
                    }
                    catch (Exception ex)
                    {
                        row["XOMLDATA"] = "Erro na Leitura";
                        sbWarning.AppendLine("FormataCampoDataSchemaFV: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds each concept's ICP value as an InfoConceito: the concept name plus one
        /// ConexaoConceito per connection, with the fields that suit its type.
        /// </summary>
        private void FormataCampoIpcConceito(ParamsOutput paramsOutput, ref StringBuilder sbWarning)
        {
            Utils utils = new Utils();
            // These flags form a small state machine across reader nodes; they are declared
            // outside the row loop, so their values carry from one row to the next.
            bool xmlPertenceApiDeConceitos = false;
            bool iniciarLeituraConexao = false;
            bool iniciarLeituraConexaoBD = false;
            bool iniciarLeituraConexaoDataServer = false;
            bool iniciarLeituraConexaoDLL = false;
            bool iniciarLeituraConexaoWS = false;

            foreach (DataRow row in paramsOutput.dtHCCONCEITO.Rows)
            {
                string icpXml = row["ICP"].ToString();
                string resultado = string.Empty;
                // A value already equal to the marker is kept and logged with just the method
                // name, no exception text.
                if (icpXml.Equals("Erro na Leitura"))
                {
                    row["ICP"] = "Erro na Leitura";
                    sbWarning.AppendLine("FormataCampoIpcConceito");
                }
                else
                {
                    // Without a ConConceptConnection element there are no connections to extract,
                    // so the value is blanked without parsing.
                    if (icpXml == string.Empty || icpXml.IndexOf("ConConceptConnection") == -1)
                        row["ICP"] = string.Empty;
                    else
                    {
                        try
                        {
                            InfoConceito infoConceito = new InfoConceito();
                            ConexaoConceito conexao = null;
                            XmlReader reader = XmlReader.Create(new StringReader(icpXml));
                            while (reader.Read())
                            {
                                // The first Name after the XML declaration is taken as the concept
                                // name; clearing the flag then stops later Name elements from
                                // overwriting it.
                                if (reader.NodeType == XmlNodeType.XmlDeclaration)
                                    xmlPertenceApiDeConceitos = true;

                                // Nome do Conceito
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Name" && xmlPertenceApiDeConceitos)
                                {
                                    infoConceito.nomeConceito = reader.ReadInnerXml();
                                    xmlPertenceApiDeConceitos = false;
                                }

                                // Início Conexão
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "ConConceptConnection")
                                {
                                    // Each ConConceptConnection opens a new connection that later
                                    // elements fill; an element appearing before any connection
                                    // would meet a null conexao and end in the catch.
                                    conexao = new ConexaoConceito();
                                    infoConceito.lstConexaoConceito.Add(conexao);
                                    // The i:type attribute, looked up by its qualified name,
                                    // decides the connection type through
                                    // Utils.GetEnumTipoConexaoConceito.
                                    conexao.tipoConexaoConceito = utils.GetEnumTipoConexaoConceito(reader.GetAttribute("i:type"));
                                    iniciarLeituraConexao = true;
                                }

                                // Nome da Conexão
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Name" && iniciarLeituraConexao)
                                {
                                    // Name elements read while inside a connection name the
                                    // connection; the flag stays set until AccessType.
                                    conexao.nomeConexao = reader.ReadInnerXml();
                                    iniciarLeituraConexao = true;
                                }

                                // Tipo da Conexão - Origem ou Destino
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "AccessType" && iniciarLeituraConexao)
                                {
                                    // AccessType closes the common part and arms exactly one
                                    // type-specific flag, so the next type-specific elements fill
                                    // this connection.
                                    conexao.tipoOrigemDestino = utils.GetEnumTipoOrigemDestino(reader.ReadInnerXml());
                                    iniciarLeituraConexao = false;

                                    if (conexao.tipoConexaoConceito == TipoConexaoConceito.ConexaoBD)
                                    {
                                        iniciarLeituraConexaoBD = true;
                                    }
                                    else if (conexao.tipoConexaoConceito == TipoConexaoConceito.DataServer)
                                    {
                                        iniciarLeituraConexaoDataServer = true;
                                    }
                                    else if (conexao.tipoConexaoConceito == TipoConexaoConceito.Dll)
                                    {
                                        iniciarLeituraConexaoDLL = true;
                                    }
                                    else if (conexao.tipoConexaoConceito == TipoConexaoConceito.WebService)
                                    {
                                        iniciarLeituraConexaoWS = true;
                                    }
                                }

                                // Conexão BD
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "FilterTableOriginalName" && iniciarLeituraConexaoBD)
                                {
                                    // Table name is read first; ProviderName then ends the
                                    // database-connection part.
                                    conexao.tabela = reader.ReadInnerXml();
                                    iniciarLeituraConexaoBD = true;
                                }
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "ProviderName" && iniciarLeituraConexaoBD)
                                {
                                    conexao.provider = reader.ReadInnerXml();
                                    iniciarLeituraConexaoBD = false;
                                }

                                // Conexão DataServer
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "DataServerName" && iniciarLeituraConexaoDataServer)
                                {
                                    // A DataServer connection needs only this one value, so its
                                    // flag clears right away.
                                    conexao.dataServerName = reader.ReadInnerXml();
                                    iniciarLeituraConexaoDataServer = false;
                                }

                                // Conexão DLL
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "AssemblyName" && iniciarLeituraConexaoDLL)
                                {
                                    // AssemblyName is read first; TypeName ends the DLL part.
                                    conexao.assemblyName = reader.ReadInnerXml();
                                    iniciarLeituraConexaoDLL = true;
                                }
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "TypeName" && iniciarLeituraConexaoDLL)
                                {
                                    conexao.typeName = reader.ReadInnerXml();
                                    iniciarLeituraConexaoDLL = false;
                                }
                                // Conexão WebService
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "WebServiceMethod" && iniciarLeituraConexaoWS)
                                {
                                    // Method is read first; WebServiceURL ends the web-service
                                    // part.
                                    conexao.webServiceMethod = reader.ReadInnerXml();
                                    iniciarLeituraConexaoWS = true;
                                }
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "WebServiceURL" && iniciarLeituraConexaoWS)
                                {
                                    conexao.webServiceURL = reader.ReadInnerXml();
                                    iniciarLeituraConexaoWS = false;
                                }
                            }
                            // The filled InfoConceito replaces the raw XML; any exception from the
                            // conversion is caught below and marks the row.
                            row["ICP"] = this.ConverterEmXmlBinario(infoConceito);
                        }
                        catch (Exception ex)
                        {
                            row["ICP"] = "Erro na Leitura";
                            sbWarning.AppendLine("FormataCampoIpcConceito: " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the InfoConceito to XML text with XmlSerializer and returns what
        /// Library.EncryptConcept gives back for that text.
        /// </summary>
        private string ConverterEmXmlBinario(InfoConceito infoConceito)
        {
            try
            {
                StringWriter stringWriter = new StringWriter();
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(InfoConceito));
                xmlSerializer.Serialize(stringWriter, infoConceito);
                return Library.EncryptConcept(stringWriter.ToString());
            }
            catch (Exception ex)
            {
                // Any exception reaches the caller, which marks the row with the error marker and
                // records a warning.
                throw ex;
            }
        }

        /// <summary>
        /// Keeps only the CONSSQL entries of each GPLAN value, after trimming the raw text.
        /// </summary>
        private void FormataCampoPlanNetData(ParamsOutput paramsOutput, ref StringBuilder sbWarning)
        {
            foreach (DataRow row in paramsOutput.dtGPLAN.Rows)
            {
                string planNetData = row["PLANNETDATA"].ToString().Trim();
                string resultado = string.Empty;
                // The value must contain CODSENTENCE, the column name read below, or it is blanked
                // without parsing.
                if (planNetData == string.Empty || planNetData.IndexOf("CODSENTENCE") == -1)
                    row["PLANNETDATA"] = string.Empty;
                else
                {
                    try
                    {
                        StringReader strRdr = new StringReader(planNetData);
                        DataSet ds = new DataSet();
                        // ReadXml infers tables from the data itself; if no CONSSQL table appears,
                        // Tables returns null and the loop throws into the catch.
                        ds.ReadXml(strRdr);

                        foreach (DataRow dataRow in ds.Tables["CONSSQL"].Rows)
                        {
                            resultado += "CODCOLIGADA=" + dataRow["CODCOLIGADA"].ToString() + ";" +
                                         "CODSISTEMA=" + dataRow["CODAPLICATION"].ToString() + ";" +
                                         "CODSENTENCA=" + dataRow["CODSENTENCE"].ToString() + "/***/";
                        }
                        row["PLANNETDATA"] = resultado;
                    }
                    catch (Exception ex)
                    {
                        row["PLANNETDATA"] = "Erro na Leitura";
                        sbWarning.AppendLine("FormataCampoPlanNetData: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the references found inside ContextType elements whose first attribute is
        /// ConsSQLContextType; anything else leaves LAYOUTDATA empty.
        /// </summary>
        private void FormataCampoLayoutDataGeradorSaida(ParamsOutput paramsOutput, ref StringBuilder sbWarning)
        {
            foreach (DataRow row in paramsOutput.dtGLAYOUT.Rows)
            {
                string layoutData = row["LAYOUTDATA"].ToString();
                // Cleared before parsing, so a layout with no matching context ends as an empty
                // string and not as its raw XML.
                row["LAYOUTDATA"] = string.Empty;
                string resultado = string.Empty;
                if (layoutData != string.Empty)
                {
                    try
                    {
                        bool entrouXMLRelatorioSQL = false;
                        string ultimaLeitura = string.Empty;
                        XmlReader reader = XmlReader.Create(new StringReader(layoutData));
                        while (reader.Read())
                        {
                            // GetAttribute(0) reads the first attribute only, so the context type
                            // must be the first attribute of ContextType.
                            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "ContextType" && reader.HasAttributes &&
                                reader.GetAttribute(0) == "ConsSQLContextType")
                            {
                                entrouXMLRelatorioSQL = true;
                            }
                            if (entrouXMLRelatorioSQL)
                            {
                                // A text node is attributed to the element read just before it;
                                // for example <CodColigada>1</CodColigada> sets the last name to
                                // CodColigada, then its text "1" adds "CODCOLIGADA=1;".
                                if (reader.NodeType == XmlNodeType.Text && ultimaLeitura == "CodColigada")
                                    resultado += "CODCOLIGADA=" + reader.Value + ";";
                                else if (reader.NodeType == XmlNodeType.Text && ultimaLeitura == "CodAplicacao")
                                    resultado += "CODAPLICACAO=" + reader.Value + ";";
                                else if (reader.NodeType == XmlNodeType.Text && ultimaLeitura == "CodSentenca")
                                {
                                    resultado += "CODSENTENCA=" + reader.Value + "/***/";
                                    // The row is written at each CodSentenca, and since resultado
                                    // keeps growing, each later reference rewrites the row with
                                    // all earlier ones included.
                                    row["LAYOUTDATA"] = resultado;
                                }
                                // Text nodes have an empty local name, so after a value is read
                                // the last name becomes empty and further text is not
                                // misattributed.
                                ultimaLeitura = reader.LocalName;
                            }
                            // Leaving the ContextType element stops collection, so values outside
                            // a SQL context are ignored.
                            if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "ContextType")
                                entrouXMLRelatorioSQL = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        row["LAYOUTDATA"] = "Erro na Leitura";
                        sbWarning.AppendLine("FormataCampoLayoutDataGeradorSaida: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Raised on the UI thread for each ReportProgress call; it updates only the label, since
        /// the bar runs as a marquee during the export.
        /// </summary>
        private void bgw_AtualizaTela(object sender, ProgressChangedEventArgs e)
        {
            this.lblPercent.Text = e.ProgressPercentage.ToString() + "%";
        }
        /// <summary>
        /// Marquee shows activity without a measured position, matching the fixed milestones that
        /// the worker reports.
        /// </summary>
        private void HabilitaProgressBar()
        {
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.MarqueeAnimationSpeed = 30;
            this.progressBar.Show();
        }

        /// <summary>
        /// Switching back to Continuous with speed 0 stops the animation; the bar's value is never
        /// set.
        /// </summary>
        private void DesabilitaProgressBar()
        {
            this.progressBar.Style = ProgressBarStyle.Continuous;
            this.progressBar.MarqueeAnimationSpeed = 0;
            this.progressBar.Show();
        }

        private void timer_tick(object sender, EventArgs e)
        {
            DateTime dataCalcTemp = DateTime.Now;
            TimeSpan diferenca = dataCalcTemp.Subtract(this.dataIniProc);
            // Hours come from TotalHours so runs past a day keep counting; for example 3725
            // seconds shows "01:02:05".
            string tempoPassado = ((int)diferenca.TotalHours).ToString().PadLeft(2, '0') + ":" + diferenca.Minutes.ToString().PadLeft(2, '0') + ":" + diferenca.Seconds.ToString().PadLeft(2, '0');
            this.lblTime.Text = tempoPassado;
        }

        private void IniciaContadorTempo()
        {
            // A new timer per export, with its tick handler attached before it starts.
            this.timer = new System.Windows.Forms.Timer();
            this.timer.Tick += new EventHandler(timer_tick);
            this.timer.Interval = 1000;
            this.timer.Enabled = true;
            this.timer.Start();
            // Set right after Start; the first tick comes one interval later, so the gap does not
            // affect the display.
            this.dataIniProc = DateTime.Now;
        }

        /// <summary>
        /// Stops the timer but keeps the last value in lblTime as the run's duration.
        /// </summary>
        private void EncerraContadorTempo()
        {
            this.timer.Stop();
        }

        /// <summary>
        /// Enabled only after a successful export, so this is the sole way to close through the
        /// form's controls.
        /// </summary>
        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows fixed help text describing the connection fields for both engines.
        /// </summary>
        private void ShowHelp()
        {
            string helpMsg = @"Parametros de conexão:

## MSSQL ##
Servidor: Host ou IP do servidor de banco de dados com ou sem instância!
    Ex: 192.168.1.1    ou    192.168.1.1/mssql

Banco de Dados: Nome do banco de dados
    Ex: Corpore_Teste


## ORACLE ##
Servidor: Host ou IP do servidor com porta e instância ou alias!
    Ex: 192.168.1.1:1521/orcl     ou    

Usuário: Usuário de acesso ao banco de dados.
Senha: Senha de acesso ao banco de dados.";
            MessageBox.Show(helpMsg, "Ajuda", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Attached to the form and, through AssociaAjuda, to every control, so F1 on any of them
        /// shows the same help.
        /// </summary>
        private void FormMain_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        /// <summary>
        /// Setting Cancel stops the caption help button from switching the form into its
        /// question-mark cursor mode, so a click shows the help text right away.
        /// </summary>
        private void FormMain_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowHelp();
            e.Cancel = true;
        }

        /// <summary>
        /// The title is replaced with a fixed text that includes the executing assembly's version
        /// in parentheses.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            this.Text = String.Format("Extrator de Objetos Customizados - Delivery Center (v {0})", version);
        }
    }
}
