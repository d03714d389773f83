/*
 * Moves network client authority over an object between connections and reparents moving objects
 * under the world chunk they occupy. On enable it asks the server to give authority to the host,
 * or requests it for the local player's connection. The server's SetAuth swaps the owner and tells
 * the new and old owners, through a TargetRpc, to toggle the enableWithAuthority objects. When the
 * owner disables the object, the server removes authority and asks every client to request it
 * again. Objects with a Rigidbody, while owned, report their chunk coordinate so the server can
 * reparent them on all clients.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;
using Gamelogic.Grids;

public class AuthorityManager : NetworkBehaviour
{
    bool canChangeAuth = true;
    public bool hostPriority = true;
    public bool canBeAssignedToChunk = true;
    public List<GameObject> enableWithAuthority = new List<GameObject>();

    Game game;
    NetworkIdentity networkId;
    bool positionIsStatic = true;
    ChunkCoord coord;

    void Awake()
    {
        game = GameObject.Find("Game").GetComponent<Game>();
        networkId = GetComponent<NetworkIdentity>();
        // Objects without a Rigidbody count as static and skip chunk tracking in Update.
        positionIsStatic = GetComponent<Rigidbody>() == null;
    }

    void Start()
    {
        // OnEnable runs before Start, so the first OnEnable still sees the default true even for
        // Player-tagged objects.
        canChangeAuth = this.gameObject.tag != "Player";
        EnableDisableObject();
    }

    void Update()
    {
        if (!positionIsStatic && hasAuthority && canChangeAuth && canBeAssignedToChunk)
        {
            ChunkCoord checkCoord = game.world.GetChunkCoordFromVector3(transform.position);

            // Also fires while the object has no parent. coord changes only when RpcMoveChunks
            // arrives, so the command repeats each frame until then.
            if (!checkCoord.Equals(coord) || transform.parent == null)
            {
                CmdMoveChunks(checkCoord);
            }
        }
    }

    void OnEnable()
    {
        EnableDisableObject();

        if (game == null || !canChangeAuth) return;

        // Connection id 0 is the host's local client, so this path gives the host ownership.
        if (isServer && hostPriority)
        {
            CmdSetAuth(NetworkServer.connections[0]);
        }
        else
        {
            CmdRequestAuth(game.player.GetComponent<NetworkIdentity>().connectionToClient);
        }
    }

    void OnDisable()
    {
        if (canChangeAuth && hasAuthority)
        {
                CmdAssignNewAuthority();
        }
    }

    [Command(ignoreAuthority = true)]
    void CmdRequestAuth(NetworkConnectionToClient connection)
    {
        Debug.Log("(SyncPositionScript) Requesting auth from: " + connection);
        // Granted when the requester is the host and the object is active on the server, or when
        // the object is inactive there and has no owner.
        if (((connection == NetworkServer.connections[0] && isActiveAndEnabled)
            || (!isActiveAndEnabled && networkId.connectionToClient == null)))
        {
            Debug.Log("(SyncPositionScript) Pre-setting auth to: " + connection);
            SetAuth(connection);
        }
    }

    [Command(ignoreAuthority = true)]
    void CmdSetAuth(NetworkConnectionToClient connection)
    {
        if (hostPriority && connection == NetworkServer.connections[0])
        {
            SetAuth(connection);
        }
    }

    [Server]
    void SetAuth(NetworkConnectionToClient connection)
    {
        // The previous owner is saved first because RemoveClientAuthority clears
        // connectionToClient.
        var prevOwner = networkId.connectionToClient;

        // Change Authority
        networkId.RemoveClientAuthority();
        networkId.AssignClientAuthority(connection);
        TargetOnChangeAuthority(connection, true);

        // Skipped when the owner is unchanged; otherwise the false message would disable the
        // objects that were just enabled.
        if (prevOwner != null && prevOwner != connection)
        {
            TargetOnChangeAuthority(prevOwner, false);
        }
    }

    [TargetRpc]
    void TargetOnChangeAuthority(NetworkConnection connection, bool hasAuth)
    {
        foreach (GameObject g in enableWithAuthority)
        {
            g.SetActive(hasAuth);
        }
    }

    /// <summary>
    /// Toggles the objects locally from the current hasAuthority, without waiting for a TargetRpc.
    /// </summary>
    void EnableDisableObject()
    {
        foreach (GameObject obj in enableWithAuthority)
        {
            obj.SetActive(hasAuthority);
        }
    }

    [Command(ignoreAuthority = true)]
    void CmdAssignNewAuthority()
    {
        // After ownership is cleared, every client whose copy is active sends a new request, and
        // CmdRequestAuth decides which one is accepted.
        networkId.RemoveClientAuthority();
        RpcForceRequestAuth();
    }
    [ClientRpc]
    void RpcForceRequestAuth()
    {
        if (isActiveAndEnabled)
        {
            CmdRequestAuth(game.player.GetComponent<NetworkIdentity>().connectionToClient);
        }
    }

    /// <summary>
    /// This is a plain Command, so only the owning client can send it. A null chunk, such as one
    /// not yet loaded, leaves the parent unchanged.
    /// </summary>
    [Command]
    void CmdMoveChunks(ChunkCoord newCoord) 
    {
        GameObject chunk = game.world.GetChunkFromCoord(newCoord);

        if (chunk != null)
        {
            RpcMoveChunks(newCoord, chunk);
        }
    }

    [ClientRpc]
    void RpcMoveChunks(ChunkCoord coord, GameObject chunkObject)
    {
        transform.SetParent(chunkObject.transform);
        this.coord = coord;
    }
}
