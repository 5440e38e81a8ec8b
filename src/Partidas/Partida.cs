/*
 * Holds one match: its teams, whose turn it is, and an elapsed-time counter, in a single instance
 * that outlives scene loads and that other scripts reach through GetPartida. MenuGerenciar creates
 * it, sets the time limit and adds the teams, and Iniciar marks it as playing. IniciarTimer then
 * ticks RodarTimer once a second until the limit is reached. FinalizarJogo stops the timer, stores
 * the ranking built from pecas and this object in PartidaDados, and loads the Vitoria scene a
 * frame later. Finalizar instead returns to the Menu scene and destroys the match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Partida : MonoBehaviour
{
    private static Partida instance;
    private String id = "1";
    private List<Jogador> jogadores = new List<Jogador>();
    public Turno turno;
    public Pecas pecas;
    /// <summary>
    /// Elapsed seconds, counted up by RodarTimer.
    /// </summary>
    private int timer;
    /// <summary>
    /// Time limit in seconds; 0 means the match has no limit.
    /// </summary>
    private int maxTimer;
    private bool jogando = false;
    private bool modoTeste = false;
    private Coroutine timerCoroutine;
    private Jogador jogandoAgora;
    private string fimMotivo;

    public bool EmJogo() => jogando;

    void Awake()
    {
        // A second Partida destroys its own GameObject so GetPartida keeps returning the first
        // one.
        if (instance != null && instance != this)
        {
            Debug.LogWarning("Outra instância de Partida já existe. Destruindo esta.");
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Only sets the playing flag; the timer does not run until IniciarTimer is called.
    /// </summary>
    public void Iniciar()
    {
        Debug.Log(string.Format("[PARTIDA] Preparada com tempo máximo de {0} segundos", maxTimer));
        jogando = true;
    }

    public void IniciarTimer()
    {
        // The null check keeps repeated calls from starting a second counter.
        if (timerCoroutine == null)
        {
            timerCoroutine = StartCoroutine(TimerRoutine());
            Debug.Log("[PARTIDA] Timer iniciado.");
        }
    }

    public void Finalizar()
    {
        PararTimer();
        jogando = false;

        Debug.Log("[PARTIDA] Cancelando partida");
        SceneManager.LoadScene("Menu");
        // Clearing the static reference lets the menu build a fresh match later.
        instance = null;
        Destroy(gameObject);
    }

    public void FinalizarJogo(string motivo)
    {
        // Pausar o tempo
        PararTimer();
        jogando = false;

        fimMotivo = motivo;

        // Calcular o Ranking FINAL e salvar os dados
        List<RankingGerenciar.RankingEntry> finalRanking = null;

        Debug.Log("Tempo esgotado ou vitória detectada! Calculando e salvando ranking...");
        // Without pecas the saved ranking is empty, but the Vitoria scene still loads.
        if (pecas == null)
        {
            Debug.LogError("[PARTIDA] Falha crítica: Nenhum objeto 'Pecas' encontrado. Salvando ranking vazio.");
            PartidaDados.SalvarUltimaPartida(this);
            PartidaDados.SalvarRankingFinal(new List<RankingGerenciar.RankingEntry>());
            StartCoroutine(CarregarCenaVitoria());
        }
        else
        {
            finalRanking = RankingGerenciar.CalcularRanking(pecas);
            PartidaDados.SalvarRankingFinal(finalRanking);
            PartidaDados.SalvarUltimaPartida(this);

            Debug.Log("[PARTIDA] Ranking calculado e salvo. Carregando cena Vitoria.");

            StartCoroutine(CarregarCenaVitoria());
        }
    }

    public Jogador GetJogandoAgora()
    {
        if (jogandoAgora == null)
        {
            ProximoJogador();
        }
        return jogandoAgora;
    }

    public void ProximoJogador()
    {
        // The first call takes the first team, so the list must not be empty; later calls move on
        // by id, which adicionarJogador sets to the list index, so with four teams id 3 wraps to
        // 0.
        if (jogandoAgora == null)
        {
            jogandoAgora = jogadores.First();
        }
        else
        {
            /*
                Exemplo com 3 jogadores.

                1 jogadorId=0, ((0+1)%3)=1 = jogadorId=1
                2 jogadorId=1, ((1+1)%3)=2 = jogadorId=2
                3 jogadorId=2, ((2+1)%3)=0 = jogadorId=0
             */
            int nextId = (jogandoAgora.GetId() + 1) % jogadores.Count;

            jogandoAgora = jogadores[nextId];
        }

        Debug.Log("[PARTIDA] Agora é a vez de " + jogandoAgora.getNome());
    }

    public string TempoFormatado()
    {
        // Hours and minutes are shown once they exist, so 3725 seconds reads "1 hora e 2 minutos";
        // below a minute the seconds are shown, e.g. 45 gives "45 segundos", and 0 gives
        // "Indefinido".
        int seconds = timer;

        if (seconds <= 0)
        {
            return "Indefinido";
        }

        int hours = seconds / 3600;
        int minutes = (seconds % 3600) / 60;

        // Constrói a string com as partes necessárias e "e" na ligação se preciso
        List<string> parts = new List<string>();
        if (hours > 0)
        {
            parts.Add(hours == 1 ? "1 hora" : hours + " horas");
        }

        if (minutes > 0)
        {
            parts.Add(minutes == 1 ? "1 minuto" : minutes + " minutos");
        }
        if (parts.Count == 0)
        {
            parts.Add(seconds == 1 ? "1 segundo" : seconds + " segundos");
        }
        return string.Join(" e ", parts);
    }

    public string TempoMaximoFormatado()
    {
        // Same split as TempoFormatado without the seconds fallback: 5400 gives "1 hora e 30
        // minutos" and 0 gives "Sem tempo máx.".
        int seconds = maxTimer;

        if (seconds <= 0)
        {
            return "Sem tempo máx.";
        }

        int hours = seconds / 3600;
        int minutes = (seconds % 3600) / 60;

        // Constrói a string com as partes necessárias e "e" na ligação se preciso
        List<string> parts = new List<string>();
        if (hours > 0)
        {
            parts.Add(hours == 1 ? "1 hora" : hours + " horas");
        }

        if (minutes > 0)
        {
            parts.Add(minutes == 1 ? "1 minuto" : minutes + " minutos");
        }
        return string.Join(" e ", parts);
    }

    public int GetTempoMaximo()
    {
        return maxTimer;
    }

    public void SetarTempoMaximo(int tempo)
    {
        this.maxTimer = tempo;
    }

    IEnumerator TimerRoutine()
    {
        // Each pass waits one second and then ticks, ending once jogando is false.
        while (jogando)
        {
            yield return new WaitForSeconds(1f);
            RodarTimer();
        }
    }

    public void PararTimer()
    {
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }
    }

    public String getId()
    {
        return id;
    }

    /// <summary>
    /// Returns the match's own list, so changes made by callers affect turn order and lookups.
    /// </summary>
    public List<Jogador> getJogadores()
    {
        return jogadores;
    }

    // Inserir jogador na lista com quaisquer dados que tenha
    public void adicionarJogador(string nome, string cor)
    {

        // The id is the team's position in the list, which ProximoJogador relies on.
        var jogador = new Jogador(jogadores.Count, nome, cor);

        jogadores.Add(jogador);
        Debug.Log($"[PARTIDA] Jogador {nome} #{jogadores.Count} registrado na equipe " + cor.ToUpper());
    }

    public Jogador getJogadorPorCor(string cor)
    {
        Predicate<Jogador> encontrarJogadorPorCor = delegate (Jogador jogador)
        {
            // Matches the full color ignoring case, or the shortened color against the lowercased
            // argument; Find returns null when no team matches.
            return jogador.getCor().ToLower() == cor.ToLower() || jogador.getCorEncurtado() == cor.ToLower();
        };

        return jogadores.Find(encontrarJogadorPorCor);
    }

    public Jogador getJogadorPorNome(string nome)
    {
        Predicate<Jogador> encontrarJogador = delegate (Jogador jogador)
        {
            return jogador.getNome().ToLower() == nome.ToLower();
        };

        return jogadores.Find(encontrarJogador);
    }

    public void RodarTimer()
    {
        // Without pecas no ranking can be built, so the counter stops advancing and the limit is
        // never reached.
        if (pecas == null)
        {
            Debug.LogError("[PARTIDA] Referência 'Pecas' perdida. Não é possível calcular ranking se o tempo acabar.");
            return;
        }
        // With maxTimer 300, timer reaches 300 on the 300th tick and the 301st tick ends the
        // match; a maxTimer of 0 skips the check entirely.
        if (maxTimer != 0 && timer >= maxTimer)
        {
            Debug.Log($"[PARTIDA] Encerrada por chegar aos {maxTimer} segundos");
            FinalizarJogo("ACABOU O TEMPO DE PARTIDA!");
            return;
        }

        timer++;
    }

    public int GetTimer()
    {
        return timer;
    }

    // Carrega dados na cena Vitoria para quem tiver dependência
    public static Partida GetPartida()
    {
        return instance;
    }

    public string getFimMotivo()
    {
        return fimMotivo;
    }

    private IEnumerator CarregarCenaVitoria()
    {
        yield return null; // Espera 1 frame para garantir que o salvamento aconteça
        SceneManager.LoadScene("Vitoria"); // CARREGA a terceira cena
    }

    public bool ModoTeste()
    {
        return modoTeste;
    }

    public void ModoTeste(bool valor)
    {
        modoTeste = valor;
    }
}
