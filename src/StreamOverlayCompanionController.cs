/*
 * Drives the companion's connection flow. A random code is made, the app joins the entered
 * channel's Twitch chat, and the viewer who posts that code in chat becomes the user's identity. A
 * later chat line starting with '&' carries a server address encrypted with the code. That address
 * is decrypted and handed to the network client, with the viewer name as connection data. The code
 * field is shared by connecting, verification and decryption, so GenerateCode runs before chat
 * starts, and ownViewerName decides which chat messages are acted on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using DUCK.Crypto;
using UnityEngine.UI;
using MLAPI;
using MLAPI.Transports.UNET;

public class StreamOverlayCompanionController : MonoBehaviour
{
    [SerializeField] private TwitchChat chat;
    [SerializeField] private Transform nameCanvas;
    [SerializeField] private GameObject nameContainerPrefab;

    [SerializeField] private GameObject loginPanel;
    [SerializeField] private InputField channelInput;
    [SerializeField] private Button connectButton;
    [SerializeField] private GameObject codePanel;
    [SerializeField] private Text codeText;
    [SerializeField] private Text codeTimer;

    [SerializeField] private GameObject avatarDummyPrefab;
    [SerializeField] private List<GameObject> avatarPrefabs;

    private Dictionary<string, GameObject> avatarPrefabMap = new Dictionary<string, GameObject>();

    private string logPath;

    /// <summary>
    /// Codes are drawn from these 26 capitals, so a 5-letter code has 26^5 = 11,881,376
    /// possibilities.
    /// </summary>
    private static string codeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private static int codeLength = 5;
    private static int codeTime = 20; //in seconds
    private string code;
    private Coroutine codeTimerCoroutine;

    private float chatReconnectTime = 3.0f;
    /// <summary>
    /// With 3 attempts spaced 3 seconds apart, the connect loop gives up after about 9 seconds.
    /// </summary>
    private float chatReconnectMaxAttempts = 3;
    private Coroutine connectChatCoroutine;
    /// <summary>
    /// Empty until a viewer posts the matching code. While it is empty only the code check runs;
    /// once it is set only '&amp;' messages are acted on.
    /// </summary>
    private string ownViewerName = "";


    // Start is called before the first frame update
    public void Start()
    {
        foreach (GameObject prefab in avatarPrefabs)
        {
            // A prefab named "CatAvatar" is stored under "CAT". Two prefabs that map to the same
            // key make Add throw.
            avatarPrefabMap.Add(prefab.name.Replace("Avatar", "").ToUpper(), prefab);
        } 
        // Builds the LocalLow path where Unity writes the Windows player log for this company and
        // product, stepping up from the AppData (Roaming) folder.
        logPath = UtilString.CombinePaths(System.Environment.GetEnvironmentVariable("AppData"), "..", "LocalLow", Application.companyName, Application.productName, "Player.log");
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
        NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnected;
    }

    private void OnGUI()
    {
        // Draws the log path in the top-left corner on every GUI pass.
        GUILayout.BeginArea(new Rect(10.0f, 10.0f, 600.0f, 300.0f));
        GUILayout.Label("You can find the log file here:");
        GUILayout.Label(logPath);
        GUILayout.EndArea();
    }

    public void ConnectToChat()
    {
        // The button stays disabled until chat connects or the retry loop ends.
        connectButton.interactable = false;
        // Must come before the coroutine, which passes the code field to StartChat.
        GenerateCode();
        connectChatCoroutine = StartCoroutine(ConnectChatCoroutine());
    }

    /// <summary>
    /// Round-trips a fixed text and password through Encrypt and Decrypt, logging the ciphertext,
    /// the IV and the result.
    /// </summary>
    public void Test()
    {
        string plainText = "192.168.0.27:7777";
        string password = "REBFN";
        SimpleAESEncryption.AESEncryptedText encryptedText = SimpleAESEncryption.Encrypt(plainText, password);
        Debug.Log(encryptedText.EncryptedText);
        Debug.Log(encryptedText.IV);
        string decryptedText = SimpleAESEncryption.Decrypt(encryptedText.EncryptedText, encryptedText.IV, password);
        Debug.Log(decryptedText);
    }

    public void OnChatConnected()
    {
        Debug.Log("OnChatConnected");
        Toaster.Toast("Successfully connected to Twitch chat of " + channelInput.text);
        // Stopping the retry loop here keeps it from starting another connection after this one
        // succeeded.
        if (connectChatCoroutine != null)
        {
            StopCoroutine(connectChatCoroutine);
            connectChatCoroutine = null;
            connectButton.interactable = true;
        }
        loginPanel.SetActive(false);
        codePanel.SetActive(true);
        codeText.text = code;
        // Cleared so a fresh code check can succeed after an earlier session.
        ownViewerName = "";
        codeTimerCoroutine = StartCoroutine(CodeTimerCoroutine());
    }

    private IEnumerator ConnectChatCoroutine()
    {
        int attempt = 0;
        while (attempt < chatReconnectMaxAttempts)
        {
            // ++attempt runs before concatenation, so the first toast reads "attempt 1/3".
            Toaster.Toast("Trying to connect to Twitch chat of " + channelInput.text + " (attempt " + ++attempt + "/" + chatReconnectMaxAttempts + ")");
            // Each StartChat starts a new connect coroutine, which first drops any earlier
            // connection.
            chat.StartChat(channelInput.text, code, OnChatConnected, OnMessageReceived);
            yield return new WaitForSeconds(chatReconnectTime);
        }
        connectButton.interactable = true;
    }

    private IEnumerator CodeTimerCoroutine()
    {
        float time = codeTime;
        SetTimer(time);
        // Counts down by frame time, so the last SetTimer call can see a slightly negative value.
        // When the loop ends, the code is abandoned and chat is stopped.
        while (time > 0.0f)
        {
            yield return null;
            time -= Time.deltaTime;
            SetTimer(time);
        }
        OnTimerRanOut();
    }

    private void OnTimerRanOut()
    {
        // StopChat also clears the chat callbacks, so code messages that arrive late are ignored.
        chat.StopChat();
        loginPanel.SetActive(true);
        codePanel.SetActive(false);
    }

    public void CancelCodeVerification()
    {
        if (codeTimerCoroutine != null)
        {
            StopCoroutine(codeTimerCoroutine);
            codeTimerCoroutine = null;
        }
        OnTimerRanOut();
    }

    private void SetTimer(float time)
    {
        // Integer halving: with codeTime 20, half is 10.
        int half = codeTime / 2;
        if (time >= half)
        {
            codeTimer.color = Color.black;
        }
        else
        {
            // Fades from red toward black over the last half. At 5 seconds left the factor is 0.5,
            // halfway between the two colours.
            codeTimer.color = Color.Lerp(Color.red, Color.black, time / half);
        }
        // The text grows from 18 to 30 points as time runs out. At 5 seconds left it is 18 +
        // (int)(0.75 × 12) = 27.
        codeTimer.fontSize = 18 + (int)((1.0f - time / codeTime) * 12.0f);
        // Rounds up, so 4.2 seconds shows as 5.
        codeTimer.text = Mathf.Ceil(time).ToString();
    }

    public void OnMessageReceived(string viewerName, string message)
    {
        // Only the first viewer to post the exact code is taken, and only while no one has been
        // verified.
        if (ownViewerName == "" && code.Equals(message))
        {
            Debug.Log("OnCodeVerified for " + viewerName);
            codePanel.SetActive(false);
            chat.SendChatMessage(viewerName + " successfully connected via Stream Overlay Companion.");
            ownViewerName = viewerName;
            if (codeTimerCoroutine != null)
            {
                StopCoroutine(codeTimerCoroutine);
                codeTimerCoroutine = null;
            }
            Toaster.Toast("Successfully verified code. You will try to connect as " + ownViewerName + ".");
        }
        else if (message[0] == '&' && ownViewerName != "")
        {
            Toaster.Toast("Received connection data for Stream Overlay server.");
            // The '&' is dropped and the rest is split at the first space after index 0. The part
            // before, with its trailing space, is the ciphertext and the part after is the IV.
            // Convert.FromBase64String skips that space as whitespace.
            message = message.Substring(1);
            Debug.Log(message);
            int separator = message.IndexOf(" ", 1) + 1;
            string encryptedText = message.Substring(0, separator);
            Debug.Log(encryptedText);
            string iv = message.Substring(separator);
            Debug.Log(iv);
            // The verification code is the password here, so the sender must have encrypted with
            // the same code.
            string address = SimpleAESEncryption.Decrypt(encryptedText, iv, code);
            Debug.Log("!!! " + ownViewerName + " !!! " + address);

            UNetTransport transport = NetworkManager.Singleton.GetComponent<UNetTransport>();
            // Splitting at the last colon turns "name:7777" into address "name" and port 7777.
            // int.Parse throws if the tail is not a number.
            separator = address.LastIndexOf(":");
            Debug.Log("!!! " + separator);
            transport.ConnectAddress = address.Substring(0, separator);
            Debug.Log("!!! " + transport.ConnectAddress);
            transport.ConnectPort = int.Parse(address.Substring(separator + 1));
            Debug.Log("!!! " + transport.ConnectAddress + " !!! " + transport.ConnectPort);
            // The verified viewer name goes to the server as ASCII connection data with the
            // connection request.
            NetworkManager.Singleton.NetworkConfig.ConnectionData = Encoding.ASCII.GetBytes(ownViewerName);
            Toaster.Toast("Starting connecting to Stream Overlay server.");
            NetworkManager.Singleton.StartClient();
        }
    }

    private void OnClientConnected(ulong clientId)
    {
        Debug.Log("!!!!!!!!!!!!!!!!!!! OnClientConnected: clientId = " + clientId);
        Toaster.Toast("Successfully connected to Stream Overlay server with client id " + clientId);
    }

    private void OnClientDisconnected(ulong clientId)
    {
        Debug.Log("!!!!!!!!!!!!!!!!!!! OnClientDisconnected: " + clientId);
        Toaster.Toast("Disconnected from Stream Overlay server");
        // Showing the login panel again lets the user restart the flow.
        loginPanel.SetActive(true);
    }

    private string GenerateCode()
    {
        // Each call replaces the shared code field, which OnChatConnected shows and
        // OnMessageReceived compares against.
        code = "";
        using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        {
            byte[] buffer = new byte[4];
            for (int i = 0; i < codeLength; i++)
            {
                random.GetBytes(buffer);
                // Four random bytes form an unsigned number taken modulo 26. For example, a value
                // of 27 picks index 1, which is 'B'.
                int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)codeChars.Length);
                code += codeChars[index];
            }
        }
        Debug.Log(code);
        return code;
    }

    public Transform GetNameCanvas()
    {
        return nameCanvas;
    }

    public GameObject GetNameContainerPrefab()
    {
        return nameContainerPrefab;
    }

    public GameObject GetAvatarPrefab(string avatarType)
    {
        // Returns null for unknown types. Keys are the upper-cased forms built in Start.
        return avatarPrefabMap.ContainsKey(avatarType) ? avatarPrefabMap[avatarType] : null;
    }

    public GameObject GetAvatarDummyPrefab()
    {
        return avatarDummyPrefab;
    }

    [ContextMenu("Test Toast")]
    public void TestToast()
    {
        Toaster.Toast("Testing the toaster!");
    }
}
