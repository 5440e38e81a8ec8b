// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events,
// UnityEngine.SceneManagement, UnityEngine.EventSystems): not Unity, a plain replacement with only the
// members that the game's scripts call, and a small loop, Motor, that does for them what Unity's does:
// Awake, Start, coroutines, Invoke and scene loading. Game time goes forward only through Motor.Quadro
// and Motor.Esperar, never by sleeping. Nothing is drawn: positions are only numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// In this stub a destroyed Object keeps comparing unequal to null, because there is no ==
    /// overload; in Unity a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        internal bool destruido;
        public virtual string name { get; set; }

        /// <summary>
        /// This stub destroys at once, unhooking the object before the call returns; Unity delays
        /// actual destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object objeto) => Motor.Destruir(objeto);

        public static void DontDestroyOnLoad(Object objeto) =>
            ((objeto as Component)?.gameObject ?? (GameObject)objeto).mantido = true;

        public static T FindObjectOfType<T>() where T : Component =>
            Motor.objetos.Where(o => o.activeInHierarchy).SelectMany(o => o.componentes).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> componentes = new List<Component>();
        internal bool ativo = true, mantido;

        public GameObject(string nome)
        {
            name = nome;
            transform = new Transform { gameObject = this };
            componentes.Add(transform);
            Motor.objetos.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => ativo;
        public bool active => ativo;
        public bool activeInHierarchy => ativo && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// In this stub SetActive only sets the flag: nothing is called during the call, and a
        /// pending Awake waits for the next Motor.Quadro or Adicionado; Unity runs Awake and
        /// OnEnable during SetActive.
        /// </summary>
        public void SetActive(bool valor) { ativo = valor; }

        /// <summary>
        /// Only a plain name is matched here; Unity's GameObject.Find also accepts a path with '/'
        /// and walks the hierarchy.
        /// </summary>
        public static GameObject Find(string nome) => Motor.objetos.FirstOrDefault(o => o.name == nome && o.activeInHierarchy);

        public T GetComponent<T>() => componentes.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T componente = new T { gameObject = this };
            componentes.Add(componente);
            Motor.Adicionado(componente);
            return componente;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        private Transform pai;
        internal readonly List<Transform> filhos = new List<Transform>();
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => pai;
            set { pai?.filhos.Remove(this); pai = value; value?.filhos.Add(this); }
        }

        public Transform Find(string nome) => filhos.FirstOrDefault(f => f.name == nome);

        public void SetSiblingIndex(int indice)
        {
            if (pai == null) return;
            pai.filhos.Remove(this);
            pai.filhos.Insert(Math.Min(indice, pai.filhos.Count), this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator rotina)
        {
            var corrotina = new Coroutine { dono = this, rotina = rotina };
            Motor.rotinas.Add(corrotina);
            Motor.Continuar(corrotina);
            return corrotina;
        }

        public void StopCoroutine(Coroutine corrotina) { corrotina.terminada = true; }

        public void Invoke(string metodo, float segundos) => Motor.invocacoes.Add((this, metodo, Motor.agora + segundos));

        public void CancelInvoke(string metodo) => Motor.invocacoes.RemoveAll(i => i.dono == this && i.metodo == metodo);
    }

    public class ScriptableObject : Object { }
    public class Texture2D : Object { }
    public class Sprite : Object { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour dono;
        internal IEnumerator rotina;
        internal object espera;
        internal bool terminada;
    }

    public class WaitForSeconds
    {
        internal readonly float segundos;
        public WaitForSeconds(float segundos) { this.segundos = segundos; }
    }

    public class WaitForEndOfFrame { }

    public class WaitUntil
    {
        internal readonly Func<bool> condicao;
        public WaitUntil(Func<bool> condicao) { this.condicao = condicao; }
    }

    // O laço do motor: cada Quadro é um frame de Passo segundos de jogo.
    public static class Motor
    {
        public const float Passo = 0.05f;
        internal static double agora;
        internal static bool carregando;
        internal static readonly List<GameObject> objetos = new List<GameObject>();
        internal static readonly List<Coroutine> rotinas = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour dono, string metodo, double quando)> invocacoes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<Component> semAwake = new List<Component>(), semStart = new List<Component>();

        public static IReadOnlyList<GameObject> Objetos => objetos;
        public static bool Encerrado { get; internal set; }

        // Deixa o motor como ao abrir o jogo, sem cenas carregadas (as cenas registradas ficam).
        public static void Reiniciar()
        {
            objetos.Clear(); rotinas.Clear(); invocacoes.Clear(); semAwake.Clear(); semStart.Clear();
            agora = 0; Encerrado = false; SceneManager.pendente = null;
        }

        public static void Esperar(float segundos)
        {
            double fim = agora + segundos;
            while (agora < fim - 1e-6) Quadro();
        }

        public static void Quadro()
        {
            agora += Passo;
            SceneManager.CarregarPendente();
            Acordar();
            foreach (var c in semStart.ToList())
            {
                if (c.destruido || !c.gameObject.activeInHierarchy) continue;
                semStart.Remove(c);
                Chamar(c, "Start");
            }
            foreach (var i in invocacoes.Where(i => i.quando <= agora + 1e-6).ToList())
            {
                invocacoes.Remove(i);
                if (!i.dono.destruido) Chamar(i.dono, i.metodo);
            }
            Avancar(false);
            Avancar(true);
        }

        internal static void Adicionado(Component componente)
        {
            if (!(componente is MonoBehaviour)) return;
            semAwake.Add(componente);
            semStart.Add(componente);
            if (!carregando) Acordar();
        }

        // Awake quando o objeto está ativo; numa cena, depois que todos os seus objetos existem.
        internal static void Acordar()
        {
            foreach (var c in semAwake.Where(c => !c.destruido && c.gameObject.activeInHierarchy).ToList())
            {
                semAwake.Remove(c);
                Chamar(c, "Awake");
            }
        }

        private static void Chamar(object alvo, string metodo)
        {
            try
            {
                alvo.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(alvo, null);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        private static void Avancar(bool fimDoQuadro)
        {
            foreach (var r in rotinas.ToList())
            {
                bool pronta = r.espera switch
                {
                    WaitForEndOfFrame _ => fimDoQuadro,
                    _ when fimDoQuadro => false,
                    double quando => agora >= quando - 1e-6,
                    WaitUntil w => w.condicao(),
                    Coroutine c => c.terminada,
                    _ => true,
                };
                if (pronta && !r.terminada) Continuar(r);
            }
            rotinas.RemoveAll(r => r.terminada);
        }

        internal static void Continuar(Coroutine r)
        {
            bool segue = false;
            if (!r.dono.destruido)
            {
                try { segue = r.rotina.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); }
            }
            if (!segue) { r.terminada = true; return; }
            r.espera = r.rotina.Current switch
            {
                WaitForSeconds w => agora + w.segundos,
                IEnumerator aninhada => r.dono.StartCoroutine(aninhada),
                var outra => outra,
            };
        }

        internal static void Destruir(Object objeto)
        {
            objeto.destruido = true;
            if (objeto is Component c) { c.gameObject.componentes.Remove(c); return; }
            var g = (GameObject)objeto;
            foreach (var f in g.transform.filhos.ToList()) Destruir(f.gameObject);
            foreach (var componente in g.componentes) componente.destruido = true;
            objetos.Remove(g);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color green => new Color(0, 1, 0);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string html, out Color cor)
        {
            cor = Color.white;
            // This stub accepts only #RRGGBB and #RRGGBBAA; Unity's TryParseHtmlString also takes
            // #RGB, #RGBA and named colors such as "red".
            if (html == null || !html.StartsWith("#") || (html.Length != 7 && html.Length != 9)) return false;
            if (!uint.TryParse(html.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out uint v)) return false;
            if (html.Length == 7) v = (v << 8) | 0xFF;
            cor = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    public static class Mathf
    {
        public static int Clamp(int valor, int min, int max) => Math.Max(min, Math.Min(max, valor));
        public static float Clamp01(float valor) => Math.Max(0f, Math.Min(1f, valor));
        public static int Abs(int valor) => Math.Abs(valor);
        public static int CeilToInt(float valor) => (int)Math.Ceiling(valor);
    }

    public static class Random
    {
        private static readonly System.Random gerador = new System.Random();
        public static int Range(int min, int max) => gerador.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// Always the fixed step of 0.05 s here, whereas Unity gives the real time the last frame
        /// took.
        /// </summary>
        public static float deltaTime => Motor.Passo;
    }

    public static class Debug
    {
        public static void Log(object mensagem) => Console.WriteLine(mensagem);
        public static void LogWarning(object mensagem) => Console.WriteLine("[aviso] " + mensagem);
        public static void LogError(object mensagem) => Console.WriteLine("[erro] " + mensagem);
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");
        /// <summary>
        /// This stub only raises Motor.Encerrado; Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { Motor.Encerrado = true; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string texto) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> ouvintes = new List<UnityAction>();
        public void AddListener(UnityAction acao) => ouvintes.Add(acao);
        public void Invoke() { foreach (var acao in ouvintes.ToList()) acao(); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// Always an instance in this stub; Unity's EventSystem.current is null when the scene has
        /// no EventSystem.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        public GameObject currentSelectedGameObject;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> cenas = new Dictionary<string, Action>();
        internal static string pendente;

        // O que numa Unity é o arquivo da cena: o código que monta os seus objetos.
        public static void RegistrarCena(string nome, Action montar) { cenas[nome] = montar; }

        // Como na Unity, a cena troca no começo do quadro seguinte, antes dos Start e do que é desenhado.
        public static void LoadScene(string nome) { pendente = nome; }

        internal static void CarregarPendente()
        {
            if (pendente == null) return;
            string nome = pendente;
            pendente = null;
            foreach (var g in Motor.objetos.Where(o => o.transform.parent == null && !o.mantido).ToList()) Motor.Destruir(g);
            Motor.carregando = true;
            try { cenas[nome](); }
            finally { Motor.carregando = false; }
            Motor.Acordar();
        }
    }
}
