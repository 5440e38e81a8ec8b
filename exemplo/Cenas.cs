// As cenas Menu, Partida e Vitoria, montadas em código como o editor da Unity as guardaria:
// os objetos, os seus nomes, as referências do Inspector e o OnClick de cada botão. A arte é vazia.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the Menu, Partida and Vitoria scenes in code, wiring component fields and button
/// listeners the way the Inspector would.
/// </summary>
public static class Cenas
{
    /// <summary>
    /// The index c is shared with Curtas and Sufixos, so all three arrays must keep the same color
    /// order. For example, c = 1 gives "verde", "vd" and "Vd".
    /// </summary>
    public static readonly string[] Cores = { "amarelo", "verde", "vermelho", "azul" };
    /// <summary>
    /// Short color forms used in fim_ object names and as Torres.cor.
    /// </summary>
    private static readonly string[] Curtas = { "am", "vd", "vm", "az" };
    /// <summary>
    /// Suffixes for base, Peca, Torre, hud and jogando object names. For example, green piece 3 is
    /// "PecaVd_3" on "baseVd_3".
    /// </summary>
    private static readonly string[] Sufixos = { "Am", "Vd", "Vm", "Az" };

    /// <summary>
    /// Must run before any of these names is loaded. Jogo.Abrir calls it right before
    /// LoadScene("Menu").
    /// </summary>
    public static void Registrar()
    {
        SceneManager.RegistrarCena("Menu", Menu);
        SceneManager.RegistrarCena("Partida", Partida);
        SceneManager.RegistrarCena("Vitoria", Vitoria);
    }

    /// <summary>
    /// A null pai leaves the object at the root. Passing ativo false creates it inactive, which
    /// hides it and its children from Jogo.Clicar and Jogo.Tela.
    /// </summary>
    private static GameObject Objeto(string nome, GameObject pai = null, bool ativo = true)
    {
        var objeto = new GameObject(nome);
        objeto.transform.parent = pai?.transform;
        objeto.SetActive(ativo);
        return objeto;
    }

    private static TextMeshProUGUI Texto(string nome, GameObject pai = null, bool ativo = true) =>
        Objeto(nome, pai, ativo).AddComponent<TextMeshProUGUI>();

    /// <summary>
    /// Adds the listener at runtime, which stands in for the OnClick list that the editor would
    /// save.
    /// </summary>
    private static Button Botao(GameObject objeto, UnityAction aoClicar)
    {
        var botao = objeto.AddComponent<Button>();
        botao.onClick.AddListener(aoClicar);
        return botao;
    }

    /// <summary>
    /// Creates a new object named nome under pai and makes it the button.
    /// </summary>
    private static Button Botao(string nome, GameObject pai, UnityAction aoClicar) => Botao(Objeto(nome, pai), aoClicar);

