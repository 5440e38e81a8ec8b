/*
 * Every second a coroutine writes the current match's elapsed time and its formatted time limit
 * into two labels, and does nothing while Partida.GetPartida returns null.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections;

public class TimerScript : MonoBehaviour
{
    public TextMeshProUGUI timer;
    public TextMeshProUGUI tempoMaximo;
    void Start()
    {
        // inicia a rotina que atualiza a cada 1 segundo
        StartCoroutine(AtualizarTexto());
    }

    IEnumerator AtualizarTexto()
    {
        while (true)
        {
            Atualizar();
            yield return new WaitForSeconds(1f); // espera 1 segundo
        }
    }

    public void Atualizar()
    {
        Partida p = Partida.GetPartida();
        if (p != null)
        {   
            TimeSpan t = TimeSpan.FromSeconds(p.GetTimer());
            // GetTimer is read as seconds: 3725 gives 1 h 2 min 5 s, shown as 'Tempo: 01:02:05',
            // while 125 gives 'Tempo: 02:05'.
            if(t.Hours > 0)
                timer.text = $"Tempo: {t.Hours:D2}:{t.Minutes:D2}:{t.Seconds:D2}"; // HH:MM:SS
            else
                timer.text = $"Tempo: {t.Minutes:D2}:{t.Seconds:D2}"; // MM:SS

            tempoMaximo.text = p.TempoMaximoFormatado();
        }
    }
}
