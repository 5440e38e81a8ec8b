/*
 * Toggles one theme in a shared static selection list and colors its button green while the theme
 * is selected. Because the list is static, it outlives any single button and scene load, and each
 * button puts its own theme into the list when it starts.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelecionarTema : MonoBehaviour
{
    private void Awake()
    {
    }

    /// <summary>
    /// Shared by every button and kept across scene loads.
    /// </summary>
    public static List<Tema> temas = new List<Tema>();

    public string temaId; // Aqui recebe "introducao_sociologia", "ciencia_politica", etc do Inspector
    public TextMeshProUGUI button;
    private void Start()
    {
        // Removing first and then toggling makes every button start with its theme selected, even
        // if the list already held it.
        temas.Remove(Tema.GetTema(temaId)); // a cena carregada de novo: o tema continua selecionado
        Selecionar();
    }
    public void Selecionar()
    {
        Tema tema = Tema.GetTema(temaId);

        if (tema == null)
        {
            Debug.LogWarning("Tema é nulo ao selecionar: " + temaId);
            return;
        }

        bool usandoTema;

        // Each call flips membership, so two clicks return the theme to its earlier state.
        if (temas.Contains(tema))
        {
            temas.Remove(tema);
            usandoTema = false;
        }
        else
        {
            temas.Add(tema);
            usandoTema = true;
        }
        Debug.Log(string.Format("Selecionando {0} = {1}", tema.GetNome(), usandoTema));
        AtualizarVisual(usandoTema);
    }

    private void AtualizarVisual(bool ativo)
    {
        if (ativo)
        {
            button.color = Color.green;
        }
        else
        {
            button.color = Color.white;
        }
    }
}
