/*
 * On Start, shows in output the name of the current Partida's player whose colour matches time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIDemo : MonoBehaviour
{

    public TextMeshProUGUI output;

    public string time;
    public void ButtonDemo(){
        output.text = Partida.GetPartida().getJogadorPorCor(time).getNome();
    }

    void Start()
    {
        ButtonDemo();
    }

    void Update()
    {
        
    }
}
