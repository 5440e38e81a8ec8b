/*
 * Builds, moves and takes apart a tower made from two pieces of one colour. CriarTorre hides the
 * pieces, writes -2 for them in the colour's position list from Pecas and places this object on a
 * square of the colour's path. MoverTorre walks the tower one square at a time, giving both pieces
 * the tower's square and asking Pecas to re-lay the squares it leaves and enters. DesmontarTorre
 * shows the pieces again, sets them to -1 and sends them to base through Regras.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Torres : MonoBehaviour
{
    public Pecas pecas;
    public Regras regras;
    public Turno turno;
    public string cor;
    /// <summary>
    /// Indices of the two pieces inside the colour's lists in Pecas, used to update their positions
    /// and later restore them.
    /// </summary>
    public List<int> indices;             
    public List<GameObject> pecasNaTorre;  
    public int posicaoAtualTorre;
    /// <summary>
    /// Set when the tower is created and cleared when it is dismantled.
    /// </summary>
    public bool RecemCriada;
    public Button btn; // botão da torre que guia o jogador a este script

    /// <summary>
    /// Falls back to the Button on the same object when none was assigned in the inspector.
    /// </summary>
    void Start()
    {
        if (btn == null)
        {
            btn = GetComponent<Button>();
        }
    }

    // Cria a torre combinando 2 peças
    public bool CriarTorre(string cor, int idx1, int idx2, int posCasaIndice)
{
    // Returns false without changing anything when Pecas, its lists or the indices are missing or
    // invalid, or when either piece already has a negative position.
    if (pecas == null)
    {
        Debug.LogError("[TORRE] Pecas é null. Não é possível criar torre.");
        return false;
    }

    // Recupera coleções e verifica nulls.
    List<GameObject> listaPecas = pecas.GetListaPecas(cor);
    List<int> listaPosicoes = pecas.GetListaPosicoes(cor);
    List<GameObject> caminho = pecas.GetCaminho(cor);

    if (listaPecas == null || listaPosicoes == null || caminho == null)
    {
        Debug.LogError("[TORRE] Estruturas de 'pecas' retornaram null. Verifique Pecas.cs e a cor: " + cor);
        return false;
    }

    // Verifica índices válidos
    if (idx1 < 0 || idx1 >= listaPecas.Count || idx2 < 0 || idx2 >= listaPecas.Count)
    {
        Debug.LogError($"[TORRE] Índices inválidos para criar torre: {idx1}, {idx2} (Count: {listaPecas.Count})");
        return false;
    }

    // Verifica se as peças não estão na base ou já em torre
    if (listaPosicoes[idx1] < 0 || listaPosicoes[idx2] < 0)
    {
        Debug.LogWarning($"[TORRE] Uma das peças está em posição inválida (base ou já em torre). idx1 pos={listaPosicoes[idx1]}, idx2 pos={listaPosicoes[idx2]}");
        return false;
    }

    // Seguro: garante que posCasaIndice seja dentro do caminho
    posCasaIndice = Mathf.Clamp(posCasaIndice, 0, caminho.Count - 1);

    this.cor = cor;
    this.indices = new List<int> { idx1, idx2 };
    this.pecasNaTorre = new List<GameObject>();

    // Adiciona referências das peças à torre (filtrando null para segurança)
    for (int i = 0; i < indices.Count; i++)
    {
        int idx = indices[i];
        if (idx >= 0 && idx < listaPecas.Count && listaPecas[idx] != null)
        {
            pecasNaTorre.Add(listaPecas[idx]);
        }
        else
        {
            Debug.LogWarning($"[TORRE] Peça ausente ao criar torre: cor={cor}, idx={idx}");
        }
    }

    // Desativa peças e marca como pertencentes a torre
    for (int i = 0; i < indices.Count; i++)
    {
        // Any negative position makes CriarTorre refuse the piece, so -2 also keeps it out of a
        // second tower.
        int idx = indices[i];
        if (idx >= 0 && idx < listaPecas.Count)
        {
            GameObject p = listaPecas[idx];
            if (p != null) p.SetActive(false);

            // seguro ao atualizar listaPosicoes
            if (listaPosicoes != null && idx >= 0 && idx < listaPosicoes.Count)
                listaPosicoes[idx] = -2;
        }
    }

    // Verifica lista vazia (evita IndexOutOfRange)
    if (caminho.Count == 0)
    {
        Debug.LogError("[TORRE] Caminho vazio para cor: " + cor);
        return false;
    }

    transform.position = caminho[posCasaIndice].transform.position;
    posicaoAtualTorre = posCasaIndice;
    gameObject.SetActive(true);

    RecemCriada = true;

    if (btn == null)
    {
        btn = GetComponent<Button>();
    }

    Debug.Log($"[TORRE] Torre criada: cor={cor}, pos={posicaoAtualTorre}, indices=({idx1},{idx2})");
    return true;
}

public IEnumerator MoverTorre(int passos)
{
    // Moves one square per iteration with a 0.7 s pause after each, so passos = 3 from square 10
    // visits 11, 12 and 13 over about 2.1 s; a negative passos walks backwards.
    if (indices == null || indices.Count == 0) yield break;
    if (pecas == null) yield break;

    List<GameObject> caminho = pecas.GetCaminho(cor);
    List<int> posicoes = pecas.GetListaPosicoes(cor);

    if (caminho == null || posicoes == null || caminho.Count == 0) yield break;
    if (passos == 0) yield break;

    // direção: 1 = frente, -1 = trás
    int step = passos > 0 ? 1 : -1;

    // move segmento a segmento
    for (int count = 0; count < Mathf.Abs(passos); count++)
    {
        int posicaoAnterior = posicaoAtualTorre;

        // Tentativa de mover 1 casa
        posicaoAtualTorre += step;

        // validação de final
        if (posicaoAtualTorre >= caminho.Count)
        {
            // Stepping past the last square ends the move as a win: on a 57-square path, a tower
            // on 55 moved 3 reaches 56 and then 57, which calls VerificarVitoria while the tower
            // stays drawn on 56.
            Debug.Log($"[TORRE] Torre da cor {cor} chegou ao final e venceu!");
            if (turno != null) turno.VerificarVitoria(cor);
            yield break;
        }
        else if (posicaoAtualTorre < 0)
        {
            Debug.LogWarning($"[TORRE] Índice negativo detectado para a torre de {cor}. Parando o movimento.");
            yield break;
        }

        // mover visualmente
        transform.position = caminho[posicaoAtualTorre].transform.position;

        // atualizar posições no Pecas
        foreach (var idx in indices)
        {
            // This makes the position list report both pieces on the tower's square.
            if (idx >= 0 && idx < posicoes.Count)
                posicoes[idx] = posicaoAtualTorre;
        }

        // reposicionar peças tanto na casa anterior quanto na nova casa
        if (posicaoAnterior >= 0 && posicaoAnterior < caminho.Count)
        {
            // Re-laying failures are logged and skipped so one bad square does not abort the walk.
            try
            {
                var objetosAnterior = pecas.GetObjetosNaCasaComTorres(caminho[posicaoAnterior]);
                pecas.ReposicionarPecasNaCasa(caminho[posicaoAnterior], objetosAnterior);
            }
            catch (System.Exception e) { Debug.LogWarning("[TORRE] Falha ao reposicionar objetos na casa anterior: " + e.Message); }
        }
        try
        {
            var objetosAtual = pecas.GetObjetosNaCasaComTorres(caminho[posicaoAtualTorre]);
            pecas.ReposicionarPecasNaCasa(caminho[posicaoAtualTorre], objetosAtual);
        }
        catch (System.Exception e) { Debug.LogWarning("[TORRE] Falha ao reposicionar objetos na casa de destino: " + e.Message); }

        // pequeno delay para o efeito visual
        yield return new WaitForSeconds(0.7f);
    }
}

   public void DesmontarTorre()
{
    // Does nothing unless both lists exist, which CriarTorre sets up.
    if (indices == null || pecasNaTorre == null) return;

    // Deactivating the object also stops any coroutine running on this component, including a
    // MoverTorre started on it.
    gameObject.SetActive(false);

        List<GameObject> listaPecas = pecas?.GetListaPecas(cor);
        List<int> listaPosicoes = pecas?.GetListaPosicoes(cor);

        for (int i = 0; i < indices.Count; i++)
        {
            int idx = indices[i];
            if (listaPecas != null && idx >= 0 && idx < listaPecas.Count)
            {
                GameObject p = listaPecas[idx];
                if (p != null) p.SetActive(true);
            }

            if (listaPosicoes != null && idx >= 0 && idx < listaPosicoes.Count)
                listaPosicoes[idx] = -1;

            // chamada segura para regras (tudo com verificação)
            if (regras != null)
            {
                // A failure in EnviarParaBase is logged and the loop moves on to the next piece.
                try
                {
                    regras.EnviarParaBase(cor, idx);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("[TORRE] Falha ao chamar EnviarParaBase: " + e.Message);
                }
            }
        }

    indices.Clear();
    pecasNaTorre.Clear();
    RecemCriada = false;
}
    /// <summary>
    /// Forwards a win check to Turno when one is assigned.
    /// </summary>
    public void RegistrarVitoria(string cor)
    {
        if (turno != null)
            turno.VerificarVitoria(cor);
    }

    /// <summary>
    /// Maps a square 0..51 on a colour's own track to a shared 52-square ring by a per-colour
    /// offset in steps of 13; for example 'vm' 45 becomes (45 + 13) % 52 = 6. Out-of-range input
    /// gives -1, and an unknown colour uses offset 0.
    /// </summary>
    private int ConverterParaPosicaoGlobal(int posLocal, string cor)
    {
        if (posLocal < 0 || posLocal >= 52) return -1;
        int offset = 0;
        switch (cor) { case "az": offset = 0; break; case "vm": offset = 13; break; case "vd": offset = 26; break; case "am": offset = 39; break; }
        return (posLocal + offset) % 52;
    }
}
