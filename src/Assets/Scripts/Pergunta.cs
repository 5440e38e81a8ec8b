using System.Collections.Generic;

public class Pergunta
{

    public int Id { get; set; }

    public string Enunciado { get; set; }

    public string TemaId { get; set; }

    public int Dificuldade { get; set; }

    public List<Alternativa> Alternativas { get; set; } = new List<Alternativa>();

    // Retorna o Id da pergunta
    public int GetId()
    {
        return Id;
    }

    // Procura na lista pela opção com Letra = 'A'
    // O .Find busca a primeira ocorrência
    public Alternativa GetAlternativaA()
    {
        // Null when no alternative has this letter. Letters are compared case-sensitively.
        return Alternativas.Find(a => a.Letra == 'A');
    }

    // Retorna a alternativa B
    public Alternativa GetAlternativaB()
    {
        return Alternativas.Find(a => a.Letra == 'B');
    }

    // Retorna a alternativa C
    public Alternativa GetAlternativaC()
    {
        return Alternativas.Find(a => a.Letra == 'C');
    }

    // Retorna a alternativa marcada como correta
    public Alternativa GetAlternativaCorreta()
    {
        // Null when no alternative is marked correct. If several are, the first in list order
        // wins.
        return Alternativas.Find(a => a.Correta == true);
    }

    // Recebe uma alternativa e diz se ela é a correta
    // Se a.Correta, ou seja, se a alternativa recebida tem valor true.
    public bool EstaCorreta(Alternativa alternativa)
    {
        return alternativa != null && alternativa.Correta;
    }
}
