/*
 * Maps each team color to its upper-cased name in a static dictionary that MenuGerenciar reads;
 * setarCor must set the color key before lerNome, and a blank name removes that color's entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LerNome : MonoBehaviour
{
    public static Dictionary<string, string> jogadores = new Dictionary<string, string>();
    private string nome;
    private string cor;

    public string getNome()
    {
        return nome;
    }

    public void setarCor(string cor)
    {
        this.cor = cor;
    }

    public void lerNome(string nome)
    {
        if (nome == null || string.IsNullOrWhiteSpace(nome))
        {
            jogadores.Remove(cor);
            return;
        }

        if (jogadores.ContainsKey(cor))
        {
            jogadores.Remove(cor);
        }

        this.nome = nome;
        jogadores.Add(cor, nome.ToUpper());
    }
}
