// O jogo no console: carrega o Menu e lê um comando por linha (clique, digita, espera, tela),
// deixando os quadros correrem depois de cada um. O fim da entrada ou Application.Quit encerra.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the scenes from the console: it parses a command, acts on the live objects, then advances
/// frames.
/// </summary>
public static class Jogo
{
    public static void Main()
    {
        Abrir();
        Console.WriteLine("Comandos: clique NOME | digita NOME TEXTO | espera SEGUNDOS | tela");
        string linha;
        // Stops when Motor.Encerrado is set or when input ends, because ReadLine returns null.
        while (!Motor.Encerrado && (linha = Console.ReadLine()) != null)
        {
            Console.Write(Executar(linha));
        }
    }

    public static void Abrir()
    {
        Motor.Reiniciar();
        // Scenes are registered before LoadScene asks for "Menu" by name.
        Cenas.Registrar();
        SceneManager.LoadScene("Menu");
        Motor.Quadro();
        Motor.Quadro();
    }

    public static string Executar(string linha)
    {
        // Splits into at most three parts so the text of digita keeps its spaces. For example,
        // "digita verde Os Leões" gives "digita", "verde" and "Os Leões". An empty line gives no
        // parts and falls into case null.
        string[] partes = linha.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string resposta = "";
        switch (partes.FirstOrDefault())
        {
            case null: break;
            case "clique" when partes.Length == 2:
                resposta = Clicar(partes[1]);
                break;
            case "digita" when partes.Length >= 2:
                var campo = GameObject.Find(partes[1])?.GetComponent<LerNome>();
                if (campo == null) { resposta = $"Não há campo de nome {partes[1]} na tela.\n"; break; }
                // "digita verde" with no text clears the name to "".
                string texto = partes.Length == 3 ? partes[2] : "";
                // The text is set first, then setarCor and lerNome are called with the object's
                // name and the text.
                campo.GetComponent<TextMeshProUGUI>().text = texto;
                campo.setarCor(partes[1]);
                campo.lerNome(texto);
                break;
            // The invariant culture makes "0.5" parse with a dot. An unparsable number falls
            // through to the unknown-command message.
            case "espera" when partes.Length == 2 && float.TryParse(partes[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float segundos):
                Motor.Esperar(segundos);
                break;
            case "tela":
                resposta = Tela();
                break;
            default:
                resposta = "Comando desconhecido. Use: clique NOME | digita NOME TEXTO | espera SEGUNDOS | tela\n";
                break;
        }
        // The frames run after every command, including empty and unknown ones.
        Motor.Quadro();
        Motor.Quadro();
        return resposta;
    }

    private static string Clicar(string nome)
    {
        // Takes the first active object with this name that has a Button, skipping same-named
        // objects without one.
        var botao = Motor.Objetos.Where(o => o.name == nome && o.activeInHierarchy)
            .Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (botao == null) return $"Não há botão {nome} na tela.\n";
        if (!botao.interactable) return $"O botão {nome} não está disponível agora.\n";
        EventSystem.current.currentSelectedGameObject = botao.gameObject;
        botao.onClick.Invoke();
        return "";
    }

    // O que o jogador vê: os textos visíveis, os dados, as peças e torres no tabuleiro e os botões
    public static string Tela()
    {
        var saida = new StringBuilder();
        foreach (var texto in Motor.Objetos.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<TextMeshProUGUI>()))
        {
            // Skips missing, disabled or empty texts.
            if (texto == null || !texto.enabled || string.IsNullOrEmpty(texto.text)) continue;
            // Rich-text tags are stripped, so "<b>Vez</b> do verde" prints as "Vez do verde".
            saida.AppendLine($"{texto.name}: {Regex.Replace(texto.text, "<[^>]*>", "")}{Cor(texto.color)}");
        }
        var dado = UnityEngine.Object.FindObjectOfType<Dado>();
        if (dado != null)
        {
            saida.AppendLine($"dados: {dado.imgDado1.sprite?.name ?? "-"}{Cor(dado.imgDado1.color)} e {dado.imgDado2.sprite?.name ?? "-"}{Cor(dado.imgDado2.color)}");
        }
        var pecas = UnityEngine.Object.FindObjectOfType<Pecas>();
        if (pecas != null)
        {
            foreach (string cor in pecas.GetTodasAsCores())
            {
                var lista = pecas.GetListaPecas(cor);
                for (int i = 0; i < lista.Count; i++)
                {
                    // Only active pieces are listed, each with the square from its position in the
                    // matching position list.
                    if (lista[i].activeInHierarchy) saida.AppendLine($"{lista[i].name}: {Casa(pecas, cor, pecas.GetListaPosicoes(cor)[i])}");
                }
            }
            foreach (var torre in pecas.turno.torresAtivas.Where(t => t.gameObject.activeInHierarchy))
            {
                saida.AppendLine($"{torre.name}: {Casa(pecas, torre.cor, torre.posicaoAtualTorre)}");
            }
        }
        // Lists only buttons that are both active and interactable.
        var botoes = Motor.Objetos.Where(o => o.activeInHierarchy && (o.GetComponent<Button>()?.interactable ?? false)).Select(o => o.name);
        saida.AppendLine("botões: " + string.Join(", ", botoes));
        return saida.ToString();
    }

    /// <summary>
    /// A negative position means the base. Larger positions are clamped to the last square: on a
    /// 10-square path, position 12 reads index 9.
    /// </summary>
    private static string Casa(Pecas pecas, string cor, int posicao) =>
        posicao < 0 ? "base" : pecas.GetCaminho(cor)[Math.Min(posicao, pecas.GetCaminho(cor).Count - 1)].name;

    /// <summary>
    /// Pure white prints nothing. Color.gray (0.5 each) becomes 127.5, which rounds to 128 and
    /// prints " [#808080]".
    /// </summary>
    private static string Cor(Color c) =>
        c.r == 1 && c.g == 1 && c.b == 1 ? "" : $" [#{(int)Math.Round(c.r * 255):X2}{(int)Math.Round(c.g * 255):X2}{(int)Math.Round(c.b * 255):X2}]";
}
