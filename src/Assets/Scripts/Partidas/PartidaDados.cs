/*
 * Keeps the final ranking and the finished Partida in static properties so the Vitoria scene can
 * read what FinalizarJogo saved.
 */
using System.Collections.Generic;

public static class PartidaDados
{
    public static List<RankingGerenciar.RankingEntry> RankingFinal { get; private set; }
    public static Partida UltimaPartida { get; private set; }

    public static void SalvarRankingFinal(List<RankingGerenciar.RankingEntry> ranking)
    {
        RankingFinal = ranking;
    }

    public static void SalvarUltimaPartida(Partida partida)
    {
        UltimaPartida = partida;
    }
}
