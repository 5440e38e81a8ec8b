/*
 * Reads quiz questions from an SQLite file through a single shared instance, which stays null
 * until Iniciar is called. Each search opens its own connection and builds a query from a fixed
 * base, adding parameterized filters for theme, difficulty list and excluded ids, then takes one
 * random row. On the same command it loads that question's alternatives. TemPerguntasDisponiveis
 * runs that search with the difficulties chosen in LerConfig and only checks whether a row came
 * back. CriarPerguntaFalsaParaTestes builds a fixed question without touching the file.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;

// Lê as perguntas do banco SQLite (tabelas perguntas e alternativas)
public class BancoDeDados
{
    /// <summary>
    /// Null until Iniciar runs, so GetBancoDeDados returns null before that.
    /// </summary>
    private static BancoDeDados instancia;
    private readonly string conexao;

    private BancoDeDados(string caminho)
    {
        conexao = "URI=file:" + caminho;
    }

    // null: o banco que acompanha o jogo, em StreamingAssets
    public static void Iniciar(string caminho)
    {
        // A null path falls back to perguntas.db under StreamingAssets.
        instancia = new BancoDeDados(caminho ?? Path.Combine(Application.streamingAssetsPath, "perguntas.db"));
    }

    public static BancoDeDados GetBancoDeDados()
    {
        return instancia;
    }

    // dificuldade -1: qualquer uma
    public Pergunta BuscarPerguntaAleatoria(string tema, int dificuldade, List<int> excluidas)
    {
        // For example, dificuldade 2 becomes the list [2], while -1 becomes null and applies no
        // difficulty filter.
        return BuscarPerguntaAleatoria(tema, dificuldade < 0 ? null : new List<int> { dificuldade }, excluidas);
    }

    // dificuldades null: qualquer uma; tema "aleatoria": qualquer tema
    public Pergunta BuscarPerguntaAleatoria(string tema, List<int> dificuldades, List<int> excluidas)
    {
        // Each call opens and disposes its own connection.
        using (IDbConnection con = new SqliteConnection(conexao))
        using (IDbCommand cmd = con.CreateCommand())
        {
            con.Open();
            // "WHERE 1 = 1" lets every optional filter be appended as " AND ...".
            string sql = "SELECT id, enunciado, tema, dificuldade FROM perguntas WHERE 1 = 1";
            if (tema != "aleatoria")
            {
                sql += " AND tema = " + Parametro(cmd, "tema", tema);
            }
            // The prefixes d and e keep the parameter names distinct, @d0 versus @e0, within one
            // command.
            sql += Filtro(cmd, "dificuldade IN", "d", dificuldades);
            sql += Filtro(cmd, "id NOT IN", "e", excluidas);
            // SQLite's RANDOM() ordering with LIMIT 1 picks one matching row at random.
            cmd.CommandText = sql + " ORDER BY RANDOM() LIMIT 1";

            Pergunta pergunta;
            using (IDataReader leitor = cmd.ExecuteReader())
            {
                // No matching row returns null, which is exactly what TemPerguntasDisponiveis
                // tests for.
                if (!leitor.Read()) return null;
                pergunta = new Pergunta
                {
                    Id = leitor.GetInt32(0),
                    Enunciado = leitor.GetString(1),
                    TemaId = leitor.GetString(2),
                    Dificuldade = leitor.GetInt32(3)
                };
            }

            // The first query's parameters are still attached to the reused command, so they are
            // cleared before @id is added.
            cmd.Parameters.Clear();
            cmd.CommandText = "SELECT letra, texto, correta, justificativa FROM alternativas WHERE pergunta = "
                + Parametro(cmd, "id", pergunta.Id) + " ORDER BY letra";
            using (IDataReader leitor = cmd.ExecuteReader())
            {
                while (leitor.Read())
                {
                    pergunta.Alternativas.Add(new Alternativa
                    {
                        Letra = leitor.GetString(0)[0],
                        Texto = leitor.GetString(1),
                        Correta = leitor.GetInt32(2) == 1,
                        Justificativa = leitor.GetString(3)
                    });
                }
            }
            return pergunta;
        }
    }

    // Se o tema ainda tem uma pergunta que a partida pode fazer: fora das já feitas e
    // nas dificuldades escolhidas no menu, como PerguntaResponder a buscará em seguida.
    public bool TemPerguntasDisponiveis(string tema, List<int> excluidas)
    {
        // An empty selection in LerConfig becomes null, meaning every difficulty. Otherwise the
        // list is copied.
        List<int> dificuldades = LerConfig.dificuldades.Count == 0 ? null : new List<int>(LerConfig.dificuldades);
        return BuscarPerguntaAleatoria(tema, dificuldades, excluidas) != null;
    }

    public Pergunta CriarPerguntaFalsaParaTestes()
    {
        Pergunta pergunta = new Pergunta { Id = -1, Enunciado = "Pergunta de teste: qual alternativa está correta?", TemaId = "aleatoria", Dificuldade = 0 };
        pergunta.Alternativas.Add(new Alternativa { Letra = 'A', Texto = "Esta é a correta", Correta = true, Justificativa = "No modo teste, a alternativa A é sempre a correta." });
        pergunta.Alternativas.Add(new Alternativa { Letra = 'B', Texto = "Esta está errada", Correta = false, Justificativa = "No modo teste, a alternativa B é sempre errada." });
        pergunta.Alternativas.Add(new Alternativa { Letra = 'C', Texto = "Esta também está errada", Correta = false, Justificativa = "No modo teste, a alternativa C é sempre errada." });
        return pergunta;
    }

    private static string Parametro(IDbCommand cmd, string nome, object valor)
    {
        IDbDataParameter parametro = cmd.CreateParameter();
        parametro.ParameterName = "@" + nome;
        parametro.Value = valor;
        cmd.Parameters.Add(parametro);
        return parametro.ParameterName;
    }

    // " AND coluna IN (@d0, @d1, ...)", ou nada quando a lista é nula ou vazia
    private static string Filtro(IDbCommand cmd, string condicao, string prefixo, List<int> valores)
    {
        // For example, [0, 2] with prefix "d" yields " AND dificuldade IN (@d0, @d1)".
        if (valores == null || valores.Count == 0) return "";
        List<string> nomes = new List<string>();
        for (int i = 0; i < valores.Count; i++)
        {
            nomes.Add(Parametro(cmd, prefixo + i, valores[i]));
        }
        return " AND " + condicao + " (" + string.Join(", ", nomes) + ")";
    }
}