    private static void Menu()
    {
        // Runs before Tema.temas is enumerated further down, so the theme list is filled when the
        // theme buttons are built.
        Tema.Setup();
        var menu = Objeto("MenuGerenciar").AddComponent<MenuGerenciar>();
        // nomePartida is private, so it is set by reflection to the scene name registered above.
        // If the field is renamed, GetField returns null and building the menu throws.
        typeof(MenuGerenciar).GetField("nomePartida", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(menu, "Partida");
        // The click creates the match first and only then starts it.
        Botao("criar", null, () => { menu.CriarPartida(); menu.Iniciar(); });
        Botao("sair", null, menu.Sair);

        var mensagem = Objeto("mensagem").AddComponent<Mensagem>();
        mensagem.texto = mensagem.gameObject.AddComponent<TextMeshProUGUI>();
        Objeto("versao").AddComponent<Versao>().hud = Texto("txtVersao");

        // Names each field by its color because the console command "digita verde ..." finds the
        // field with GameObject.Find by that name.
        foreach (string cor in Cores)
        {
            Objeto(cor).AddComponent<LerNome>().gameObject.AddComponent<TextMeshProUGUI>();
        }

        var config = Objeto("Config").AddComponent<LerConfig>();
        config.txtDificuldade = Texto("txtDificuldade");
        config.txtTempoMaximo = Texto("txtTempoMaximo");
        config.txtTemas = Texto("txtTemas");
        // Both option screens start inactive, so the buttons inside them cannot be clicked until a
        // screen is shown.
        config.telaDificuldades = Objeto("telaDificuldades", null, false);
        config.telaTemas = Objeto("telaTemas", null, false);
        Botao("ExibirDificuldades", null, config.ExibirDificuldades);
        Botao("addDificuldade", null, config.addDificuldade);
        Botao("removeDificuldade", null, config.removeDificuldade);
        Botao("addTempo", null, config.addTempo);
        Botao("removeTempo", null, config.removeTempo);
        Botao("exibirTemas", null, config.exibirTemas);
        for (int nivel = 0; nivel <= 2; nivel++)
        {
            // The lambda needs a per-iteration copy. The for variable is shared, so without the
            // copy every button would pass 3.
            int n = nivel;
            Botao("dificuldade_" + n, config.telaDificuldades, () => config.ToggleDificuldade(n));
        }

        var temas = Objeto("Temas").AddComponent<TemasGerenciar>();
        temas.textosTemas = new List<TextMeshProUGUI>();
        // "aleatoria" gets no toggle because it is not a selectable theme. Each toggle is a text
        // named by the theme id under telaTemas.
        foreach (Tema tema in Tema.temas.Values.Where(t => t.GetId() != "aleatoria"))
        {
            var texto = Texto(tema.GetId(), config.telaTemas);
            texto.text = tema.GetNome();
            // The listener takes no argument. Jogo.Clicar sets
            // EventSystem.current.currentSelectedGameObject to the clicked text just before
            // invoking it.
            Botao(texto.gameObject, temas.AlternarTema);
            temas.textosTemas.Add(texto);
        }
        Botao("MarcarTodos", config.telaTemas, temas.MarcarTodos);
        Botao("DesmarcarTodos", config.telaTemas, temas.DesmarcarTodos);
        Botao("AlternarTemaTodos", config.telaTemas, temas.AlternarTemaTodos);
    }

    private static void Partida()
    {
        // O tabuleiro: casas, fins de caminho, bases e peças, antes de Pecas e Turno
        for (int i = 1; i <= 48; i++) Objeto("casa_" + i).transform.position = new Vector3(i * 100, 0, 0);
        // Keeps the pieces by color so their buttons can be wired after Turno exists.
        var pecasPorCor = new List<GameObject>[4];
        for (int c = 0; c < 4; c++)
        {
            pecasPorCor[c] = new List<GameObject>();
            for (int k = 1; k <= 4; k++)
            {
                // End squares sit above the board and bases below it. For example, c = 1, k = 3
                // puts "fim_vd3" at (300, 2000) and "baseVd_3" at (300, -2000).
                Objeto("fim_" + Curtas[c] + k).transform.position = new Vector3(k * 100, 1000 * (c + 1), 0);
                var baseCor = Objeto("base" + Sufixos[c] + "_" + k);
                baseCor.transform.position = new Vector3(k * 100, -1000 * (c + 1), 0);
                var peca = Objeto("Peca" + Sufixos[c] + "_" + k);
                // Every piece starts on its own base.
                peca.transform.position = baseCor.transform.position;
                pecasPorCor[c].Add(peca);
            }
        }

        var pecas = Objeto("Pecas").AddComponent<Pecas>();
        var regras = Objeto("Regras").AddComponent<Regras>();
        var dado = Objeto("Dado").AddComponent<Dado>();
        var pergunta = Objeto("Pergunta").AddComponent<PerguntaResponder>();
        var turno = Objeto("Turno").AddComponent<Turno>();
        // Chained assignment gives Pecas, Regras and Turno the same Dado instance. The same holds
        // for the Turno and Pecas shared on the next lines.
        pecas.dado = regras.dado = turno.dado = dado;
        pecas.turno = regras.turno = pergunta.turno = turno;
        regras.pecas = turno.pecas = pecas;
        turno.regras = regras;
        turno.perguntaResponder = pergunta;

        for (int c = 0; c < 4; c++)
        {
            for (int k = 0; k < 4; k++)
            {
                // The index is 0 to 3 within a color and the color is not passed, so piece k of
                // every color sends the same index.
                int indice = k;
                Botao(pecasPorCor[c][k], () => turno.JogadorClicouNaPeca(indice));
            }
        }

        turno.torresDisponiveis = new List<Torres>();
        // The array holds Pecas' own tower lists, so each Add further down fills those lists
        // directly.
        var torresPorCor = new[] { pecas.torresAmarelo, pecas.torresVerde, pecas.torresVermelho, pecas.torresAzul };
        for (int c = 0; c < 4; c++)
        {
            // Two towers per color, for example "TorreVm_1" and "TorreVm_2", each tagged with the
            // short color.
            for (int k = 1; k <= 2; k++)
            {
                var torre = Objeto("Torre" + Sufixos[c] + "_" + k).AddComponent<Torres>();
                torre.pecas = pecas;
                torre.regras = regras;
                torre.turno = turno;
                torre.cor = Curtas[c];
                // torre is declared inside the loop, so each lambda captures its own tower.
                torre.btn = Botao(torre.gameObject, () => turno.JogadorClicouNaTorre(torre));
                torresPorCor[c].Add(torre.gameObject);
                turno.torresDisponiveis.Add(torre);
            }
        }

        // Each face sprite is named after its value, faces[v - 1] being named v. Jogo.Tela prints
        // the dice from these names.
        dado.faces = Enumerable.Range(1, 6).Select(v => new Sprite { name = v.ToString() }).ToArray();
        dado.imgDado1 = Objeto("dado1").AddComponent<Image>();
        dado.imgDado2 = Objeto("dado2").AddComponent<Image>();
        Botao(dado.imgDado1.gameObject, () => dado.SelecionarDado(1));
        Botao(dado.imgDado2.gameObject, () => dado.SelecionarDado(2));
        Botao("rodar", null, turno.EsperandoPlayerClique);

        // A carta de pergunta: uma moldura por tema, "aleatoria" também
        pergunta.visual = Objeto("visual", pergunta.gameObject);
        foreach (Tema tema in Tema.temas.Values)
        {
            Texto(tema.GetId(), pergunta.visual, false).text = tema.GetNome();
        }
        // The question screen starts hidden. Its texts and answer buttons are children, so they
        // count as active only once it is shown.
        pergunta.telaPergunta = Objeto("telaPergunta", pergunta.visual, false);
        var tela = pergunta.telaPergunta;
        pergunta.txtTitulo = Texto("titulo", tela);
        pergunta.txtEquipe = Texto("equipe", tela);
        pergunta.dificuldadeMoldura = Objeto("dificuldadeMoldura", tela);
        pergunta.txtDificuldade = Texto("dificuldade", pergunta.dificuldadeMoldura);
        pergunta.txtEnunciado = Texto("enunciado", tela);
        pergunta.txtAlternativaA = Texto("alternativaA", tela);
        pergunta.txtAlternativaB = Texto("alternativaB", tela);
        pergunta.txtAlternativaC = Texto("alternativaC", tela);
        // Each answer button sits on its alternative's text object.
        Botao(pergunta.txtAlternativaA.gameObject, pergunta.AlternativaA);
        Botao(pergunta.txtAlternativaB.gameObject, pergunta.AlternativaB);
        Botao(pergunta.txtAlternativaC.gameObject, pergunta.AlternativaC);
        pergunta.txtTempo = Texto("cronometro", tela);
        // The explanation text starts inactive. The explicacao object carries the button, the
        // image and its label.
        pergunta.txtExplicacao = Texto("explicacaoTexto", tela, false);
        pergunta.botaoExplicacao = Objeto("explicacao", tela);
        Botao(pergunta.botaoExplicacao, pergunta.exibirExplicacao);
        pergunta.explicacaoImagem = pergunta.botaoExplicacao.AddComponent<Image>();
        pergunta.txtExplicacaoDisponivel = Texto("explicacaoBotao", pergunta.botaoExplicacao);
        pergunta.explicacaoAberto = new Sprite { name = "aberto" };
        pergunta.explicacaoFechado = new Sprite { name = "fechado" };

        // O HUD de cada equipe, com o nome que PartidaGerenciar preenche
        var huds = new GameObject[4];
        var nomes = new List<TextMeshProUGUI>();
        var jogando = new TextMeshProUGUI[4];
        for (int c = 0; c < 4; c++)
        {
            // Each HUD holds a name text named by Cores[c], which is why nomes follows Cores order
            // when it is given to overlay.equipes.
            huds[c] = Objeto("hud" + Sufixos[c]);
            nomes.Add(Texto(Cores[c], huds[c]));
            // The "jogando" markers are created inactive at the root, outside the HUDs.
            jogando[c] = Texto("jogando" + Sufixos[c], null, false);
        }
        turno.hudAmarelo = huds[0]; turno.hudVerde = huds[1]; turno.hudVermelho = huds[2]; turno.hudAzul = huds[3];
        turno.jogandoAmarelo = jogando[0]; turno.jogandoVerde = jogando[1]; turno.jogandoVermelho = jogando[2]; turno.jogandoAzul = jogando[3];
        // Four ranking texts named ranking_1 to ranking_4.
        turno.txtRankingPosicoes = Enumerable.Range(1, 4).Select(i => Texto("ranking_" + i)).ToArray();
        turno.tabuleiro = Objeto("tabuleiro", null, false);
        turno.sombra = Objeto("sombra", null, false);
        turno.textoTurno = Texto("textoTurno", null, false);
        turno.JogandoAgora = Texto("JogandoAgora");
        turno.hudTurno = Objeto("hudTurno", null, false);
        turno.turnoNome = Texto("turnoNome", turno.hudTurno);
        turno.turnoAcao = Texto("turnoAcao", turno.hudTurno);

        var relogio = Objeto("Timer").AddComponent<TimerScript>();
        relogio.timer = Texto("tempo");
        relogio.tempoMaximo = Texto("tempoMaximo");
        var overlay = Objeto("Overlay").AddComponent<PartidaGerenciar>();
        overlay.tempo = Texto("tempoDecorrido");
        // Timer and overlay share one tempoMaximo text object.
        overlay.tempoMaximo = relogio.tempoMaximo;
        overlay.sair = Objeto("sairPartida").AddComponent<Button>();
        overlay.opcoes = Objeto("opcoes").AddComponent<Button>();
        overlay.equipes = nomes;

        var demo = Objeto("UIDemo").AddComponent<UIDemo>();
        demo.time = "amarelo";
        demo.output = Texto("demo");
    }

    private static void Vitoria()
    {
        var vitoria = Objeto("Vitoria").AddComponent<VitoriaGerenciar>();
        // Four placement texts named colocacao_1 to colocacao_4.
        vitoria.textosVitoriaRanking = Enumerable.Range(1, 4).Select(i => Texto("colocacao_" + i)).ToArray();
        vitoria.textoTempoTotal = Texto("tempoTotal");
        vitoria.textoTempoMotivo = Texto("motivo");
        Botao("voltarMenu", null, vitoria.VoltarAoMenu);
    }
}
