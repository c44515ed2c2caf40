// The example's commands: wait SECONDS | click NAME | touch X Y | type NAME TEXT | show
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Takes the first word as the command and the trimmed rest as its arguments; a blank or
    /// all-space line trims to "" and falls to the empty case, which does nothing.
    /// </summary>
    public static void Execute(string line, TextWriter output)
    {
        // The limit of 2 keeps the arguments whole, so "type NameField Ann Lee" gives "type" and
        // "NameField Ann Lee".
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait":
                Host.Run(Number(rest));
                break;
            case "click":
                Button button = Find<Button>(rest);
                // A missing button makes its own refusal text; otherwise any non-null string from
                // Host.Click is printed as the refusal, and null prints nothing.
                string refusal = button == null ? "no active button " + rest : Host.Click(button);
                if (refusal != null)
                {
                    output.WriteLine("refused: " + refusal);
                }
                break;
            case "touch":
                string[] xy = rest.Split(' ');
                Host.Touch(new Vector2(Number(xy[0]), Number(xy[1])));
                Host.Frame();
                break;
            case "type":
                // Only the first space splits the name from the text, so the text keeps its
                // spaces; with no text the field is emptied.
                string[] nameText = rest.Split(' ', 2);
                InputField field = Find<InputField>(nameText[0]);
                if (field == null)
                {
                    output.WriteLine("no active input field " + nameText[0]);
                    break;
                }
                field.text = nameText.Length > 1 ? nameText[1] : "";
                break;
            case "show":
                Show(output);
                break;
            case "":
                break;
            default:
                output.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// Parses with the invariant culture, so the decimal point is always "." on any machine; text
    /// that is not a number throws out of Execute.
    /// </summary>
    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // The component on the newest active object of that name; "NAME#N" picks the Nth of them in show's order.
    static T Find<T>(string name) where T : Component
    {
        string[] nameIndex = name.Split('#');
        var found = Host.Objects().FindAll(o => o.name == nameIndex[0] && o.activeInHierarchy && o.GetComponent<T>() != null);
        // Worked: "Title#2" gives index 1, the second match; plain "Title" gives Count-1, the
        // last; "#0", a number past the matches, or no match at all gives null.
        int index = nameIndex.Length > 1 ? int.Parse(nameIndex[1]) - 1 : found.Count - 1;
        return index >= 0 && index < found.Count ? found[index].GetComponent<T>() : null;
    }

    static void Show(TextWriter output)
    {
        // Prints up to three lines per active object: its text, its button state and a partly
        // filled image.
        foreach (GameObject go in Host.Objects())
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            Text text = go.GetComponent<Text>();
            Button button = go.GetComponent<Button>();
            Image image = go.GetComponent<Image>();
            if (text != null)
            {
                output.WriteLine("{0}: {1}", PathOf(go.transform), text.text);
            }
            if (button != null)
            {
                output.WriteLine("{0} [button: {1}]", PathOf(go.transform), Host.Refusal(button) ?? "clickable");
            }
            if (image != null && image.fillAmount < 1)
            {
                // Two decimals in the invariant culture, so 0.5 prints as "0.50".
                output.WriteLine("{0} [fill {1}]", PathOf(go.transform), image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            }
        }
    }

    static string PathOf(Transform t)
    {
        // Builds the path from the root down, e.g. "Main Canvas/Top Dashboard/Coins" for the Coins
        // label of the Menu scene.
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
