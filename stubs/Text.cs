// Stand-in for the text of Unity's UI: it holds the text and its colour; nothing is drawn.
namespace UnityEngine.UI;

public class Text : Behaviour
{
    public Color color = Color.white;
    public string text = "";

    internal override string Describe() => " \"" + text + "\" alpha " + color.a.ToString("0.00");
}
