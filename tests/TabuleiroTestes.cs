/*
 * xUnit tests that drive a two-player board game through helpers inherited from Jogando. The
 * constructor starts a match, and each test places pieces or towers, fixes the dice with Jogada,
 * and clicks dice and pieces. It then polls with Esperar until the turn passes or a position
 * changes, and only then asserts. Positions are kept per colour, with -1 meaning the base, so a
 * square held by the other colour is written through Mesma. The tests cover leaving the base,
 * towers, attacks and their questions, the well-being and crisis squares, and the ranking.
 */
using System.Linq;
using Xunit;

public class TabuleiroTestes : Jogando
{
    /// <summary>
    /// The colour to move when the test starts, and the opposing colour; most tests treat
    /// T.GetCorAtual() becoming outra as the sign that the whole move has finished.
    /// </summary>
    private readonly string vez, outra;

    public TabuleiroTestes()
    {
        Criar("amarelo Azul,azul Amarelo"); // nomes de cor: o defensor de um ataque é achado pela cor, não pelo nome
        vez = T.GetCorAtual();
        outra = Outra(vez);
    }

    /// <summary>
    /// Sends a click to the piece object that Peca names for that colour and index.
    /// </summary>
    private void Clicar(string cor, int indice) => Fazer("clique " + Peca(cor, indice));

    /// <summary>
    /// With every piece in base, both dice are added together: -1 + 2 + 3 = 4.
    /// </summary>
    [Fact]
    public void PrimeiraPecaSaiComOsDoisDadosSomadosEAVezPassa()
    {
        Jogada(2, 3);
        Clicar(vez, 0);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(4, Posicao(vez, 0));
    }

    /// <summary>
    /// Piece 0 is already out, so a 3 and a 4 cannot free piece 1, and the full 7 goes to piece 0,
    /// taking it from 9 to 16.
    /// </summary>
    [Fact]
    public void SaidaDaBaseSoComUmOuSeisUmaPorTurnoEUmDadoDeCadaVez()
    {
        Colocar(vez, 0, 9);
        Jogada(3, 4);
        Assert.False(Clicavel(Peca(vez, 1)));
        Clicar(vez, 0);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(16, Posicao(vez, 0));

        // A roll during the other colour's turn, used only to hand the turn back.
        Jogada(1, 1, false);
        Esperar(() => T.GetCorAtual() == vez);
        Jogada(6, 1);
        Clicar(vez, 1);
        Assert.Equal(-1, Posicao(vez, 1)); // os dois dados juntos não tiram peça da base
        Fazer("clique dado2");
        Clicar(vez, 1);
        // The result -1 + 6 = 5 shows that the die picked through dado2 was the 6.
        Esperar(() => Posicao(vez, 1) == 5 && T.esperandoPlayer);
        Fazer("clique dado2");
        // The 1 that is left cannot free a second piece in the same turn, so it goes to piece 0
        // instead, taking it from 16 to 17.
        Clicar(vez, 2);
        Assert.Equal(-1, Posicao(vez, 2));
        Clicar(vez, 0);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(17, Posicao(vez, 0));
    }

    /// <summary>
    /// Piece 0 moves 2 from square 2 onto its own piece at 4, and the pair becomes one tower; the
    /// tower then moves the 3 as a unit to 7, carrying both pieces' positions with it.
    /// </summary>
    [Fact]
    public void DuasPecasNaMesmaCasaViramTorreQueAndaJunta()
    {
        Colocar(vez, 0, 2);
        Colocar(vez, 1, 4);
        Jogada(2, 3);
        Fazer("clique dado2");
        Clicar(vez, 0);
        Esperar(() => T.torresAtivas.Count == 1 && T.esperandoPlayer);
        var torre = T.torresAtivas[0];
        Assert.Equal(4, torre.posicaoAtualTorre);
        Assert.False(Visivel(Peca(vez, 0)));
        Fazer("clique dado2", "clique " + torre.name);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(7, torre.posicaoAtualTorre);
        Assert.Equal(new[] { 7, 7 }, P.GetListaPosicoes(vez).Take(2));
    }

    /// <summary>
    /// 4 + 5 lands on an enemy tower at 9, so the piece stays at 4 and the same colour rolls again.
    /// </summary>
    [Fact]
    public void PecaQueCaiEmTorreInimigaVoltaERolaDeNovo()
    {
        Torre(outra, Mesma(vez, 9, outra));
        Colocar(vez, 0, 4);
        Jogada(2, 3);
        Clicar(vez, 0);
        Esperar(() => Texto("turnoAcao") == "CAIU EM UMA TORRE! RODE OS DADOS NOVAMENTE!");
        Assert.Equal(4, Posicao(vez, 0));
        Assert.Equal(vez, T.GetCorAtual());
        Fazer("clique rodar", "espera 4");
        Assert.True(Visivel("alternativaA"));
    }

