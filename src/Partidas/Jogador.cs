public class Jogador
{
    private int id;
    private string nome;
    private string cor; // "amarelo", "verde", "vermelho" ou "azul", como o MenuGerenciar nomeia

    public Jogador(int id, string nome, string cor)
    {
        this.id = id;
        this.nome = nome;
        this.cor = cor;
    }

    public int GetId() { return id; }
    public string getNome() { return nome; }
    public string getCor() { return cor; }

    // Forma curta da cor usada no tabuleiro: "am", "vd", "vm", "az"
    public string getCorEncurtado()
    {
        switch (cor.ToLower())
        {
            case "amarelo": return "am";
            case "verde": return "vd";
            case "vermelho": return "vm";
            case "azul": return "az";
            default: return cor.ToLower();
        }
    }

    // Nas mensagens, o jogador aparece pelo nome da equipe
    public override string ToString() { return nome; }
}
