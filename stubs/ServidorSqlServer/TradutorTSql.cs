// Part of the stand-in SQL Server: rewrites the T-SQL forms that MariaDB's sql_mode=MSSQL lacks
// into MariaDB's own, and leaves the rest of the query as it is.
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace ServidorSqlServer
{
    public static class TradutorTSql
    {
        private static readonly Regex SemBloqueio = new Regex(@"\(\s*NOLOCK\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
        private static readonly Regex Converter = new Regex(@"\bCONVERT\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex TipoConvert = new Regex(@"^\s*(VARBINARY|VARCHAR)\s*\(\s*(MAX|\d+)\s*\)\s*$", RegexOptions.IgnoreCase);

        public static string Traduzir(string sql)
        {
            sql = SemBloqueio.Replace(sql, " ");
            sql = TraduzirConvert(sql);
            sql = TraduzirTop(sql);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bCHARINDEX\s*\(", "LOCATE(", RegexOptions.IgnoreCase);
            return TraduzirConcatenacao(sql);
        }

        /// <summary>
        /// CONVERT(VARBINARY(n), x), CONVERT(VARBINARY(MAX), x) and CONVERT(VARCHAR(MAX), x) become
        /// CAST(x AS BINARY(n)), CAST(x AS BINARY) and CAST(x AS CHAR), nested ones included.
        /// </summary>
        private static string TraduzirConvert(string sql)
        {
            int inicio = 0;
            Match achado;
            while ((achado = Converter.Match(sql, inicio)).Success)
            {
                int abre = achado.Index + achado.Length - 1;
                int fecha = FimDoParentese(sql, abre + 1);
                int virgula = ProximaVirgula(sql, abre + 1, fecha);
                Match tipo = virgula < 0 ? Match.Empty : TipoConvert.Match(sql.Substring(abre + 1, virgula - abre - 1));
                if (fecha < 0 || !tipo.Success || (tipo.Groups[1].Value.ToUpper() == "VARCHAR" && tipo.Groups[2].Value.ToUpper() != "MAX"))
                {
                    inicio = abre + 1;
                    continue;
                }
                string expressao = TraduzirConvert(sql.Substring(virgula + 1, fecha - virgula - 1));
                string destino = tipo.Groups[1].Value.ToUpper() == "VARCHAR" ? "CHAR" :
                                 tipo.Groups[2].Value.ToUpper() == "MAX" ? "BINARY" : "BINARY(" + tipo.Groups[2].Value + ")";
                string cast = "CAST(" + expressao + " AS " + destino + ")";
                sql = sql.Substring(0, achado.Index) + cast + sql.Substring(fecha + 1);
                inicio = achado.Index + cast.Length;
            }
            return sql;
        }

        /// <summary>
        /// SELECT TOP n ... becomes SELECT ... LIMIT n, the LIMIT closing that same select: before
        /// the parenthesis that ends its subquery, or at the end of the text.
        /// </summary>
        private static string TraduzirTop(string sql)
        {
            Match achado;
            while ((achado = Top.Match(sql)).Success)
            {
                int fim = FimDoParentese(sql, achado.Index + achado.Length);
                if (fim < 0)
                    fim = sql.Length;
                sql = sql.Substring(0, fim) + " LIMIT " + achado.Groups[1].Value + " " + sql.Substring(fim);
                sql = sql.Substring(0, achado.Index) + "SELECT " + sql.Substring(achado.Index + achado.Length);
            }
            return sql;
        }

        /// <summary>
        /// A + with a string literal on either side joins strings: it becomes ||, which concatenates
        /// in sql_mode=MSSQL. Other + signs stay as they are.
        /// </summary>
        private static string TraduzirConcatenacao(string sql)
        {
            StringBuilder saida = new StringBuilder();
            bool literal = false;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                    literal = !literal;
                if (c == '+' && !literal && (AntesELiteral(sql, i) || DepoisELiteral(sql, i)))
                    saida.Append("||");
                else
                    saida.Append(c);
            }
            return saida.ToString();
        }

        private static bool AntesELiteral(string sql, int i)
        {
            int j = i - 1;
            while (j >= 0 && char.IsWhiteSpace(sql[j]))
                j--;
            return j >= 0 && sql[j] == '\'';
        }

        private static bool DepoisELiteral(string sql, int i)
        {
            int j = i + 1;
            while (j < sql.Length && char.IsWhiteSpace(sql[j]))
                j++;
            if (j < sql.Length - 1 && char.ToUpper(sql[j]) == 'N' && sql[j + 1] == '\'')
                j++;
            return j < sql.Length && sql[j] == '\'';
        }

        /// <summary>
        /// The position of the ')' that closes the parenthesis already open at inicio, skipping
        /// string literals; -1 when there is none.
        /// </summary>
        private static int FimDoParentese(string sql, int inicio)
        {
            int nivel = 0;
            bool literal = false;
            for (int i = inicio; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                    literal = !literal;
                else if (literal)
                    continue;
                else if (c == '(')
                    nivel++;
                else if (c == ')' && nivel-- == 0)
                    return i;
            }
            return -1;
        }

        private static int ProximaVirgula(string sql, int inicio, int fim)
        {
            int nivel = 0;
            for (int i = inicio; i < fim; i++)
            {
                if (sql[i] == '(')
                    nivel++;
                else if (sql[i] == ')')
                    nivel--;
                else if (sql[i] == ',' && nivel == 0)
                    return i;
            }
            return -1;
        }
    }
}
