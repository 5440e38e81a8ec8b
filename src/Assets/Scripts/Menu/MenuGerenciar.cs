/*
 * Drives the start menu: on start it prepares themes and the database and clears earlier settings,
 * and its buttons check the choices and launch a match. Iniciar builds a persistent Partida object
 * from the static state in LerConfig and LerNome, fills each empty color with an inactive team,
 * and then loads the match scene. CriarPartida runs the same checks but only reports failures to
 * the player and creates nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuGerenciar : MonoBehaviour
{
    [SerializeField]
    private string nomePartida;
    private GameObject jogo;
    private Partida partida;

    void Start()
    {
        Tema.Setup();

        BancoDeDados.Iniciar(null);

        // Limpando valores armazenados na escolha de configurações
        // antes de prosseguir para a partida.
        LerConfig.opcoes.Clear();
        LerConfig.Limpar();
    }

    public void Iniciar()
    {
        if (LerNome.jogadores.Count < 2)
        {
            return;
        }

        if (Tema.GetTemasEmUso().Count < 1)
        {
            Debug.Log("Nenhum tema selecionado.");
            return;
        }

        if (Partida.GetPartida() != null)
        {
            Debug.Log("Preparando uma nova partida");
        }

        if (LerConfig.dificuldades == null || LerConfig.dificuldades.Count < 1)
        {
            Debug.Log("É necessário definir a dificuldade da partida");
            return;
        }

        jogo = new GameObject("Partida");
        partida = jogo.AddComponent<Partida>();
        // "tempo" is absent from opcoes until a time button is pressed, so the default "0" gives a
        // match with no maximum time.
        string tempo = LerConfig.opcoes.GetValueOrDefault("tempo", "0");

        partida.SetarTempoMaximo(int.Parse(tempo));

        int equipesIniciadas = 0;
        int jogadoresDefinidos = 0;
        foreach (var e in LerNome.jogadores)
        {
            // Counts teams named "0"; when every named team has that name the match runs in test
            // mode.
            if (e.Value == "0")
            {
                Debug.Log("Jogador de nome 0 detectado = " + equipesIniciadas + "/4");
                equipesIniciadas++;
            }

            jogadoresDefinidos++;
            partida.adicionarJogador(e.Value, e.Key);
        }

        // Fills the remaining slots with the first colors not yet taken, so named teams on verde
        // and azul get inactive teams on amarelo and vermelho, for four in all.
        if (jogadoresDefinidos < 4)
        {
            int indiceCor = 0;
            string[] cores = new string[] { "amarelo", "verde", "vermelho", "azul" };

            for (int i = jogadoresDefinidos; i < 4; i++)
            {

                while (indiceCor < cores.Length && partida.getJogadorPorCor(cores[indiceCor]) != null)
                {
                    indiceCor++;
                }

                if (indiceCor >= cores.Length)
                {
                    break;
                }

                partida.adicionarJogador("EQUIPE INATIVA", cores[indiceCor]);
                indiceCor++;
            }
        }

        if (equipesIniciadas == jogadoresDefinidos)
        {
            Debug.Log("Máx jogadores de nome 0 detectado, ativando modo teste.");
            partida.ModoTeste(true);
        }

        DontDestroyOnLoad(jogo);
        SceneManager.LoadScene(nomePartida);

        // LoadScene completes on a later frame, so the match is marked as playing before the new
        // scene's scripts start; the names are cleared afterwards because Partida now holds the
        // teams.
        partida.Iniciar();

        // Limpando valores armazenados na escolha de jogadores antes
        // de prosseguir para a partida.
        LerNome.jogadores.Clear();
    }

    public void CriarPartida()
    {
        if (LerNome.jogadores.Count < 2)
        {
            Mensagem.Atualizar("É necessário nomear pelo menos 2 equipes", true, 5);
            Debug.Log("É necessário ter no mínimo 2 jogadores");
            return;
        }

        int numTemas = Tema.GetTemasEmUso().Count;

        if (LerConfig.dificuldades == null || LerConfig.dificuldades.Count < 1)
        {
            Mensagem.Atualizar("É necessário definir a dificuldade da partida", true, 5);
            return;
        }

        if (numTemas < 1)
        {
            Mensagem.Atualizar("É necessário selecionar ao menos um tema", true, 5);
            return;
        }
    }

    public void Sair()
    {
        Debug.Log("Saindo do jogo");
        Application.Quit();
    }
}
