// The start's player-side helpers (the program and the tests use them): boot, find an object by path,
// tap, drag, and print what is on the screen.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Start
{
    const string Suits = "DCHS";

    /// Loads the host stand-in (AndroidJavaClass finds its classes among the loaded assemblies), resets the
    /// engine, registers the scenes and loads the splash; dataFolder is the persistent data path.
    public static void Boot(string dataFolder)
    {
        Assembly.Load("AndroidHost");
        EngineLoop.Reset();
        EngineLoop.Init(AppContext.BaseDirectory, dataFolder);
        SceneBuilder.Register();
        SceneManager.LoadSceneAsync(SceneBuilder.Splash);
        EngineLoop.Step();
    }

    /// An active object by path from a root ("Canvas/MenuBarBottom/ButtonUndo", "A/Cell#2/B" through the
    /// second of several Cells), or a card by its code
    /// ("card:QH", "card:10S", "card:AD"); null when there is none.
    public static GameObject Find(string path)
    {
        if (path.StartsWith("card:"))
        {
            string code = path.Substring(5).ToUpperInvariant();
            foreach (CardController card in Cards())
            {
                if (Code(card.data) == code)
                {
                    return card.gameObject;
                }
            }
            return null;
        }
        // "A/Cell#3/B": the third active Cell under A, for copies of one name.
        if (path.Contains("#"))
        {
            Transform t = null;
            foreach (string segment in path.Split('/'))
            {
                int hash = segment.LastIndexOf('#');
                t = Nth(t, hash > 0 ? segment.Substring(0, hash) : segment, hash > 0 ? int.Parse(segment.Substring(hash + 1)) : 1);
                if (t == null)
                {
                    return null;
                }
            }
            return t.gameObject;
        }
        return GameObject.Find("/" + path);
    }

    /// The n-th active object of that name under parent (among the roots when parent is null).
    static Transform Nth(Transform parent, string name, int n)
    {
        var candidates = new List<Transform>();
        if (parent == null)
        {
            EngineLoop.AllObjects().ForEach(go => { if (go.transform.parent == null) candidates.Add(go.transform); });
        }
        for (int i = 0; parent != null && i < parent.childCount; i++)
        {
            candidates.Add(parent.GetChild(i));
        }
        foreach (Transform t in candidates)
        {
            if (t.name == name && t.gameObject.activeInHierarchy && --n == 0)
            {
                return t;
            }
        }
        return null;
    }

    /// A tap on the object at path; false when there is none.
    public static bool Click(string path)
    {
        GameObject go = Find(path);
        if (go != null)
        {
            EventSystem.current.Click(go);
        }
        return go != null;
    }

    /// Drags the object at from to where the object at to is on the screen; false when either is missing.
    public static bool Drag(string from, string to)
    {
        GameObject a = Find(from);
        GameObject b = Find(to);
        if (a != null && b != null)
        {
            EventSystem.current.Drag(a, ScreenPoint(a), ScreenPoint(b), 5);
        }
        return a != null && b != null;
    }

    /// The active objects under path (all roots when empty), indented, with what a player sees on them.
    public static string Look(string path)
    {
        var text = new StringBuilder();
        if (string.IsNullOrEmpty(path))
        {
            foreach (GameObject go in EngineLoop.AllObjects())
            {
                if (go.transform.parent == null && go.activeInHierarchy)
                {
                    Look(go.transform, 0, text);
                }
            }
        }
        else if (Find(path) != null)
        {
            Look(Find(path).transform, 0, text);
        }
        else
        {
            text.AppendLine("no active object at " + path);
        }
        return text.ToString();
    }

    static void Look(Transform t, int depth, StringBuilder text)
    {
        GameObject go = t.gameObject;
        text.Append(new string(' ', depth * 2)).Append(go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Text label)
            {
                text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
            }
            else if (c is Toggle toggle)
            {
                text.Append(toggle.isOn ? " [on]" : " [off]");
            }
            else if (c is Button button)
            {
                text.Append(button.interactable ? " [button]" : " [button disabled]");
            }
            else if (c is Image image && image.sprite != null)
            {
                text.Append(" sprite=").Append(image.sprite.name);
            }
            else if (c is CardController card)
            {
                GameView view = go.GetComponentInParent<GameView>();
                CardPosition pos = view.GetCardPositionById(card.data.id);
                text.Append(" card:").Append(Code(card.data)).Append(card.data.frontIsShown ? " up " : " down ")
                    .Append(pos.containerType).Append(' ').Append(pos.col).Append('/').Append(pos.row);
            }
            else if (c is Gradient gradient && gradient.enabled)
            {
                text.Append(" gradient ").Append(gradient.topColor).Append(' ').Append(gradient.bottomColor);
            }
            else if (c is Shadow shadow && shadow.enabled)
            {
                text.Append(" shadow ").Append((Color32)shadow.effectColor).Append(' ').Append(shadow.effectDistance);
            }
            else if (c is SpriteRenderer renderer && renderer.sprite != null && go.GetComponent<CardController>() == null)
            {
                text.Append(" sprite=").Append(renderer.sprite.name);
            }
        }
        text.AppendLine();
        var children = new List<Transform>();
        var cards = new List<Transform>();
        for (int i = 0; i < t.childCount && go.GetComponent<CardController>() == null; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                (t.GetChild(i).GetComponent<CardController>() == null ? children : cards).Add(t.GetChild(i));
            }
        }
        // Cards by place on the board: stock, waste, foundations, tableau columns bottom up.
        cards.Sort((a, b) => Place(a).CompareTo(Place(b)));
        children.AddRange(cards);
        foreach (Transform child in children)
        {
            Look(child, depth + 1, text);
        }
    }

    static int Place(Transform card)
    {
        CardPosition pos = card.GetComponentInParent<GameView>().GetCardPositionById(card.GetComponent<CardController>().data.id);
        return ((int)pos.containerType * 10 + pos.col) * 100 + pos.row;
    }

    /// "QH", "10S", "AD": rank then suit letter.
    public static string Code(CardModel card)
    {
        return card.GetName().Substring(1) + Suits[(int)card.suit];
    }

    static List<CardController> Cards()
    {
        var cards = new List<CardController>();
        foreach (GameObject go in EngineLoop.AllObjects())
        {
            CardController card = go.activeInHierarchy ? go.GetComponent<CardController>() : null;
            if (card != null && card.data != null)
            {
                cards.Add(card);
            }
        }
        return cards;
    }

    static Vector2 ScreenPoint(GameObject go)
    {
        return Camera.main.WorldToScreenPoint(go.transform.position);
    }
}
