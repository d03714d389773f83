/*
 * Keeps a shared chat log. The local player types into a buffer, and Enter sends it to the server
 * as a command. The server drops empty messages and broadcasts the rest, and every client appends
 * each one to a 256-slot ring buffer. The text shows while typing, and for
 * lengthToKeepChatOpenOnActivity seconds after the last received message.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct ChatMessage
{
    public string message;
    public float timestamp;

    public ChatMessage(string message, float timestamp)
    {
        this.message = message;
        this.timestamp = timestamp;
    }
}

public class ChatManager : NetworkBehaviour
{
    /// <summary>
    /// Ring buffer in which insertIndex is the next slot to write and length counts the stored
    /// messages up to 256. Once full, each new message overwrites the oldest one.
    /// </summary>
    private ChatMessage[] chatMessages = new ChatMessage[256];
    private int insertIndex;
    private int length;
    private string currentBuffer = "";
    private bool typingMessage;
    private float timeOfLastActivity;
    public float lengthToKeepChatOpenOnActivity = 10;
    [SerializeField] private Text chatText;

    private void Start()
    {

    }
    private void Update()
    {
        // The Return press that opens the box is not typed into the buffer, because inputString is
        // read only from later frames.
        if (!typingMessage)
        {
            if (Input.GetKeyDown(KeyCode.Return)) { OpenChatBox(); }
        }
        else
        {
            foreach (char c in Input.inputString)
            {
                if (c == '\b')
                {
                    // Backspace on an empty buffer does nothing.
                    if (currentBuffer.Length > 0) { currentBuffer = currentBuffer.Substring(0, currentBuffer.Length - 1); }
                }
                else if (c == '\n' || c == '\r')
                {
                    SendMessage();
                    CloseChatBox();
                }
                else
                {
                    currentBuffer += c;
                }
            }
        }

        if (typingMessage || (length > 0 && Time.time - timeOfLastActivity < lengthToKeepChatOpenOnActivity)) { ShowChatBox(); }
        else { HideChatBox(); }
    }
    private void OpenChatBox()
    {
        typingMessage = true;
    }
    private void CloseChatBox()
    {
        typingMessage = false;
    }
    private void HideChatBox()
    {
        chatText.enabled = false;
    }
    private void ShowChatBox()
    {
        // Oldest first: the stored messages end just before insertIndex.
        string text = "";
        for (int i = 0; i < length; i++)
        {
            // For example, with length 3 and insertIndex 1 after wrapping, slots 254, 255 and 0
            // are read in that order.
            text += chatMessages[(insertIndex - length + i + chatMessages.Length) % chatMessages.Length].message + "\n";
        }
        chatText.text = text + currentBuffer;
        chatText.enabled = true;
    }
    private void ExecuteCommand()
    {
        ChatMessage chatMessage = new ChatMessage(currentBuffer, Time.time);
        currentBuffer = "";
    }
    private void SendMessage()
    {
        ChatMessage chatMessage = new ChatMessage(currentBuffer, Time.time);
        CmdWriteMessage(chatMessage);
        currentBuffer = "";
    }

    /// <summary>
    /// ignoreAuthority lets clients without authority over this object send the command.
    /// </summary>
    [Command(ignoreAuthority = true)]
    private void CmdWriteMessage(ChatMessage chatMessage) {
        if (chatMessage.message.Length == 0) { return; }
        RpcNotifyClientMessage(chatMessage);
    }

    [ClientRpc]
    private void RpcNotifyClientMessage(ChatMessage chatMessage) {
        chatMessages[insertIndex] = chatMessage;
        insertIndex = (insertIndex + 1) % chatMessages.Length;
        // The open window is counted from this client's arrival time, not from the sender's
        // timestamp.
        timeOfLastActivity = Time.time;
        if (length < chatMessages.Length) { length++; }
    }
}
