// The start's typed actions, one a line: the user's clicks, keys and typing, and the overlay
// server's part (spawning players, dropping this client), handed to the scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MLAPI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CompanionActions
{
    private readonly CompanionScene scene;
    private readonly Dictionary<string, NetworkPlayer> players = new Dictionary<string, NetworkPlayer>();
    private ulong nextOtherClientId = 100;

    public CompanionActions(CompanionScene scene)
    {
        this.scene = scene;
    }

    // Seconds the frames run before the next line; set by `wait`.
    public float Wait { get; set; }

    public bool Quit { get; private set; }

    public void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "type":
                string[] objectAndText = rest.Split(' ', 2);
                Find(objectAndText[0]).GetComponent<InputField>().text = objectAndText.Length > 1 ? objectAndText[1] : "";
                break;
            case "click":
                Click(Find(rest));
                break;
            case "gui":
                GUILayout.Press(rest);
                break;
            case "key":
                Input.Press(Enum.Parse<KeyCode>(rest));
                break;
            case "release":
                Input.Release(Enum.Parse<KeyCode>(rest));
                break;
            case "player":
                string[] values = rest.Split(' ');
                Player(values[0], values[1], new Color(Number(values[2]), Number(values[3]), Number(values[4])));
                break;
            case "drop":
                NetworkManager.Singleton.DisconnectClient(NetworkManager.Singleton.LocalClientId);
                break;
            case "send":
                int split = rest.LastIndexOf(' ');
                Find(rest.Substring(0, split)).SendMessage(rest.Substring(split + 1));
                break;
            case "wait":
                Wait = Number(rest);
                break;
            case "show":
                Show(rest);
                break;
            case "quit":
                Quit = true;
                break;
            case "":
                break;
            default:
                Console.WriteLine("Unknown action: " + line);
                break;
        }
    }

    private static GameObject Find(string name)
    {
        return GameObject.Find(name) ?? throw new InvalidOperationException("No active object " + name);
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static void Click(GameObject target)
    {
        Button button = target.GetComponent<Button>();
        if (button != null)
        {
            if (button.interactable && target.activeInHierarchy) button.onClick.Invoke();
            return;
        }
        foreach (IPointerDownHandler handler in target.GetComponentsInChildren<IPointerDownHandler>())
        {
            handler.OnPointerDown(new PointerEventData());
        }
    }

    // The overlay server's part: the first player is this client's own, later ones belong to
    // other clients; name, avatar and colour arrive as the server's replication would deliver them.
    public NetworkPlayer Player(string name, string avatarType, Color color)
    {
        if (!players.TryGetValue(name, out NetworkPlayer player) || !player)
        {
            GameObject viewer = UnityEngine.Object.Instantiate(scene.PlayerPrefab);
            viewer.transform.position = new Vector3(2 * players.Count, 0, 0);
            player = viewer.GetComponentInChildren<NetworkPlayer>();
            ulong clientId = players.Count == 0 ? NetworkManager.Singleton.LocalClientId : nextOtherClientId++;
            player.GetComponent<NetworkObject>().SpawnAsPlayerObject(clientId);
            players[name] = player;
        }
        player.SetName(name);
        player.SetAvatar(avatarType);
        player.SetColor(color);
        return player;
    }

    private static void Show(string name)
    {
        IEnumerable<GameObject> tops = name == ""
            ? Engine.ActiveRoots()
            : new[] { GameObject.Find(name) }.Where(found => found != null);
        foreach (GameObject top in tops) Show(top, 0);
        foreach (string control in GUILayout.LastControls) Console.WriteLine("GUI " + control);
    }

    private static void Show(GameObject gameObject, int depth)
    {
        if (!gameObject.activeInHierarchy) return;
        string line = new string(' ', depth * 2) + gameObject.name + " " + gameObject.transform.position + " " + gameObject.transform.eulerAngles;
        if (gameObject.GetComponent<Text>() is Text text) line += " text=\"" + text.text + "\" " + text.color + " size " + text.fontSize;
        if (gameObject.GetComponent<InputField>() is InputField input) line += " input=\"" + input.text + "\"";
        if (gameObject.GetComponent<Button>() is Button button) line += " interactable=" + button.interactable;
        if (gameObject.GetComponent<Renderer>() is Renderer renderer && renderer.sharedMaterials.Length > 0) line += " color " + renderer.sharedMaterials[0].color;
        if (gameObject.GetComponent<Rigidbody>() is Rigidbody body) line += " velocity " + body.velocity;
        Console.WriteLine(line);
        foreach (Transform child in gameObject.transform) Show(child.gameObject, depth + 1);
    }
}
