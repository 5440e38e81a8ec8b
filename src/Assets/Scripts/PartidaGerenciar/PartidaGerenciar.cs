/*
 * Runs the match screen overlay for the Partida that survives from the menu: it writes each team's
 * name into its label, refreshes the elapsed time once a second while the match runs, and wires
 * the exit button to end the match.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PartidaGerenciar : MonoBehaviour
{
    [Header("Overlay - Contador de tempo")]
    public TextMeshProUGUI tempo;

    [Header("Overlay - Tempo máximo")]
    public TextMeshProUGUI tempoMaximo;

    [Header("Overlay - Botão de sair")]
    public Button sair;

    [Header("Overlay - Botão de opções")]
    public Button opcoes;
    /// <summary>
    /// Read when the component is created, so the Partida must already exist before this scene
    /// loads; if it is null, Start does nothing.
    /// </summary>
    private Partida partida = Partida.GetPartida();

    [Header("Lista de Textos dos nomes das Equipes")]
    public List<TextMeshProUGUI> equipes;

    void Start()
    {
        if (partida == null)
        {
            Debug.Log("Não foi possivel Startar o PartidaGerenciar porque a variavel \"partida\" está nulo.");
            return;
        }

        DefinirJogadores();
        StartCoroutine(DefinirOverlay());

        sair.onClick.AddListener(Sair);
        opcoes.onClick.AddListener(Opcoes);
    }

    void Update()
    {

    }

    private void DefinirJogadores()
    {
        Debug.Log("Definindo textos dos jogadores");

        // Each label's GameObject name is the color used for the lookup.
        foreach (var textMesh in equipes)
        {
            textMesh.text = partida.getJogadorPorCor(textMesh.name).getNome();
            Debug.Log("Definindo textos dos jogadores");
        }
    }

    private IEnumerator DefinirOverlay()
    {
        while (partida.EmJogo())
        {
            tempo.text = partida.TempoFormatado();
            yield return new WaitForSeconds(1);
        }
    }

    public void Opcoes()
    {
        Debug.Log("Botão sem funcionalidade.");
    }

    public void Sair()
    {
        partida.FinalizarJogo("Encerrado pelo administrador!");
    }
}
