using UnityEngine;
using Mirror;

/// <summary>
/// The networked player; the local one joins the game and takes the camera
/// </summary>
public class Player : NetworkBehaviour
{
    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();
        GameObject.Find("Game").GetComponent<Game>().player = this;

        CameraScript cameraScript = FindObjectOfType<CameraScript>();
        cameraScript.pivotPoint.SetParent(transform);
        cameraScript.SetPlayer(this);
    }
}
