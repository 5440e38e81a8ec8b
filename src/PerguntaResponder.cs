/*
 * Shows a quiz question for a player, times the answer, colors the result and reports it to the
 * turn. ExibirPara picks a theme and a question not yet used in this match, fills the texts and
 * starts ShowQuestionSequence, which reveals the alternatives after three seconds and then starts
 * RunTimerCoroutine. A question ends either through a click on an alternative, which cancels both
 * coroutines, or through the countdown reaching zero; both paths call Turno.ResolverPergunta and
 * schedule Encerrar. The flags clicado, aberto and verExplicacao are shared by these paths and
 * decide whether clicks, new questions and scheduled closes take effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PerguntaResponder : MonoBehaviour
{
    /// <summary>
    /// Current question, set in ExibirPara and read by the coroutines, the click handlers and the
    /// explanation view, so it must stay the same while a question is open.
    /// </summary>
    private Pergunta pergunta;
    public TextMeshProUGUI txtEquipe;
    public TextMeshProUGUI txtEnunciado;
    public TextMeshProUGUI txtAlternativaA;
    public TextMeshProUGUI txtAlternativaB;
    public TextMeshProUGUI txtAlternativaC;
    public TextMeshProUGUI txtExplicacao;
    public TextMeshProUGUI txtDificuldade;
    public TextMeshProUGUI txtTempo;
    public TextMeshProUGUI txtTitulo;

    public GameObject telaPergunta; // Objeto principal para toda a pergunta
    public GameObject visual; // Objeto principal de toda a parte visual para desativamento
    public GameObject dificuldadeMoldura; // Desativar para casos de crise aleatória
    public Turno turno; // Inserir o objeto do turno para puxar ela ao escolher alternativa ou cronômetro
    /// <summary>
    /// Becomes true once an answer is clicked or the time runs out; after that, further clicks are
    /// ignored and the explanation button can be used.
    /// </summary>
    private bool clicado;
    /// <summary>
    /// While true, Encerrar returns without closing, so a close scheduled with Invoke leaves an
    /// open explanation on screen.
    /// </summary>
    private bool verExplicacao; // Saber se é pra ver a explicação ou encerrar o ciclo

    private string temaDefinido;

    private Coroutine sequenceCoroutine; // Tracks the question reveal sequence
    private Coroutine timerCoroutine; // Tracks the countdown
    private float timerRemaining; // Store remaining seconds during countdown

    /// <summary>
    /// Frame shown for the previous question, hidden before the frame for the next theme is looked
    /// up.
    /// </summary>
    private GameObject ultimaMoldura;

    public GameObject botaoExplicacao;
    public UnityEngine.UI.Image explicacaoImagem;
    public TextMeshProUGUI txtExplicacaoDisponivel;

    public Sprite explicacaoAberto;
    public Sprite explicacaoFechado;

    /// <summary>
    /// Set when a question is shown and cleared by Encerrar; while it is true, ExibirPara returns
    /// at once, so a second request during an open question is dropped rather than queued.
    /// </summary>
    private bool aberto;    // Se está aberta a moldura

    // Guarda os IDs das perguntas que já foram respondidas na partida atual
    private HashSet<int> perguntasRespondidas = new HashSet<int>();

    // Método estático com jogador alvo e, opcionalmente, tema específico
    public static void ResponderCarta(string jogadorPunido, string temaId = null)
    {
        // FindObjectOfType returns one active instance from the loaded scenes, so this static
        // entry point works without a stored reference.
        PerguntaResponder instancia = UnityEngine.Object.FindObjectOfType<PerguntaResponder>();
        if (instancia == null)
        {
            Debug.LogError("[PerguntaResponder] Não foi encontrada nenhuma instância de PerguntaResponder na cena.");
            return;
        }
        // chama forma unificada
        instancia.ExibirPara(jogadorPunido, temaId);
    }

    // permite exibir pergunta para qualquer jogador (útil para ataques)
    public void ExibirPara(string jogadorPunido, string temaId = null, Jogador atacante = null, bool crise = false, bool bemestar = false)
    {
        // Esconde a explicacao
        if (telaPergunta != null )
        {
            if (aberto)
            {
                return;
            }
            clicado = false;

            txtExplicacao.text = "";
            txtExplicacao.gameObject.SetActive(false);

            // An explicit temaId wins; otherwise a theme is drawn among those still holding unused
            // questions, which gives null when none is left.
            string temaSelecionado = temaId ?? SortearTemaDisponivel();
            // se for uma crise (jogador em perigo sendo atacado ou aleatorio) força tema aleatorio
            if (crise || atacante != null)
            {
                // An attack or a crisis replaces any theme, including one passed in, with the
                // random-question theme.
                temaSelecionado = "aleatoria";
            }
            if (temaSelecionado == null)
            {
                Debug.LogWarning("[PerguntaResponder] Não há mais perguntas disponíveis em nenhum tema!");
                Partida.GetPartida().FinalizarJogo("Não há mais perguntas disponíveis!");
                return;
            }

            // Desativar informação caso possua
            if (ultimaMoldura != null)
            {
                ultimaMoldura.SetActive(false);
            }

            // Pega a moldura via hierarquia do Visual
            GameObject moldura = visual.transform.Find(temaSelecionado)?.gameObject;

            if (moldura == null )
            {
                Debug.LogError($"[PerguntaResponder] Moldura não encontrada para o tema '{temaSelecionado}'");
                return;
            }
            ultimaMoldura = moldura;

            // Kept for Encerrar and ExibirBotaoExplicacao, which close the frame and decide the
            // explanation button from this theme.
            temaDefinido = temaSelecionado;

            ExibirBotaoExplicacao();

            // When the screen is already active, this call only hides it and its frame and shows
            // no new question; the theme, frame and button were already updated above.
            if (telaPergunta.activeSelf == true)   // Já tem uma pergunta aberta
            {
                telaPergunta.SetActive(false);
                moldura.SetActive(false);
            }
            else
            {
                // Faz todas as alternativas reaparecerem ao exibir pergunta nova
                txtAlternativaA.color = HexToColor("");
                txtAlternativaB.color = HexToColor("");
                txtAlternativaC.color = HexToColor("");

                if (txtAlternativaA.gameObject.activeSelf)
                {
                    txtAlternativaA.gameObject.SetActive(false);
                }
                if (txtAlternativaB.gameObject.activeSelf)
                {
                    txtAlternativaB.gameObject.SetActive(false);
                }
                if (txtAlternativaC.gameObject.activeSelf)
                {
                    txtAlternativaC.gameObject.SetActive(false);
                }

                // The target is looked up first by color and then by name; a null or unmatched
                // string falls back to the player whose turn it is.
                Jogador jogador = null;
                if (jogadorPunido != null)
                {
                    jogador = Partida.GetPartida().getJogadorPorCor(jogadorPunido);
                    if (jogador == null) jogador = Partida.GetPartida().getJogadorPorNome(jogadorPunido);
                }
                if (jogador == null) jogador = Turno.getJogadorAtual();

                // Modo Teste
                if (Partida.GetPartida().ModoTeste())
                {
                    // In test mode the theme and difficulty filters are not used.
                    pergunta = BancoDeDados.GetBancoDeDados().CriarPerguntaFalsaParaTestes();
                    Debug.Log("Retornando pergunta falsa. (Modo teste ativado)");
                }
                else if (temaSelecionado == "aleatoria")
                {
                    // Crise aleatória (derrota dos desafios): qualquer tema/dificuldade, sem repetição
                    pergunta = BancoDeDados.GetBancoDeDados()
                        .BuscarPerguntaAleatoria(temaSelecionado, -1, perguntasRespondidas.ToList());
                }
                else
                {
                    // Lê dificuldades do LerConfig (string tipo "0,1" ou vazio = todas)
                    List<int> dificuldadesFiltro = ParseDificuldadesConfiguradas();
                    // A null filter means any difficulty; the ids already used in this match are
                    // passed so no question repeats.
                    pergunta = BancoDeDados.GetBancoDeDados()
                        .BuscarPerguntaAleatoria(temaSelecionado, dificuldadesFiltro, perguntasRespondidas.ToList());
                }

                if (pergunta == null)
                {
                    // A themed search that found nothing retries with no theme, so
                    // SortearTemaDisponivel draws again; for "aleatoria" every theme was already
                    // searched, so the match ends instead.
                    if (temaSelecionado == "aleatoria") // outro tema não ajuda: qualquer tema já foi buscado
                    {
                        Partida.GetPartida().FinalizarJogo("Não há mais perguntas disponíveis!");
                        return;
                    }
                    Debug.LogWarning($"[PerguntaResponder] Nenhuma pergunta disponível para o tema '{temaSelecionado}' com o filtro de dificuldades atual. Tentando outro...");
                    ExibirPara(jogadorPunido, null, atacante, crise, bemestar);
                    return;
                }

                if (temaSelecionado == "aleatoria")
                {
                    // Random questions hide the difficulty frame; themed ones show it.
                    dificuldadeMoldura.SetActive(false);
                }
                else
                {
                    dificuldadeMoldura.SetActive(true);
                }
                // Registra o Id da pergunta escolhida para não repetir na partida
                perguntasRespondidas.Add(pergunta.GetId());

                string cor_jogador_atual = GetHexFromCorString(jogador.getCor());
                string difi = "Básico";
                // Difficulty 0, 1 and 2 map to labels; any other value keeps "Básico".
                switch (pergunta.Dificuldade)
                {
                    case 0: difi = "Básico"; break;
                    case 1: difi = "Intermediário"; break;
                    case 2: difi = "Avançado"; break;
                }

                // The title is red for an attack or crisis and blue otherwise, taken from the same
                // color table as the players.
                if ((atacante != null) || crise)
                {
                    txtTitulo.SetText("<color=" + GetHexFromCorString("vermelho") + ">PEÇA EM PERIGO!</color>");
                }
                else
                {
                    txtTitulo.SetText("<color=" + GetHexFromCorString("azul") + ">RESPONDA À CARTA!</color>");
                }
                txtDificuldade.SetText(difi);

                // The header is chosen in the order attacker, crisis, wellness square, plain turn,
                // so an attack with crise also set shows the attack line. Example: a red attacker
                // and a blue target give the attacker name in #c52128 and the target name in
                // #0565a8.
                if (atacante != null)
                {
                    var corAtac = GetHexFromCorString(atacante.getCor());
                    var corAlvo = GetHexFromCorString(jogador.getCor());
                    txtEquipe.SetText($"<color={corAtac}>{atacante.getNome()}</color> ESTÁ ATACANDO <color={corAlvo}>{jogador.getNome()}</color>");
                }
                else if (crise)
                {
                    var corAlvo = GetHexFromCorString(jogador.getCor());
                    txtEquipe.SetText($"A PEÇA DE <color={corAlvo}>{jogador.getNome()}</color> ESTÁ EM CRISE");
                }
                else if(bemestar)
                {
                    txtEquipe.SetText($"<color={cor_jogador_atual}>{jogador.getNome()}</color> ESTÁ EM UMA CASA DE BEM-ESTAR!");
                }
                else
                {
                    txtEquipe.SetText($"AGORA É A VEZ DE <color={cor_jogador_atual}>{jogador.getNome()}</color>");
                }

                txtEnunciado.text = pergunta.Enunciado;

                txtAlternativaA.text = "A) " + pergunta.GetAlternativaA().Texto;
                txtAlternativaB.text = "B) " + pergunta.GetAlternativaB().Texto;
                txtAlternativaC.text = "C) " + pergunta.GetAlternativaC().Texto;

                // Stays until RunTimerCoroutine writes the first count.
                txtTempo.SetText("Aguardando");

                moldura.SetActive(true);

                telaPergunta.SetActive(true);
                
                clicado = false;

                // Marked open before the coroutine starts, so a new ExibirPara during the
                // three-second wait is ignored.
                aberto = true;
                // start sequence coroutine (waits 3s then shows alternatives and starts timer)
                if (sequenceCoroutine != null)
                {
                    // Any earlier reveal sequence is stopped first so that only one of them can
                    // start a timer.
                    StopCoroutine(sequenceCoroutine);
                }
                sequenceCoroutine = StartCoroutine(ShowQuestionSequence());
            }
        }
    }

    // Converte a string "0,1,2" em List<int>. Retorna null se a string estiver vazia
    // ou se o parse falhar — null significa "buscar de qualquer dificuldade".
    private List<int> ParseDificuldadesConfiguradas()
    {
        // A missing key gives an empty string, which is treated as no filter.
        string raw = LerConfig.opcoes.GetValueOrDefault("dificuldade", "");
        if (string.IsNullOrWhiteSpace(raw)) return null;

        // Example: "2, 0, x, 5,0" splits and trims to 2, 0, x, 5, 0; x fails to parse, 5 is
        // outside 0..2 and the repeated 0 is dropped, leaving [0, 2].
        List<int> lista = raw
            .Split(',')
            .Select(s => s.Trim())
            .Where(s => int.TryParse(s, out _))
            .Select(s => int.Parse(s))
            .Where(n => n >= 0 && n <= 2)
            .Distinct()
            .OrderBy(n => n)
            .ToList();

        // A string with no valid number also means no filter.
        if (lista.Count == 0) return null;
        // Se o jogador marcou todas, devolve null (= sem filtro)
        if (lista.Count == 3 && lista.Contains(0) && lista.Contains(1) && lista.Contains(2)) return null;

        return lista;
    }

    /// <summary>
    /// Runs once per shown question and ends by handing over to the countdown; CancelTimerIfRunning
    /// stops it if an answer arrives during the wait.
    /// </summary>
    private IEnumerator ShowQuestionSequence()
    {
        // wait 3 seconds before showing alternatives and starting timer
        float wait = 3f;
        float elapsed = 0f;
        // Adds up Time.deltaTime, which follows Time.timeScale, so the wait stretches when the
        // game is slowed and stops while it is paused.
        while (elapsed < wait)
        {
            elapsed += Time.deltaTime;
            yield return null;
        }

        // reactivate alternative objects and set default color
        txtAlternativaA.gameObject.SetActive(true);
        txtAlternativaB.gameObject.SetActive(true);
        txtAlternativaC.gameObject.SetActive(true);

        // White replaces whatever color the alternatives got while the question was prepared.
        txtAlternativaA.color = Color.white;
        txtAlternativaB.color = Color.white;
        txtAlternativaC.color = Color.white;

        // cleanup any existing timer (safety)
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }

        //Dificuldade fácil: 30 segundos
        //Dificuldade média: 40 segundos
        //Dificuldade avançada: 45 segundos
        float tempoMaximo = 30f;
        // Example: difficulty 1 gives 40 seconds; values other than 1 and 2 get 30 seconds, like
        // difficulty 0.
        switch (pergunta.Dificuldade)
        {
            case 1:
                tempoMaximo = 40f;
                break;
            case 2:
                tempoMaximo = 45f;
                break;
            default:
                tempoMaximo = 30f;
                break;
        }

        // start countdown
        timerCoroutine = StartCoroutine(RunTimerCoroutine(tempoMaximo));
        // Cleared so that CancelTimerIfRunning does not try to stop a routine that has already
        // finished.
        sequenceCoroutine = null;
    }

    /// <summary>
    /// Counts down from seconds and, on reaching zero, treats the question as unanswered.
    /// </summary>
    private IEnumerator RunTimerCoroutine(float seconds)
    {
        timerRemaining = seconds;

        while (timerRemaining > 0f)
        {
            // Rounding up shows 30s during the whole first second and keeps 1s until the time is
            // fully gone, e.g. 0.2 seconds left shows "1s".
            int shown = Mathf.CeilToInt(timerRemaining);
            txtTempo.SetText(shown.ToString() + "s");

            timerRemaining -= Time.deltaTime;
            yield return null;
        }
        
        // Blocks any click that arrives after the time ran out and lets the explanation open.
        clicado = true;
        txtTempo.SetText("Acabou!");
        Alternativa correta = null;
        // If more than one alternative were marked correct, the later check wins, so C beats B and
        // B beats A.
        if (pergunta.GetAlternativaA().Correta) { correta = pergunta.GetAlternativaA(); }
        if (pergunta.GetAlternativaB().Correta) { correta = pergunta.GetAlternativaB(); }
        if (pergunta.GetAlternativaC().Correta) { correta = pergunta.GetAlternativaC(); }
        if (correta != null)
        {
            if (correta.Letra == 'A') { txtAlternativaA.color = HexToColor("#1ea84a"); }
            if (correta.Letra == 'B') { txtAlternativaB.color = HexToColor("#1ea84a"); }
            if (correta.Letra == 'C') { txtAlternativaC.color = HexToColor("#1ea84a"); }
        }
        ExibirBotaoExplicacao();
        if (turno != null)
        {
            // Running out of time counts as a wrong answer.
            turno.ResolverPergunta(false);
        }

        // Cleared before the delayed close, so a later CancelTimerIfRunning does nothing.
        timerCoroutine = null;
        // Só encerra se a explicação não tiver sido ativada
        Invoke("Encerrar", 6f);
    }
    /// <summary>
    /// Stops both the countdown and the reveal wait, so after a click neither the timeout path runs
    /// nor a timer starts late.
    /// </summary>
    private void CancelTimerIfRunning()
    {
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }

        // also cancel the sequence coroutine if still waiting
        if (sequenceCoroutine != null)
        {
            StopCoroutine(sequenceCoroutine);
            sequenceCoroutine = null;
        }
    }

    // Escolhe aleatoriamente um tema em uso que ainda tem perguntas não repetidas
    private string SortearTemaDisponivel()
    {
        // Only themes in use are considered, and each counts only if the database still has
        // questions outside the used ids.
        var temasComPerguntas = Tema.GetTemasEmUso()
            .Where(t => BancoDeDados.GetBancoDeDados()
                .TemPerguntasDisponiveis(t.GetId(), perguntasRespondidas.ToList()))
            .ToList();

        if (temasComPerguntas.Count == 0) return null;

        // Range with int bounds excludes the maximum, so idx is always a valid index.
        int idx = UnityEngine.Random.Range(0, temasComPerguntas.Count);
        return temasComPerguntas[idx].GetId();
    }

    // Maintain previous API for compatibility
    public void Exibir()
    {
        // A null target means the current turn player with a drawn theme.
        ExibirPara(null);
    }

    /// <summary>
    /// Button handlers; each passes its own text so that only the clicked option is colored.
    /// </summary>
    public void AlternativaA()
    {
        SelecionarAlternativa(txtAlternativaA, pergunta, 'A');
    }
    public void AlternativaB()
    {
        SelecionarAlternativa(txtAlternativaB, pergunta, 'B');
    }
    public void AlternativaC()
    {
        SelecionarAlternativa(txtAlternativaC, pergunta, 'C');
    }

    private void SelecionarAlternativa(TextMeshProUGUI txt, Pergunta pergunta, char alternativaMarcada)
    {
        // Only the first click counts; the timer sets the same flag when the time runs out.
        if (clicado)
        {
            return;
        }
        clicado = true;
        // Can still be running if fast response
        CancelTimerIfRunning();

        // Reset so that the new coloring does not mix with an earlier one.
        txtAlternativaA.color = Color.white;
        txtAlternativaB.color = Color.white;
        txtAlternativaC.color = Color.white;

        Alternativa alternativaEscolhida = null;
        Alternativa alternativaCorreta = null;

        if (pergunta.GetAlternativaA().Correta) { alternativaCorreta = pergunta.GetAlternativaA(); }
        if (pergunta.GetAlternativaB().Correta) { alternativaCorreta = pergunta.GetAlternativaB(); }
        if (pergunta.GetAlternativaC().Correta) { alternativaCorreta = pergunta.GetAlternativaC(); }

        if (alternativaMarcada == 'A') { alternativaEscolhida = pergunta.GetAlternativaA(); }
        if (alternativaMarcada == 'B') { alternativaEscolhida = pergunta.GetAlternativaB(); }
        if (alternativaMarcada == 'C') { alternativaEscolhida = pergunta.GetAlternativaC(); }

        // A right answer turns green; a wrong one turns red and the correct one is marked green
        // beside it.
        if (alternativaEscolhida.Correta)
        {
            txt.color = HexToColor("#1ea84a");
        }
        else
        {
            txt.color = HexToColor("#c52128");

            if (alternativaCorreta != null)
            {
                if (alternativaCorreta.Letra == 'A') { txtAlternativaA.color = HexToColor("#1ea84a"); }
                if (alternativaCorreta.Letra == 'B') { txtAlternativaB.color = HexToColor("#1ea84a"); }
                if (alternativaCorreta.Letra == 'C') { txtAlternativaC.color = HexToColor("#1ea84a"); }
            }
        }
        // Refreshes the button label to "Conferir" now that clicado is true.
        ExibirBotaoExplicacao();

        // Scoring goes through NotificarTurno; the panel closes five seconds later unless the
        // explanation is open by then.
        NotificarTurno(alternativaEscolhida);
        Invoke("Encerrar", 5f);
    }

    public bool EstaVendoExplicacao()
    {
        return verExplicacao;
    }

    public void ExibirBotaoExplicacao()
    {
        // Random questions never offer an explanation.
        if(temaDefinido == "aleatoria")
        {
            botaoExplicacao.SetActive(false);
            return;
        } else
        {
            // The label reads "Aguardando" before an answer and "Conferir" after it; the closed
            // sprite is restored each time.
            if (clicado == false)
            {
                txtExplicacaoDisponivel.text = "Aguardando";
            } else
            {
                txtExplicacaoDisponivel.text = "Conferir";
            }
            explicacaoImagem.sprite = explicacaoFechado;
            botaoExplicacao.SetActive(true);
        }
    }
    /// <summary>
    /// Toggles: the first call after an answer shows the explanation, the next call closes the
    /// panel; before an answer it does nothing.
    /// </summary>
    public void exibirExplicacao()
    {
        if (clicado == false)
        {
            return;
        } if (verExplicacao)
        {
            verExplicacao = false;
            Encerrar();
            return;
        }
        else
        {
            verExplicacao = true;
            txtExplicacaoDisponivel.text = "Fechar";
        }
        

        // The question view is reused: title and header are replaced, slot A shows the correct
        // alternative with its own letter, and B and C are emptied.
        txtTitulo.text = "EXPLICAÇÃO";
        txtEquipe.SetText("");

        // Obtém a alternativa correta
        Alternativa alternativaCorreta = pergunta.GetAlternativaCorreta();

        // Remove cores antigas
        txtAlternativaC.color = HexToColor("");

        txtAlternativaB.color = HexToColor("");

        // Exibe apenas a alternativa correta
        txtAlternativaA.text = alternativaCorreta.Letra + ") " + alternativaCorreta.Texto;
        txtAlternativaA.color = HexToColor("#1ea84a");

        txtAlternativaC.text = ""; 
        txtAlternativaB.text = ""; 

        // Exibe a justificativa do SQL
        txtExplicacao.text = alternativaCorreta.Justificativa;
        // Shows the justification stored with the correct alternative.
        txtExplicacao.gameObject.SetActive(true);

        explicacaoImagem.sprite = explicacaoAberto;
    }

    public void FecharManual()
    {
        // Clears the flag first, since Encerrar refuses to close while an explanation is shown.
        verExplicacao = false;
        Encerrar();
    }

    public void Encerrar()
    {
        // A scheduled close that arrives while the explanation is open is ignored; closing then
        // happens through exibirExplicacao or FecharManual.
        if(verExplicacao)
        {
            return;
        }
        
        aberto = false;
        CancelInvoke("Encerrar"); // fechada antes da hora: o fechamento agendado não fecha a próxima

        txtExplicacao.text = "";
        txtExplicacao.gameObject.SetActive(false);

        // Pega a moldura da vez
        GameObject moldura = visual.transform.Find(temaDefinido)?.gameObject;
        // Uses temaDefinido, so the frame closed is the one for the theme last set in ExibirPara.
        moldura.SetActive(false);

        telaPergunta.SetActive(false);
    }

    // Método auxiliar para converter hex em Color do Unity
    private Color HexToColor(string hex)
    {
        // Strings that TryParseHtmlString cannot read give white.
        if (ColorUtility.TryParseHtmlString(hex, out Color color))
            return color;
        else
            return Color.white; // fallback se algo der errado
    }

    private static string GetHexFromCorString(string cor)
    {
        // The match ignores case; empty or unknown colors give white. Example: "Verde" becomes
        // "#1ea84a".
        if (string.IsNullOrEmpty(cor)) return "#FFFFFF";
        switch (cor.ToLower())
        {
            case "amarelo": return "#eab51f";
            case "verde": return "#1ea84a";
            case "vermelho": return "#c52128";
            case "azul": return "#0565a8";
            default: return "#FFFFFF";
        }
    }

    public void NotificarTurno(Alternativa alternativaSelecionada)
    {
        // Correctness is decided by Pergunta.EstaCorreta; without a Turno the result is only
        // shown, not scored.
        bool acertou = pergunta.EstaCorreta(alternativaSelecionada);
        if (turno != null)
        {
            turno.ResolverPergunta(acertou);
        }
    }

    public bool EstaRespondendo()
    {
        return telaPergunta.active;
    }

    // Propriedade para indicar se o pergunta responder está visível
    public bool estaVisivel => this.gameObject.activeSelf;

    // Indica se há uma pergunta em andamento
    public bool EstaPerguntaEmAndamento()
    {
        // True while a question screen is showing, including the explanation view.
        return telaPergunta.activeSelf;
    }
}
