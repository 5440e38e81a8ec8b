/*
 * Tests of the opening menu: each test drives a freshly opened game with typed and clicked
 * commands, or calls the menu components directly. It then checks what the screen shows, the
 * static selections kept by LerNome, LerConfig, Tema and SelecionarTema, and the Partida that
 * creation leaves behind. The base constructor resets those shared statics between tests, since
 * they outlive scene changes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTestes : Jogando
{
    [Fact]
    public void NomesDasEquipesEmMaiusculasEVazioTiraAEquipe()
    {
        // Names are stored in upper case, keyed by the colour word; typing a colour with no name
        // afterwards must drop that team.
        Fazer("digita amarelo Ana Maria", "digita verde Caio");
        Assert.Equal("ANA MARIA", LerNome.jogadores["amarelo"]);
        Fazer("digita verde");
        Assert.False(LerNome.jogadores.ContainsKey("verde"));
    }

    [Fact]
    public void DificuldadesEscolhidasPelosBotoes()
    {
        Assert.False(Visivel("dificuldade_0"));
        // After levels 0 and 2 are picked, add goes to all three. Remove from all three leaves 0
        // and 1, not the pair picked before.
        Fazer("clique ExibirDificuldades", "clique dificuldade_0", "clique dificuldade_2");
        Assert.Equal("Básico e Avançado", Texto("txtDificuldade"));
        Fazer("clique addDificuldade");
        Assert.Equal("Todas as dificuldades", Texto("txtDificuldade"));
        Fazer("clique removeDificuldade");
        Assert.Equal("Básico e Intermediário", Texto("txtDificuldade"));
    }

    [Fact]
    public void TextosDasDificuldadesENivelForaDaFaixaRecusado()
    {
        var config = Achar<LerConfig>();
        Assert.Equal("Indefinida", config.dificuldadeFormatada());
        config.ToggleDificuldade(1);
        Assert.Equal("Somente intermediárias", config.dificuldadeFormatada());
        // Levels 3 and -1 lie outside 0 to 2, so the list must still hold only level 1.
        config.ToggleDificuldade(3);
        config.ToggleDificuldade(-1);
        Assert.Equal(new[] { 1 }, LerConfig.dificuldades);
        // From level 1 alone, three presses of add must end on no level at all, stored as an empty
        // string rather than a missing key.
        config.addDificuldade();
        config.addDificuldade();
        config.addDificuldade();
        Assert.Empty(LerConfig.dificuldades);
        Assert.Equal("", LerConfig.opcoes["dificuldade"]);
    }

    [Fact]
    public void TempoMaximoPeloBotao()
    {
        // The first press from the start gives 5 minutes, so three presses give 5, 10, then 30
        // minutes, stored in seconds: 30 × 60 = 1800.
        Fazer("clique addTempo", "clique addTempo", "clique addTempo");
        Assert.Equal("30 minutos", Texto("txtTempoMaximo"));
        Assert.Equal("1800", LerConfig.opcoes["tempo"]);
    }

    [Fact]
    public void TempoMaximoPercorreTodosOsPassosNosDoisSentidos()
    {
        var config = Achar<LerConfig>();
        string[] passos = { "5 minutos", "10 minutos", "30 minutos", "45 minutos", "1 hora", "1 hora e 30 minutos", "2 horas", "2 horas e 30 minutos", "Indefinido" };
        foreach (string passo in passos)
        {
            config.addTempo();
            Assert.Equal(passo, config.tempoMaximoFormatado());
        }
        // Nine steps each way show that the steps wrap. Going down starts from Indefinido at 2
        // horas e 30 minutos, and from 5 minutos it returns to Indefinido.
        foreach (string passo in passos.Reverse().Skip(1).Append("Indefinido"))
        {
            config.removeTempo();
            Assert.Equal(passo, config.tempoMaximoFormatado());
        }
    }

    [Fact]
    public void TemasRecusadosSemDificuldadeEAlternadosPelosBotoes()
    {
        Fazer("clique exibirTemas");
        Assert.Equal("É necessário definir a dificuldade primeiro", Texto("mensagem"));
        Assert.False(Visivel("racismo"));

        Fazer("clique ExibirDificuldades", "clique dificuldade_1", "clique exibirTemas");
        Assert.Equal("Todos os temas", Texto("txtTemas"));
        // With every theme in use, one click turns racismo off and paints it white. Closing and
        // reopening the list gives 14 of the 15 themes counted at the end.
        Fazer("clique racismo");
        Assert.False(Tema.GetTema("racismo").EmUso());
        Assert.Equal(Color.white, Txt("racismo").color);
        Fazer("clique exibirTemas", "clique exibirTemas");
        Assert.Equal("14 selecionado(s)", Texto("txtTemas"));

        // AlternarTemaTodos inverts each theme, so the single one that was off becomes the only
        // one in use.
        Fazer("clique AlternarTemaTodos");
        Assert.Equal(new[] { "racismo" }, Tema.GetTemasEmUso().Select(t => t.GetId()));
        Fazer("clique DesmarcarTodos");
        Assert.Empty(Tema.GetTemasEmUso());
        Fazer("clique MarcarTodos");
        Assert.Equal(15, Tema.GetTemasEmUso().Count);
        Assert.Equal(Color.green, Txt("karl_marx").color);
    }

    [Fact]
    public void OutrasFormasDeEscolherTema()
    {
        Achar<LerConfig>().AlternarTema("cultura");
        Assert.False(Tema.GetTema("cultura").EmUso());

        var selecionar = new GameObject("selecionar").AddComponent<SelecionarTema>();
        selecionar.temaId = "durkheim";
        selecionar.button = selecionar.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        // 0.1 s is two 0.05 s frames, enough for the new component's Start to run.
        Fazer("espera 0.1"); // Start seleciona
        Assert.Contains(Tema.GetTema("durkheim"), SelecionarTema.temas);
        Assert.Equal(Color.green, selecionar.button.color);
        // A second SelecionarTema for the same id, as when the scene loads again, must not toggle
        // the theme back off. Only an explicit Selecionar removes it.
        var deNovo = new GameObject("deNovo").AddComponent<SelecionarTema>(); // a cena carregada outra vez
        deNovo.temaId = "durkheim";
        deNovo.button = deNovo.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        Fazer("espera 0.1");
        Assert.Contains(Tema.GetTema("durkheim"), SelecionarTema.temas);
        selecionar.Selecionar();
        Assert.DoesNotContain(Tema.GetTema("durkheim"), SelecionarTema.temas);
    }

    [Fact]
    public void CriarPartidaComAsEquipesNomeadas()
    {
        // Adding time once before creation gives the 300 s checked below; colours left unnamed
        // become inactive teams.
        Criar("amarelo Ana,vermelho Duda", "0", "clique addTempo");
        var partida = Partida.GetPartida();
        Assert.NotNull(P);
        Assert.Equal(new[] { "ANA", "DUDA", "EQUIPE INATIVA", "EQUIPE INATIVA" }, partida.getJogadores().Select(j => j.getNome()));
        Assert.Equal("EQUIPE INATIVA", partida.getJogadorPorCor("vd").getNome());
        Assert.Equal(300, partida.GetTempoMaximo());
        Assert.False(partida.ModoTeste());
        Assert.Empty(LerNome.jogadores);
    }

    [Fact]
    public void CriarPartidaRecusadaComMensagemParaCadaFalta()
    {
        Fazer("digita amarelo Ana", "clique criar");
        Assert.Equal("É necessário nomear pelo menos 2 equipes", Texto("mensagem"));
        Fazer("digita azul Bia", "clique criar");
        Assert.Equal("É necessário definir a dificuldade da partida", Texto("mensagem"));
        Fazer("clique ExibirDificuldades", "clique dificuldade_0", "clique exibirTemas", "clique DesmarcarTodos", "clique criar");
        Assert.Equal("É necessário selecionar ao menos um tema", Texto("mensagem"));
        Assert.Null(Partida.GetPartida());
        Assert.NotNull(Achar<MenuGerenciar>());
        // The refusal message must be hidden after 5 s, with its text component disabled rather
        // than destroyed.
        Fazer("espera 5");
        Assert.False(Txt("mensagem").enabled);
    }

    [Fact]
    public void SairFechaOJogo()
    {
        Fazer("clique sair");
        Assert.True(Motor.Encerrado);
    }

    [Fact]
    public void VersaoDoJogo()
    {
        Assert.Equal("Versão do jogo: 1.0.0", Texto("txtVersao"));
    }
}
