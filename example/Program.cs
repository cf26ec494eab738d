using System;
using System.Globalization;
using System.Linq;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays Unity's part. It loads a scene (its argument, else build index 0) and runs
/// frames on the lines it reads; the game's own classes do the rest. End of input quits.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        if (args.Length > 0)
        {
            SceneManager.LoadScene(args[0]);
        }
        else
        {
            SceneManager.LoadScene(0);
        }
        // LoadScene ran outside a frame, so the scene is already built; this first frame wakes and
        // starts it, so the first line sees it after Start.
        Engine.Step();
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().name + ". Type a line, or end the input to quit.");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) { continue; }
            Console.WriteLine("> " + line.Trim());
            try
            {
                // A line that fails, such as a number that does not parse or a missing word,
                // prints the error and input goes on.
                Console.Write(Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        Engine.Quit();
    }

    static string Run(string[] words)
    {
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "type":
                TMP_InputField field = UnityEngine.Object.FindObjectOfType<TMP_InputField>();
                if (!field) { return "No class-code field in this scene.\n"; }
                field.text = rest;
                break;
            case "click":
                // Object names may hold spaces, so the longest name is tried first. "click Start
                // Button OnClick 3" tries "Start Button OnClick" with message "3", then "Start
                // Button" with message OnClick and argument 3.
                for (int split = words.Length - 1; split > 1; split--)
                {
                    GameObject target = GameObject.Find(string.Join(" ", words.Skip(1).Take(split - 1)));
                    if (target)
                    {
                        target.SendMessage(words[split], words.Length > split + 1 ? Value(string.Join(" ", words.Skip(split + 1))) : null);
                        Engine.Step();
                        return "";
                    }
                }
                return "No active object of that name.\n";
            case "mouse":
                Input.Click(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "touch":
                GameObject trigger = words.Length > 1 ? GameObject.Find(rest) : null;
                if (words.Length > 1 && !trigger) { return "No active object named " + rest + ".\n"; }
                // Offline the first Player-tagged object counts; online only one whose PhotonView
                // is ours.
                GameObject localPlayer = GameObject.FindGameObjectsWithTag("Player")
                    .FirstOrDefault(p => !PhotonNetwork.IsConnected || p.GetPhotonView().IsMine);
                if (trigger && !localPlayer) { return "No local player in this scene.\n"; }
                // "touch" with no name passes a null trigger, which ends the stay.
                Engine.Stay(trigger, trigger ? localPlayer.GetComponent<Collider>() : null);
                break;
            case "join":
            case "leave":
                if (!PhotonNetwork.InRoom) { return "Not in a room.\n"; }
                if (words[0] == "join") { PhotonNetwork.CurrentRoom.AddPlayer(); }
                else if (PhotonNetwork.CurrentRoom.PlayerCount > 1)
                {
                    // Removes the last player other than the local one; with only the local player
                    // left, leave does nothing.
                    PhotonNetwork.CurrentRoom.RemovePlayer(PhotonNetwork.CurrentRoom.Players.Values.Last(p => p != PhotonNetwork.LocalPlayer));
                }
                break;
            case "wait":
                // Run steps every frame itself, so this skips the step below; "wait 1" runs 50
                // frames of 0.02 s.
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                return "";
            case "show":
                string text = "Scene " + SceneManager.GetActiveScene().name + " at " + Time.unscaledTime.ToString("0.00", CultureInfo.InvariantCulture) + " s\n";
                GameObject[] roots = words.Length > 1 ? new[] { GameObject.Find(rest) } : SceneManager.GetActiveScene().GetRootGameObjects();
                if (!roots[0]) { return "No active object named " + rest + ".\n"; }
                return roots.Aggregate(text, (shown, root) => shown + Show(root, ""));
            default:
                // Key names are matched upper-case, so "m" presses M; only KeyCode names count.
                if (!Enum.GetNames(typeof(KeyCode)).Contains(words[0].ToUpperInvariant())) { return "Unknown line: " + string.Join(" ", words) + "\n"; }
                Input.Press(Enum.Parse<KeyCode>(words[0].ToUpperInvariant()));
                break;
        }
        Engine.Step();
        return "";
    }

    static object Value(string text)
    {
        // Order matters: "3" becomes an int, "2.5" a float, "true" a bool, and anything else stays
        // text.
        if (int.TryParse(text, out int number)) { return number; }
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float real)) { return real; }
        if (bool.TryParse(text, out bool flag)) { return flag; }
        return text;
    }

    static string Show(GameObject shown, string indent)
    {
        // An inactive object is left out with all its children.
        if (!shown.activeInHierarchy) { return ""; }
        TMP_Text text = shown.GetComponent<TMP_Text>();
        TMP_InputField field = shown.GetComponent<TMP_InputField>();
        string line = indent + shown.name + " " + shown.transform.position + (shown.tag == "Untagged" ? "" : " [" + shown.tag + "]")
            + (text ? " \"" + text.text + "\"" : "") + (field ? " \"" + field.text + "\"" : "") + "\n";
        foreach (Transform child in shown.transform)
        {
            line += Show(child.gameObject, indent + "  ");
        }
        return line;
    }
}
