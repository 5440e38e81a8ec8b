using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Cada teste abre o jogo de novo e joga como um jogador, pelos comandos do exemplo.
public abstract class Jogando
{
    protected Jogando()
    {
        Partida.GetPartida()?.Finalizar(); // a partida do teste anterior, que sobrevive às cenas
        // Static, so it would carry the previous test's teams into this one.
        LerNome.jogadores.Clear();
        Jogo.Abrir();
    }

    /// <summary>
    /// Commands run in the given order; their outputs are joined in that order.
    /// </summary>
    protected static string Fazer(params string[] comandos) => string.Concat(comandos.Select(Jogo.Executar));
    protected static T Achar<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();
    protected static Pecas P => Achar<Pecas>();
    protected static Turno T => Achar<Turno>();
    protected static Dado D => Achar<Dado>();
    protected static TextMeshProUGUI Txt(string nome) => GameObject.Find(nome)?.GetComponent<TextMeshProUGUI>();
    /// <summary>
    /// Rich-text tags are stripped, so "&lt;b&gt;ANA&lt;/b&gt;" reads "ANA"; null when the object
    /// is missing or inactive.
    /// </summary>
    protected static string Texto(string nome) => Txt(nome) == null ? null : Regex.Replace(Txt(nome).text, "<[^>]*>", "");
    protected static bool Visivel(string nome) => GameObject.Find(nome) != null;
    /// <summary>
    /// A found object must carry a Button; a missing or inactive one counts as not clickable.
    /// </summary>
    protected static bool Clicavel(string nome) => GameObject.Find(nome)?.GetComponent<Button>().interactable ?? false;

    // Nomeia as equipes ("amarelo Ana"), escolhe as dificuldades ("0 2") e cria a partida
    protected static void Criar(string equipes = "amarelo Ana,azul Bia", string niveis = "0 1 2", params string[] antes)
    {
        foreach (string equipe in equipes.Split(',')) Fazer("digita " + equipe);
        Fazer("clique ExibirDificuldades");
        foreach (string n in niveis.Split(' ')) Fazer("clique dificuldade_" + n);
        Fazer(antes);
        Fazer("clique criar", "espera 1");
    }

    protected static void Esperar(Func<bool> condicao, float maximo = 90)
    {
        // Polls every half second of game time, so the default of 90 allows 180 polls before
        // failing.
        for (float t = 0; !condicao(); t += 0.5f)
        {
            Assert.True(t < maximo, "o jogo não chegou ao estado esperado");
            Fazer("espera 0.5");
        }
    }

    // A letra certa da pergunta na tela, lida do banco pelo enunciado (A na pergunta de teste)
    protected static char Certa()
    {
        using var con = new SqliteConnection("Data Source=" + BancoDeDadosCaminho);
        con.Open();
        var cmd = con.CreateCommand();
        cmd.CommandText = "SELECT letra FROM alternativas JOIN perguntas ON id = pergunta WHERE enunciado = $e AND correta = 1";
        cmd.Parameters.AddWithValue("$e", Texto("enunciado"));
        // With no matching row the answer is taken as A.
        return ((string)cmd.ExecuteScalar() ?? "A")[0];
    }

    protected static string BancoDeDadosCaminho => System.IO.Path.Combine(Application.streamingAssetsPath, "perguntas.db");

    protected static void Responder(bool certo)
    {
        Esperar(() => Visivel("alternativaA") && "ABC".All(l => Txt("alternativa" + l).color.Equals(Color.white))); // ainda sem resposta
        char letra = Certa();
        // A wrong answer is B when A is right, otherwise A.
        Fazer("clique alternativa" + (certo ? letra : letra == 'A' ? 'B' : 'A'));
    }

    // Rola, fixa os dados e responde; com acerto, espera as peças ficarem clicáveis
    protected static void Jogada(int d1, int d2, bool certo = true)
    {
        Esperar(() => T.esperandoPlayer);
        Fazer("clique rodar");
        Esperar(() => Visivel("alternativaA"));
        // Forced after the question shows and before answering, so the answer moves by these
        // values.
        D.ForceValores(d1, d2);
        Responder(certo);
        string vez = T.GetCorAtual();
        // && binds tighter than ||, so a clickable tower of this color alone ends the wait.
        if (certo) Esperar(() => !Visivel("telaPergunta") && Enumerable.Range(0, 4).Any(i => Clicavel(Peca(vez, i))) || T.torresAtivas.Any(t => t.cor == vez && t.btn.interactable));
    }

    /// <summary>
    /// Peca("am", 0) gives "PecaAm_1".
    /// </summary>
    protected static string Peca(string cor, int indice) => "Peca" + char.ToUpper(cor[0]) + cor[1] + "_" + (indice + 1);
    /// <summary>
    /// Any color other than "am" maps to "am".
    /// </summary>
    protected static string Outra(string cor) => cor == "am" ? "az" : "am";
    protected static int Posicao(string cor, int indice) => P.GetListaPosicoes(cor)[indice];

    // Põe a peça na casa de índice dado no caminho da sua cor (-1: base), sem animação
    protected static void Colocar(string cor, int indice, int posicao) => P.MoverPeca(cor, indice, posicao - Posicao(cor, indice));

    // Duas peças da cor (primeira e a seguinte) na casa de índice dado e a torre que o Turno forma com elas
    protected static Torres Torre(string cor, int posicao, int primeira = 0)
    {
        Colocar(cor, primeira, posicao);
        Colocar(cor, primeira + 1, posicao);
        T.VerificarTorre(cor, primeira + 1, posicao);
        return T.torresAtivas.Single(t => t.cor == cor && t.indices.Contains(primeira));
    }

    // O índice, no caminho da cor outra, da casa em que fica o índice dado do caminho de cor
    protected static int Mesma(string cor, int indice, string outra) => P.GetCaminho(outra).IndexOf(P.GetCaminho(cor)[indice]);
}
