/*
 * Holds the match settings chosen in the menu as static state that MenuGerenciar later reads: a
 * set of difficulty levels 0 to 2, a string dictionary of options, and a maximum time in seconds.
 * UI buttons call the toggle and step methods. Each one changes the static value, writes its
 * string form through lerEntrada under "dificuldade" or "tempo", and refreshes the matching label
 * when one is assigned. Because the fields are static, every LerConfig shares them, and Limpar
 * resets them when the menu starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class LerConfig : MonoBehaviour
{
    /// <summary>
    /// Selected difficulty levels; the methods here only ever add 0, 1 or 2.
    /// </summary>
    public static HashSet<int> dificuldades = new HashSet<int>();
    /// <summary>
    /// Latest string value per setting; lerEntrada keeps at most one entry per key by replacing the
    /// old one.
    /// </summary>
    public static Dictionary<string, string> opcoes = new Dictionary<string, string>();
    /// <summary>
    /// Maximum match time in seconds, 0 meaning no limit; addTempo and removeTempo move it along a
    /// fixed ladder of values.
    /// </summary>
    private static int tempo = 0;
    public TextMeshProUGUI txtTempoMaximo;
    public TextMeshProUGUI txtDificuldade;
    public TextMeshProUGUI txtTemas;
    public GameObject telaTemas;
    public GameObject telaDificuldades;

    public static void Limpar()
    {
        dificuldades.Clear();
        opcoes.Clear();
        tempo = 0;
    }

    public void AlternarTema(string id)
    {
        Tema tema = Tema.GetTema(id);

        if (tema == null)
        {
            Debug.Log("Não foi possivel alternar tema: " + id + " é inexistente.");
            return;
        }

        tema.setEmUso(!tema.EmUso());

        Debug.Log(string.Format("Alternando uso do tema {0} = {1}", tema.GetNome(), !tema.EmUso()));
    }

    public void ExibirDificuldades()
    {
        if (telaDificuldades != null)
        {
            bool active = !telaDificuldades.activeSelf;
            telaDificuldades.SetActive(active);
        }
    }

    public void exibirTemas()
    {
        // Themes can only be chosen once at least one difficulty is set, so the player gets an
        // error message for five seconds and the screen stays as it is.
        if (dificuldades == null || dificuldades.Count < 1)
        {
            Debug.Log("É necessário definir a dificuldade primeiro");
            Mensagem.Atualizar("É necessário definir a dificuldade primeiro", true, 5);
            return;
        }

        if (telaTemas != null)
        {
            string formatTxt = "Todos os temas";
            int temasEmUso = Tema.GetTemasEmUso().Count;

            if (temasEmUso != Tema.TotalTemas() - 1)
            {
                formatTxt = string.Format("{0} selecionado(s)", temasEmUso);
            }

            txtTemas.text = formatTxt;
            telaTemas.SetActive(!telaTemas.active);
        }
    }

    /// <summary>
    /// Removes the level if present and adds it if absent; values outside 0 to 2 are rejected with
    /// a warning and nothing changes.
    /// </summary>
    public void ToggleDificuldade(int nivel)
    {
        if (nivel < 0 || nivel > 2)
        {
            Debug.LogWarning(string.Format("Nível de dificuldade inválido: {0}", nivel));
            return;
        }

        if (dificuldades.Contains(nivel))
        {
            dificuldades.Remove(nivel);
        }
        else
        {
            dificuldades.Add(nivel);
        }

        // Faz o lerEntrada mostrar os valores 0, 1, 2 separados por virgula na ordem
        string formattedRes = dificuldades.Count == 0 ? "" : string.Join(",", dificuldades.OrderBy(x => x));

        // The sorted join stores a set built as {2, 0} as "0,2", and an empty set as an empty
        // string instead of removing the key.
        lerEntrada("dificuldade", formattedRes);

        if (txtDificuldade != null)
        {
            txtDificuldade.text = dificuldadeFormatada();
        }

        Debug.Log("Dificuldades atuais: " + formattedRes);
    }

    /// <summary>
    /// Adds the lowest missing level, so repeated presses go {} → {0} → {0,1} → {0,1,2} and then
    /// clear back to {}; a set holding only {1} gains 0 first.
    /// </summary>
    public void addDificuldade()
    {
        if (!dificuldades.Contains(0))
        {
            dificuldades.Add(0);
        }
        else if (!dificuldades.Contains(1))
        {
            dificuldades.Add(1);
        }
        else if (!dificuldades.Contains(2))
        {
            dificuldades.Add(2);
        }
        else
        {
            dificuldades.Clear();
        }

        // Faz o lerEntrada mostrar os valores 0, 1, 2 separados por virgula na ordem
        string formattedRes = dificuldades.Count == 0 ? "" : string.Join(",", dificuldades.OrderBy(x => x));

        lerEntrada("dificuldade", formattedRes);

        if (txtDificuldade != null)
        {
            txtDificuldade.text = dificuldadeFormatada();
        }

        Debug.Log("addDificuldade => " + formattedRes);
    }

    /// <summary>
    /// Removes the highest level present, so {0,1,2} → {0,1} → {0} → {}; an empty set stays empty.
    /// </summary>
    public void removeDificuldade()
    {
        if (dificuldades.Contains(2))
        {
            dificuldades.Remove(2);
        }
        else if (dificuldades.Contains(1))
        {
            dificuldades.Remove(1);
        }
        else if (dificuldades.Contains(0))
        {
            dificuldades.Remove(0);
        }
        else
        {
            dificuldades.Clear();
        }

        // Faz o lerEntrada mostrar os valores 0, 1, 2 separados por virgula na ordem
        string formattedRes = dificuldades.Count == 0 ? "" : string.Join(",", dificuldades.OrderBy(x => x));

        lerEntrada("dificuldade", formattedRes);

        // Atualiza TXT
        if (txtDificuldade != null)
        {
            txtDificuldade.text = dificuldadeFormatada();
        }

        Debug.Log("removeDificuldade => " + formattedRes);
    }

    /// <summary>
    /// Gives "Indefinida" when empty, a "Somente" phrase for one level, a fixed phrase for all
    /// three, and otherwise the names joined with " e ", e.g. {0, 2} gives "Básico e Avançado".
    /// </summary>
    public string dificuldadeFormatada()
    {
        bool hasBasico = dificuldades.Contains(0);
        bool hasMedio = dificuldades.Contains(1);
        bool hasAvancado = dificuldades.Contains(2);

        if (dificuldades.Count == 0)
        {
            return "Indefinida";
        }

        if (dificuldades.Count == 1)
        {
            if (hasBasico) return "Somente básicas";
            if (hasMedio) return "Somente intermediárias";
            if (hasAvancado) return "Somente avançadas";
        }

        if (hasBasico && hasMedio && hasAvancado)
        {
            return "Todas as dificuldades";
        }

        List<string> parts = new List<string>();
        if (hasBasico) parts.Add("Básico");
        if (hasMedio) parts.Add("Intermediário");
        if (hasAvancado) parts.Add("Avançado");

        return string.Join(" e ", parts);
    }

    /// <summary>
    /// Steps the limit down the ladder 9000, 7200, 5400, 3600, 2700, 1800, 600, 300, 0; from 0 or
    /// any value not on it, it wraps to 9000. The value is stored as a decimal string that
    /// MenuGerenciar parses back with int.Parse.
    /// </summary>
    public void removeTempo()
    {
        if (tempo == 9000) // 2h 30m
        {
            tempo = 7200; // 2h
        }
        else if (tempo == 7200) // 2h
        {
            tempo = 5400; // 1h 30m
        }
        else if (tempo == 5400) //1h 30m
        {
            tempo = 3600; // 1h
        }
        else if (tempo == 3600) // 1h
        {
            tempo = 2700; // 45m
        }
        else if (tempo == 2700) // 45m
        {
            tempo = 1800; // 30m
        }
        else if (tempo == 1800) // 30m
        {
            tempo = 600; // 10m
        }
        else if (tempo == 600) // 10m
        {
            tempo = 300; // 5m
        }
        else if (tempo == 300) // 5m
        {
            tempo = 0; // Tempo max = 0
        }
        else
        {
            tempo = 9000; // 2h 30m
        }

        string formattedRes = tempo + "";

        lerEntrada("tempo", formattedRes);

        if (txtTempoMaximo != null)
        {
            txtTempoMaximo.text = tempoMaximoFormatado();
        }
    }

    /// <summary>
    /// Steps up the same ladder as removeTempo; from 9000 or any unlisted value it wraps back to 0,
    /// meaning no limit.
    /// </summary>
    public void addTempo()
    {
        if (tempo == 0) // Indefinido
        {
            tempo = 300; // 5m
        }
        else if (tempo == 300) // 5m
        {
            tempo = 600; // 10m
        }
        else if (tempo == 600) // 10m
        {
            tempo = 1800; // 30m
        }
        else if (tempo == 1800) // 30m
        {
            tempo = 2700; // 45m
        }
        else if (tempo == 2700) // 45m
        {
            tempo = 3600; // 1h
        }
        else if (tempo == 3600) // 1h
        {
            tempo = 5400; // 1h 30m
        }
        else if (tempo == 5400) // 1h 30m
        {
            tempo = 7200; // 2h
        }
        else if (tempo == 7200) // 2h
        {
            tempo = 9000; // 2h 30m
        }
        else
        {
            tempo = 0; // Indefinido
        }

        string formattedRes = tempo + "";

        lerEntrada("tempo", formattedRes);

        if (txtTempoMaximo != null)
        {
            txtTempoMaximo.text = tempoMaximoFormatado();
        }
    }

    /// <summary>
    /// Splits into whole hours and leftover minutes, dropping seconds: 5400 gives "1 hora e 30
    /// minutos", 2700 gives "45 minutos", and 0 gives "Indefinido".
    /// </summary>
    public string tempoMaximoFormatado()
    {
        int seconds = tempo;

        if (seconds <= 0)
        {
            return "Indefinido";
        }

        int hours = seconds / 3600;
        int minutes = (seconds % 3600) / 60;

        // Constrói a string com as partes necessárias e "e" na ligação se preciso
        List<string> parts = new List<string>();
        if (hours > 0)
            parts.Add(hours == 1 ? "1 hora" : hours + " horas");
        if (minutes > 0)
            parts.Add(minutes == 1 ? "1 minuto" : minutes + " minutos");
        return string.Join(" e ", parts);
    }

    // Saber os 'textInputs'
    public void lerEntrada(string key, string entrada)
    {
        Debug.Log("Lendo entrada " + key + " = " + entrada);

        // A null key or value leaves opcoes unchanged; removing an existing key first keeps
        // Dictionary.Add from throwing on a duplicate.
        if (entrada == null || key == null)
        {
            return;
        }

        if (opcoes.ContainsKey(key))
        {
            opcoes.Remove(key);
        }

        opcoes.Add(key, entrada);

        Debug.Log("Inserindo o valor \"" + entrada + "\" para a config \"" + key + "\"");
    }
}
