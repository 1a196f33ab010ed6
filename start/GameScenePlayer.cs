// Scene 2, game: the player (BuildPlayer) with its camera rig, and the main camera that follows it.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The player stands at the origin on the ground. CameraRig (a child of the player) leaves its place to
    /// a replacer and follows it; the camera follows the rig's target, behind and above the player.
    /// </summary>
    static Player BuildGamePlayer()
    {
        var player = BuildPlayer(false);

        var rig = Build.Add<CameraRig>("CameraRig", player.transform);
        rig.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        var rigX = Build.Node("CamRigX", rig.transform);
        var rigY = Build.Node("CamRigY", rigX.transform);
        var target = Build.Node("CameraTarget", rigY.transform);
        target.transform.localPosition = new Vector3(0f, 1.5f, -5f);

        var camera = Build.Node("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        var follow = camera.AddComponent<SmoothFollow>();
        follow.target = target.transform;
        follow.wallClipStartPos = rig.transform;
        follow.positionDamping = 5f;
        follow.rotationDamping = 5f;
        return player;
    }
}