    /// <summary>
    /// Leaving the base with 5 would land on the enemy tower at 4, so the piece stays in base; the
    /// next roll of 3 and 3 still frees it with the sum, -1 + 6 = 5.
    /// </summary>
    [Fact]
    public void PecaQueSaiDaBaseECaiEmTorreInimigaPodeSairNaNovaJogada()
    {
        Torre(outra, Mesma(vez, 4, outra));
        Jogada(2, 3);
        Clicar(vez, 0);
        Esperar(() => Texto("turnoAcao") == "CAIU EM UMA TORRE! RODE OS DADOS NOVAMENTE!");
        Assert.Equal(-1, Posicao(vez, 0));
        Jogada(3, 3);
        Clicar(vez, 0);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(5, Posicao(vez, 0));
    }

    /// <summary>
    /// The tower at 2 moves 5 onto an enemy piece at 7, which is sent to -1 without any question
    /// being shown.
    /// </summary>
    [Fact]
    public void TorreDerrubaPecaInimigaSemPergunta()
    {
        var torre = Torre(vez, 2);
        Colocar(outra, 0, Mesma(vez, 7, outra));
        Jogada(2, 3);
        Fazer("clique " + torre.name);
        Esperar(() => Posicao(outra, 0) == -1);
        Assert.False(Visivel("alternativaA"));
        Assert.Equal(7, torre.posicaoAtualTorre);
    }

    /// <summary>
    /// The attacked tower holds outra's pieces from index 2 onwards. A wrong answer sends those
    /// pieces to base, hides and removes only that tower, and shows piece 2 again, while the tower
    /// at 30 stays.
    /// </summary>
    [Fact]
    public void TorreInimigaDesafiadaEDesmontadaQuandoODonoErra()
    {
        var torre = Torre(vez, 2);
        var longe = Torre(outra, Mesma(vez, 30, outra)); // a outra torre do dono, antes na lista
        var inimiga = Torre(outra, Mesma(vez, 7, outra), 2);
        Jogada(2, 3);
        Fazer("clique " + torre.name);
        Responder(false);
        Esperar(() => P.GetListaPosicoes(outra).Skip(2).All(p => p == -1));
        Assert.False(inimiga.gameObject.activeSelf);
        Assert.DoesNotContain(inimiga, T.torresAtivas);
        Assert.True(Visivel(Peca(outra, 2)));
        Assert.Contains(longe, T.torresAtivas);
    }

    [Fact]
    public void TorreInimigaQueSeDefendeFicaEAMensagemNomeiaOAtacante()
    {
        var torre = Torre(vez, 2);
        var inimiga = Torre(outra, Mesma(vez, 7, outra));
        Jogada(2, 3);
        Fazer("clique " + torre.name);
        Responder(true);
        string atacante = Partida.GetPartida().getJogadorPorCor(vez).getNome();
        Esperar(() => Texto("turnoAcao") == $"DEFESA BEM-SUCEDIDA CONTRA A TORRE {atacante}!");
        Assert.Contains(inimiga, T.torresAtivas);
    }

    /// <summary>
    /// 4 + 5 lands on the enemy piece at 9, and the question goes to the defender, who is named in
    /// the equipe text; a wrong answer sends the defender to base while the attacker keeps square
    /// 9.
    /// </summary>
    [Fact]
    public void AtaqueDerrubaPecaQuandoODefensorErra()
    {
        Colocar(vez, 0, 4);
        Colocar(outra, 0, Mesma(vez, 9, outra));
        Jogada(2, 3);
        Clicar(vez, 0);
        Esperar(() => Texto("titulo") == "PEÇA EM PERIGO!");
        Assert.EndsWith("ESTÁ ATACANDO " + Partida.GetPartida().getJogadorPorCor(outra).getNome(), Texto("equipe"));
        Responder(false);
        Esperar(() => Posicao(outra, 0) == -1);
        Assert.Equal(9, Posicao(vez, 0));
    }

    /// <summary>
    /// After a right answer, both pieces share the square, drawn 60 units apart and scaled to 0.7.
    /// </summary>
    [Fact]
    public void DefensorQueAcertaFicaEAsPecasFicamLadoALado()
    {
        Colocar(vez, 0, 4);
        Colocar(outra, 0, Mesma(vez, 9, outra));
        Jogada(2, 3);
        Clicar(vez, 0);
        Responder(true);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(Mesma(vez, 9, outra), Posicao(outra, 0));
        var a = P.GetListaPecas(vez)[0].transform;
        var b = P.GetListaPecas(outra)[0].transform;
        Assert.Equal(60f, System.Math.Abs(a.position.x - b.position.x));
        Assert.Equal(0.7f, a.localScale.x, 3);
    }

