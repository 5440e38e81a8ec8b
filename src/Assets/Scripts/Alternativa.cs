public class Alternativa
{
    public char Letra { get; set; } // 'A', 'B' ou 'C'

    public string Texto { get; set; }

    public bool Correta { get; set; }

    // Explicação exibida ao conferir a resposta
    public string Justificativa { get; set; }
}
