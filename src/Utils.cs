/*
 * Holds string helpers: one normalizes text by upper-casing it and replacing control and space
 * characters, and two map fixed names to enum values. The mapping methods compare exactly, case
 * included, and fall back to None for any unmatched name; a null argument to any of them throws.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ExtratorCustomizados
{
    public class Utils
    {
        public string ReplaceSpecialChars(string text, string newChar)
        {
            int i = 0;
            StringBuilder sb = new StringBuilder(text.ToUpper());
            while (i <= sb.Length - 1)
            {
                // A char is never below zero, so only codes 0 to 32, the control characters and
                // space, are replaced; for example "a b c" with "_" gives "A_B_C".
                if ((sb[i] < (char)0 || sb[i] > (char)32))
                    i++;
                else
                {
                    sb.Remove(i, 1);
                    sb.Insert(i, newChar);
                    // With an empty newChar the character is simply deleted and i stays put, so
                    // the next character, now shifted into position i, is still checked; "a b"
                    // with "" gives "AB".
                    if (newChar != "")
                        i++;
                }
            }
            return sb.ToString();
        }

        public TipoConexaoConceito GetEnumTipoConexaoConceito(string tipoOrigemDestino)
        {
            TipoConexaoConceito tipoConexaoConceito = TipoConexaoConceito.None;

            // Equals here is ordinal and case-sensitive, so "conconcepttxtconnection" matches no
            // branch and returns None.
            if (tipoOrigemDestino.Equals("ConConceptTXTConnection"))
            {
                tipoConexaoConceito = TipoConexaoConceito.ArquivoTXT;
                return tipoConexaoConceito;
            }
            else if (tipoOrigemDestino.Equals("ConConceptXMLConnection"))
            {
                tipoConexaoConceito = TipoConexaoConceito.ArquivoXML;
                return tipoConexaoConceito;
            }
            else if (tipoOrigemDestino.Equals("ConConceptDatabaseConnection"))
            {
                tipoConexaoConceito = TipoConexaoConceito.ConexaoBD;
                return tipoConexaoConceito;
            }
            else if (tipoOrigemDestino.Equals("ConConceptDataServerConnection"))
            {
                tipoConexaoConceito = TipoConexaoConceito.DataServer;
                return tipoConexaoConceito;
            }
            else if (tipoOrigemDestino.Equals("ConConceptAssemblyConnection"))
            {
                tipoConexaoConceito = TipoConexaoConceito.Dll;
                return tipoConexaoConceito;
            }
            else if (tipoOrigemDestino.Equals("ConConceptWebServiceConnection"))
            {
                tipoConexaoConceito = TipoConexaoConceito.WebService;
                return tipoConexaoConceito;
            }
            else
                return tipoConexaoConceito;
        }

        public TipoOrigemDestino GetEnumTipoOrigemDestino(string sTipoOrigemDestino)
        {
            TipoOrigemDestino tipoOrigemDestino = TipoOrigemDestino.None;
            // Read maps to Origem and Write to Destino; anything else, including lowercase forms,
            // returns None.
            if (sTipoOrigemDestino.Equals("Read"))
            {
                tipoOrigemDestino = TipoOrigemDestino.Origem;
                return tipoOrigemDestino;
            }
            else if (sTipoOrigemDestino.Equals("Write"))
            {
                tipoOrigemDestino = TipoOrigemDestino.Destino;
                return tipoOrigemDestino;
            }
            else
                return tipoOrigemDestino;
        }
    }
}
