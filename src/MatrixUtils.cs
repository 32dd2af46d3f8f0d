using UnityEngine;

public class MatrixUtils
{
    public static Matrix4x4 Create(float posX, float posY, float scaleX, float scaleY)
    {
        // position.x = center X -> posX
        // position.y = center Y -> posY
        // position.z = center Z -> 0
        // angle = the rotation angle -> quaternion.identity
        // scale = 1 if you don't want any scale in 3D, else as you want
        return Matrix4x4.TRS(new Vector3(posX, posY), Quaternion.identity, new Vector3(scaleX, scaleY, 1f));
    }
}
