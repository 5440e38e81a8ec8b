using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Dado : MonoBehaviour
{
    public Image imgDado1;
    public Image imgDado2;
    public Sprite[] faces = new Sprite[6]; // Uma face por valor, de 1 a 6

    private int dado1 = 1;
    private int dado2 = 1;
    private bool n1Usado, n2Usado; // O valor do dado já foi gasto neste turno
    private bool n1Usar, n2Usar;   // O jogador escolheu usar o dado

    // Rola os dois dados, mostrando as faces girarem antes do valor final
    public IEnumerator RodarDado()
    {
        for (int i = 0; i < 5; i++)
        {
            dado1 = Random.Range(1, 7);
            dado2 = Random.Range(1, 7);
            ExibirFaces();
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void ForceValores(int d1, int d2)
    {
        dado1 = d1;
        dado2 = d2;
        ExibirFaces();
    }

    private void ExibirFaces()
    {
        imgDado1.sprite = faces[dado1 - 1];
        imgDado2.sprite = faces[dado2 - 1];
    }

    // Chamado pelo botão de cada dado: marca ou desmarca o dado, se ainda não foi gasto
    public void SelecionarDado(int n)
    {
        if (n == 1 && !n1Usado)
        {
            n1Usar = !n1Usar;
            imgDado1.color = n1Usar ? Color.white : Color.gray;
        }
        else if (n == 2 && !n2Usado)
        {
            n2Usar = !n2Usar;
            imgDado2.color = n2Usar ? Color.white : Color.gray;
        }
    }

    public int GetDado1() { return dado1; }
    public int GetDado2() { return dado2; }

    public bool GetN1Usado() { return n1Usado; }
    public void SetN1Usado(bool valor) { n1Usado = valor; }
    public bool GetN2Usado() { return n2Usado; }
    public void SetN2Usado(bool valor) { n2Usado = valor; }

    public bool GetN1Usar() { return n1Usar; }
    public void SetN1Usar(bool valor) { n1Usar = valor; }
    public bool GetN2Usar() { return n2Usar; }
    public void SetN2Usar(bool valor) { n2Usar = valor; }
}
