/*
 * Fills the end-of-match screen from results saved in PartidaDados: Start writes the ranking into
 * the Inspector text slots, then the match time and end reason. VoltarAoMenu clears the saved
 * match, loads the Menu scene and finalises the live Partida if there is one.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;


public class VitoriaGerenciar : MonoBehaviour
{

    // Array TextMeshProUGUI existente no Inspector
    public TextMeshProUGUI[] textosVitoriaRanking = new TextMeshProUGUI[4];

    // Componentes de texto para tempo e motivo
    public TextMeshProUGUI textoTempoTotal;
    public TextMeshProUGUI textoTempoMotivo;
    void Start()
    {
        ExibirRankingFinal();
        ExibirTextos();
    }

    // Função para ser chamada pelo botão 'Voltar ao Menu'
    public void VoltarAoMenu()
    {
        // Limpa os dados da partida
        PartidaDados.SalvarUltimaPartida(null);
        // Carrega a cena do menu
        SceneManager.LoadScene("Menu");
        // Finalizar runs only when a live match exists.
        Partida p = Partida.GetPartida();
        if (p != null)
        {
            p.Finalizar();
        }
        Debug.Log("Voltando ao menu principal");
    }

    private void ExibirTextos()
    {
        // Uses the saved match, not Partida.GetPartida(); when it is null, the time reads unknown
        // and the reason text keeps its scene value.
        Partida ultimaPartida = PartidaDados.UltimaPartida;

        // Tempo total
        if (ultimaPartida != null && textoTempoTotal != null)
        {
            textoTempoTotal.text = $"Tempo de partida: {ultimaPartida.TempoFormatado()}";
        }
        else if (textoTempoTotal != null)
        {
            textoTempoTotal.text = "Tempo de partida: Desconhecido";
        }

        // Motivo do fim de jogo
        if (ultimaPartida != null && textoTempoMotivo != null)
        {
            textoTempoMotivo.SetText(ultimaPartida.getFimMotivo());
        }
    }


    private void ExibirRankingFinal()
    {
        List<RankingGerenciar.RankingEntry> ranking = PartidaDados.RankingFinal;

        // Only the first slot gets the error; the other slots keep their scene state.
        if (ranking == null || ranking.Count == 0)
        {
            if (textosVitoriaRanking.Length > 0)
            {
                textosVitoriaRanking[0].text = "Erro: Dados do ranking não encontrados.";
            }
            return;
        }

        // Loops over slots, so entries beyond the last slot are not shown and unused slots are
        // hidden.
        for (int i = 0; i < textosVitoriaRanking.Length; i++)
        {
            if (i < ranking.Count)
            {
                RankingGerenciar.RankingEntry entry = ranking[i];

                // MelhorPosicao is zero-based, so 12 displays as Casa 13; negative values stay as
                // they are.
                int posicaoCasa = (entry.MelhorPosicao >= 0) ? entry.MelhorPosicao + 1 : entry.MelhorPosicao;
                string corHex = GetHexFromCorString(entry.CorJogador);
                string nomeExibicao = entry.NomeJogador;

                // A hidden entry still uses up its rank number, so if the second entry is inactive
                // the third still reads 3º.
                if (nomeExibicao.Equals("EQUIPE INATIVA"))
                {
                    textosVitoriaRanking[i].gameObject.SetActive(false);
                    continue; // Pula para o próximo item do ranking
                }

                string textoFinalCasa;
                // Positions of 51 or more print Fim de jogo, so 51 never shows as Casa 52.
                if (entry.MelhorPosicao == -1)
                {
                    textoFinalCasa = $"Base";
                }
                else if (entry.MelhorPosicao >= 51)
                {
                    textoFinalCasa = $"Fim de jogo";
                }
                else
                {
                    textoFinalCasa = $"Casa {posicaoCasa}";
                }


                // Monta o texto final com o posicionamento APÓS o nome
                string textoFinal = $"<color={corHex}>{i + 1}º {nomeExibicao}</color> - {textoFinalCasa}";

                // Only the rank and name sit inside the colour tag; the position after the dash
                // keeps the default colour.
                textosVitoriaRanking[i].SetText(textoFinal);
                // Ativa o texto
                textosVitoriaRanking[i].gameObject.SetActive(true);
            }
            else
            {
                // Desativa o texto se não houver mais jogadores no ranking
                textosVitoriaRanking[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// ToLower makes matching case-insensitive for full names or two-letter codes; null or empty
    /// gives white, and any other string gets the default.
    /// </summary>
    private string GetHexFromCorString(string cor)
    {
        if (string.IsNullOrEmpty(cor)) return "#FFFFFF";

        switch (cor.ToLower())
        {
            case "am":
            case "amarelo": return "#eab51f";
            case "vd":
            case "verde": return "#1c9233";
            case "vm":
            case "vermelho": return "#e62117";
            case "az":
            case "azul": return "#1778e6";
            default: return "#000000ff";
        }
    }
}
