// Stand-in for the Mirror networking library in one host process: connection 0 is the host's own
// client, authority follows the owning connection, and commands and RPCs run as plain calls.
// Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class NetworkConnection
    {
        public readonly int connectionId;

        public NetworkConnection(int connectionId) { this.connectionId = connectionId; }

        public override string ToString() => "connection(" + connectionId + ")";
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public NetworkConnectionToClient(int connectionId) : base(connectionId) { }
    }

    public static class NetworkServer
    {
        public static bool active;
        public static Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();

        /// <summary>Gives the player object to the connection and starts it as that client's local player.</summary>
        public static bool AddPlayerForConnection(NetworkConnectionToClient connection, GameObject player)
        {
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            identity.RemoveClientAuthority();
            identity.AssignClientAuthority(connection);
            if (identity.hasAuthority)
            {
                // OnStartLocalPlayer runs at once, inside this call, and only for connection 0;
                // Mirror calls it later on the owning client after spawning.
                foreach (NetworkBehaviour behaviour in player.GetComponents<NetworkBehaviour>()) behaviour.OnStartLocalPlayer();
            }
            // Returns true every time, and an object without NetworkIdentity throws at
            // RemoveClientAuthority; Mirror instead logs an error and returns false.
            return true;
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkConnectionToClient connectionToClient { get; private set; }

        /// <summary>True when the host's own client owns this object.</summary>
        public bool hasAuthority => connectionToClient != null && NetworkServer.connections.TryGetValue(0, out NetworkConnectionToClient host) && connectionToClient == host;

        public bool AssignClientAuthority(NetworkConnectionToClient connection)
        {
            if (connectionToClient != null) return false;
            connectionToClient = connection;
            if (hasAuthority)
            {
                foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>()) behaviour.OnStartAuthority();
            }
            return true;
        }

        public void RemoveClientAuthority() => connectionToClient = null;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public bool hasAuthority => netIdentity.hasAuthority;
        public bool isServer => NetworkServer.active;
        public NetworkConnectionToClient connectionToClient => netIdentity.connectionToClient;

        public virtual void OnStartAuthority() { }
        public virtual void OnStartLocalPlayer() { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public bool ignoreAuthority;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerCallbackAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }
}
