/*
 * Checks that the crate built by Scene.Build belongs to the host's connection. It also checks that
 * the crate's AuthorityManager grants authority and switches on the objects in enableWithAuthority
 * while enabled. Finally, it checks that running frames parents the moving crate under chunk
 * objects, first Chunk 0,0 and then Chunk 1,0 after 110 more frames.
 */
using UnityEngine;
using Mirror;
using Xunit;

public class AuthorityTests
{
    [Fact]
    public void HostOwnsPriorityObjectsAndAMovingCrateJoinsEachChunk()
    {
        Scene scene = Scene.Build();
        NetworkIdentity crate = scene.crate.GetComponent<NetworkIdentity>();
        AuthorityManager authority = scene.crate.GetComponent<AuthorityManager>();
        Assert.Equal(NetworkServer.connections[0], crate.connectionToClient);

        GameObject marker = new GameObject("Marker");
        authority.enableWithAuthority.Add(marker);
        authority.enabled = false;
        Assert.False(crate.hasAuthority);
        authority.enabled = true;
        Assert.True(crate.hasAuthority);
        Assert.True(marker.activeSelf);
        authority.enabled = false;
        // Even when authority is already held on re-enabling, the manager must still leave the
        // marker switched on.
        crate.AssignClientAuthority(NetworkServer.connections[0]);
        authority.enabled = true;
        Assert.True(marker.activeSelf);

        Engine.Frame();
        Assert.Equal("Chunk 0,0", scene.crate.transform.parent.gameObject.name);
        Engine.Frame(110);
        Assert.Equal("Chunk 1,0", scene.crate.transform.parent.gameObject.name);
        Assert.Equal(16.44f, scene.crate.transform.position.x, 2);
    }
}
