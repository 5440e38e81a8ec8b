/*
 * On Start, writes the fixed version string with a Portuguese label into hud.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class Versao : MonoBehaviour
{

    public TextMeshProUGUI hud;

    private String versao = "1.0.0";

    void Start()
    {
        hud.SetText("Versão do jogo: " + versao);
    }

    void Update()
    {
        
    }
}
