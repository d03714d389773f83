// The engine's part, shared by the example and the tests: builds the game's one scene in code,
// setting serialized fields as a scene file would, and starts the host with its local player.
using System.Collections.Generic;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references to the built objects and components so callers can drive inputs and read state
/// after frames run.
/// </summary>
public class Scene
{
    public GameObject game, lights, player, crate, compound, part;
    public TimeController time;
    public WeatherController weather;
    public ChatManager chat;
    public CameraScript cameraScript;
    public CharacterControllerScript character;
    public Light sun;
    public AudioSource audio;
    public ParticleSystem snow, wind;
    public Text chatText;

    /// <summary>
    /// Every parentless object made by Make, in creation order; Build activates them in this order,
    /// so Lights is awoken first and Compound last.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>Roots stay inactive until the scene is complete, so Awake sees the serialized fields.</summary>
    GameObject Make(string name, Transform parent = null)
    {
        GameObject obj = new GameObject(name);
        if (parent == null)
        {
            obj.SetActive(false);
            roots.Add(obj);
        }
        else
        {
            // A child sits at its parent's origin and follows the parent's active state;
            // CenterOfMass is moved afterwards to one unit above the player.
            obj.transform.SetParent(parent);
            obj.transform.localPosition = Vector3.zero;
        }
        return obj;
    }

    /// <summary>
    /// The field must be declared on the component's own class, since a private field of a base
    /// class is not found; a wrong name gives null from GetField and the call throws.
    /// </summary>
    public static void Set(object component, string field, object value)
    {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }

    public static Scene Build()
    {
        // Resets engine objects, coroutines, time and input, then registers connection 0 as the
        // host's own client and marks the server active, all before any Awake runs at the end of
        // Build.
        Engine.Clear();
        NetworkServer.connections.Clear();
        NetworkServer.connections[0] = new NetworkConnectionToClient(0);
        NetworkServer.active = true;

        Scene s = new Scene();
        s.lights = s.Make("Lights");
        s.sun = s.Make("Sun", s.lights.transform).AddComponent<Light>();
        Light moon = s.Make("Moon", s.lights.transform).AddComponent<Light>();
        s.snow = s.Make("Snow").AddComponent<ParticleSystem>();
        s.wind = s.Make("Wind").AddComponent<ParticleSystem>();
        s.audio = s.Make("AudioManager").AddComponent<AudioSource>();
        GameObject ground = s.Make("Ground");
        // A box 1 high centred at y = -0.5 puts the ground's top at y = 0; 200 wide around 64 it
        // spans -36 to 164 on x and z, covering World's default 8 chunks of 16 (0 to 128).
        ground.transform.localPosition = new Vector3(64, -0.5f, 64);
        ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        GameObject pivot = s.Make("CameraPivot");
        s.cameraScript = s.Make("Main Camera").AddComponent<CameraScript>();
        s.cameraScript.pivotPoint = pivot.transform;
        s.chatText = s.Make("ChatText").AddComponent<Text>();
        // Disabled at start, so the status line shows no chat until something enables it.
        s.chatText.enabled = false;

        s.game = s.Make("Game");
        Game game = s.game.AddComponent<Game>();
        game.world = s.game.AddComponent<World>();
        s.game.AddComponent<NetworkIdentity>();
        game.timeController = s.time = s.game.AddComponent<TimeController>();
        s.time.lightsParent = s.lights;
        s.weather = s.game.AddComponent<WeatherController>();
        s.weather.snowFX = s.snow;
        s.weather.windFXList = new[] { s.wind };
        AmbientLightController ambient = s.game.AddComponent<AmbientLightController>();
        Set(ambient, "timeController", s.time);
        Set(ambient, "sunLight", s.sun);
        Set(ambient, "moonLight", moon);
        Set(ambient, "ambientLightColorDay", new Color(1, 1, 0.9f));
        Set(ambient, "ambientLightColorNight", new Color(0.1f, 0.1f, 0.2f));
        Set(ambient, "ambientFogColorDay", new Color(0.8f, 0.8f, 0.9f));
        Set(ambient, "ambientFogColorNight", new Color(0.05f, 0.05f, 0.1f));
        s.chat = s.game.AddComponent<ChatManager>();
        Set(s.chat, "chatText", s.chatText);

        s.player = s.Make("Player");
        s.player.tag = "Player";
        s.player.transform.localPosition = new Vector3(8, 0, 8);
        s.player.AddComponent<NetworkIdentity>();
        s.player.AddComponent<Rigidbody>();
        Animator animator = s.player.AddComponent<Animator>();
        s.player.AddComponent<Player>();
        s.character = s.player.AddComponent<CharacterControllerScript>();
        s.character.centerOfMass = s.Make("CenterOfMass", s.player.transform).transform;
        s.character.centerOfMass.localPosition = new Vector3(0, 1, 0);
        Set(s.character, "animator", animator);
        s.player.AddComponent<AuthorityManager>();

        s.crate = s.Make("Crate");
        s.crate.transform.localPosition = new Vector3(12, 0, 4);
        // The crate starts moving at 2 along x from x = 12, toward the chunk edge at x = 16 with
        // World's default chunk size.
        s.crate.AddComponent<Rigidbody>().velocity = new Vector3(2, 0, 0);
        s.crate.AddComponent<NetworkIdentity>();
        s.crate.AddComponent<AuthorityManager>();

        s.compound = s.Make("Compound");
        s.compound.transform.localPosition = new Vector3(40, 0.5f, 40);
        Interactable parent = s.compound.AddComponent<Interactable>();
        s.compound.AddComponent<Outline>().enabled = false;
        // The part sits at the compound's origin and links back to the compound's Interactable
        // through its parent field; both outlines start off.
        s.part = s.Make("Part", s.compound.transform);
        s.part.AddComponent<ChildInteractable>().parent = parent;
        s.part.AddComponent<Outline>().enabled = false;
        s.part.AddComponent<BoxCollider>();

        // Activation runs Awake then OnEnable on each component, roots in order and children after
        // their parent's components, now that every field is set.
        foreach (GameObject root in s.roots) { root.SetActive(true); }
        // Comes after activation: in the stub this runs Player.OnStartLocalPlayer at once, and its
        // GameObject.Find("Game") and FindObjectOfType<CameraScript> only see active objects.
        NetworkServer.AddPlayerForConnection(NetworkServer.connections[0], s.player);
        return s;
    }
}
