/*
 * Shows a timed toast through one scene-wide instance that Awake registers, so static callers such
 * as LerConfig and MenuGerenciar need no reference to it. Each message replaces the previous one
 * and restarts the hide timer; calls made with no instance or text component do nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Mensagem : MonoBehaviour
{
    public TextMeshProUGUI texto;
    private static Mensagem instancia;
    private Coroutine toastCoroutine;

    void Awake()
    {
        instancia = this;
    }

    void Start()
    {
        if (texto != null)
        {
            texto.enabled = false;
            texto.text = "";
        }
    }

    public static void Atualizar(string mensagem, bool erro = false, float duracao = 5f)
    {
        if (instancia == null || instancia.texto == null)
        {
            return;
        }

        instancia.MostrarToast(mensagem, erro, duracao);
    }

    private void MostrarToast(string mensagem, bool erro = false, float duracao = 5f)
    {
        // Stopping the old coroutine keeps an earlier message's timer from hiding this one early.
        if (toastCoroutine != null)
        {
            StopCoroutine(toastCoroutine);
        }

        texto.text = mensagem;
        texto.enabled = true;

        if (ColorUtility.TryParseHtmlString(erro ? "#c72229" : "#1daa4a", out Color c))
        {
            texto.color = c;
        }

        toastCoroutine = StartCoroutine(EsconderDepoisDe(duracao));
    }

    private IEnumerator EsconderDepoisDe(float segundos)
    {
        yield return new WaitForSeconds(segundos);
        texto.enabled = false;
    }
}
