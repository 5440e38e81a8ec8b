/*
 * Colours a list of labels green for themes in use and white otherwise, pairing each label with a
 * theme by its position in the enumeration of Tema.temas. Start forces the paired themes into use,
 * and the other methods change theme state in Tema and then recolour the labels.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EventSys = UnityEngine.EventSystems.EventSystem;

public class TemasGerenciar : MonoBehaviour
{
    [Header("Lista de Textos dos Temas")]
    public List<TextMeshProUGUI> textosTemas;

    private void Start()
    {
        AtualizarTextos(true);
    }

    /// <summary>
    /// Atualiza os textos na tela de cada tema
    /// </summary>
    public void AtualizarTextos()
    {
        AtualizarTextos(false);
    }

    /// <summary>
    /// With force set, every theme that has a label is put in use and shown green; otherwise the
    /// colour just mirrors EmUso. Themes past the last label are left untouched, because the loop
    /// returns once i reaches the label count.
    /// </summary>
    public void AtualizarTextos(bool force)
    {
        int i = 0;
        foreach(Tema t in Tema.temas.Values){

            if (i >= textosTemas.Count) return;

            TextMeshProUGUI txt = textosTemas[i];

            if (force)
            {
                txt.color = Color.green;
                t.setEmUso(true);
            }
            else
            {
                if(t.EmUso())
                    txt.color = Color.green;
                else
                    txt.color = Color.white;
            }

            i++;
        }
    }

    public void MarcarTodos()
    {
        AtualizarTodos(true);
    }

public void DesmarcarTodos() => AtualizarTodos(false);
public void AtualizarTodos(bool ativado)
{
    int i = 0;
    foreach (Tema t in Tema.temas.Values)
    {
        if (i >= textosTemas.Count) return;
        // The 'aleatoria' theme is never changed here and does not use up a label slot, so the
        // theme after it is written to label i.
        if (t.GetId() == "aleatoria") continue;
        t.setEmUso(ativado);
        TextMeshProUGUI txt = textosTemas[i];
        txt.color = t.EmUso() ? Color.green : Color.white;
        i++;
    }
}

    public void AlternarTemaTodos()
    {
           int i = 0;
    foreach (Tema t in Tema.temas.Values)
    {
        if (i >= textosTemas.Count) return;
        if (t.GetId() == "aleatoria") continue;
        t.setEmUso(!t.EmUso());
        TextMeshProUGUI txt = textosTemas[i];
        txt.color = t.EmUso() ? Color.green : Color.white;
        i++;
    }
    }

   public void AlternarTema()
{
    // The name of the clicked GameObject is used as the theme id.
    GameObject goClicado = EventSys.current.currentSelectedGameObject;
    Tema t = Tema.GetTema(goClicado.name);
    if (t == null){
         Debug.Log("Não foi possível alternar tema: "+goClicado.name+" é inexistente.");
        return;
    }
    if (t.GetId() == "aleatoria") return;
    t.setEmUso(!t.EmUso());
    Debug.Log($"Alternando uso do tema {t.GetNome()} = {t.EmUso()}");
    // Atualizar UI
    AtualizarTextos();
}
}
