using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Regras : MonoBehaviour
{
    public Pecas pecas;
    public Dado dado;
    public Turno turno; // Referência para atualizar o ranking quando a regra "Volta à B" acontece
    public List<string> voltando = new List<string>(); // Cores com uma peça ainda voltando para a base

    /// <summary>
    /// Returns the offset for the square at casaAtual on this colour's path: +12, -12, or -99 when
    /// moving back would go below index 0, meaning a return to base. The square is identified by
    /// the GameObject name.
    /// </summary>
    public int VerificarCasaEspecial(string cor, int casaAtual, int indicePeca = -1)
    {
        // Negative positions (-1 in base, -2 finished) have no square on the path.
        if (casaAtual < 0) return 0;

        string nomeCasa = pecas.GetCaminho(cor)[casaAtual].gameObject.name;
        int ajuste = 0;

        if (nomeCasa == "casa_1" || nomeCasa == "casa_13" || nomeCasa == "casa_25" || nomeCasa == "casa_37")
        {
            ajuste = 12; // Pula 12 casas pra frente
        }
        else if (nomeCasa == "casa_7" || nomeCasa == "casa_19" || nomeCasa == "casa_31" || nomeCasa == "casa_43")
        {
            // Example: casaAtual 5 on "casa_7" gives 5 - 12 < 0, so the result is -99.
            if (casaAtual - 12 < 0)
            {
                ajuste = -99; // Marca que a peça ficou menor que zero (volta para a base)
            }
            else
            {
                ajuste = -12; // Volta 12 casas atrás
            }
        }

        // Atualiza o ranking caso a peça sofra mudanca de posição por regras especiais
        if (ajuste != 0 && turno != null)
        {
            turno.AtualizarExibicaoRanking();
        }

        return ajuste;
    }

    /// <summary>
    /// Only the first four pieces are checked. An unknown colour code or a missing list counts as
    /// all in base.
    /// </summary>
    public bool TodasnaBase(string cor)
    {
        List<int> posicoes = null;
        if (cor == "am") posicoes = pecas.posPecasAm;
        else if (cor == "az") posicoes = pecas.posPecasAz;
        else if (cor == "vm") posicoes = pecas.posPecasVm;
        else if (cor == "vd") posicoes = pecas.posPecasVd;

        if (posicoes == null) return true;

        // Se alguma peça do jogador estiver com posição diferente de -1, ela está fora da base!
        for (int i = 0; i < 4; i++)
        {
            if (posicoes.Count > i && posicoes[i] != -1)
            {
                return false;
            }
        }
        return true; // Todas as peças do jogador estão na base
    }

    public bool SaidaDado1()
    {
        int d1 = dado.GetDado1();
        // A piece can leave the base only on a 1 or a 6.
        return (d1 == 1 || d1 == 6);
    }

    public bool SaidaDado2()
    {
        int d2 = dado.GetDado2();
        return (d2 == 1 || d2 == 6);
    }

    public void EnviarParaBase(string cor, int indicePeca)
    {
        StartCoroutine(EnviarParaBaseAnimado(cor, indicePeca));
    }

    // O movimento é uma COROUTINE, desacoplada da verificação de colisão de movimentos
    public IEnumerator EnviarParaBaseAnimado(string cor, int indicePeca)
    {
        // As variáveis de GetPecas ou GetCaminho devem ser feitas dentro dela
        List<GameObject> caminho = pecas.GetCaminho(cor);
        List<int> posicoes = pecas.GetListaPosicoes(cor);
        GameObject peca = pecas.GetListaPecas(cor)[indicePeca];

        int posicaoAtual = posicoes[indicePeca];

        // Holds one entry per returning piece. Remove drops a single occurrence, so two pieces of
        // the same colour returning at once stay counted separately.
        voltando.Add(cor);
        // Volta caminhando para trás, casa por casa
        for (int i = posicaoAtual - 1; i >= 0; i--)
        {
            peca.transform.position = caminho[i].transform.position;
            posicoes[indicePeca] = i;

            yield return new WaitForSeconds(0.7f); // Animação do passo para trás
        }

        // Pega o objeto da própria base da cor
        GameObject baseCor = null;
        if (cor == "am") baseCor = pecas.basesAm[indicePeca];
        else if (cor == "az") baseCor = pecas.basesAz[indicePeca];
        else if (cor == "vm") baseCor = pecas.basesVm[indicePeca];
        else if (cor == "vd") baseCor = pecas.basesVd[indicePeca];

        if (baseCor != null)
        {
            peca.transform.position = baseCor.transform.position;
        }
        peca.transform.localScale = Vector3.one; // sozinha na base, tamanho normal

        // Marca que a peça está de fora do tabuleiro principal (base)
        posicoes[indicePeca] = -1;
        voltando.Remove(cor);

        // Atualiza o ranking visual quando a peça "Volta à B"
        if (turno != null)
        {
            turno.AtualizarExibicaoRanking();
        }
    }
}
