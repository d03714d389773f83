/*
 * Checks player control: the mouse-driven orbit camera with its pitch and zoom limits, and walking
 * along the facing direction only with network authority. It also covers jumping only from the
 * ground and the special jump with its music. Hold replaces Input.keys with the given keys for a
 * number of frames and then releases them.
 */
using UnityEngine;
using Mirror;
using Xunit;

public class PlayerTests
{
    static void Hold(int frames, params string[] keys)
    {
        Input.keys = new System.Collections.Generic.HashSet<string>(keys);
        Engine.Frame(frames);
        Input.keys.Clear();
    }

    [Fact]
    public void RightMouseTurnsAndPitchesTheCameraAndScrollZoomsWithinBounds()
    {
        Scene scene = Scene.Build();
        Input.axes["Mouse X"] = 1;
        Input.axes["Mouse Y"] = -30;
        Hold(40, "mouse 1");
        // Pitch and distance stop at 60 and 20 here, and at 15 and 8 below, after 40 frames of
        // large per-frame input, which shows they are clamped.
        Assert.Equal(60, scene.cameraScript.cameraPitch, 0);
        Assert.InRange(scene.cameraScript.cameraRotation, 90, 100);

        Input.axes.Clear();
        Input.axes["Mouse ScrollWheel"] = -10;
        Engine.Frame(40);
        Assert.Equal(20, scene.cameraScript.cameraDistance, 0);

        Input.axes["Mouse Y"] = 30;
        Input.axes["Mouse ScrollWheel"] = 10;
        Hold(40, "mouse 1");
        Assert.Equal(15, scene.cameraScript.cameraPitch, 0);
        Assert.Equal(8, scene.cameraScript.cameraDistance, 0);
        Transform camera = scene.cameraScript.transform;
        Assert.Equal(scene.cameraScript.cameraDistance, (camera.position - scene.cameraScript.pivotPoint.position).magnitude, 2);
        Assert.Equal(scene.player.transform, scene.cameraScript.pivotPoint.parent);
    }

    [Fact]
    public void WMovesAlongTheCameraYawOnlyWithAuthority()
    {
        Scene scene = Scene.Build();
        Engine.Frame();
        scene.player.transform.rotation = Quaternion.Euler(0, 90, 0);
        Hold(25, "w");
        Vector3 position = scene.player.transform.position;
        Assert.True(position.x > 9.5f && Mathf.Abs(position.z - 8) < 0.01f);
        Assert.True(scene.player.GetComponent<Animator>().GetFloat("MovementSpeed") > 3);

        // Zeroing velocity first keeps leftover movement from shifting x. An unchanged x then
        // shows that W is ignored once authority is removed.
        scene.player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        scene.player.GetComponent<NetworkIdentity>().RemoveClientAuthority();
        Hold(25, "w");
        Assert.Equal(position.x, scene.player.transform.position.x, 3);
    }

    [Fact]
    public void JumpNeedsTheGround()
    {
        Scene scene = Scene.Build();
        Engine.Frame();
        Hold(1, "space");
        // The jump sets 5, and the same frame's physics step subtracts 9.81 × 0.02 = 0.1962,
        // leaving 4.8038.
        Assert.Equal(5 - 9.81f * 0.02f, scene.player.GetComponent<Rigidbody>().velocity.y, 3);
        Assert.True(scene.player.GetComponent<Animator>().GetBool("ShouldJump"));

        Engine.Frame(10);
        Hold(1, "space");
        // After about eleven gravity steps the velocity is near 5 − 11 × 0.1962 ≈ 2.84. An
        // accepted mid-air jump would have raised it back to about 4.8.
        Assert.True(scene.player.GetComponent<Rigidbody>().velocity.y < 3);
        Assert.False(scene.player.GetComponent<Animator>().GetBool("ShouldJump"));
    }

    [Fact]
    public void SpecialJumpLaunchesLandsPlaysMusicAndAKeyStopsIt()
    {
        Scene scene = Scene.Build();
        Animator animator = scene.player.GetComponent<Animator>();
        scene.character.activateKonamiCode = true;
        Engine.Frame(80);
        Assert.True(scene.player.transform.position.y > 0.3f);
        Assert.True(animator.GetBool("KonamiCodeActive"));

        Engine.Frame(100);
        Assert.Equal(0, scene.player.transform.position.y);
        Assert.True(scene.audio.isPlaying);
        // The clip exists only if a LostHorizon file lies in the Resources folder beside the test
        // program. Otherwise Resources.Load returns null and Play leaves isPlaying false.
        Assert.Equal("LostHorizon", scene.audio.clip.name);
        Assert.True(animator.GetBool("StartFlare"));

        Hold(2, "d");
        Assert.False(scene.audio.isPlaying);
        Assert.False(animator.GetBool("KonamiCodeActive"));
        Assert.False(animator.GetBool("StartFlare"));
        Assert.Equal(new Vector3(0, 0, -1).ToString(), scene.cameraScript.transform.localPosition.ToString());
    }
}
