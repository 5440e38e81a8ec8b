/*
 * Runs the turn cycle of a four-colour board game. It picks whose turn it is and waits for a dice
 * roll. It then asks the roller a question, and only a correct answer lets them spend the two dice
 * on pieces or towers. Moves go through Mover or MoverTorre, which keep resolving landing on an
 * enemy tower, tower creation, attacks and special squares until the unit stops moving. Most of
 * these conflicts show a question through perguntaResponder and then wait on the static
 * ResultadoPergunta flags set by Acertou, Errou or ResolverPergunta. Per-turn state is reset in
 * EsperarExplicacaoEIniciar, and ProximoTurno advances the turn, skipping teams named "EQUIPE
 * INATIVA"; positions are per-colour index lists where -1 means the base.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Turno : MonoBehaviour
{
    /// <summary>
    /// Dice state shared with every move: N1Usar/N2Usar mark a die as selected, N1Usado/N2Usado
    /// mark it as already spent this turn, and GetDado1/GetDado2 give the rolled values.
    /// </summary>
    public Dado dado;
    /// <summary>
    /// Source of each colour's position list, path squares and piece objects; positions are indices
    /// into GetCaminho(cor), with -1 meaning the piece sits in the base.
    /// </summary>
    public Pecas pecas;
    public Regras regras;
    public Torres torres;
    public TextMeshProUGUI textoTurno;
    public TextMeshProUGUI JogandoAgora;
    public GameObject sombra;
    /// <summary>
    /// Replaced in Awake by the Partida returned from Partida.GetPartida() when one exists, so the
    /// value set in the Inspector only matters if there is none.
    /// </summary>
    public Partida partida;
    /// <summary>
    /// When null, question steps fall back to fixed answers (correct after a roll, extra &gt; 0 on
    /// special squares), and attack questions exit without asking, so nothing waits on a response
    /// that cannot arrive.
    /// </summary>
    public PerguntaResponder perguntaResponder;
    // Ordem fixa dos turnos, com as abreviações de cor usadas no resto do código.
    private List<string> ordemTurnos = new List<string> { "am", "vd", "vm", "az" }; // Amarelo, Verde, Vermelho, Azul
    /// <summary>
    /// Index into ordemTurnos of the colour whose turn it is; advanced modulo the list size by
    /// ProximoTurno and overwritten by the random draw on the first turn.
    /// </summary>
    private int indiceTurnoAtual = 0;

    /// <summary>
    /// One flag per piece index 0–3 of the current colour, rebuilt by HabilitarSelecaoDePecas and
    /// checked by JogadorClicouNaPeca before any die is spent.
    /// </summary>
    private List<bool> pecasSelecionaveis = new List<bool> { false, false, false, false };
    /// <summary>
    /// True only while the game waits for input (a roll or a piece/tower click); cleared on
    /// accepting a roll and during movement, and re-set by PecaCaiEmTorre so MoverEFinalizarTurno
    /// knows to stop.
    /// </summary>
    public bool esperandoPlayer = false;
    /// <summary>
    /// Index of the piece that left the base this turn, or -1; that piece may not be moved again in
    /// the same turn.
    /// </summary>
    private int indicePecaQueSaiuDaBase = -1;
    /// <summary>
    /// Allows only one piece to leave the base per turn; cleared at turn start and whenever a move
    /// is undone by landing on an enemy tower.
    /// </summary>
    private bool alguemSaiuDaBase = false;
    /// <summary>
    /// Pool of tower objects; an inactive one of the matching colour is activated by
    /// VerificarTorreCoroutine when two pieces of a colour share a square.
    /// </summary>
    public List<Torres> torresDisponiveis;
    /// <summary>
    /// Towers currently on the board; attacks, collision checks and tower buttons all read this
    /// list, and removed towers are taken out of it.
    /// </summary>
    public List<Torres> torresAtivas = new List<Torres>();

    /// <summary>
    /// Lock used by PerguntarParaAtaque so only one attack question is shown at a time;
    /// PerguntarDefesaDeTorre also sets and clears it.
    /// </summary>
    bool perguntaEmAndamento = false;
    /// <summary>
    /// Ranking text slots, filled in order by AtualizarExibicaoRanking; slots beyond the ranking's
    /// length keep their previous text.
    /// </summary>
    public TextMeshProUGUI[] txtRankingPosicoes = new TextMeshProUGUI[4];

    public bool perguntaDefesaDisparadaNesteTurno = false;
    /// <summary>
    /// Static hand-off between the question UI and the waiting coroutines: askers reset both flags,
    /// then wait until respondeu turns true and read ultimaRespostaCorreta.
    /// </summary>
    public static class ResultadoPergunta
    {
        public static bool respondeu = false;
        public static bool ultimaRespostaCorreta = false;
    }

    /// <summary>
    /// When true at the moment dice finish rolling, the roll is overridden with 6 and 1; it is
    /// forced back to false at every turn start.
    /// </summary>
    public bool modoTeste = false;

    /// <summary>
    /// Targets already attacked during this turn, keyed "cor:indice" (towers use index -1, e.g.
    /// "vm:-1"), so a chain of movements does not attack the same target twice.
    /// </summary>
    private HashSet<string> ataquesDisparadosNestaJogada = new HashSet<string>();
    /// <summary>
    /// Set when a move is undone by landing on an enemy tower; the next tower-landing check then
    /// clears alguemSaiuDaBase before testing again.
    /// </summary>
    private bool pecaCaiuEmTorre = false;

    /// <summary>
    /// Guards RodarEContinuar against a second roll in the same turn; cleared at turn start and by
    /// PecaCaiEmTorre to allow the reroll.
    /// </summary>
    private bool dadoRoladoNesteTurno = false;

    // Conjunto de torres que já estão com uma pergunta ativa, para evitar duplo input (duas perguntas simultâneas)
    private HashSet<Torres> torresComPerguntaAtiva = new HashSet<Torres>();

    public GameObject hudVerde;
    public GameObject hudAmarelo;
    public GameObject hudAzul;
    public GameObject hudVermelho;

    public GameObject tabuleiro;
    public GameObject hudTurno;
    public TextMeshProUGUI turnoNome;
    public TextMeshProUGUI turnoAcao;

    public TextMeshProUGUI jogandoVerde;
    public TextMeshProUGUI jogandoAmarelo;
    public TextMeshProUGUI jogandoAzul;
    public TextMeshProUGUI jogandoVermelho;
    /// <summary>
    /// Static, so it survives a reload of this component; the first-turn draw rejects this index so
    /// a new match does not start with the same colour as the last draw.
    /// </summary>
    public static int ultimoJogadorSorteado = -1;

    /// <summary>
    /// Triggers the random choice of the starting colour and the longer opening banner, both only
    /// in the first IniciarTurno.
    /// </summary>
    bool primeiraJogada = true;
    /// <summary>
    /// SetCanvasGroupAlpha compares against this exact value to decide whether a HUD stays
    /// clickable, so giving both alphas the same value leaves every HUD interactive.
    /// </summary>
    [Range(0f, 1f)] public float alphaDestacado = 1f;
    [Range(0f, 1f)] public float alphaEscurecido = 0.5f;
    /// <summary>
    /// Abbreviated colours ("am", "vd", ...) of teams marked "EQUIPE INATIVA", filled in Start and
    /// used by HighlightHUD to leave their hidden HUD untouched.
    /// </summary>
    HashSet<string> coresInativas = new HashSet<string>();

    // Oculta o HUD e as peças das equipes inativas
    void Start()
    {
        // A team counts as inactive when the Partida player for that colour is named "EQUIPE
        // INATIVA"; its HUD and all four pieces are deactivated before the first turn begins.
        foreach (var cor in ordemTurnos)
        {
            string corConvertida = ConverterCor(cor);
            Jogador jogador = partida.getJogadorPorCor(corConvertida);
            if (jogador != null && jogador.getNome() == "EQUIPE INATIVA")
            {
                coresInativas.Add(cor);
                OcultarHUD(cor);
                if (cor == "am") pecas.pecasAm.ForEach(gameObject => gameObject.SetActive(false));
                else if (cor == "az") pecas.pecasAz.ForEach(gameObject => gameObject.SetActive(false));
                else if (cor == "vd") pecas.pecasVd.ForEach(gameObject => gameObject.SetActive(false));
                else if (cor == "vm") pecas.pecasVm.ForEach(gameObject => gameObject.SetActive(false));
            }
        }
        // Runs after the loop so the first turn's highlight and draw already see the hidden teams.
        IniciarTurno();
    }

    // ---------------------------
    // Funções Auxiliares Locais
    // ---------------------------

    private void OcultarHUD(string cor)
    {
        // Each HUD panel and its "playing now" label is hidden only for the matching abbreviation;
        // an unknown value hides nothing.
        if (cor == "am") hudAmarelo.SetActive(false);
        if (cor == "vm") hudVermelho.SetActive(false);
        if (cor == "vd") hudVerde.SetActive(false);
        if (cor == "az") hudAzul.SetActive(false);
        if (cor == "am") jogandoAmarelo.gameObject.SetActive(false);
        if (cor == "vm") jogandoVermelho.gameObject.SetActive(false);
        if (cor == "vd") jogandoVerde.gameObject.SetActive(false);
        if (cor == "az") jogandoAzul.gameObject.SetActive(false);
    }

    // Acende apenas o HUD do jogador da vez
    public void HighlightHUD(string corAtualAbreviada, string acao = "JOGANDO AGORA")
    {
        // Inactive colours return early, so the current highlight stays as it was instead of
        // lighting a hidden panel.
        if (coresInativas.Contains(corAtualAbreviada))
        {
            return;
        }

        // Null becomes an empty key, and any key other than "am", "vm" or "vd" (including that
        // empty one) falls to the last branch and shows the blue label.
        string hudKey = (corAtualAbreviada ?? "").ToLower();

        // Desliga todos os "nome" exibidos
        jogandoAmarelo.gameObject.SetActive(false);
        jogandoVerde.gameObject.SetActive(false);
        jogandoVermelho.gameObject.SetActive(false);
        jogandoAzul.gameObject.SetActive(false);

        // Liga apenas o nome da cor atual

        TextMeshProUGUI nomeExibido = null;
        if (hudKey == "am") {
            nomeExibido = jogandoAmarelo;
            jogandoAmarelo.gameObject.SetActive(true);
        } else if (hudKey == "vm") {
            nomeExibido = jogandoVermelho;
            jogandoVermelho.gameObject.SetActive(true);
        } else if (hudKey == "vd") {
            nomeExibido = jogandoVerde;
            jogandoVerde.gameObject.SetActive(true);
        } else {
            nomeExibido = jogandoAzul;
            jogandoAzul.gameObject.SetActive(true);
        }
        
        // The label gets the action text, e.g. "RODE OS DADOS!" at turn start or the default
        // "JOGANDO AGORA" after a correct answer.
        nomeExibido.text = acao;

        // Escurece todos os HUDs, exceto o atual
        SetCanvasGroupAlpha(hudAmarelo, hudKey == "am" ? alphaDestacado : alphaEscurecido);
        SetCanvasGroupAlpha(hudVermelho, hudKey == "vm" ? alphaDestacado : alphaEscurecido);
        SetCanvasGroupAlpha(hudVerde, hudKey == "vd" ? alphaDestacado : alphaEscurecido);
        SetCanvasGroupAlpha(hudAzul, hudKey == "az" ? alphaDestacado : alphaEscurecido);
    }

    /// <summary>
    /// Adds a CanvasGroup when the HUD lacks one, so the alpha always applies; interaction and
    /// raycasts are enabled only for the highlighted alpha.
    /// </summary>
    private void SetCanvasGroupAlpha(GameObject go, float alpha)
    {
        if (go == null) return;
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        if (cg == null) cg = go.AddComponent<CanvasGroup>();
        cg.alpha = Mathf.Clamp01(alpha);
        cg.interactable = (alpha == alphaDestacado);
        cg.blocksRaycasts = (alpha == alphaDestacado);
    }

    // ---------------------------

    void Awake()
    {
        // Awake runs before Start, so the Partida link, the injected Pecas reference and the timer
        // are in place before Start reads partida.
        Partida partidaExistente = Partida.GetPartida();

        if (partidaExistente != null)
        {
            // Only fills Partida.pecas when it is still empty, so an existing reference on the
            // Partida is never replaced.
            if (pecas != null && partidaExistente.pecas == null)
            {
                partidaExistente.pecas = pecas;
                Debug.Log("[TURNO] Referência 'Pecas' injetada na Partida com sucesso.");
            }
            else if (pecas == null)
            {
                Debug.LogError("[TURNO] O campo 'Pecas' no Inspector do Turno está vazio. LIGUE NO INSPECTOR!");
            }

            if (partidaExistente.turno == null)
            {
                partidaExistente.turno = this;
            }

            this.partida = partidaExistente;

            // Starts the match if it is not already running; the timer is then started in either
            // case.
            if (!partidaExistente.EmJogo())
            {
                partidaExistente.Iniciar();
            }

            partidaExistente.IniciarTimer();
        }
    }

    static Jogador jogadorAtualStatic;
    /// <summary>
    /// Static accessor for the player of the current turn; it is reassigned on every turn start and
    /// in ProximoTurno, and attack and special-square banners are addressed to it.
    /// </summary>
    public static Jogador getJogadorAtual()
    {
        return jogadorAtualStatic;
    }

    bool retirouUmaPeca = false; // Controla se o jogador já retirou uma peça da base

    /// <summary>
    /// Entry point for every turn, including calls delayed by Invoke from ProximoTurno; the actual
    /// work runs as a coroutine so it can wait for an open explanation.
    /// </summary>
    public void IniciarTurno()
    {
        StartCoroutine(EsperarExplicacaoEIniciar());
    }

    private IEnumerator EsperarExplicacaoEIniciar()
    {
        // Holds the turn start while the previous question or its explanation is still on screen,
        // so the reset below does not happen under an open dialog.
        while (perguntaResponder != null && (perguntaResponder.EstaVendoExplicacao() || perguntaResponder.EstaRespondendo()))
        {
            yield return null;
        }

        // Everything from here to the dice reset is per-turn bookkeeping: undone-move flag, base
        // exit tracking, attacks already fired, the roll guard, and both dice selected and
        // unspent.
        pecaCaiuEmTorre = false;
        retirouUmaPeca = false;

        modoTeste = false;
        AtualizarExibicaoRanking();

        DesativarTodasAsPecas();
        DesativarTodasAsTorres();
        ResetarAtaquesDoTurno();

        dadoRoladoNesteTurno = false;
        indicePecaQueSaiuDaBase = -1;
        alguemSaiuDaBase = false;
        perguntaDefesaDisparadaNesteTurno = false;

        // Both dice start unspent and selected, so a click after the roll uses their sum unless
        // the player deselects one.
        dado.SetN1Usado(false);
        dado.SetN2Usado(false);
        dado.SetN1Usar(true);
        dado.SetN2Usar(true);

        // Usa a sequência fixa para definir o turno (sem aleatoriedade)
        string corAtual = ordemTurnos[indiceTurnoAtual];
        // Converts the abbreviation to the full colour name that Partida.getJogadorPorCor uses,
        // e.g. "vd" to "verde".
        string nomeCor = corAtual switch { "am" => "amarelo", "vm" => "vermelho", "vd" => "verde", "az" => "azul", _ => corAtual };
        jogadorAtualStatic = partida.getJogadorPorCor(nomeCor);
        string jogadorNome = jogadorAtualStatic.getNome();

        // First turn only: the starting colour is drawn at random instead of using
        // indiceTurnoAtual.
        if (primeiraJogada){
            int indiceSorteado = UnityEngine.Random.Range(0, ordemTurnos.Count);
            string corAbrevSorteada = ordemTurnos[indiceSorteado];
            string corSorteada = ConverterCor(corAbrevSorteada);
            jogadorAtualStatic = partida.getJogadorPorCor(corSorteada);
    
            Debug.Log($"🎲 Primeiro sorteio -> índice: {indiceSorteado}, corAbrev: {corAbrevSorteada}, cor: {corSorteada}, jogador: {jogadorAtualStatic.getNome()}");

            // Redraws until the index differs from the last stored draw and the player is active;
            // with only one active team whose index equals that stored value, no draw can satisfy
            // both conditions.
            while (indiceSorteado == ultimoJogadorSorteado || jogadorAtualStatic.getNome() == "EQUIPE INATIVA"){
                if (indiceSorteado == ultimoJogadorSorteado)
                        Debug.Log($"🔁 Repetido! Último sorteado = {ultimoJogadorSorteado}");

                if (jogadorAtualStatic.getNome() == "EQUIPE INATIVA")
                    Debug.Log($"🚫 Inativo! Jogador '{jogadorAtualStatic.getNome()}' é equipe inativa.");

                indiceSorteado = UnityEngine.Random.Range(0, ordemTurnos.Count);
                corAbrevSorteada = ordemTurnos[indiceSorteado];
                corSorteada = ConverterCor(corAbrevSorteada);
                jogadorAtualStatic = partida.getJogadorPorCor(corSorteada);
                
                Debug.Log($"🔄 Novo sorteio -> índice: {indiceSorteado}, corAbrev: {corAbrevSorteada}, cor: {corSorteada}, jogador: {jogadorAtualStatic.getNome()}");
            }

            // Atualiza o índice do turno atual com o sorteio e define a cor correta
            ultimoJogadorSorteado = indiceSorteado;
            // Moves the fixed sequence to the drawn colour, so later ProximoTurno calls continue
            // from it; e.g. drawing index 2 ("vm") makes the next turn "az".
            indiceTurnoAtual = indiceSorteado;
            corAtual = ordemTurnos[indiceTurnoAtual];
            nomeCor = ConverterCor(corAtual);
            jogadorNome = jogadorAtualStatic.getNome();

            Debug.Log($"✅ Jogador final escolhido -> índice: {indiceTurnoAtual}, corAbrev: {corAtual}, cor: {nomeCor}, jogador: {jogadorAtualStatic.getNome()}");
        }

        HighlightHUD(corAtual, "RODE OS DADOS!");
        
        Debug.Log($"Vez do jogador {jogadorNome}");
        // Opens the window in which EsperandoPlayerClique accepts a roll; the banners below do not
        // block that click.
        esperandoPlayer = true;

        // The opening banner ("COMEÇARÁ O JOGO!") is shown for 3 seconds and awaited before the
        // usual "RODE OS DADOS!" banner of 4 seconds.
        if (primeiraJogada)
        {
            Coroutine primeiroAviso = StartCoroutine(mostrarTurno(jogadorAtualStatic, "COMEÇARÁ O JOGO!", 3f));
            primeiraJogada = false;

            // Mostra o nome da primeira cor durante certo tempo antes de rolar os dados
            yield return primeiroAviso;
        }

        yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "RODE OS DADOS!"));
    }

    /// <summary>
    /// Default hand-off with a 2-second pause before the next turn starts.
    /// </summary>
    public void ProximoTurno()
    {
        ProximoTurno(2f);
    }

    /// <summary>
    /// The index and jogadorAtualStatic are updated immediately, while the turn reset itself only
    /// runs after the delay through Invoke.
    /// </summary>
    public void ProximoTurno(float segundos)
    {
        // Avança apenas para o próximo na sequência fixa
        indiceTurnoAtual = (indiceTurnoAtual + 1) % ordemTurnos.Count;
        // Example: from index 3 ("az") the modulo wraps to 0 ("am"); inactive colours are then
        // skipped by the loop below.
        string corAtual = ordemTurnos[indiceTurnoAtual];
        string corConvertida = ConverterCor(corAtual);
        var partidaObj = Partida.GetPartida();
        var jogadorObj = partidaObj.getJogadorPorCor(corConvertida);

        // Se for equipe inativa, passa novamente
        while (jogadorObj.getNome().Equals("EQUIPE INATIVA"))
        {
            // Keeps stepping until an active team is found; if every colour were named "EQUIPE
            // INATIVA" this loop would not end.
            Debug.Log("Equipe inativa, pulando turno...");
            indiceTurnoAtual = (indiceTurnoAtual + 1) % ordemTurnos.Count;
            corAtual = ordemTurnos[indiceTurnoAtual];
            corConvertida = ConverterCor(corAtual);
            jogadorObj = partidaObj.getJogadorPorCor(corConvertida);
        }

        // Define o jogador da vez estático para a vez correta
        Turno.jogadorAtualStatic = jogadorObj;

        // Invoke calls IniciarTurno by its method name, so renaming that method requires changing
        // this string.
        Invoke("IniciarTurno", segundos);
    }

    private string GetCorPorIndex(int index)
    {
        switch (index)
        {
            case 0: return "amarelo";
            case 1: return "verde";
            case 2: return "vermelho";
            case 3: return "azul";
            default: return null;
        }
    }
    /// <summary>
    /// Maps the abbreviations used in positions and turn order to full colour names; any other
    /// string, including a full name, is returned unchanged.
    /// </summary>
    private string ConverterCor(string abreviada)
    {
        switch (abreviada)
        {
            case "am": return "amarelo";
            case "vm": return "vermelho";
            case "vd": return "verde";
            case "az": return "azul";
            default: return abreviada;
        }
    }

    // Método que será chamado quando o player clicar em rolar o dado
    public void EsperandoPlayerClique()
    {
        // Captured before the checks so the roll coroutine keeps the colour that was active at the
        // click.
        string corAtual = ordemTurnos[indiceTurnoAtual];

        // Any spent die means the roll has already been used this turn, so the button only logs
        // and the player must click a piece or tower.
        if (dado.GetN1Usado() || dado.GetN2Usado())
        {
            Debug.Log("Dado já rolado. Clique em uma peça ou torre.");
            return;
        }
        // Cleared before starting the roll so a second click during the animation is ignored.
        if (!esperandoPlayer)
            return;

        esperandoPlayer = false;
        StartCoroutine(RodarEContinuar(corAtual));
    }

    private IEnumerator RodarEContinuar(string corAtual)
    {
        // Second guard against rolling twice; reset only at turn start or by a reroll after
        // landing on an enemy tower.
        if (dadoRoladoNesteTurno)
            yield break;

        dadoRoladoNesteTurno = true;

        // Waits for the dice animation to finish before reading or overriding the values.
        yield return StartCoroutine(dado.RodarDado());

        // An end-of-frame wait plus 0.2 s lets the final dice faces appear before the forced
        // values or the question replace them.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.2f);
        // Test mode forces D1=6 and D2=1 regardless of the roll; todasnaBase is computed only for
        // the log line.
        if (modoTeste)
        {
            bool todasnaBase = regras.TodasnaBase(corAtual);
            int d1 = 6;
            int d2 = 1;
            
            dado.ForceValores(d1, d2);
            Debug.Log($"🎲 [Forçado pelo Turno] D1={d1}, D2={d2} (todasNaBase={todasnaBase})");
        }

        // Every roll leads into a question; the roller only gets to move after answering
        // correctly.
        yield return StartCoroutine(AguardarRespostaERetomar(corAtual));
    }
    
    // Mostra o aviso
    public IEnumerator mostrarTurno(Jogador jogador, string acao)
    {
        // Shorthand that shows the banner for 4 seconds.
        return mostrarTurno(jogador, acao, 4f);
    }

    // Mostra o aviso
    public IEnumerator mostrarTurno(Jogador jogador, string acao, float segundos)
    {
        // Accepts both abbreviated and full colour names; the name is wrapped in a TextMeshPro
        // rich-text colour tag such as <color=#1c9233>.
        string corHex = GetHexFromCorString(jogador.getCor());
        string nomeExibido = $"<color={corHex}>{jogador.getNome()}</color>";

        // The banner, name and action label are shown together and hidden together after the wait.
        hudTurno.SetActive(true);
        turnoNome.SetText(nomeExibido);
        turnoNome.gameObject.SetActive(true);
        turnoAcao.SetText(acao);
        turnoAcao.gameObject.SetActive(true);

        // Callers that yield on this coroutine are blocked for the full duration; callers that
        // only start it continue immediately while the banner stays up.
        yield return new WaitForSeconds(segundos);

        // Desativa
        turnoNome.gameObject.SetActive(false);
        hudTurno.SetActive(false);
        turnoAcao.gameObject.SetActive(false);

        // After each banner both dice images are reset to white.
        dado.imgDado1.color = Color.white;
        dado.imgDado2.color = Color.white;
    }
    
    /// <summary>
    /// Variant for plain messages: shows a shaded overlay with the first text for 2 seconds and
    /// then writes the second text into JogandoAgora.
    /// </summary>
    public IEnumerator mostrarTurno(string mensagem, string mensagem2)
    {
        sombra.gameObject.SetActive(true);
        textoTurno.text = mensagem;
        textoTurno.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        JogandoAgora.text = mensagem2;
        sombra.gameObject.SetActive(false);
        textoTurno.gameObject.SetActive(false);

        dado.imgDado1.color = Color.white;
        dado.imgDado2.color = Color.white;
    }

    // Quando o Player clica em uma peça, valida os dados selecionados e move a peça
    public void JogadorClicouNaPeca(int indicePeca)
    {
        // All piece and tower buttons are locked first; every rejection path below unlocks them
        // again through AtualizarCliquesDasPecas and AtualizarCliquesDasTorres.
        DesativarTodasAsPecas();
        DesativarTodasAsTorres();

        // Positions are read before any check; indicePeca is expected to be 0–3 to match
        // pecasSelecionaveis.
        string corAtual = GetCorAtual();
        List<int> posicoes = pecas.GetListaPosicoes(corAtual);
        int posicaoAtual = posicoes[indicePeca];

        // Pieces not marked selectable by HabilitarSelecaoDePecas are rejected without spending a
        // die.
        if (!pecasSelecionaveis[indicePeca])
        {
            Debug.Log("Essa peça não pode ser movida.");
            AtualizarCliquesDasPecas();
            AtualizarCliquesDasTorres();
            return;
        }

        // With every piece in the base and no die spent yet, leaving requires both dice to be
        // selected, so their sum is used.
        bool todasnaBase = regras.TodasnaBase(corAtual);
        bool nenhumDadoUsado = !dado.GetN1Usado() && !dado.GetN2Usado();

        if (todasnaBase && nenhumDadoUsado)
        {
            if (!dado.GetN1Usar() || !dado.GetN2Usar())
            {
                Debug.Log("⚠\uFE0F Para sair da base com todas as peças, selecione ambos os dados.");
                AtualizarCliquesDasPecas();
                AtualizarCliquesDasTorres();
                return;
            }
        }


        // Same list instance as posicoes; read again for the base checks below.
        List<int> posicoesFinal = pecas.GetListaPosicoes(corAtual);
        int valorDado = -1;
        bool usouDado1 = false;
        bool usouDado2 = false;

        bool pecaNaBase = posicoesFinal[indicePeca] == -1;

        // Both dice selected and unspent: the sum is used when the piece is on the board or all
        // pieces are in the base, e.g. 6+3 moves 9; a base piece with others already out is
        // rejected.
        if (dado.GetN1Usar() && dado.GetN2Usar() && !dado.GetN1Usado() && !dado.GetN2Usado())
        {
            // Verifica se escolheu usar os dois dados juntos para sair da base
            if (posicoesFinal[indicePeca] == -1 && !todasnaBase)
            {
                Debug.Log("❌ Não pode usar os dois dados para sair da base (regra padrão).");
                AtualizarCliquesDasPecas();
                AtualizarCliquesDasTorres();
                return;
            }

            if (!pecaNaBase || todasnaBase) // Peça fora da base (uso somatório)
            {
                valorDado = dado.GetDado1() + dado.GetDado2();
                usouDado1 = true;
                usouDado2 = true;
                Debug.Log("Usou os dois dados juntos.");
            }
            else // Para sair da base, verifica regras de queda do dado 1 ou 6.
            {
                // A die showing 1 or 6 is what lets a piece leave the base; die 1 is tried before
                // die 2.
                bool aptoPara1o6_1 = dado.GetDado1() == 1 || dado.GetDado1() == 6;
                bool aptoPara1o6_2 = dado.GetDado2() == 1 || dado.GetDado2() == 6;

                if (aptoPara1o6_1)
                {
                    valorDado = dado.GetDado1();
                    usouDado1 = true;
                    Debug.Log("Saiu da base usando o DADO 1.");
                }
                else if (aptoPara1o6_2)
                {
                    valorDado = dado.GetDado2();
                    usouDado2 = true;
                    Debug.Log("Saiu da base usando o DADO 2.");
                }
                else
                {
                    Debug.Log("Nenhum dado permite saída da base.");
                    AtualizarCliquesDasPecas();
                    AtualizarCliquesDasTorres();
                    return;
                }
            }
        }
        else if (dado.GetN1Usar() && !dado.GetN1Usado())
        {
            // Only die 1 is selected: a base piece needs a 1 or 6, e.g. a 4 is rejected, while a
            // piece on the board moves by any value.
            int d1 = dado.GetDado1();
            if (pecaNaBase && d1 != 1 && d1 != 6)
            {
                Debug.Log("A peça está na base e o dado 1 não é 1 nem 6.");
                AtualizarCliquesDasPecas();
                AtualizarCliquesDasTorres();
                return;
            }

            valorDado = d1;
            usouDado1 = true;
        }
        else if (dado.GetN2Usar() && !dado.GetN2Usado())
        {
            // Same rule for die 2 when die 1 is unselected or already spent.
            int d2 = dado.GetDado2();
            if (pecaNaBase && d2 != 1 && d2 != 6)
            {
                Debug.Log("A peça está na base e o dado 2 não é 1 nem 6.");
                AtualizarCliquesDasPecas();
                AtualizarCliquesDasTorres();
                return;
            }

            valorDado = d2;
            usouDado2 = true;
        }
        else
        {
            Debug.Log("Nenhum dado foi selecionado ou já foi usado.");
            AtualizarCliquesDasPecas();
            AtualizarCliquesDasTorres();
            return;
        }

        // Validação final da saída da base: apenas uma peça pode sair por turno
        if (posicaoAtual == -1)
        {
            // A piece leaving the base is recorded; a second base exit in the same turn is
            // refused, and the piece that just left cannot take the second die.
            if (alguemSaiuDaBase){
                Debug.Log("Já saiu com uma peça nesse turno.");
                AtualizarCliquesDasPecas();
                AtualizarCliquesDasTorres();
                return;
            }
            indicePecaQueSaiuDaBase = indicePeca;
            alguemSaiuDaBase = true;
        }
        else if (indicePeca == indicePecaQueSaiuDaBase)
        {
            // A piece that left the base this turn cannot be moved again, so the remaining die
            // must go to another unit.
            Debug.Log("Essa peça já saiu da base nesse turno.");
            AtualizarCliquesDasPecas();
            AtualizarCliquesDasTorres();
            return;
        }

        // Marca os dados como usados logo após a validação para bloquear novos cliques durante a corrotina
        if (usouDado1)
        {
            // Dice are marked spent before the coroutine starts, so clicks during the animation
            // find no die available.
            dado.SetN1Usado(true);
            dado.SetN1Usar(false);
        }
        if (usouDado2)
        {
            dado.SetN2Usado(true);
            dado.SetN2Usar(false);
        }


        // Só agora ativa a corrotina, depois das validações passarem
        StartCoroutine(MoverEFinalizarTurno(corAtual, indicePeca, valorDado));
        return;
    }

    /// <summary>
    /// Runs a piece move to completion, then either passes the turn, or re-enables selection when a
    /// die is left.
    /// </summary>
    private IEnumerator MoverEFinalizarTurno(string cor, int indicePeca, int valor)
    {
        // Blocks roll and click input while the move and its follow-up questions run.
        esperandoPlayer = false;
        
        // Mover yields through every landing effect, question and banner before control returns
        // here.
        yield return StartCoroutine(Mover(cor, indicePeca, valor));

        // Se uma pergunta durante o movimento já definiu esperandoPlayer = true, interrompe a finalização do turno aqui
        if (esperandoPlayer)
            yield break;

        // Both dice spent ends the turn, using the 2-second delay of ProximoTurno().
        if (dado.GetN1Usado() && dado.GetN2Usado())
        {
            ProximoTurno();
        }
        else
        {
            // One die left: selection is rebuilt for the same colour and the turn passes
            // automatically if no piece or own tower button can act.
            HabilitarSelecaoDePecas(cor);
            AtualizarCliquesDasTorres();

            
            // The tower check reads each tower's Button.interactable, which
            // AtualizarCliquesDasTorres has just set from the colour of the turn.
            if (!pecasSelecionaveis.Any(p => p) &&
                !torresAtivas.Any(t => t.cor == cor && (t.GetComponent<UnityEngine.UI.Button>()?.interactable ?? false)))
            {
                Debug.Log("🎲 Nenhum movimento válido restante. Passando a vez.");
                StartCoroutine(MostrarMensagemAviso("Nenhum movimento válido restante. Passando a vez."));
                ProximoTurno();
                yield break;
            }


            // Only after this can EsperandoPlayerClique or the click handlers be used again for
            // the remaining die.
            esperandoPlayer = true;
            AtualizarCliquesDasPecas();
            AtualizarCliquesDasTorres();
        }
    }

    // Quando o player clica em uma torre, ela é movida com os dados selecionados
    public void JogadorClicouNaTorre(Torres torre)
{
    // Tower moves skip the base rules and the one-exit limit that apply to pieces; any selected
    // unspent die, or the sum of both, is accepted.
    DesativarTodasAsPecas();
    DesativarTodasAsTorres();

    // A null tower is rejected with buttons restored and no die spent.
    if (torre == null)
    {
        Debug.Log("Torre inválida.");
        AtualizarCliquesDasPecas();
        AtualizarCliquesDasTorres();
        return;
    }

    int valorDado = -1;
    bool usouDado1 = false;
    bool usouDado2 = false;

    // Example: dice 5 and 2 both selected move the tower 7; with only die 2 still selected, it
    // moves 2.
    if (dado.GetN1Usar() && dado.GetN2Usar() && !dado.GetN1Usado() && !dado.GetN2Usado())
    {
        valorDado = dado.GetDado1() + dado.GetDado2();
        usouDado1 = true;
        usouDado2 = true;
        Debug.Log($"Movendo torre com os dois dados: {valorDado}");
    }
    else if (dado.GetN1Usar() && !dado.GetN1Usado())
    {
        valorDado = dado.GetDado1();
        usouDado1 = true;
        Debug.Log($"Movendo torre com dado 1: {valorDado}");
    }
    else if (dado.GetN2Usar() && !dado.GetN2Usado())
    {
        valorDado = dado.GetDado2();
        usouDado2 = true;
        Debug.Log($"Movendo torre com dado 2: {valorDado}");
    }
    else
    {
        Debug.Log("Nenhum dado disponível para mover a torre.");
        AtualizarCliquesDasPecas();
        AtualizarCliquesDasTorres();
        return;
    }

    // Spent dice are flagged before the coroutine so repeated clicks cannot reuse them.
    if (usouDado1)
    {
        dado.SetN1Usado(true);
        dado.SetN1Usar(false);
    }

    if (usouDado2)
    {
        dado.SetN2Usado(true);
        dado.SetN2Usar(false);
    }

    // Movement and turn hand-off continue asynchronously in MoverTorreEFinalizarTurno.
    StartCoroutine(MoverTorreEFinalizarTurno(torre, valorDado));
}

    /// <summary>
    /// Tower counterpart of MoverEFinalizarTurno; unlike it, it does not check esperandoPlayer
    /// after the move.
    /// </summary>
    private IEnumerator MoverTorreEFinalizarTurno(Torres torre, int passos)
    {
        // Blocks input while the tower moves and resolves attacks and special squares.
        esperandoPlayer = false;
        yield return StartCoroutine(MoverTorre(torre, passos));

        // Apenas passa o turno se os dois dados foram consumidos - caso contrário, mantém a mesma cor e o player pode usar o dado restante.
        if (dado.GetN1Usado() && dado.GetN2Usado())
        {
            ProximoTurno();
        }
        else
        {
            // Já habilita novamente os cliques das peças (ainda pode usar o outro dado)
            HabilitarSelecaoDePecas(torre.cor);
            AtualizarCliquesDasTorres();

            // Se não houver mais nenhuma ação possível, passa a vez.
            if (!pecasSelecionaveis.Any(p => p) &&
                !torresAtivas.Any(t => t.cor == torre.cor && (t.GetComponent<UnityEngine.UI.Button>()?.interactable ?? false)))
            {
                Debug.Log("🎲 Nenhum movimento válido restante. Passando a vez.");
                StartCoroutine(MostrarMensagemAviso("Nenhum movimento válido restante. Passando a vez."));
                ProximoTurno();
                yield break;
            }

            esperandoPlayer = true;
            AtualizarCliquesDasPecas();
            AtualizarCliquesDasTorres();
        }
    }

    /// <summary>
    /// Moves a piece and resolves everything caused by where it lands, repeating while attacks,
    /// towers or special squares keep changing its position; it ends with a ranking refresh and a
    /// victory check.
    /// </summary>
    public IEnumerator Mover(string cor, int indicePeca, int valor)
    {
        // Aguarda enquanto vê a explicação da questão ou responde
        while (perguntaResponder != null && (perguntaResponder.EstaVendoExplicacao() || perguntaResponder.EstaRespondendo()))
        {
            yield return null;
        }

        // The board is shown for the move and hidden at the end; the early exit through
        // PecaCaiEmTorre returns before the hide.
        tabuleiro.SetActive(true);
        esperandoPlayer = false;
        perguntaDefesaDisparadaNesteTurno = false;

        // Kept so that landing on an enemy tower can restore the square the piece came from.
        int posicaoAnterior = pecas.GetListaPosicoes(cor)[indicePeca];
        yield return StartCoroutine(pecas.MoverAnimado(cor, indicePeca, valor));

        // Loop: enquanto a peça for movida por algo que acontece DEPOIS
        // (torre, ataque, casa especial), re-verifica todas as consequências.
        bool veioDeCasaEspecial = false;
        // Repeats while a pass changed the position; e.g. a special square moving the piece back
        // 12 makes the next pass check attacks and towers at the new square.
        bool houveMovimento;
        do
        {
            houveMovimento = false;

            // Re-read on every pass because attacks and special squares write to the same list.
            int posAtual = pecas.GetListaPosicoes(cor)[indicePeca];
            // A negative value means the piece went back to base and the loop ends; a value at or
            // past the path length triggers the victory check.
            if (posAtual < 0 || posAtual >= pecas.GetCaminho(cor).Count)
            {
                if (posAtual < pecas.GetCaminho(cor).Count) break;
                // Past the end of the path: VerificarVitoria clamps the position to the last
                // square and declares the win.
                VerificarVitoria(cor);
                break;
            }

            // 1. Verifica queda em torre — encerra completamente
            if (PecaCaiEmTorre(cor, indicePeca, posicaoAnterior)) yield break;

            // 2. Verifica se a posição atual tem torre (dispara ataque de torre)
            yield return StartCoroutine(VerificarTorreCoroutine(cor, indicePeca, posAtual));

            // 3. Verifica ataque — pode mover a peça da própria posição
            Torres torreFormada = pecas.EstaEmTorre(cor, indicePeca, torresAtivas);
            // When the piece belongs to a tower, the tower's position is compared instead, because
            // the attack moves the tower.
            int posAntesAcoes = torreFormada != null ? torreFormada.posicaoAtualTorre : pecas.GetListaPosicoes(cor)[indicePeca];
            // A unit in a tower attacks with tower rules (loose pieces are removed without a
            // question), while a loose piece triggers a defence question for each target.
            if (torreFormada != null)
            {
                yield return StartCoroutine(TorreAtacaCoroutine(torreFormada));
            }
            else
            {
                yield return StartCoroutine(PecaAtacaPecaCoroutine(cor, indicePeca));
            }
            int posAposAcoes = torreFormada != null ? torreFormada.posicaoAtualTorre : pecas.GetListaPosicoes(cor)[indicePeca];
            // A changed position restarts the loop without a special-square check, so the new
            // square's attacks and towers are resolved first.
            if (posAposAcoes != posAntesAcoes)
            {
                // Ataque (ou torre) moveu a peça — re-verifica o que aconteceu na nova posição
                houveMovimento = true;
                veioDeCasaEspecial = false;
                continue;
            }

            // 4. Casa especial — checada DEPOIS de ataques e torres
            //    Versão separada para torres (TratarCasaEspecialTorre) para evitar
            //    que EnviarParaBase/Base delegue para o modo torre.
            if (!veioDeCasaEspecial)
            {
                // A special square is evaluated only when the piece did not just arrive through
                // one; this stops one special-square move from triggering another directly.
                int extra = 0;
                if (torreFormada != null)
                {
                    // A tower uses TratarCasaEspecialTorre, whose base penalty dismantles the
                    // tower instead of sending one piece back.
                    extra = regras.VerificarCasaEspecial(cor, torreFormada.posicaoAtualTorre);
                    if (extra != 0)
                    {
                        int posTorreAntesCE = torreFormada.posicaoAtualTorre;
                        yield return StartCoroutine(TratarCasaEspecialTorre(torreFormada, extra));

                        // Only an actual move of the tower schedules another pass; a correct
                        // answer on a penalty square or a wrong one on a bonus square leaves the
                        // tower in place.
                        if (torreFormada.posicaoAtualTorre != posTorreAntesCE)
                        {
                            houveMovimento = true;
                            veioDeCasaEspecial = true;
                        }
                    }
                } // if de torres
                else
                {
                    // The piece overload of VerificarCasaEspecial also receives the piece index; a
                    // return of 0 means an ordinary square.
                    extra = regras.VerificarCasaEspecial(cor, posAtual, indicePeca);
                    if (extra != 0)
                    {
                        int posPecaAntesCE = pecas.GetListaPosicoes(cor)[indicePeca];
                        yield return StartCoroutine(TratarCasaEspecial(cor, indicePeca, extra));

                        // Se a peça mudou de posição após a casa especial (recuo/avanço), re-verifica ataques e torres
                        if (pecas.GetListaPosicoes(cor)[indicePeca] != posPecaAntesCE)
                        {
                            houveMovimento = true;
                            veioDeCasaEspecial = true;
                        }
                    }
                } // else de torres e pecas devidamente tratado
            }
            else
            {
                // The pass right after a special-square move skipped the special check; clearing
                // the flag lets a later pass check again.
                veioDeCasaEspecial = false;
            }

        } while (houveMovimento);

        // Runs only when the loop ends normally; the tower-landing exit skips it.
        AtualizarExibicaoRanking();
        VerificarVitoria(cor);
        tabuleiro.SetActive(false);
    }

    /// <summary>
    /// Moves a tower and repeats attack and special-square resolution until the tower stops moving
    /// or passes the end of its path.
    /// </summary>
    public IEnumerator MoverTorre(Torres torre, int passos)
    {
        // A null tower ends the coroutine before any movement.
        if (torre == null) yield break;

        // Aguarda enquanto vê a explicação da questão ou responde
        while (perguntaResponder != null && (perguntaResponder.EstaVendoExplicacao() || perguntaResponder.EstaRespondendo()))
        {
            yield return null;
        }

        // The tower's own coroutine performs the movement; its posicaoAtualTorre is what the loop
        // below compares.
        yield return StartCoroutine(torre.MoverTorre(passos));

        // Loop: re-verifica ataques e casas especiais a cada movimento da torre,
        // mas apenas casas especiais que modificam a torre (Avança +12, Recuo -12 ou Base -99)
        bool veioDeCasaEspecial = false;
        bool houveMovimento;
        do
        {
            houveMovimento = false;

            // The attack is checked first; a changed position means the next pass resolves the new
            // square.
            int posAntesAcoes = torre.posicaoAtualTorre;
            yield return StartCoroutine(TorreAtacaCoroutine(torre));

            int posTorreTurno = torre.posicaoAtualTorre;
            if (posAntesAcoes != posTorreTurno)
            {
                houveMovimento = true;
                veioDeCasaEspecial = false;
            }
            else if (!veioDeCasaEspecial)
            {
                // Checa casa especial DEPOIS do ataque (mesma prioridade das peças)
                int extra = 0;
                // Only in-range positions are looked up, so a tower at -1 or past the path gets no
                // special effect.
                if (posTorreTurno >= 0 && posTorreTurno < pecas.GetCaminho(torre.cor).Count)
                {
                    extra = regras.VerificarCasaEspecial(torre.cor, posTorreTurno);
                }

                // Any nonzero result leads to a question; the answer decides whether the tower
                // then moves by extra.
                if (extra != 0)
                {
                    int posAntesCE = torre.posicaoAtualTorre;
                    yield return StartCoroutine(TratarCasaEspecialTorre(torre, extra));

                    int posAposCE = torre.posicaoAtualTorre;
                    if (posAntesCE != posAposCE)
                    {
                        houveMovimento = true;
                        veioDeCasaEspecial = true;
                    }
                }
            }
            else
            {
                veioDeCasaEspecial = false;
            }

            // Reaching or passing the end of the path ends the loop at once with the victory check
            // for the tower's colour.
            if (torre.posicaoAtualTorre >= pecas.GetCaminho(torre.cor).Count)
            {
                VerificarVitoria(torre.cor);
                yield break;
            }
        } while (houveMovimento);

        // Also run when the loop ends normally, in case the final position already finished the
        // game.
        VerificarVitoria(torre.cor);
    }

    // Versão de TratarCasaEspecial que opera sobre Torres (não sobre peças individuais).
    private IEnumerator TratarCasaEspecialTorre(Torres torre, int extra)
    {
        // Asks the special-square question, then applies the result to the whole tower: positive
        // extra moves it forward only on a correct answer, -12 moves it back only on a wrong one,
        // and -99 dismantles it on a wrong one.
        Debug.Log($"[TRATAR CASA TORRE] Extra recebido: {extra}.");

        // Without a question UI the answer is taken as correct exactly when extra is positive, so
        // bonuses and penalties both apply, e.g. extra -12 moves the tower back 12.
        if (perguntaResponder != null)
        {
            yield return StartCoroutine(PerguntarCasaEspecial(torre.cor, torre.posicaoAtualTorre));
        }
        else
        {
            Debug.LogError("Referência PerguntaResponder está faltando para casa especial Torre. Aplicando efeito sem pergunta.");
            ResultadoPergunta.ultimaRespostaCorreta = (extra > 0);
        }

        // Waits for the explanation after the answer, so the banner does not overlap it.
        while (perguntaResponder != null && (perguntaResponder.EstaVendoExplicacao() || perguntaResponder.EstaRespondendo()))
        {
            yield return null;
        }

        // Stays false for a wrong answer on a bonus, any correct answer on a penalty, the -99 case
        // and any other negative value.
        bool aplicaMovimento = false;
        if (extra > 0)
        {
            if (ResultadoPergunta.ultimaRespostaCorreta)
            {
                aplicaMovimento = true;
                Debug.Log("✅ Resposta correta! Bônus de casa especial aplicado (avançar).");
                yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ACERTOU E SUA TORRE RECEBE A VANTAGEM DE BEM-ESTAR!", 5f));
            }
            else
            {
                Debug.Log("❌ Resposta incorreta. Bônus de casa especial perdido (permanece).");
                yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ERROU E SUA TORRE NÃO RECEBERÁ A VANTAGEM DE BEM-ESTAR!", 5f));
            }
        }
        else if (extra < 0)
        {
            // For penalty squares, only a wrong answer applies the penalty.
            if (!ResultadoPergunta.ultimaRespostaCorreta)
            {
                // Diferenciação entre recuo -12 e volta para a base (-99)
                if (extra == -99)
                {
                    // The tower is dismantled and also removed from torresAtivas, so later attacks
                    // and button updates no longer see it.
                    torre.DesmontarTorre(); // Desfaz a torre
                    torresAtivas.Remove(torre);
                    aplicaMovimento = false;
                    Debug.Log("❌ Resposta incorreta! Penalidade: Enviado para a base.");
                    yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ERROU A CARTA DE CRISE E SUA TORRE FOI REMOVIDA!", 5f));
                }
                else if (extra == -12)
                {
                    aplicaMovimento = true;
                    Debug.Log("❌ Resposta incorreta! Penalidade de casa especial aplicada (voltar 12).");
                    yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ERROU A CARTA DE CRISE E SUA TORRE VOLTA!", 5f));
                }
            }
            else
            {
                Debug.Log("✅ Resposta correta. Penalidade de casa especial evitada (permanece).");
                yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ACERTOU A CARTA DE CRISE E SUA TORRE NÃO VOLTARÁ!", 5f));
            }
        }

        // The tower moves by extra itself, e.g. +12 forward or -12 back.
        if (aplicaMovimento)
        {
            yield return StartCoroutine(torre.MoverTorre(extra));
        }
        AtualizarExibicaoRanking(); // depois do efeito da casa especial na torre
    }

    /// <summary>
    /// Returns the abbreviation ("am", "vd", "vm" or "az") of the colour whose turn it is.
    /// </summary>
    public string GetCorAtual()
    {
        return ordemTurnos[indiceTurnoAtual];
    }

    public bool VerificarAtaquePorCasa(string corAtual, int indicePecaMovida, int posicaoAnterior) {
        return true;
    }

    /// <summary>
    /// Called at each turn start so targets attacked last turn can be attacked again.
    /// </summary>
    public void ResetarAtaquesDoTurno()
    {
        ataquesDisparadosNestaJogada.Clear();
        perguntaDefesaDisparadaNesteTurno = false;
    }

    // Ataque de peça que avança e pisa em outra
    public IEnumerator PecaAtacaPecaCoroutine(string corAtual, int indicePecaMovida)
    {
        // Exits when the piece is in the base or the index is outside the position list.
        if (pecas == null || pecas.GetListaPosicoes(corAtual) == null || indicePecaMovida < 0 ||
            indicePecaMovida >= pecas.GetListaPosicoes(corAtual).Count ||
            pecas.GetListaPosicoes(corAtual)[indicePecaMovida] < 0)
        {
                yield break;
            }

        // Collisions compare path GameObjects, because each colour's position numbers count along
        // its own path; different numbers can refer to the same square.
        int posicaoNaCasa = pecas.GetListaPosicoes(corAtual)[indicePecaMovida];
        GameObject casaAtual = pecas.GetCaminho(corAtual)[posicaoNaCasa];

        if (casaAtual == null)
            yield break;

        // Every other colour's loose pieces on the same square become targets; pieces inside a
        // tower are skipped.
        string[] cores = { "am", "az", "vm", "vd" };
        List<(string cor, int indice)> alvos = new List<(string, int)>();

        foreach (string corInimiga in cores)
        {
            if (corInimiga == corAtual) continue;
            List<int> posInimigas = pecas.GetListaPosicoes(corInimiga);
            if (posInimigas == null) continue;
            for (int i = 0; i < posInimigas.Count; i++)
            {
                int posInimiga = posInimigas[i];
                if (posInimiga >= 0 && pecas.EstaEmTorre(corInimiga, i, torresAtivas) == null)
                {
                    GameObject casaInimiga = pecas.GetCaminho(corInimiga)[posInimiga];
                    if (casaInimiga == casaAtual) alvos.Add((corInimiga, i));
                }
            }
        }

        // Each target is questioned in turn, and the turn-wide key set stops a later pass from
        // attacking it again, e.g. key "az:1" for blue piece index 1.
        foreach (var alvo in alvos)
        {
            string keyAtaque = $"{alvo.cor}:{alvo.indice}";
            if (!ataquesDisparadosNestaJogada.Contains(keyAtaque))
            {
                ataquesDisparadosNestaJogada.Add(keyAtaque);
                yield return StartCoroutine(PerguntarEAtaquePeca(corAtual, alvo.cor, alvo.indice));
            }
        }
    }

    // Pergunta ao defensor de uma peça atacada por outra peça
    private IEnumerator PerguntarEAtaquePeca(string corAtacante, string corDefensora, int indiceDefensora)
    {
        // The defender answers; a wrong answer sends the defending piece back through
        // regras.EnviarParaBase, and a correct one shows a defence banner.
        if (partida == null || pecas == null)
        {
            Debug.LogError("[PerguntarEAtaquePeca] partida ou pecas é null");
            yield break;
        }

        // The attacker may be null; it is only used for the name in the success banner, where the
        // colour is used instead.
        Jogador atacante = partida.getJogadorPorCor(corAtacante);
        Jogador defensor = partida.getJogadorPorCor(corDefensora);

        if (defensor == null)
        {
            Debug.LogError($"[PerguntarEAtaquePeca] defensor não encontrado para cor '{corDefensora}'");
            yield break;
        }

        // Runs only on a wrong answer, inside PerguntarParaAtaque; it rechecks that the defending
        // piece is still on the board before sending it back.
        System.Action aoErrar = () =>
        {
            List<int> posDefensora = pecas.GetListaPosicoes(corDefensora);
            if (posDefensora != null && indiceDefensora >= 0 && indiceDefensora < posDefensora.Count && posDefensora[indiceDefensora] >= 0)
            {
                regras.EnviarParaBase(corDefensora, indiceDefensora);
                Debug.Log($"⚔ {corAtacante.ToUpper()} atacou e derrotou {corDefensora.ToUpper()}_{indiceDefensora + 1}!");
                string defHex = GetHexFromCorString(corDefensora);
                string defNomeExibido = $"<color={defHex}>{defensor.getNome()}</color>";
                StartCoroutine(mostrarTurno(jogadorAtualStatic, $"DERRUBOU UMA PEÇA DE {defNomeExibido}!"));
            }
        };

        // PerguntarParaAtaque waits for the shared question lock, shows the question to the
        // defender's colour and waits for the answer.
        yield return StartCoroutine(PerguntarParaAtaque(aoErrar, corDefensora));

        // The banner is started without waiting, so the move continues while it is displayed.
        if (ResultadoPergunta.ultimaRespostaCorreta)
        {
            Debug.Log($"🛡 {corDefensora.ToUpper()} defendeu o ataque!");
            string atacanteHex = GetHexFromCorString(corAtacante);
            string atacanteNomeExibido = (atacante != null)
                ? $"<color={atacanteHex}>{atacante.getNome()}</color>"
                : corAtacante.ToUpper();
            StartCoroutine(mostrarTurno(defensor, $"DEFENDEU SUA PEÇA DE {atacanteNomeExibido}!"));
        }
    }

    // Ataque de uma torre sobre as peças e torres inimigas na mesma casa
    public IEnumerator TorreAtacaCoroutine(Torres torreAtual)
    {
        // An empty tower or a match that is no longer running ends the attack.
        if (torreAtual == null || torreAtual.indices.Count == 0)
            yield break;

        // EmJogo turns false after the game ends, so no attacks run after a victory.
        if (!partida.EmJogo()) yield break;

        // Se já há uma pergunta ativa para essa torre, ignora a chamada para evitar input duplo
        if (torresComPerguntaAtiva.Contains(torreAtual)) yield break;

        // ElementAtOrDefault yields null for positions outside the path, e.g. -1, so an off-board
        // tower attacks nothing.
        var casaDestino = pecas.GetCaminho(torreAtual.cor).ElementAtOrDefault(torreAtual.posicaoAtualTorre);
        if (casaDestino == null) yield break;

        // Registered before any question and removed at the end, so nested calls for the same
        // tower in that time return at once.
        torresComPerguntaAtiva.Add(torreAtual);

        // Filtra TODOS os alvos (torre e peça) que estão na mesma casa
        var alvos = new List<(string corAlvo, int indiceOuTorreIdx, bool ehTorre)>();

        string[] cores = { "am", "az", "vm", "vd" };

        // Torres inimigas na mesma casa
        var outrasTorres = torresAtivas.Where(t => t.cor != torreAtual.cor);
        // Enemy towers are compared by square object; each is added with index -1 and only its
        // colour identifies it.
        foreach (var outraTorre in outrasTorres)
        {
            var casaOutraTorre = pecas.GetCaminho(outraTorre.cor).ElementAtOrDefault(outraTorre.posicaoAtualTorre);
            if (casaOutraTorre != null && casaOutraTorre == casaDestino)
            {
                // Two enemy towers of one colour on the same square would add the same "cor:-1"
                // key twice, and the second is skipped below.
                alvos.Add((outraTorre.cor, -1, true));
            }
        }

        // Peças inimigas na mesma casa (só peças soltas, não peças que estão em torres)
        foreach (string corInimiga in cores)
        {
            // Loose enemy pieces on the square are collected; pieces inside towers are skipped.
            if (corInimiga == torreAtual.cor) continue;
            var posInimigas = pecas.GetListaPosicoes(corInimiga);
            for (int j = 0; j < posInimigas.Count; j++)
            {
                if (posInimigas[j] < 0) continue;
                // Ignora peças que já estão dentro de uma torre (elas não podem ser atacadas individualmente)
                if (pecas.EstaEmTorre(corInimiga, j, torresAtivas) != null) continue;
                var casaInimiga = pecas.GetCaminho(corInimiga)[posInimigas[j]];
                if (casaInimiga == casaDestino)
                {
                    alvos.Add((corInimiga, j, false));
                }
            }
        }

        // Processa ataques: pergunta de defesa ou derrubada
        foreach (var alvo in alvos)
        {
            // Shares the per-turn key set with piece attacks, so a piece already attacked this
            // turn is not attacked again by a tower.
            string keyAtaque = $"{alvo.corAlvo}:{alvo.indiceOuTorreIdx}";
            if (!ataquesDisparadosNestaJogada.Contains(keyAtaque))
            {
                ataquesDisparadosNestaJogada.Add(keyAtaque);

                // A loose piece is removed without a question; an enemy tower's owner gets a
                // defence question.
                if (!alvo.ehTorre)
                {
                    // Peça inimiga é derrubada direto
                    regras.EnviarParaBase(alvo.corAlvo, alvo.indiceOuTorreIdx);
                    // This banner is awaited for 5 seconds before the next target is processed.
                    Jogador jogadorInimigo = partida.getJogadorPorCor(alvo.corAlvo);
                    yield return StartCoroutine(mostrarTurno(jogadorAtualStatic,
                        $"ATACOU A PEÇA DE {jogadorInimigo.getNome()}!", 5f));
                }
                else
                {
                    // Torre inimiga: pergunta ao dono da torre alvo
                    var torreAlvoObj = torresAtivas.FirstOrDefault(t => t.cor == alvo.corAlvo && pecas.GetCaminho(t.cor).ElementAtOrDefault(t.posicaoAtualTorre) == casaDestino);
                    // The tower is looked up again by colour and square, because the target list
                    // stores only the colour.
                    if (torreAlvoObj != null)
                    {
                        Jogador donoDaTorre = partida.getJogadorPorCor(alvo.corAlvo);
                        yield return StartCoroutine(PerguntarDefesaDeTorre(torreAtual, donoDaTorre, torreAlvoObj));
                    }
                }
            }
        }

        // Removing the tower from the set lets it attack again on a later move in this turn.
        torresComPerguntaAtiva.Remove(torreAtual);
    }

    // Pergunta de defesa ao dono de uma torre atacada por outra torre
    private IEnumerator PerguntarDefesaDeTorre(Torres torreAtacante, Jogador jogadorDefensor, Torres torreDefensora)
    {
        // Without a question UI the attack does nothing and the defending tower stays.
        if (perguntaResponder == null)
        {
            Debug.LogError("Referência 'PerguntaResponder' está faltando. O ataque de Torre foi evitado.");
            yield break;
        }

        // The question goes to the defending player's colour, with the attacking player passed
        // along to ExibirPara.
        string corDefensora = jogadorDefensor.getCor();
        string corAtacante = torreAtacante.cor;

        // Sets the shared lock and clears the answer flags before showing the question, so an
        // earlier answer is not read here.
        perguntaEmAndamento = true;
        ResultadoPergunta.respondeu = false;
        ResultadoPergunta.ultimaRespostaCorreta = false;

        var jogadorAtacante = Partida.GetPartida().getJogadorPorCor(corAtacante);
        perguntaResponder.ExibirPara(corDefensora, "aleatoria", jogadorAtacante, false, false);

        Debug.Log($"⏳ Ataque Torre! Aguardando resposta de defesa do jogador {jogadorDefensor.getNome()}...");

        // Blocks until Acertou, Errou or ResolverPergunta marks the question answered.
        yield return new WaitUntil(() => ResultadoPergunta.respondeu);

        while (perguntaResponder != null && (perguntaResponder.EstaVendoExplicacao() || perguntaResponder.EstaRespondendo()))
        {
            yield return null;
        }
        // A wrong answer dismantles the defending tower and removes it from torresAtivas.
        if (!ResultadoPergunta.ultimaRespostaCorreta)
        {
            Debug.Log($"❌ Defesa falhou! Torre de {jogadorDefensor.getNome()} será desfeita.");
            torreDefensora.DesmontarTorre(); 
            torresAtivas.Remove(torreDefensora);
            yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, $"DERRUBOU A TORRE DE {jogadorDefensor.getNome()}!", 5f));
        }
        else
        {
            Debug.Log($"✅ Defesa bem-sucedida! Torre de {jogadorDefensor.getNome()} permanece.");
            yield return StartCoroutine(mostrarTurno(jogadorDefensor, $"DEFESA BEM-SUCEDIDA CONTRA A TORRE {Partida.GetPartida().getJogadorPorCor(torreAtacante.cor)}!", 5f));
        }

        // Clears the lock and both flags so the next question starts clean.
        perguntaEmAndamento = false;
        ResultadoPergunta.respondeu = false;
        ResultadoPergunta.ultimaRespostaCorreta = false;
    }

    // Verifica se a peça caiu em uma torre inimiga; se sim, desfaz o movimento e libera nova rolagem
    public bool PecaCaiEmTorre(string corAtual, int indicePecaMovida, int posicaoAnterior)
{
    // sempre que verificar queda, considera “nova jogada”
    if (pecaCaiuEmTorre) alguemSaiuDaBase = false;

    // Verifica queda em torre inimiga (sem pergunta, apenas bloqueia)
    GameObject casaDaPeca = pecas.GetCaminho(corAtual)[pecas.GetListaPosicoes(corAtual)[indicePecaMovida]];

    // Compares the piece's square with each enemy tower's square; a match undoes the move and
    // gives the same player a new roll.
    foreach (var torre in torresAtivas.Where(t => t.cor != corAtual))
    {
        // Indexes the path directly, so every active tower is expected to have a position within
        // its path.
        GameObject casaTorre = pecas.GetCaminho(torre.cor)[torre.posicaoAtualTorre];
        if (casaDaPeca == casaTorre)
        {
            Debug.Log("🚨 Peça caiu em torre inimiga. Voltando para posição anterior e reroll!");

            // A reroll also allows a new roll (the roll flag is cleared) and another base exit.
            pecaCaiuEmTorre = true;
            alguemSaiuDaBase = false;
            dadoRoladoNesteTurno = false;

            // A piece that came from the base is put back at -1 and also passed to
            // regras.EnviarParaBase.
            if (posicaoAnterior == -1)
            {
                pecas.GetListaPosicoes(corAtual)[indicePecaMovida] = -1;
                regras.EnviarParaBase(corAtual, indicePecaMovida);
                Debug.Log("🔙 Peça voltou para a base.");
            }
            else
            {
                // Otherwise the stored position and the piece's transform both go back to the
                // previous square, without animation.
                pecas.GetListaPosicoes(corAtual)[indicePecaMovida] = posicaoAnterior;
                pecas.GetListaPecas(corAtual)[indicePecaMovida].transform.position = pecas.GetCaminho(corAtual)[posicaoAnterior].transform.position;
                Debug.Log("🔙 Peça voltou para posição anterior no caminho.");
            }

            // Both dice become unspent and selected again, and esperandoPlayer is set, so
            // EsperandoPlayerClique accepts a new roll.
            dado.SetN1Usado(false);
            dado.SetN2Usado(false);
            dado.SetN1Usar(true);
            dado.SetN2Usar(true);
            esperandoPlayer = true;

            StartCoroutine(MostrarAvisoReroll());
            return true;
        }
    }

    // No enemy tower on the square lets Mover continue with the landing checks.
    return false;
}

    /// <summary>
    /// Called when a question is answered correctly; releases any coroutine waiting on
    /// ResultadoPergunta.respondeu with a correct result.
    /// </summary>
    public void Acertou()
    {
        ResultadoPergunta.ultimaRespostaCorreta = true;
        ResultadoPergunta.respondeu = true;
    }

    /// <summary>
    /// Same as Acertou but records a wrong answer.
    /// </summary>
    public void Errou()
    {
        ResultadoPergunta.ultimaRespostaCorreta = false;
        ResultadoPergunta.respondeu = true;
    }

    /// <summary>
    /// Single entry point taking the result as a parameter; sets the same two flags as Acertou and
    /// Errou.
    /// </summary>
    public void ResolverPergunta(bool acertou)
    {
        ResultadoPergunta.respondeu = true;
        ResultadoPergunta.ultimaRespostaCorreta = acertou;
        Debug.Log("Pergunta resolvida. Acertou = " + acertou);
    }

    /// <summary>
    /// Shows the roll question and, on a correct answer, opens piece and tower selection; on a
    /// wrong answer the turn passes at once.
    /// </summary>
    private IEnumerator AguardarRespostaERetomar(string corAtual)
    {
        // Flags are cleared first so an answer from a previous question does not release the wait
        // below.
        ResultadoPergunta.respondeu = false;
        ResultadoPergunta.ultimaRespostaCorreta = false;

        // Without a question UI the roll counts as answered correctly, so the turn continues to
        // piece selection.
        if (perguntaResponder == null)
        {
            Debug.LogError("Referência 'PerguntaResponder' está faltando. Assumindo resposta correta para não travar o jogo.");
            ResultadoPergunta.ultimaRespostaCorreta = true;
        }
        else
        {
            // The one-second pause after the answer leaves the feedback on screen before selection
            // opens.
            perguntaResponder.Exibir(); 
            Debug.Log($"⏳ Aguardando resposta do jogador...");
            yield return new WaitUntil(() => ResultadoPergunta.respondeu);
            yield return new WaitForSeconds(1f);
        }
        
        while (perguntaResponder != null && (perguntaResponder.EstaVendoExplicacao() || perguntaResponder.EstaRespondendo()))
        {
            yield return null;
        }

        if (ResultadoPergunta.ultimaRespostaCorreta)
        {
            Debug.Log("✅ Resposta correta, habilitando seleção de peças.");
            // Waits while this colour is listed in regras.voltando, since selection stays disabled
            // for it until it leaves that list.
            while (regras.voltando.Contains(corAtual))
            {
                yield return null;
            }
            HabilitarSelecaoDePecas(corAtual);
            AtualizarCliquesDasTorres();
            esperandoPlayer = true;

            yield return new WaitForSeconds(0.5f);
            HighlightHUD(corAtual, "JOGANDO AGORA");

            // Conta as unidades (peças e torres) no tabuleiro e verifica se algum dado é 1 ou 6
            List<int> valoresDados = new List<int> { dado.GetDado1(), dado.GetDado2() };
            // Counts pieces and towers of this colour on the board to decide whether dice
            // selection can be automated.
            int pecasNoTabuleiro = pecas.GetListaPosicoes(corAtual).Count(pos => pos >= 0);
            int torresNoTabuleiro = torresAtivas.Count(torre => torre.cor == corAtual && torre.posicaoAtualTorre >= 0);
            int unidadesNoTabuleiro = pecasNoTabuleiro + torresNoTabuleiro;
            bool temDadoDeSaida = valoresDados.Any(v => v == 6 || v == 1);

            bool forcarSelecaoAutomatica = false;
            // No unit out of the base, or one unit with no 1 or 6 showing (e.g. dice 4 and 2 with
            // one piece out), makes both dice selected automatically.
            if (unidadesNoTabuleiro == 0)
            {
                forcarSelecaoAutomatica = true;
                Debug.Log("[TURNO] Seleção forçada: Nenhuma unidade (peça ou torre) no tabuleiro.");
            }
            else if (unidadesNoTabuleiro == 1 && !temDadoDeSaida)
            {
                forcarSelecaoAutomatica = true;
                Debug.Log("[TURNO] Seleção forçada: Uma unidade fora da base e sem dados 1/6.");
            }

            // The banner tells a player with no unit on the board to bring out a first piece;
            // everyone else is told to choose dice and pieces.
            if (unidadesNoTabuleiro == 0)
            {
                yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "SAIA COM A SUA PRIMEIRA PEÇA!"));
            }
            else
            {
                yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "SELECIONE OS DADOS E AS PEÇAS!"));
            }

            // Only selects a die that is not already selected, leaving both dice selected.
            if (forcarSelecaoAutomatica)
            {
                if (!dado.GetN1Usar()) dado.SelecionarDado(1);
                if (!dado.GetN2Usar()) dado.SelecionarDado(2);
                Debug.Log("[TURNO] Seleção forçada dos dados aplicada.");
            }
        }
        else
        {
            // A wrong answer costs the whole turn; the 2-second banner is awaited and then the
            // next turn starts without delay.
            Debug.Log("❌ Resposta incorreta, passando a vez.");
            yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ERROU E NÃO JOGARÁ!", 2f));
            ProximoTurno(0f); // 0 indica troca imediata sem passar pelo temporizador. Padrão é 2f
        }
    }

    private IEnumerator TratarCasaEspecial(string cor, int indicePeca, int extra)
    {
        Debug.Log($"[TRATAR CASA] Extra recebido: {extra}. Tipagem: {(extra > 0 ? "AVANÇO (+12)" : (extra == -99 ? "RETORNO (BASE)" : "RETORNO (-12)"))}.");
        // Read before the question so the question is chosen by the square the piece landed on.
        int posicaoAtual = pecas.GetListaPosicoes(cor)[indicePeca];

        if (perguntaResponder != null)
        {
            yield return StartCoroutine(PerguntarCasaEspecial(cor, posicaoAtual));
        }
        else
        {
            Debug.LogError("Referência 'PerguntaResponder' está faltando. Aplicando efeito de casa especial sem pergunta.");
            // Without a question UI, bonuses (extra > 0) apply and penalties apply too, e.g. extra
            // -99 sends the piece back to base.
            ResultadoPergunta.ultimaRespostaCorreta = (extra > 0);
        }

        while (perguntaResponder != null && (perguntaResponder.EstaVendoExplicacao() || perguntaResponder.EstaRespondendo()))
        {
            yield return null;
        }

        // Stays false for a wrong bonus answer, any correct penalty answer, the -99 case (handled
        // by EnviarParaBase) and any other negative value.
        bool aplicaMovimento = false;
        if (extra > 0)
        {
            if (ResultadoPergunta.ultimaRespostaCorreta)
            {
                aplicaMovimento = true;
                Debug.Log("✅ Resposta correta! Bônus de casa especial aplicado (avançar).");
                yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ACERTOU E SUA PEÇA RECEBERÁ A VANTAGEM DE BEM-ESTAR!", 5f));
            }
            else
            {
                Debug.Log("❌ Resposta incorreta. Bônus de casa especial perdido (permanece).");
                yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ERROU E SUA PEÇA NÃO RECEBERÁ A VANTAGEM DE BEM-ESTAR!", 5f));
            }
        }
        else if (extra < 0)
        {
            if (!ResultadoPergunta.ultimaRespostaCorreta)
            {
                // Diferenciar o recuo -12 de volta para a base (-99)
                if (extra == -99)
                {
                    // The -99 penalty uses regras.EnviarParaBase instead of a movement by extra.
                    regras.EnviarParaBase(cor, indicePeca);
                    Debug.Log("❌ Resposta incorreta! Penalidade: Enviado para a base.");
                    yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ERROU A CARTA DE CRISE E SUA PEÇA VOLTARÁ!", 5f));
                }
                else if (extra == -12)
                {
                    aplicaMovimento = true;
                    Debug.Log("❌ Resposta incorreta! Penalidade de casa especial aplicada (voltar 12).");
                    yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ERROU A CARTA DE CRISE E SUA PEÇA VOLTARÁ!", 5f));
                }
            }
            else
            {
                Debug.Log("✅ Resposta correta. Penalidade de casa especial evitada (permanece).");
                yield return StartCoroutine(mostrarTurno(jogadorAtualStatic, "ACERTOU A CARTA DE CRISE E SUA PEÇA NÃO VOLTARÁ!", 5f));
            }
        }
        
        // Movement by extra, e.g. +12 forward after a correct bonus answer or -12 back after a
        // wrong crisis answer, is animated by pecas.MoverAnimado.
        if (aplicaMovimento)
        {
            yield return StartCoroutine(pecas.MoverAnimado(cor, indicePeca, extra));
        }
        // The ranking is refreshed after the special-square effect.
        AtualizarExibicaoRanking(); // depois do efeito da casa especial na peça
    }

    private IEnumerator PerguntarCasaEspecial(string corAtiva, int posicaoAtual)
    {

        // Full colour name used both for the question target and the Partida lookup.
        string corReal = corAtiva switch
        {
            "am" => "amarelo",
            "vm" => "vermelho",
            "vd" => "verde",
            "az" => "azul",
            _ => corAtiva
        };

        var partida = Partida.GetPartida();

        partida.getJogadorPorCor(corReal).getNome();

        // Cleared before the wait so the answer must come from this question.
        ResultadoPergunta.respondeu = false;
        ResultadoPergunta.ultimaRespostaCorreta = false;

        // The question type is chosen from the GameObject name of the square on this colour's
        // path.
        GameObject casa = pecas.GetCaminho(corAtiva)[posicaoAtual];
        string nomeCasa = casa.gameObject.name;

        // Espera se já há uma pergunta de torre ou peça aberta
        while (perguntaResponder.EstaPerguntaEmAndamento())
            yield return null;

        // Squares named casa_1/13/25/37 and casa_7/19/31/43 get two different ExibirPara flag
        // combinations; any other name only logs an error.
        if (nomeCasa == "casa_1" || nomeCasa == "casa_13" || nomeCasa == "casa_25" || nomeCasa == "casa_37")
        {
            perguntaResponder.ExibirPara(corReal, null, null, false, true);
        }
        else if (nomeCasa == "casa_7" || nomeCasa == "casa_19" || nomeCasa == "casa_31" || nomeCasa == "casa_43")
        {
            perguntaResponder.ExibirPara(corReal, "aleatoria", null, true, false);
        }
        else
        {
            Debug.LogError($"❌ Casa Especial desconhecida: {nomeCasa}");
        }

        // Waits for an answer and then pauses one second before the caller applies the effect.
        yield return new WaitUntil(() => ResultadoPergunta.respondeu);
        yield return new WaitForSeconds(1f);
    }

    // Método do ataque por peça na mesma casa
    private IEnumerator PerguntarParaAtaque(System.Action aoErrar, string corDefensora)
    {
        // Serialises attack questions: only one at a time may use the shared answer flags.
        while (perguntaEmAndamento)
        {
            yield return null;
        }
        perguntaEmAndamento = true;

        // Cleared after taking the lock so a previous question's answer cannot end this wait.
        ResultadoPergunta.respondeu = false;
        ResultadoPergunta.ultimaRespostaCorreta = false;

        Jogador defensor = partida.getJogadorPorCor(corDefensora);
        // The attacker is whoever's turn it is; the question goes to the defender's colour.
        Jogador atacante = jogadorAtualStatic;

        if (defensor == null)
        {
            Debug.LogError($"[PerguntarParaAtaque] defensor '{corDefensora}' é nulo!");
            perguntaEmAndamento = false;
            yield break;
        }

        if (perguntaResponder != null)
        {
            Debug.Log($"[PerguntarParaAtaque] Exibindo pergunta de ATAQUE para {defensor.getNome()} ({corDefensora}) contra {atacante.getNome()} ({atacante.getCor()})");
            perguntaResponder.ExibirPara(defensor.getCor(), "aleatoria", atacante, false, false);
        }
        else
        {
            Debug.LogError("[PerguntarParaAtaque] perguntaResponder é null");
            perguntaEmAndamento = false;
            yield break;
        }

        // After the answer, waits until the question UI reports nothing in progress, plus 0.5 s,
        // before applying the result.
        yield return new WaitUntil(() => ResultadoPergunta.respondeu);
        // Garante que o feedback visual termina antes de continuar
        while (perguntaResponder.EstaPerguntaEmAndamento())
            yield return null;
        yield return new WaitForSeconds(0.5f);

        // Only a wrong answer runs the callback; on a correct answer the caller shows the defence
        // banner.
        if (!ResultadoPergunta.ultimaRespostaCorreta)
        {
            aoErrar?.Invoke();
        }

        perguntaEmAndamento = false;
    }

    /// <summary>
    /// Rebuilds pecasSelecionaveis for the given colour and applies it to every piece button on the
    /// board; other colours' buttons are always disabled.
    /// </summary>
    private void HabilitarSelecaoDePecas(string corAtual)
    {
        for (int i = 0; i < 4; i++)
        {
            // Assumes four pieces per colour; index i here is the same index used by the position
            // list and pecasSelecionaveis.
            bool pecaNaBase = pecas.GetListaPosicoes(corAtual)[i] == -1;
            // A base piece can leave only with an unspent die that regras reports as valid for
            // leaving.
            bool permitidoSair = (regras.SaidaDado1() && !dado.GetN1Usado()) || (regras.SaidaDado2() && !dado.GetN2Usado());
            // Example: with die 1 a valid exit die and unspent and nothing out yet, a base piece
            // is selectable; a board piece is selectable unless it is the one that left this turn.
            pecasSelecionaveis[i] = !regras.voltando.Contains(corAtual) && (pecaNaBase ? permitidoSair && !alguemSaiuDaBase : i != indicePecaQueSaiuDaBase);
        }

        // With all pieces in the base and no die spent, all four become selectable, since
        // JogadorClicouNaPeca then demands both dice and uses their sum.
        if (regras.TodasnaBase(corAtual) && !dado.GetN1Usado() && !dado.GetN2Usado())
        {
            for (int i = 0; i < 4; i++)
            {
                pecasSelecionaveis[i] = true;
            }
        }

        // Button interactivity is only ever true for the colour passed in.
        foreach (string cor in new[] { "vm", "az", "vd", "am" })
        {
            var listaPecas = pecas.GetListaPecas(cor);
            for (int i = 0; i < listaPecas.Count; i++)
            {
                var btn = listaPecas[i].GetComponent<UnityEngine.UI.Button>();
                if (btn != null)
                {
                    btn.interactable = (cor == corAtual && pecasSelecionaveis[i]);
                }
            }
        }
    }

    /// <summary>
    /// Banner shown after PecaCaiEmTorre undoes a move; it is started without waiting.
    /// </summary>
    private IEnumerator MostrarAvisoReroll()
    {
        return mostrarTurno(jogadorAtualStatic, "CAIU EM UMA TORRE! RODE OS DADOS NOVAMENTE!");
    }

    /// <summary>
    /// Locks every piece button of every colour; used before handling a click so a second click
    /// cannot start another move.
    /// </summary>
    public void DesativarTodasAsPecas()
    {
        foreach (string cor in new[] { "vm", "az", "vd", "am" })
        {
            foreach (var peca in pecas.GetListaPecas(cor))
            {
                var btn = peca.GetComponent<UnityEngine.UI.Button>();
                if (btn != null)
                    btn.interactable = false;
            }
        }
    }

    /// <summary>
    /// Locks every active tower's Button component.
    /// </summary>
    public void DesativarTodasAsTorres()
    {
        foreach (Torres torre in torresAtivas)
        {
            UnityEngine.UI.Button btn = torre.GetComponent<UnityEngine.UI.Button>();
            if (btn != null)
                btn.interactable = false;
        }
    }

    /// <summary>
    /// Enables buttons only for towers of the colour whose turn it is.
    /// </summary>
    public void AtualizarCliquesDasTorres()
    {
        foreach (Torres torre in torresAtivas)
        {
            if (torre == null || torre.btn == null) continue;
            
            bool interagivel = (torre.cor == GetCorAtual());

            torre.btn.interactable = interagivel;

            // A newly created tower of the current colour has its RecemCriada flag cleared here.
            if (torre.RecemCriada && interagivel)
            {
                torre.btn.interactable = true;
                torre.RecemCriada = false;

            }


        }
    }

    /// <summary>
    /// Reports whether the tower shares a square with an enemy tower or a loose enemy piece, using
    /// the same square comparison as TorreAtacaCoroutine.
    /// </summary>
    private bool TorrePodeAtacar(Torres torre)
    {
        GameObject posTorre = pecas.GetCaminho(torre.cor)[torre.posicaoAtualTorre];

        // Verifica outras torres
        foreach (var outraTorre in torresAtivas.Where(t => t.cor != torre.cor))
        {
            GameObject posOutraTorre = pecas.GetCaminho(outraTorre.cor)[outraTorre.posicaoAtualTorre];
            if (posTorre == posOutraTorre)
                return true;
        }

        // Verifica peças individuais (que não fazem parte de torre)
        string[] cores = { "am", "az", "vm", "vd" };
        foreach (string corInimiga in cores)
        {
            if (corInimiga == torre.cor) continue;

            List<int> posInimigas = pecas.GetListaPosicoes(corInimiga);
            for (int i = 0; i < posInimigas.Count; i++)
            {
                if (posInimigas[i] < 0) continue;

                // Verifica se a peça está dentro de uma torre
                Torres torreInimiga = pecas.EstaEmTorre(corInimiga, i, torresAtivas);
                if (torreInimiga != null) continue;

                GameObject posInimiga = pecas.GetCaminho(corInimiga)[posInimigas[i]];
                if (posTorre == posInimiga)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Recomputes piece selection for whichever colour's turn it currently is.
    /// </summary>
    public void AtualizarCliquesDasPecas()
    {
        string corAtual = GetCorAtual();
        HabilitarSelecaoDePecas(corAtual);
    }

    /// <summary>
    /// A player wins as soon as any one piece reaches the last square of its path.
    /// </summary>
    public void VerificarVitoria(string cor)
    {
        // The full name is needed for the Partida lookup; positions and paths are read by
        // abbreviation.
        string corConvertida = cor switch { "am" => "amarelo", "vm" => "vermelho", "vd" => "verde", "az" => "azul", _ => cor };
        List<int> posicoes = pecas.GetListaPosicoes(cor);
        var caminho = pecas.GetCaminho(cor);
        
        if (posicoes == null || caminho == null)
        {
            Debug.LogError($"[VerificarVitoria] Lista de posições ou caminho da cor {cor} é null!");
            return;
        }
        
        for (int i = 0; i < posicoes.Count; i++)
        {
            // Positions past the end are written back to the last index, e.g. with 52 squares a
            // position of 55 becomes 51, so overshooting also counts as reaching the end.
            if (posicoes[i] >= caminho.Count)
            {
                posicoes[i] = caminho.Count - 1;
            }
            
            // Considera vitória se qualquer peça chegou no fim do caminho
            if (posicoes[i] == caminho.Count - 1)
            {
                // Only the first piece found at the end triggers the finish; the loop returns
                // right after.
                Jogador jogador = Partida.GetPartida().getJogadorPorCor(corConvertida);
                if (jogador == null)
                {
                    Debug.LogError($"[VerificarVitoria] Jogador da cor {corConvertida} não encontrado!");
                    return;
                }
                Debug.Log($"🎉 {jogador.getNome()} venceu o jogo!");
                MostrarMensagemVitoria(jogador.getNome());
                return; // já encerrou o jogo
            }
        }
    }
    /// <summary>
    /// Ends the match through Partida with a message naming the winning player.
    /// </summary>
    private void MostrarMensagemVitoria(string jogador)
    {
        if (partida != null)
        {
            partida.FinalizarJogo($"A peça de {jogador} chegou ao fim!");
        }
    }

    /// <summary>
    /// Starts the coroutine version without waiting for it.
    /// </summary>
    public void VerificarTorre(string cor, int indicePeca, int novaPosicao)
    {
        // wrap para séries de verificações (fila e timing)
        StartCoroutine(VerificarTorreCoroutine(cor, indicePeca, novaPosicao));
    }

    // Coroutine espera efeitos de ataque concluírem antes de criar a torre
    public IEnumerator VerificarTorreCoroutine(string cor, int indicePeca, int novaPosicao)
    {
        // Checks for an enemy tower attack on the square, then forms a tower of this colour when
        // another piece of the same colour already stands there.
        if (pecas == null || torresDisponiveis == null || torresAtivas == null) yield break;

        var posicoes = pecas.GetListaPosicoes(cor);
        if (posicoes == null || indicePeca < 0 || indicePeca >= posicoes.Count) yield break;

        // Writes the given position into the piece's entry; Mover passes the current position, so
        // the value is unchanged there.
        posicoes[indicePeca] = novaPosicao;
        // A base or overshooting position has no square, so nothing is checked.
        GameObject casaAtual = pecas.GetCaminho(cor).ElementAtOrDefault(novaPosicao);
        if (casaAtual == null) yield break;

        // Se há torre(s) inimiga(s) na mesma casa, primeiro executa o ataque da torre inimiga (isso pode empurrar/derrubar a nova peça)
        foreach (var torreInimiga in torresAtivas.Where(t => t.cor != cor))
        {
            // An enemy tower on the square attacks first and may remove the arriving piece before
            // any tower is formed.
            GameObject posTorreInimiga = pecas.GetCaminho(torreInimiga.cor).ElementAtOrDefault(torreInimiga.posicaoAtualTorre);
            if (posTorreInimiga == null) continue;

            if (posTorreInimiga == casaAtual)
            {
                // Ataca primeiro, aguardando que pergunta + animações terminem
                yield return StartCoroutine(TorreAtacaCoroutine(torreInimiga));
            }
        }

        // Somente após resolver os ataques, tenta criar torre para as peças que ainda estão na posição
        if (!torresAtivas.Any(t => t.cor == cor && t.posicaoAtualTorre == novaPosicao))
        {
            // Collects the other pieces of the same colour at this position; no tower is formed if
            // one of that colour is already there.
            var indicesNaCasa = posicoes.Select((pos, index) => new { pos, index })
                                 .Where(p => p.index != indicePeca && p.pos == novaPosicao)
                                 .Select(p => p.index).ToList();

            if (indicesNaCasa.Count > 0)
            {
                // The moving piece is appended last, e.g. pieces 0 and 3 at position 10 with 3
                // moving give [0, 3].
                indicesNaCasa.Add(indicePeca);
                if (indicesNaCasa.Count >= 2)
                {
                    // Takes the first inactive pooled tower of this colour and builds it from the
                    // first two listed indices; with three pieces present, the moving piece is
                    // left out.
                    Torres torreDisponivel = torresDisponiveis.FirstOrDefault(t =>
                        t != null && !t.gameObject.activeSelf && t.cor == cor);

                    if (torreDisponivel != null)
                    {
                        torreDisponivel.CriarTorre(cor, indicesNaCasa[0], indicesNaCasa[1], novaPosicao);
                        torresAtivas.Add(torreDisponivel);
                        Debug.Log($"Torre criada para {cor} na posição {novaPosicao} com peças {indicesNaCasa[0]} e {indicesNaCasa[1]}.");
                    }
                    else
                    {
                        Debug.LogError($"Não há torre disponível para criar para {cor}!");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows a shaded 2-second text warning, used when the turn passes for lack of valid moves.
    /// </summary>
    private IEnumerator MostrarMensagemAviso(string mensagem)
    {
        sombra.SetActive(true);
        textoTurno.text = mensagem;
        textoTurno.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        sombra.SetActive(false);
        textoTurno.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the own-colour tower at that position when there is one, otherwise the index (boxed
    /// int) of the first piece there, otherwise null.
    /// </summary>
    public object ObterEntidadeNaCasa(string cor, int posicao)
    {
        // Procura torre primeiro
        foreach (Torres torre in torresAtivas)
        {
            if (torre.cor == cor && torre.posicaoAtualTorre == posicao)
            {
                return torre;
            }
        }

        // Procura peça individual
        var posicoes = pecas.GetListaPosicoes(cor);
        for (int i = 0; i < posicoes.Count; i++)
        {
            if (posicoes[i] == posicao)
            {
                return i;
            }
        }

        return null; // Nenhuma entidade encontrada
    }

    public void AtualizarExibicaoRanking()
    {
        if (pecas == null)
        {
            Debug.LogError("Referência 'Pecas' está faltando em Turno.");
            return;
        }

        // Calcula ranking
        List<RankingGerenciar.RankingEntry> ranking = RankingGerenciar.CalcularRanking(pecas);

        // Exibe até 4 jogadores
        for (int i = 0; i < txtRankingPosicoes.Length; i++)
        {
            // Each entry shows its rank and the player's name in its colour, e.g. "1.
            // <color=#e62117>name</color>".
            if (i < ranking.Count)
            {
                RankingGerenciar.RankingEntry entry = ranking[i];
                // MelhorPosicao is zero-based with -1 for base, so it is shifted by one for
                // display, e.g. 10 becomes square 11.
                int posNum = entry.MelhorPosicao;
                if (posNum >= 0) posNum += 1;
                
                string corHex = GetHexFromCorString(entry.CorJogador);
                string posicaoTexto;
                if (entry.MelhorPosicao == -1)
                {
                    posicaoTexto = "Base";
                }
                else if (entry.MelhorPosicao > 51)
                {
                    posicaoTexto = $"Fim do Jogo: {posNum}";
                }
                else
                {
                    posicaoTexto = $"Casa: {posNum}";
                }

                string textoRanking = $"{entry.NomeJogador} - {posicaoTexto}";
                string nomeExibido = $"<color={corHex}>{entry.NomeJogador}</color>";
                
                // Atualiza o texto
                txtRankingPosicoes[i].SetText($"{i+1}. {nomeExibido}");
                // Slots beyond the number of ranking entries are left as they were.
                txtRankingPosicoes[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Maps abbreviations or full colour names, case-insensitively, to the hex colours used in
    /// rich-text tags.
    /// </summary>
    private string GetHexFromCorString(string cor)
{
    // Empty, null or unknown colours fall back to white.
    if (string.IsNullOrEmpty(cor)) return "#FFFFFF";
    switch (cor.ToLower())
    {
        case "am":
        case "amarelo": return "#eab51f";
        case "vd":
        case "verde":   return "#1c9233";
        case "vm":
        case "vermelho": return "#e62117";
        case "az":
        case "azul":    return "#1778e6";
        default:        return "#FFFFFF";
    }
}
}
