/*
 * Tests of a running match. Each test creates a match through the menu with Criar, then plays
 * turns with Jogada or places pieces and towers directly with Colocar and Torre. Game time moves
 * only through "espera" commands or Motor.Quadro. The tests check the overlay, the turn order, the
 * question screen and its timer, and the ways a match ends. One test points BancoDeDados at a
 * reduced copy of the question bank; another steps and renders single frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PartidaTestes : Jogando
{
    [Fact]
    public void OverlayMostraEquipesERelogioESairEncerra()
    {
        Criar("amarelo Ana,azul Bia", "0", "clique addTempo");
        Assert.Equal("ANA", Texto("amarelo"));
        Assert.Equal("BIA", Texto("azul"));
        // Criar already waited 1 s, so about 62 s have passed; StartsWith leaves the last digit of
        // the seconds open.
        Fazer("espera 61");
        Assert.StartsWith("Tempo: 01:0", Texto("tempo"));
        Assert.Equal("5 minutos", Texto("tempoMaximo"));
        Assert.Equal("1 minuto", Texto("tempoDecorrido"));
        Fazer("clique sairPartida");
        Assert.Equal("Encerrado pelo administrador!", Texto("motivo"));
    }

    [Fact]
    public void RelogioEncerraAPartidaNoTempoMaximo()
    {
        Criar("amarelo Ana,azul Bia", "0", "clique addTempo");
        // The limit is 300 s: Criar's 1 s plus 295 makes 296 s, still running, and 10 more make
        // 306 s, past the limit.
        Fazer("espera 295");
        Assert.False(Visivel("motivo"));
        Fazer("espera 10");
        Assert.Equal("ACABOU O TEMPO DE PARTIDA!", Texto("motivo"));
        Assert.Equal("Tempo de partida: 5 minutos", Texto("tempoTotal"));
    }

    [Fact]
    public void FormatosDoTempoMaximoDaPartida()
    {
        // This Partida is made alone, without the menu. 5400 s is 90 minutes, giving "1 hora e 30
        // minutos"; 7260 s is 2 hours plus 60 s, giving singular "minuto".
        var partida = new GameObject("p").AddComponent<Partida>();
        Assert.Equal("Sem tempo máx.", partida.TempoMaximoFormatado());
        partida.SetarTempoMaximo(5400);
        Assert.Equal("1 hora e 30 minutos", partida.TempoMaximoFormatado());
        partida.SetarTempoMaximo(7260);
        Assert.Equal("2 horas e 1 minuto", partida.TempoMaximoFormatado());
    }

    [Fact]
    public void TurnosSorteiamOPrimeiroEPulamEquipesInativas()
    {
        Criar("amarelo Ana,vermelho Duda,azul Bia", "0");
        Assert.False(Visivel("hudVd"));
        Assert.False(Visivel("PecaVd_1"));
        var ordem = new List<string> { "am", "vm", "az" };
        string vez = T.GetCorAtual();
        Assert.Contains(vez, ordem);
        // Peca(vez, 0) gives, for "am", "PecaAm_1"; Substring(4, 2) takes "Am", the suffix of the
        // HUD names "jogandoAm" and "hudAm".
        Assert.Equal("RODE OS DADOS!", Texto("jogando" + Peca(vez, 0).Substring(4, 2)));
        Assert.Equal(1f, GameObject.Find("hud" + Peca(vez, 0).Substring(4, 2)).GetComponent<CanvasGroup>().alpha);
        Fazer("espera 3.5");
        Assert.Equal("RODE OS DADOS!", Texto("turnoAcao")); // o aviso do começo já saiu e não apaga este
        for (int i = 1; i <= 3; i++)
        {
            // Each wrong answer must pass the turn along am, vm, az, skipping the unnamed verde.
            // From "az", at index 2, (2 + 1) % 3 = 0 wraps back to "am".
            Jogada(1, 1, false);
            Fazer("clique explicacao", "clique explicacao"); // lida e fechada: a carta da próxima equipe fica aberta
            Esperar(() => T.GetCorAtual() != vez);
            Assert.Equal(ordem[(ordem.IndexOf(vez) + 1) % 3], T.GetCorAtual());
            vez = T.GetCorAtual();
        }
    }

    [Fact]
    public void RolarMostraPerguntaDoTemaEscolhidoEAcertoDeixaMover()
    {
        Criar("amarelo Ana,azul Bia", "0", "clique exibirTemas", "clique DesmarcarTodos", "clique cultura");
        string vez = T.GetCorAtual();
        // One second after the roll the theme, level and statement show but no alternatives yet.
        // Three more seconds bring them and a 30 s timer for the basic level.
        Fazer("clique rodar", "espera 1");
        Assert.True(Visivel("cultura"));
        Assert.Equal("Básico", Texto("dificuldade"));
        Assert.Equal("No sentido sociológico, o que é cultura?", Texto("enunciado"));
        Assert.False(Visivel("alternativaA"));
        Fazer("espera 3");
        Assert.Equal("30s", Texto("cronometro"));
        char certa = Certa();
        Fazer("clique alternativa" + certa, "clique explicacao");
        Assert.Equal("EXPLICAÇÃO", Texto("titulo"));
        // In the explanation view the alternativaA field carries the correct letter and its text,
        // whichever letter that is.
        Assert.Equal(certa + ") Tudo o que um grupo cria e aprende: costumes, crenças, valores, técnicas e linguagem", Texto("alternativaA"));
        Assert.Equal("Cultura é o modo de vida aprendido e transmitido socialmente.", Texto("explicacaoTexto"));
        Fazer("clique explicacao", "espera 2");
        Assert.False(Visivel("telaPergunta"));
        Esperar(() => Clicavel(Peca(vez, 0)));
    }

    [Fact]
    public void TempoDaPerguntaAcabandoPassaAVez()
    {
        Criar("amarelo Ana,azul Bia", "2");
        string vez = T.GetCorAtual();
        // At the advanced level the timer starts at 45 s; 4 + 46 = 50 s after the roll, it must
        // read "Acabou!".
        Fazer("clique rodar", "espera 4");
        Assert.Equal("45s", Texto("cronometro"));
        Fazer("espera 46");
        Assert.Equal("Acabou!", Texto("cronometro"));
        Esperar(() => T.GetCorAtual() != vez);
        Assert.False(Clicavel(Peca(vez, 0)));
    }

    [Fact]
    public void PerguntasNaoRepetemSoDasDificuldadesEscolhidasEAoAcabaremAPartidaAcaba()
    {
        Criar("amarelo Ana,azul Bia", "0 2", "clique exibirTemas", "clique DesmarcarTodos", "clique racismo");
        var vistas = new List<string>();
        for (int i = 0; i < 2; i++)
        {
            Jogada(1, 1, false);
            vistas.Add(Texto("dificuldade") + ": " + Texto("enunciado"));
        }
        // Sorted because the two questions come in either order; with racismo at levels 0 and 2
        // the bank must yield one of each, so the third roll ends the match.
        Assert.Equal(new[] { "Avançado", "Básico" }, vistas.Select(v => v.Split(':')[0]).OrderBy(v => v));
        Assert.Equal(2, vistas.Distinct().Count());
        Esperar(() => T.esperandoPlayer);
        Fazer("clique rodar");
        Esperar(() => Visivel("voltarMenu"));
        Assert.Equal("Não há mais perguntas disponíveis!", Texto("motivo"));
    }

    [Fact]
    public void CriseDepoisDaUltimaPerguntaEncerraAPartida()
    {
        Criar("amarelo Ana,azul Bia", "0", "clique exibirTemas", "clique DesmarcarTodos", "clique karl_marx");
        string copia = System.IO.Path.GetTempFileName();
        System.IO.File.Copy(BancoDeDadosCaminho, copia, true);
        // Pooling=False lets disposal close the file, which the File.Delete at the end needs.
        // Foreign Keys=False turns off foreign-key enforcement on this connection for the delete.
        using (var con = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + copia + ";Pooling=False;Foreign Keys=False"))
        {
            con.Open();
            var cmd = con.CreateCommand();
            cmd.CommandText = "DELETE FROM perguntas WHERE NOT (tema = 'karl_marx' AND dificuldade = 0)"; // só a pergunta da jogada
            cmd.ExecuteNonQuery();
        }
        BancoDeDados.Iniciar(copia);
        string vez = T.GetCorAtual();
        // From index 1 the move with dice 2 and 3 lands on a crisis square. The single remaining
        // question was already used by the Jogada, so the crisis finds none.
        Colocar(vez, 0, 1);
        Jogada(2, 3);
        Fazer("clique " + Peca(vez, 0)); // cai na casa de crise
        Esperar(() => Texto("motivo")?.Length > 0);
        Assert.Equal("Não há mais perguntas disponíveis!", Texto("motivo"));
        System.IO.File.Delete(copia);
    }

    [Fact]
    public void PecaNoFimDoCaminhoEncerraEVitoriaVoltaAoMenu()
    {
        string[] soMarx = { "clique exibirTemas", "clique DesmarcarTodos", "clique karl_marx" };
        Criar("amarelo Ana,azul Bia", "0", soMarx);
        string vez = T.GetCorAtual();
        string nome = vez == "am" ? "ANA" : "BIA", outro = vez == "am" ? "BIA" : "ANA";
        // From index 49 on its path, one move with two 1s takes the piece to the end.
        Colocar(vez, 0, 49);
        Jogada(1, 1);
        Fazer("clique " + Peca(vez, 0));
        Esperar(() => Visivel("voltarMenu"));
        Assert.Equal($"A peça de {nome} chegou ao fim!", Texto("motivo"));
        Assert.Equal($"1º {nome} - Fim de jogo", Texto("colocacao_1"));
        Assert.Equal($"2º {outro} - Base", Texto("colocacao_2"));
        Assert.False(Visivel("colocacao_3"));

        Fazer("clique voltarMenu");
        Assert.Null(Partida.GetPartida());
        // Both matches keep only karl_marx at level 0, so the new match offering a question shows
        // that drawn questions are not carried over from the previous match.
        Criar("verde Caio,vermelho Duda", "0", soMarx);
        Assert.Equal("CAIO", Texto("verde"));
        Fazer("clique rodar", "espera 4");
        Assert.True(Visivel("alternativaA")); // a nova partida pode repetir a pergunta da anterior
    }

    [Fact]
    public void TorreQueChegaAoFimEncerraEATelaMostraCadaQuadro()
    {
        Criar();
        string vez = T.GetCorAtual(), nome = Partida.GetPartida().getJogadorPorCor(vez).getNome();
        var torre = Torre(vez, P.GetCaminho(vez).Count - 3);
        Jogada(2, 3);
        Fazer("clique " + torre.name);
        // Frames are stepped one at a time and Jogo.Tela is called after each. The test fails
        // after 2000 frames, which is 100 s of game time at 0.05 s per frame.
        for (int quadro = 0; !Visivel("voltarMenu"); quadro++)
        {
            Assert.True(quadro < 2000, "a Vitoria não veio");
            Motor.Quadro();
            Jogo.Tela();
        }
        Assert.Equal($"A peça de {nome} chegou ao fim!", Texto("motivo"));
    }

    [Fact]
    public void ModoTesteComTodasAsEquipesChamadas0()
    {
        // Naming every team "0" turns on test mode, which serves the fixed test question.
        Criar("amarelo 0,azul 0", "1");
        Assert.True(Partida.GetPartida().ModoTeste());
        Fazer("clique rodar", "espera 4");
        Assert.Equal("Pergunta de teste: qual alternativa está correta?", Texto("enunciado"));
    }

    [Fact]
    public void ResponderCartaEUIDemo()
    {
        Criar("amarelo Ana,azul Bia", "1");
        Assert.Equal("ANA", Texto("demo"));
        // Called directly, without a roll, it opens a karl_marx question for the blue team; the
        // banner must name that team.
        PerguntaResponder.ResponderCarta("azul", "karl_marx");
        Fazer("espera 1");
        Assert.True(Visivel("karl_marx"));
        Assert.Equal("AGORA É A VEZ DE BIA", Texto("equipe"));
        Assert.Equal("O que é a mais-valia, segundo Marx?", Texto("enunciado"));
    }
}
