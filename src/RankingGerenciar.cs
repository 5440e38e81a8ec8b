/*
 * Builds a leaderboard with one entry per player in the current match, ranked by the furthest
 * square reached by any of that player's pieces or active towers. Players come from Partida and
 * positions from Pecas; when either source is missing, the error is logged and an empty list is
 * returned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class RankingGerenciar
{
    // Classe auxiliar para armazenar os dados do ranking
    public class RankingEntry
    {
        public string NomeJogador { get; set; }
        public string CorJogador { get; set; }
        /// <summary>
        /// Highest position found, or -1 when the player has no position list or no positions at
        /// all.
        /// </summary>
        public int MelhorPosicao { get; set; }
    }

    public static List<RankingEntry> CalcularRanking(Pecas pecas)
    {
        List<RankingEntry> rankingList = new List<RankingEntry>();

        if (pecas == null)
        {
            Debug.LogError("RankingGerenciar: A referência 'pecas' é nula. Conecte o objeto Pecas no script Partida no Inspector.");
            return rankingList;
        }

        // Buscamos a instância de Partida
        Partida p = Partida.GetPartida();
        if (p == null)
        {
            Debug.LogError("RankingGerenciar: A instância de Partida (Singleton) é nula. Não é possível calcular o ranking.");
            return rankingList;
        }

        // Usamos o método getJogadores() conforme a interface pública
        List<Jogador> jogadoresAtivos = p.getJogadores();

        if (jogadoresAtivos == null)
        {
            Debug.LogError("RankingGerenciar: A lista de jogadores é nula.");
            return rankingList;
        }

        foreach (var jogador in jogadoresAtivos)
        {
            string cor = jogador.getCor();

            List<int> posicoes = pecas.GetListaPosicoes(cor);
            int melhor = -1;
            if (posicoes != null)
            {
                // Exclui marcador de torre finalizada (-2)
                var validas = posicoes.Where(x => x != -2).ToList();

                // Inclui as posições das torres ativas para ter o ranking refletido também na torre
                List<int> posicoesTorres = new List<int>();
                // A failed tower lookup is logged and treated as no towers, so one player's error
                // does not stop the ranking.
                try
                {
                    posicoesTorres = pecas.GetPosicoesTorresAtivas(jogador.getCorEncurtado());
                }
                catch (System.Exception ex)
                {
                    Debug.LogWarning($"Não foi possível obter posições da torre para {cor}: {ex.Message}");
                }

                var combinado = validas.Concat(posicoesTorres).ToList();
                // Example: positions [-1, 5, -2, 10] and towers [12] combine to [-1, 5, 10, 12],
                // giving 12; pieces in base (-1) count but never beat a piece on the board.
                melhor = combinado.DefaultIfEmpty(-1).Max();
            }

            rankingList.Add(new RankingEntry
            {
                NomeJogador = jogador.getNome(),
                CorJogador = cor,
                MelhorPosicao = melhor
            });
        }

        // Best first; OrderByDescending keeps players with equal positions in their original
        // order.
        return rankingList.OrderByDescending(r => r.MelhorPosicao).ToList();
    }
}
