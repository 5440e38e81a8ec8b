/*
 * Holds the fixed catalogue of question themes in a static dictionary keyed by id, each with a
 * display name and an in-use flag. Setup fills the dictionary on its first call; later calls only
 * switch every theme except "aleatoria" back on. Other code reads the themes through GetTema,
 * GetTemasEmUso and SortearTema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Mono.Data.Sqlite;
using System.Data;

public class Tema
{
    // A chave (String) é o ID do tema, o valor é o objeto com detalhes
    public static Dictionary<string, Tema> temas = new Dictionary<string, Tema>();
    /// <summary>
    /// Set after the first Setup, so later calls reset the flags instead of rebuilding the
    /// dictionary and the existing Tema objects stay the ones in use.
    /// </summary>
    public static bool carregado;

    private string id;
    private string nome;

    private bool ativado;

    // Construtor
    public Tema(string id, string nome)
    {
        this.id = id;
        this.nome = nome;
        this.ativado = true;
    }
    /// <summary>
    /// Lets a theme start out of use, as "aleatoria" does.
    /// </summary>
    public Tema(string id, string nome, bool emUso)
    {
        this.id = id;
        this.nome = nome;
        this.ativado = emUso;
    }

    // Getters
    public string GetId() { return this.id; }
    public string GetNome() { return this.nome; }
    public bool EmUso() { return this.ativado; }

    /// <summary>
    /// Returns the same object so that calls can be chained.
    /// </summary>
    public Tema setEmUso(bool usar)
    {
        this.ativado = usar;
        return this;
    }

    public static int TotalTemas() { return temas.Count; }

    public static Tema GetTema(string id)
    {
        return temas.TryGetValue(id, out Tema t) ? t : null;
    }

    public static List<Tema> GetTemasEmUso()
    {
        // The order follows the dictionary's enumeration.
        return temas.Values.Where(t => t.EmUso()).ToList();
    }
    public static Tema SortearTema()
    {
        List<Tema> temasUsados = Tema.GetTemasEmUso();
        // A new System.Random is created on each call.
        System.Random r = new System.Random();
        int sorteado = r.Next(temasUsados.Count);
        return temasUsados[sorteado];
    }

    public static void Setup()
    {
        if (carregado)
        {
            foreach (var tema in temas.Values)
            {
                // The random-question theme keeps whatever in-use value it already had.
                if (tema.GetId() != "aleatoria")
                {
                    tema.setEmUso(true);
                }
            }
            return;
        }

        // Only reached on the first call, since later calls return above.
        temas.Clear();

        // Preenche o dicionário manualmente com o ID (que bate com a coluna 'tema' do banco SQLite) e o Nome
        temas["introducao_sociologia"] = new Tema("introducao_sociologia", "Introdução à Sociologia");
        temas["sociedade_informacional"] = new Tema("sociedade_informacional", "Sociedade Informacional");
        temas["ciencia_politica"] = new Tema("ciencia_politica", "Ciência Política");
        temas["movimentos_sociais"] = new Tema("movimentos_sociais", "Movimentos Sociais");
        temas["religiosidade"] = new Tema("religiosidade", "Religiosidade");
        temas["cultura"] = new Tema("cultura", "Cultura");
        temas["antropologia"] = new Tema("antropologia", "Antropologia");
        temas["povos_indigenas"] = new Tema("povos_indigenas", "Povos Indígenas");
        temas["diversidade_sexual"] = new Tema("diversidade_sexual", "Gênero e Diversidade Sexual");
        temas["dominacao_masculina"] = new Tema("dominacao_masculina", "Gênero e Dominação Masculina");
        temas["racismo"] = new Tema("racismo", "Racismo");
        temas["trabalho"] = new Tema("trabalho", "Trabalho");
        temas["durkheim"] = new Tema("durkheim", "Durkheim");
        temas["karl_marx"] = new Tema("karl_marx", "Karl Marx");
        temas["max_weber"] = new Tema("max_weber", "Max Weber");
        // Created out of use, so selection based on GetTemasEmUso never draws it unless it is
        // switched on.
        temas["aleatoria"] = new Tema("aleatoria", "Aleatória", false);

        Debug.Log("Temas carregados!");

        carregado = true;
    }
}
