/*
 * Each update, turns two camera rig transforms by the drag vector from ControlsPanel. When the
 * panel isn't being touched and the animal moves forward or back, it instead eases both rigs back
 * to their rest rotation.
 */
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.Update)]
[Prefix("Поворот камеры", null, PrefixAttribute.PrefixType.Show)]
public class RotateCamAbility : PassiveAbility
{
    BaseMoveAbility moveAbility;
    public Transform camRigX;
    public Transform camRigY;

    public override void AbilityStart()
    {
        moveAbility = GetAbility<MoveAbility>();
        if (!moveAbility)
            moveAbility = GetAbility<FlyAbility>();
        base.AbilityStart();
    }

    public override void Act()
    {
        if (ControlsPanel.Instance == null)
            return;

        var verticalAxis = moveAbility.moveDirection.z;
        if (!ControlsPanel.Instance.active && Mathf.Abs(verticalAxis) > 0.1f)
        {
            // At 60 frames per second, 8 × deltaTime is about 0.13, so each frame closes roughly
            // 13% of the remaining angle.
            camRigX.localRotation = Quaternion.Lerp(camRigX.localRotation, Quaternion.identity, Time.deltaTime * 8f);
            camRigY.localRotation = Quaternion.Lerp(camRigY.localRotation, Quaternion.identity, Time.deltaTime * 8f);

            return;
        }

        var rawInputVector = ControlsPanel.Instance.currentVector;

        camRigY.Rotate(rawInputVector.y, 0f, 0f);
        camRigX.Rotate(0f, -rawInputVector.x, 0f);
    }

}