    /// <summary>
    /// 7 + 5 = 12 is a well-being square, and a right answer adds 12, giving 24.
    /// </summary>
    [Fact]
    public void CasaDeBemEstarAvancaDozeComAcerto()
    {
        Colocar(vez, 0, 7);
        Jogada(2, 3);
        Clicar(vez, 0);
        Esperar(() => Texto("equipe")?.EndsWith("ESTÁ EM UMA CASA DE BEM-ESTAR!") ?? false);
        Responder(true);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(24, Posicao(vez, 0));
    }

    /// <summary>
    /// 13 + 5 = 18 is a crisis square, and a wrong answer takes 12 off, giving 6.
    /// </summary>
    [Fact]
    public void CasaDeCriseVoltaDozeComErro()
    {
        Colocar(vez, 0, 13);
        Jogada(2, 3);
        Clicar(vez, 0);
        Esperar(() => Texto("equipe")?.EndsWith("ESTÁ EM CRISE") ?? false);
        Responder(false);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(6, Posicao(vez, 0));
    }

    /// <summary>
    /// 0 + 6 = 6 is a crisis square, and 6 - 12 falls below 0, so the piece returns to -1.
    /// </summary>
    [Fact]
    public void CasaDeCriseAntesDeDozeCasasVoltaParaABaseEAVezPassaSemOutroMovimento()
    {
        Colocar(vez, 0, 0);
        Jogada(6, 5);
        Fazer("clique dado2");
        Clicar(vez, 0);
        Responder(false);
        Esperar(() => Posicao(vez, 0) == -1);
        Esperar(() => T.GetCorAtual() == outra); // o 6 já usado e o 5 que sobrou não tiram peça da base
    }

    /// <summary>
    /// dado2 picks the 6, which frees piece 1 to -1 + 6 = 5.
    /// </summary>
    [Fact]
    public void PecaQueSaiuDaBaseNaoAndaDeNovoEAVezPassa()
    {
        Colocar(vez, 0, 9);
        Jogada(6, 1);
        Fazer("clique dado2");
        Clicar(vez, 1);
        Colocar(vez, 0, -1); // o fim de um ataque que a empurrou de volta
        Esperar(() => T.GetCorAtual() == outra); // o 1 que sobrou não tira outra peça da base nem move a que saiu
        Assert.Equal(5, Posicao(vez, 1));
    }

    /// <summary>
    /// The piece at 30 is sent back; with every piece then in base, a 4 and a 4 free it with the
    /// sum, -1 + 8 = 7.
    /// </summary>
    [Fact]
    public void PecaQueVoltaParaABaseSoFicaClicavelNaBase()
    {
        Colocar(vez, 0, 30);
        Achar<Regras>().EnviarParaBase(vez, 0); // a defesa perdida
        T.AtualizarCliquesDasPecas(); // o que a jogada de outra cor chama ao terminar
        Assert.False(Clicavel(Peca(vez, 0)));
        Jogada(4, 4);
        // Rolling alone moves nothing, so the piece stays in base until it is clicked.
        Assert.Equal(-1, Posicao(vez, 0));
        Clicar(vez, 0);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(7, Posicao(vez, 0));
    }

    /// <summary>
    /// The crisis case for a tower: 0 + 6 = 6, so both of its pieces go to -1 and the tower leaves
    /// torresAtivas.
    /// </summary>
    [Fact]
    public void TorreEmCasaDeCriseAntesDeDozeCasasVoltaParaABaseEAVezPassa()
    {
        var torre = Torre(vez, 0);
        Jogada(6, 5);
        Fazer("clique dado2", "clique " + torre.name);
        Responder(false);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(new[] { -1, -1 }, P.GetListaPosicoes(vez).Take(2));
        Assert.DoesNotContain(torre, T.torresAtivas);
    }

    /// <summary>
    /// A tower on a well-being square gains the same 12 as a piece: 7 + 5 = 12, then 24.
    /// </summary>
    [Fact]
    public void TorreEmCasaDeBemEstarAvancaDoze()
    {
        var torre = Torre(vez, 7);
        Jogada(2, 3);
        Fazer("clique " + torre.name);
        Responder(true);
        Esperar(() => T.GetCorAtual() == outra);
        Assert.Equal(24, torre.posicaoAtualTorre);
    }

    /// <summary>
    /// Each colour is ranked by its best piece or tower position, highest first. Outra's tower at
    /// 20 beats vez's piece at 3, and the remaining two entries are -1.
    /// </summary>
    [Fact]
    public void RankingOrdenaPelaMelhorPecaOuTorre()
    {
        Colocar(vez, 0, 3);
        Torre(outra, 20);
        T.AtualizarExibicaoRanking();
        var nomes = Partida.GetPartida();
        Assert.Equal($"1. {nomes.getJogadorPorCor(outra).getNome()}", Texto("ranking_1"));
        Assert.Equal($"2. {nomes.getJogadorPorCor(vez).getNome()}", Texto("ranking_2"));
        Assert.Equal(new[] { 20, 3, -1, -1 }, RankingGerenciar.CalcularRanking(P).Select(r => r.MelhorPosicao));
    }
}
