/*
 * Tracks each color's four pieces as parallel lists of GameObjects and integer path indices. Start
 * fills those lists and each color's 52-entry path from scene objects, so no move should run
 * before it. Pieces then move along their path either at once (MoverPeca) or square by square as a
 * coroutine (MoverAnimado). After a move, the squares involved are regrouped by
 * ReposicionarPecasNaCasa, which lays out every piece and active tower found there in a small
 * pattern. Towers are read from turno.torresAtivas, so they are only counted once the Turno
 * reference is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pecas : MonoBehaviour
{
    /// <summary>
    /// Keyed by color code; Start replaces it with four empty lists for "am", "vd", "vm" and "az".
    /// </summary>
    public Dictionary<string, List<(int inicio, int fim)>> torres = new Dictionary<string, List<(int inicio, int fim)>>();
    public Dictionary<GameObject, List<GameObject>> pecasNaTorre = new Dictionary<GameObject, List<GameObject>>();
    public List<GameObject> torresVermelho = new List<GameObject>();
    public List<GameObject> torresAzul = new List<GameObject>();
    public List<GameObject> torresVerde = new List<GameObject>();
    public List<GameObject> torresAmarelo = new List<GameObject>();
    public Dado dado;
    public Turno turno;
    /// <summary>
    /// Piece lists line up by index with the posPecas lists below: pecasVm[i] sits at
    /// caminho_vm[posPecasVm[i]], and -1 means the piece is at its base.
    /// </summary>
    public List<GameObject> pecasVm = new List<GameObject>();
    public List<GameObject> pecasVd = new List<GameObject>();
    public List<GameObject> pecasAz = new List<GameObject>();
    public List<GameObject> pecasAm = new List<GameObject>();

    public List<int> posPecasVd = new List<int>();
    public List<int> posPecasVm = new List<int>();
    public List<int> posPecasAz = new List<int>();
    public List<int> posPecasAm = new List<int>(); 

    /// <summary>
    /// Each path holds 52 entries after Start: indices 0 to 47 are shared board squares, and 48 to
    /// 51 are that color's final squares.
    /// </summary>
    public List<GameObject> caminho_vm = new List<GameObject>();
    public List<GameObject> caminho_vd = new List<GameObject>(); 
    public List<GameObject> caminho_az = new List<GameObject>();
    public List<GameObject> caminho_am = new List<GameObject>();

    /// <summary>
    /// One base slot per piece index; MoverPeca sends piece i back to slot i when its position
    /// drops to -1.
    /// </summary>
    public List<GameObject> basesAm = new List<GameObject>();
    public List<GameObject> basesAz = new List<GameObject>();
    public List<GameObject> basesVm = new List<GameObject>();
    public List<GameObject> basesVd = new List<GameObject>();

    /// <summary>
    /// Must be started as a coroutine; it waits 0.7 seconds between squares. Example: a piece at 10
    /// with passos 3 visits 11, 12 and 13, and its stored position changes at each step.
    /// </summary>
    public IEnumerator MoverAnimado(string cor, int indicePeca, int passos)
    {
        // Looked up here because the regrouping calls below read turno to find towers on each
        // square.
        if (turno == null) turno = FindObjectOfType<Turno>();

        List<GameObject> caminho = GetCaminho(cor);
        List<int> posicoes = GetListaPosicoes(cor);
        List<GameObject> pecasCor = GetListaPecas(cor);

        int inicio = posicoes[indicePeca];
        // The lower bound is 0, so this animation never sends a piece back to its base; a piece at
        // -1 with passos 2 walks 0 then 1.
        int destino = Mathf.Clamp(inicio + passos, 0, caminho.Count - 1);

        if (passos > 0)
        {
            for (int i = inicio + 1; i <= destino; i++)
{
    // A missing square is skipped without updating the position, so the piece's stored index stays
    // on the last square it really reached.
    if (caminho[i] == null)
    {
        Debug.LogWarning("Casa null em caminho[" + i + "]");
        continue;
    }

    pecasCor[indicePeca].transform.position = caminho[i].transform.position;
    // Updated before regrouping so the moving piece is counted on its new square and no longer on
    // the old one.
    posicoes[indicePeca] = i;

    // Reposiciona tudo na casa que ela entrou
    ReposicionarPecasNaCasa(caminho[i], GetObjetosNaCasaComTorres(caminho[i]));

    // Também reposiciona a casa anterior para "liberar espaço visual"
    if (i - 1 >= 0 && caminho[i - 1] != null)
    {
        // Regroups the square just left so the pieces that stay there close up into the right
        // layout for their new count.
        ReposicionarPecasNaCasa(caminho[i - 1], GetObjetosNaCasaComTorres(caminho[i - 1]));
    }

    yield return new WaitForSeconds(0.7f);
}
        }
        else if (passos < 0)
        {
             // Backward move: same steps in reverse, regrouping the square ahead that was just
             // left.
             for (int i = inicio - 1; i >= destino; i--)
 {
    if (caminho[i] == null)
    {
        Debug.LogWarning("Casa null em caminho[" + i + "]");
        continue;
    }

    pecasCor[indicePeca].transform.position = caminho[i].transform.position;
    posicoes[indicePeca] = i;

    ReposicionarPecasNaCasa(caminho[i], GetObjetosNaCasaComTorres(caminho[i]));

    if (i + 1 < caminho.Count && caminho[i + 1] != null)
        ReposicionarPecasNaCasa(caminho[i + 1], GetObjetosNaCasaComTorres(caminho[i + 1]));

    yield return new WaitForSeconds(0.7f);
}
        }

        // Reposiciona as peças da casa final após os movimentos animados
        if (posicoes[indicePeca] >= 0 && posicoes[indicePeca] < caminho.Count && caminho[posicoes[indicePeca]] != null)
        {
            // Final pass on the landing square; it also runs when passos is 0, as long as the
            // piece is on the path.
            ReposicionarPecasNaCasa(caminho[posicoes[indicePeca]], GetObjetosNaCasaComTorres(caminho[posicoes[indicePeca]]));
        }
    }
    

    // MÉTODO PRINCIPAL DE MOVIMENTO
    public void MoverPeca(string cor, int peca, int passos)
    {
        List<GameObject> caminho = GetCaminho(cor);
        List<int> posicoes = GetListaPosicoes(cor);
        List<GameObject> pecasCor = GetListaPecas(cor);

        int posAtual = posicoes[peca];
        // Unlike MoverAnimado, the lower bound here is -1, so a large negative passos sends the
        // piece back to its base.
        int destino = Mathf.Clamp(posAtual + passos, -1, caminho.Count - 1);

        // Atualiza posição numérica
        posicoes[peca] = destino;

        // Move fisicamente
        if (destino >= 0)
        {
           // A null square only logs; the position stored above has already changed.
           if (caminho.Count > destino &&caminho[destino] == null)
            {
                Debug.LogWarning("Casa destino null!");
            }
            else if (caminho.Count > destino)
        pecasCor[peca].transform.position = caminho[destino].transform.position;
        } 
        
        else
        {
            // Volta para o ponto fixo (Central ou de Base)
             if (cor == "vm" && basesVm.Count > peca)
                {
                    // The base slot is chosen by the short color code and the piece index.
                    pecasCor[peca].transform.position = basesVm[peca].transform.position;
                }
                else if (cor == "vd" && basesVd.Count > peca)
                {
                    pecasCor[peca].transform.position = basesVd[peca].transform.position;
                }
                else if (cor == "az" && basesAz.Count > peca)
                {
                    pecasCor[peca].transform.position = basesAz[peca].transform.position;
                }
                else if (cor == "am" && basesAm.Count > peca)
                {
                    pecasCor[peca].transform.position = basesAm[peca].transform.position;
                }
                // The scale is reset even if no base slot matched, since a piece at its base is
                // always drawn alone.
                pecasCor[peca].transform.localScale = Vector3.one; // sozinha na base, tamanho normal
        }

        // REPOSICIONAMENTO DINÂMICO: organiza quem está na casa de origem e destino
        if (posAtual >= 0 && posAtual < caminho.Count && caminho[posAtual] != null)
        {
            // Runs after the position is stored, so the moving piece is left out of its old
            // square's layout.
            ReposicionarPecasNaCasa(caminho[posAtual], GetObjetosNaCasaComTorres(caminho[posAtual]));
        }

        if (destino >= 0 && destino < caminho.Count && caminho[destino] != null)
        {
            ReposicionarPecasNaCasa(caminho[destino], GetObjetosNaCasaComTorres(caminho[destino]));
        }
    }

    // MÉTODOS DE REPOSICIONAMENTO AUXILIARES
    public void ReposicionarPecasNaCasa(GameObject casa, List<GameObject> objetos)
{
    if (casa == null)
    {
        Debug.LogWarning("Reposicionar chamado com casa == null");
        return;
    }

    if (objetos == null || objetos.Count == 0)
        return;

    float offset = 30f;
    int total = objetos.Count;
    Vector3 baseCasa = casa.transform.position;

    for (int i = 0; i < total; i++)
    {
        if (objetos[i] == null) continue;
         Vector3 novaPos = baseCasa;

        switch (total)
    {
        case 2:
            novaPos.x += (i == 0 ? -offset : offset);
            break;
        case 3:
            // With three objects, two sit side by side and the third goes above the centre.
            if (i < 2)
                novaPos.x += (i == 0 ? -offset : offset);
            else
                novaPos.y += offset;
            break;
        case 4:
            novaPos.x += (i % 2 == 0 ? -offset : offset);
            novaPos.y += (i < 2 ? -offset : offset);
            break;
        case 5:
            // The first four take the corners and the fifth stays at the centre.
            if (i < 4)
            {
                novaPos.x += (i % 2 == 0 ? -offset : offset);
                novaPos.y += (i < 2 ? -offset : offset);
            }
            // caso 5º objeto, não ajusta (foca na frente)
            break;
        case 1:
            break;
        default:
            // Centres the row: i minus half of (total - 1), times 18.
            novaPos.x += (i - (total - 1) / 2f) * (offset * 0.6f);
            break;
    }

        objetos[i].transform.position = novaPos;

        // Escala menor se a casa tem mais de 1 objeto
        if (total > 1)
        {
            // Shrunk to 0.7 so several objects fit on one square.
            objetos[i].transform.localScale = Vector3.one * 0.7f;
        }
        else
        {
            objetos[i].transform.localScale = Vector3.one; // tamanho normal se estiver sozinha
        }

    // Orders siblings as in the list, so later objects are drawn after earlier ones.
    objetos[i].transform.SetSiblingIndex(i);
}
}

// Conversão de posição de cada torre para visualização na posição correta do jogo
    private int ConverterParaPosicaoGlobal(int posLocal, string cor)
    {
        // Maps a path index to a 52-square ring by color. Example: "am" with posLocal 45 gives (39
        // + 45) % 52 = 32; 52 or more gives -1.
        if (posLocal < 0 || posLocal >= 52 ) return -1; // erro ou fora do caminho principal
        int offset = 0;
        switch (cor)
        {
            case "az": offset = 0; break;
            case "vm": offset = 13; break;
            case "vd": offset = 26; break;
            case "am": offset = 39; break;
        }
        return (offset + posLocal) % 52;
    }

// Método auxiliar para incluir torres
public List<GameObject> GetObjetosNaCasaComTorres(GameObject casa)
{
    List<GameObject> objetos = new List<GameObject>();

    // Pegando peças normais
    objetos.AddRange(GetObjetosNaCasa(casa));

    // Verifica torres ativas
    if (turno != null && turno.torresAtivas != null)
    {
        foreach (var torre in turno.torresAtivas)
        {
            if (torre == null || torre.cor == null) continue;

            // Confere se a torre está viva e visível na cena
            if (!torre.gameObject.activeInHierarchy)
                continue;

            // Pega o caminho da cor da torre
            var caminhoTorre = GetCaminho(torre.cor);
            // Skips towers whose index is past the end of their own color's path.
            if (caminhoTorre == null || caminhoTorre.Count <= torre.posicaoAtualTorre) continue;

            // Verifica se a torre está nesta casa
            if (caminhoTorre[torre.posicaoAtualTorre] == casa && !objetos.Contains(torre.gameObject))
            {
                objetos.Add(torre.gameObject);
            }
        }
    }

    return objetos;
}

    /// <summary>
    /// Also sets every piece position to -1 and fills each color's path: 48 shared squares from
    /// that color's starting square, then its four final squares.
    /// </summary>
    private void Start() //Inicializa as ‘definições‘ da classe 
    {
           torres = new Dictionary<string, List<(int, int)>>
           {
            { "am", new List<(int, int)>() },
            { "vd", new List<(int, int)>() },
            { "vm", new List<(int, int)>() },
            { "az", new List<(int, int)>() }
          };

        // Towers start hidden; GetObjetosNaCasaComTorres ignores them until they are active.
        foreach (var t in torresVermelho) t.SetActive(false);
        foreach (var t in torresAzul) t.SetActive(false);
        foreach (var t in torresAmarelo) t.SetActive(false);
        foreach (var t in torresVerde) t.SetActive(false);

        for (int i = 1; i <= 4; i++)
        {
            // Items are appended, so list index 0 holds the object named with suffix 1.
            basesAm.Add(GameObject.Find("baseAm_" + i));
            basesAz.Add(GameObject.Find("baseAz_" + i));
            basesVm.Add(GameObject.Find("baseVm_" + i));
            basesVd.Add(GameObject.Find("baseVd_" + i));

            posPecasVd.Add(-1);
            posPecasVm.Add(-1);
            posPecasAz.Add(-1);
            posPecasAm.Add(-1);

            pecasVd.Add(GameObject.Find("PecaVd_" + i));
            pecasAm.Add(GameObject.Find("PecaAm_" + i));
            pecasVm.Add(GameObject.Find("PecaVm_" + i));
            pecasAz.Add(GameObject.Find("PecaAz_" + i));
        }

        // --- Caminho Verde (Começa com 48 casas principais + 4 de fim) ---
        for (int i = 1; i <= 48; i++)
        {
            GameObject casa = GameObject.Find("casa_" + i);
            caminho_vd.Add(casa);
        }
        for (int i = 1; i <= 4; i++)
        {
            GameObject fim = GameObject.Find("fim_vd" + i);
            caminho_vd.Add(fim);
        }

       
        for (int step = 0; step < 48; step++)
        {
            //(12 + passo)%48 junta os caminhos de vd e vm, ficando B4-C1-C2-C3-D4...
            int numeroCasa = ((12 + step) % 48) + 1;
            GameObject casa = GameObject.Find("casa_" + numeroCasa);
            caminho_vm.Add(casa);
        }
        for (int i = 1; i <= 4; i++) 
        {
            GameObject fim = GameObject.Find("fim_vm" + i); 
            caminho_vm.Add(fim);
        }

        // caminho azul
        for (int step = 0; step < 48; step++) 
        {
            // Same wrap from a later start: step 0 is casa_25 and step 24 is casa_1.
            int numeroCasa = ((24 + step) % 48) + 1;
            GameObject casa = GameObject.Find("casa_" + numeroCasa); 
            caminho_az.Add(casa);
        }
        for (int i = 1; i <= 4; i++) 
        {
            GameObject fim = GameObject.Find("fim_az" + i); 
            caminho_az.Add(fim);
        }

    
        // Caminho amarelo
        for (int step = 0; step < 48; step++) // salva 48 casas em sequência
        {
            // Step 0 is casa_37 and step 12 wraps around to casa_1.
            int numeroCasa = ((36 + step) % 48) + 1;
            GameObject casa = GameObject.Find("casa_" + numeroCasa);
            caminho_am.Add(casa);
        }
        for (int i = 1; i <= 4; i++) 
        {
            GameObject fim = GameObject.Find("fim_am" + i); 
            caminho_am.Add(fim);
        }

    }

   // --- MÉTODOS AUXILIARES ---

   public List<GameObject> GetObjetosNaCasa(GameObject casa)
{
    List<GameObject> objetos = new List<GameObject>();
    foreach (string cor in GetTodasAsCores()) // Cores das peças: am, az, vm, vd
    {
        List<int> posicoes = GetListaPosicoes(cor);
        List<GameObject> pecas = GetListaPecas(cor);
        List<GameObject> caminho = GetCaminho(cor);

        if (caminho == null || caminho.Count == 0) continue;

        for (int i = 0; i < posicoes.Count; i++)
        {
            // Adiciona apenas peças normais (torres vêm de turno.torresAtivas)
            if (posicoes.Count > i && posicoes[i] >= 0 && posicoes[i] < caminho.Count && caminho[posicoes[i]] == casa && pecas[i] != null && pecas[i].activeInHierarchy)
            {
                objetos.Add(pecas[i]);
            }
        }
    }
    return objetos;
    }

// Método para pegar a referência da torre na lista de torres do Pecas
public List<GameObject> GetListaTorres(string cor)
{
    // Case-insensitive, accepting the short code or the full Portuguese name; an unknown color
    // gets a new empty list.
    cor = cor.ToLower();
    if (cor == "am" || cor == "amarelo") return torresAmarelo;
    if (cor == "az" || cor == "azul") return torresAzul;
    if (cor == "vm" || cor == "vermelho") return torresVermelho;
    if (cor == "vd" || cor == "verde") return torresVerde;

    return new List<GameObject>();
}

    // pega objetos da casa
    public List<GameObject> GetPecasNaCasa(GameObject casa)
{
    List<GameObject> pecasNaCasa = new List<GameObject>();

    foreach (string cor in GetTodasAsCores())
    {
        List<int> posicoes = GetListaPosicoes(cor);
        List<GameObject> pecas = GetListaPecas(cor);
        List<GameObject> caminho = GetCaminho(cor);

        if (caminho == null || caminho.Count == 0) continue;
        if (posicoes.Count != pecas.Count || posicoes.Count == 0) continue;

        for (int i = 0; i < posicoes.Count; i++)
        {
            int posicao = posicoes[i];
            if (posicao >= 0 && posicao < caminho.Count && caminho[posicao] == casa)
            {
                pecasNaCasa.Add(pecas[i]); // Adiciona a peça dessa casa
            }
        }
    }

    return pecasNaCasa;
}



    // ------ métodos para auxiliar a achar a peça que está no caminho-----

    public List<string> GetTodasAsCores()
    {
        // A new list on each call, so callers may change it freely.
        return new List<string> { "am", "vd", "vm", "az" };
    }

    public List<GameObject> GetListaPecas(string cor)
            {
                cor = cor.ToLower();
                if (cor == "am" || cor == "amarelo") return pecasAm;
                if (cor == "az" || cor == "azul") return pecasAz;
                if (cor == "vm" || cor == "vermelho") return pecasVm;
                if (cor == "vd" || cor == "verde") return pecasVd;

                // Items added to this fallback list are not stored anywhere.
                return new List<GameObject>(); // retorno vazio seguro
            }


   public List<int> GetListaPosicoes(string cor)
{
    cor = cor.ToLower();
    if (cor == "am" || cor == "amarelo") return posPecasAm;
    if (cor == "az" || cor == "azul") return posPecasAz;
    if (cor == "vm" || cor == "vermelho") return posPecasVm;
    if (cor == "vd" || cor == "verde") return posPecasVd;

    return new List<int>(); // retorno vazio seguro
}

    public List<GameObject> GetCaminho(string cor)
{
    cor = cor.ToLower();
    if (cor == "am" || cor == "amarelo") return caminho_am;
    if (cor == "az" || cor == "azul") return caminho_az;
    if (cor == "vm" || cor == "vermelho") return caminho_vm;
    if (cor == "vd" || cor == "verde") return caminho_vd;

    return new List<GameObject>(); // retorno vazio seguro
}

    /// <summary>
    /// Hides the piece but leaves its stored position unchanged; GetObjetosNaCasa then stops
    /// counting it.
    /// </summary>
    public void DesativarPeca(string cor, int indice)
{
    List<GameObject> pecas = GetListaPecas(cor);
    if (pecas.Count > indice)
        pecas[indice].SetActive(false);
}

    public Torres EstaEmTorre(string cor, int indicePeca, List<Torres> torresAtivas)
{
    // The color must match exactly, case included; the first tower holding the index wins.
    foreach (Torres torre in torresAtivas)
    {
        if (torre.cor == cor && torre.indices.Contains(indicePeca))
            return torre;
    }
    return null; // não está em uma torre
}

// Retorna as posições das torres **que estão ativas no jogo** da cor fornecida
public List<int> GetPosicoesTorresAtivas(string cor)
{
    var posicoes = new List<int>();

    if (turno != null && turno.torresAtivas != null)
    {
        foreach (var torre in turno.torresAtivas)
        {
            if (torre.cor.ToLower() == cor.ToLower())
            {
                posicoes.Add(torre.posicaoAtualTorre); 
            }
        }
    }

    return posicoes;
}
}
