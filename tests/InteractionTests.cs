/*
 * Drives the chat, pointer highlighting with click forwarding, and the inventory pane by feeding
 * keys and typed text into Input one frame at a time. Press holds a key for a single frame and
 * then releases it. Say opens the chat with return, types a message on the next frame, and sends
 * it with a second return.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class InteractionTests
{
    class ClickCounter : Interactable
    {
        public int left, right;
        public override void OnLeftClick() => left++;
        public override void OnRightClick() => right++;
    }

    static void Press(string key, string typed = "")
    {
        Input.keys.Add(key);
        Input.inputString = typed;
        Engine.Frame();
        Input.keys.Clear();
    }

    static void Say(string message)
    {
        Press("return");
        Input.inputString = message;
        Engine.Frame();
        // Input.GetKeyDown is false for a key that was also held the previous frame, so a frame
        // with no keys lies between the two presses of return.
        Press("return");
        Engine.Frame();
    }

    [Fact]
    public void ReturnOpensTheChatTypedTextIsSentAndShownUntilItTimesOut()
    {
        Scene scene = Scene.Build();
        scene.chat.lengthToKeepChatOpenOnActivity = 1;
        Press("return");
        // The backspace character removes the p, so the line reads hello.
        Input.inputString = "hellp\bo";
        Engine.Frame();
        Assert.True(scene.chatText.enabled);
        Assert.Equal("hello", scene.chatText.text);

        Press("return");
        Assert.Equal("hello\n", scene.chatText.text);
        // With a one-second timeout and 0.02-second frames, the chat hides about 50 frames after
        // the send. It is still shown after 48 frames and hidden by 51.
        Engine.Frame(48);
        Assert.True(scene.chatText.enabled);
        Engine.Frame(3);
        Assert.False(scene.chatText.enabled);
    }

    [Fact]
    public void EmptyMessagesAreDroppedAndThe257thOverwritesTheOldest()
    {
        Scene scene = Scene.Build();
        Say("first");
        Say("");
        Assert.Equal("first\n", scene.chatText.text);

        for (int i = 1; i <= 256; i++) { Say(i.ToString()); }
        string[] lines = scene.chatText.text.Split('\n');
        // The chat keeps 256 messages, so the 257th overwrites "first". Because the text ends with
        // a newline, splitting it gives 256 lines plus one empty string.
        Assert.Equal(257, lines.Length);
        Assert.Equal("1", lines[0]);
        Assert.Equal("256", lines[255]);
    }

    [Fact]
    public void PointingAtAChildPartHighlightsItsParentAndClicksReachIt()
    {
        Scene scene = Scene.Build();
        Outline outline = scene.compound.GetComponent<Outline>();
        Engine.pointerOver = scene.part;
        Engine.Frame();
        Assert.True(outline.enabled);
        Engine.pointerOver = null;
        Engine.Frame();
        Assert.False(outline.enabled);

        GameObject counterObject = new GameObject("Counter");
        counterObject.AddComponent<Outline>();
        ClickCounter counter = counterObject.AddComponent<ClickCounter>();
        ChildInteractable child = scene.part.GetComponent<ChildInteractable>();
        child.parent = counter;
        Engine.pointerOver = scene.part;
        Press("mouse 0");
        Press("mouse 1");
        Assert.Equal(1, counter.left);
        Assert.Equal(1, counter.right);

        child.parent = null;
        TextWriter error = System.Console.Error;
        StringWriter log = new StringWriter();
        System.Console.SetError(log);
        Engine.pointerOver = null;
        Engine.Frame();
        System.Console.SetError(error);
        // Debug.LogError writes to Console.Error in the stubs, which is why redirecting that
        // stream captures the message.
        Assert.Contains("Parent object is null", log.ToString());
    }

    [Fact]
    public void InventoryPaneShowsTheInventoryAndTakesWidthOnlyWhenOpen()
    {
        Engine.Clear();
        GameObject paneObject = new GameObject("Pane");
        paneObject.SetActive(false);
        UIPane pane = paneObject.AddComponent<UIPane>();
        GameObject containerObject = new GameObject("Container");
        containerObject.transform.SetParent(paneObject.transform);
        containerObject.AddComponent<RectTransform>().rect.width = 320;
        pane.containerUI = containerObject.AddComponent<ContainerUI>();
        Inventory inventory = new GameObject("Chest").AddComponent<Inventory>();
        Assert.Equal(0, pane.GetUIWidth());

        pane.OpenInventory(inventory);
        // The container sits under the pane object that was made inactive. Being active in the
        // hierarchy therefore shows that opening the inventory also activated the pane.
        Assert.True(containerObject.activeInHierarchy);
        Assert.Same(inventory, pane.containerUI.inventory);
        Assert.Equal(320, pane.GetUIWidth());

        pane.CloseInventory();
        Assert.False(containerObject.activeInHierarchy);
        Assert.Null(pane.containerUI.inventory);
        Assert.Equal(0, pane.GetUIWidth());
    }
}
